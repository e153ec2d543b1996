// Stand-in for the Unity engine (UnityEngine.UI.VertexHelper): the vertices and triangle indices a Graphic builds
// in OnPopulateMesh.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> _Vertices = new List<UIVertex>();
        private readonly List<int> _Indices = new List<int>();

        public int currentVertCount { get { return _Vertices.Count; } }

        public void Clear()
        {
            _Vertices.Clear();
            _Indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex aVertex, int aIndex) { aVertex = _Vertices[aIndex]; }

        public void SetUIVertex(UIVertex aVertex, int aIndex) { _Vertices[aIndex] = aVertex; }

        /// <summary>
        /// Keeps only position, colour and first UV; Unity's VertexHelper also stores normal,
        /// tangent and further UV channels, which this overload fills with defaults.
        /// </summary>
        public void AddVert(Vector3 aPosition, Color32 aColor, Vector2 aUv0)
        {
            _Vertices.Add(new UIVertex { position = aPosition, color = aColor, uv0 = aUv0 });
        }

        public void AddTriangle(int aIdx0, int aIdx1, int aIdx2)
        {
            _Indices.Add(aIdx0);
            _Indices.Add(aIdx1);
            _Indices.Add(aIdx2);
        }

        public void AddUIVertexQuad(UIVertex[] aQuad)
        {
            var start = _Vertices.Count;
            _Vertices.AddRange(aQuad);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }
}
