// Stand-in for the Unity engine (UnityEngine.Mesh, Renderer, MeshRenderer, Sprite): plain data holders; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Mesh, Renderer and Sprite only hold data: a mesh derives normals from its triangles, and a
    /// renderer keeps its shared materials and, when material is first read, swaps them for copies
    /// made by the Material copy constructor.
    /// </summary>
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }

        // Each vertex normal is the normalized sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            Vector3[] theVertices = vertices;
            var theNormals = new Vector3[theVertices.Length];
            int[] theTriangles = triangles;
            for (int i = 0; i + 2 < theTriangles.Length; i += 3)
            {
                int a = theTriangles[i], b = theTriangles[i + 1], c = theTriangles[i + 2];
                Vector3 theNormal = Vector3.Cross(theVertices[b] - theVertices[a], theVertices[c] - theVertices[a]);
                theNormals[a] += theNormal;
                theNormals[b] += theNormal;
                theNormals[c] += theNormal;
            }
            for (int i = 0; i < theNormals.Length; i++) theNormals[i] = theNormals[i].normalized;
            normals = theNormals;
        }
    }

    public class Renderer : Component
    {
        private Material[] _SharedMaterials = new Material[0];
        private bool _Instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return _SharedMaterials.Length > 0 ? _SharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_SharedMaterials.Clone(); }
            set { _SharedMaterials = (Material[])value.Clone(); _Instanced = false; }
        }

        // As in Unity, reading material gives this renderer its own copies of its materials.
        public Material material
        {
            get
            {
                if (!_Instanced)
                {
                    var theCopies = new List<Material>();
                    foreach (var theMaterial in _SharedMaterials) theCopies.Add(theMaterial == null ? null : new Material(theMaterial));
                    _SharedMaterials = theCopies.ToArray();
                    _Instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }
}
