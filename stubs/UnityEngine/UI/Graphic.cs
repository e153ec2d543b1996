// Stand-in for the Unity engine (UnityEngine.UI.Graphic, Image, RawImage, IMaterialModifier): a graphic keeps its
// colour and material and rebuilds its mesh (OnPopulateMesh into a VertexHelper) when marked dirty (on the next
// frame) or when Canvas.ForceUpdateCanvases runs; nothing is drawn. Raycast applies the ICanvasRaycastFilters of
// the object and its parents, as in Unity.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMaterialModifier
    {
        Material GetModifiedMaterial(Material baseMaterial);
    }

    public abstract class Graphic : UIBehaviour
    {
        private static readonly List<Graphic> _Enabled = new List<Graphic>();
        private static Material _DefaultMaterial;

        private Color _Color = Color.white;
        private Material _Material;
        // Built state, not copied by Instantiate.
        [System.NonSerialized] private readonly VertexHelper _Mesh = new VertexHelper();
        [System.NonSerialized] private bool _VerticesDirty;
        [System.NonSerialized] private bool _RebuildPosted;
        [System.NonSerialized] private Rect _BuiltRect;

        public virtual Color color
        {
            get { return _Color; }
            set
            {
                if (_Color == value) return;
                _Color = value;
                SetVerticesDirty();
            }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (_DefaultMaterial == null)
                    _DefaultMaterial = new Material(Shader.Find("UI/Default"));
                return _DefaultMaterial;
            }
        }

        public virtual Material material
        {
            get { return _Material != null ? _Material : defaultGraphicMaterial; }
            // Setting only stores the material in this stub; Unity's Graphic also marks the
            // material dirty so the canvas takes the change.
            set { _Material = value; }
        }

        public virtual Material materialForRendering
        {
            get
            {
                var result = material;
                foreach (var modifier in gameObject._Components.OfType<IMaterialModifier>().ToArray())
                    result = modifier.GetModifiedMaterial(result);
                return result;
            }
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            _VerticesDirty = true;
            if (_RebuildPosted) return;
            _RebuildPosted = true;
            EnginePlayer.Post(() =>
            {
                _RebuildPosted = false;
                if (this != null && IsActive() && _VerticesDirty) Rebuild();
            });
        }

        /// <summary>
        /// Always the plain rect in this stub; Unity pixel-adjusts the rect when the graphic's
        /// canvas is pixel perfect and not in world space.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

        public virtual bool Raycast(Vector2 aScreenPoint, Camera aEventCamera)
        {
            if (!isActiveAndEnabled) return false;
            var ignoreParentGroups = false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var filter in t.gameObject._Components.OfType<ICanvasRaycastFilter>().ToArray())
                {
                    var group = filter as CanvasGroup;
                    if (group != null)
                    {
                        if (!group.enabled || ignoreParentGroups) continue;
                        ignoreParentGroups = group.ignoreParentGroups;
                    }
                    if (!filter.IsRaycastLocationValid(aScreenPoint, aEventCamera)) return false;
                }
            }
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _Enabled.Add(this);
            SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            _Enabled.Remove(this);
            base.OnDisable();
        }

        protected virtual void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            var r = GetPixelAdjustedRect();
            Color32 color32 = color;
            aVertexHelper.Clear();
            aVertexHelper.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(0, 0));
            aVertexHelper.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(0, 1));
            aVertexHelper.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(1, 1));
            aVertexHelper.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(1, 0));
            aVertexHelper.AddTriangle(0, 1, 2);
            aVertexHelper.AddTriangle(2, 3, 0);
        }

        private void Rebuild()
        {
            _VerticesDirty = false;
            _BuiltRect = rectTransform.rect;
            _Mesh.Clear();
            OnPopulateMesh(_Mesh);
        }

        // Canvas.ForceUpdateCanvases: every enabled graphic that is dirty or whose rect changed since its last build.
        internal static void RebuildChanged()
        {
            _Enabled.RemoveAll(g => g == null);
            foreach (var graphic in _Enabled.ToArray())
                if (graphic.IsActive() && (graphic._VerticesDirty || !graphic._BuiltRect.Equals(graphic.rectTransform.rect)))
                    graphic.Rebuild();
        }
    }

    /// <summary>
    /// Draws the plain quad of Graphic whatever its sprite; Unity's Image builds its mesh from the
    /// sprite and its image type (simple, sliced, tiled or filled).
    /// </summary>
    public class Image : Graphic
    {
        private Sprite _Sprite;

        public Sprite sprite
        {
            get { return _Sprite; }
            set
            {
                if (_Sprite == value) return;
                _Sprite = value;
                SetVerticesDirty();
            }
        }
    }

    public class RawImage : Graphic
    {
        private Texture _Texture;

        public Texture texture
        {
            get { return _Texture; }
            set
            {
                if (_Texture == value) return;
                _Texture = value;
                SetVerticesDirty();
            }
        }
    }
}
