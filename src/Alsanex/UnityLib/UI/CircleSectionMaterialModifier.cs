/*
 * Feeds circle-section settings to a UI shader through a private copy of the Graphic's material.
 * GetModifiedMaterial makes the copy from the base material it is handed, replaces it when that
 * base changes, and writes the current public fields into it. Update, which also runs in edit
 * mode, rewrites them only when a public field differs from the cached values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    [ExecuteInEditMode]
    public class CircleSectionMaterialModifier : MonoBehaviour, IMaterialModifier
    {
        public Color Color = Color.white;
        public float InnerRadius = .5f;
        public float OuterRadius = 1;
        public float FillAmount = .25f;
        public float Gap = 0;
        public float Rotation = 0;

        public float BackgroundAmount = 1;

        /// <summary>
        /// Last values written to the material; Update compares the public fields against these to
        /// detect edits.
        /// </summary>
        float _InnerRadius;
        float _OuterRadius;
        float _FillAmount;
        float _Gap;
        float _Rotation;
        Color _Color;
        float _BackgroundAmount;

        Material _Material;
        Material _BaseMaterial;

        public Material GetModifiedMaterial(Material aBaseMaterial)
        {
            // The copy mirrors one base material, so when a different base arrives the old copy is
            // destroyed and rebuilt from the new one. A null base leaves no copy, so null is
            // returned.
            if (_Material != null && _BaseMaterial != aBaseMaterial)
            {
                DestroyImmediate(_Material);
                _Material = null;
            }

            if(_Material == null && aBaseMaterial != null)
            {
                _Material = Instantiate<Material>(aBaseMaterial);
                // The copy is hidden and unsaved so it never lands in scenes or assets. It is
                // freed when the base material changes or the component is destroyed.
                _Material.hideFlags = HideFlags.HideAndDontSave;
                _BaseMaterial = aBaseMaterial;
            }

            UpdateMaterial();

            return _Material;
        }

        void OnDestroy()
        {
            if (_Material != null)
            {
                DestroyImmediate(_Material);
                _Material = null;
            }
        }

        void Update()
        {
            if(!_InnerRadius.Equals(InnerRadius)
                || !_OuterRadius.Equals(OuterRadius)
                || !_FillAmount.Equals(FillAmount)
                || !_Gap.Equals(Gap)
                || !_Rotation.Equals(Rotation)
                || !_Color.Equals(Color)
                || !_BackgroundAmount.Equals(BackgroundAmount))
            {
                UpdateMaterial();
            }
        }

        void UpdateMaterial()
        {
            _InnerRadius = InnerRadius;
            _OuterRadius = OuterRadius;
            _FillAmount = FillAmount;
            _Gap = Gap;
            _Rotation = Rotation;
            _Color = Color;
            _BackgroundAmount = BackgroundAmount;

            // Before GetModifiedMaterial has made a copy, this only records the values. The
            // property names must match those declared by the base material's shader.
            if(_Material != null)
            {
                _Material.SetFloat("_InnerRadius", _InnerRadius);
                _Material.SetFloat("_OuterRadius", _OuterRadius);
                _Material.SetFloat("_FillAmount", _FillAmount);
                _Material.SetFloat("_Gap", _Gap);
                _Material.SetFloat("_Rotation", _Rotation);
                _Material.SetColor("_Color", _Color);
                _Material.SetFloat("_BackgroundAmount", _BackgroundAmount);
            }
        }
    }
}
