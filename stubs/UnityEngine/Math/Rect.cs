// Stand-in for the Unity engine (UnityEngine.Rect): 2D rectangle from x, y, width, height.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float _X, _Y, _Width, _Height;

        public Rect(float x, float y, float width, float height) { _X = x; _Y = y; _Width = width; _Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public float x { get { return _X; } set { _X = value; } }
        public float y { get { return _Y; } set { _Y = value; } }
        public float width { get { return _Width; } set { _Width = value; } }
        public float height { get { return _Height; } set { _Height = value; } }
        public Vector2 position { get { return new Vector2(_X, _Y); } set { _X = value.x; _Y = value.y; } }
        public Vector2 size { get { return new Vector2(_Width, _Height); } set { _Width = value.x; _Height = value.y; } }
        public Vector2 center { get { return new Vector2(_X + _Width / 2f, _Y + _Height / 2f); } }
        /// <summary>
        /// For a negative width, xMin and xMax here give the lower and upper edge, and Contains
        /// follows them. Unity returns x and x + width as stored, so there xMin can lie above xMax.
        /// </summary>
        public float xMin { get { return Math.Min(_X, _X + _Width); } set { float theMax = xMax; _X = value; _Width = theMax - _X; } }
        public float yMin { get { return Math.Min(_Y, _Y + _Height); } set { float theMax = yMax; _Y = value; _Height = theMax - _Y; } }
        public float xMax { get { return Math.Max(_X, _X + _Width); } set { _Width = value - _X; } }
        public float yMax { get { return Math.Max(_Y, _Y + _Height); } set { _Height = value - _Y; } }

        public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
        public bool Contains(Vector3 point) { return Contains((Vector2)point); }

        public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
        public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

        public bool Equals(Rect other) { return _X.Equals(other._X) && _Y.Equals(other._Y) && _Width.Equals(other._Width) && _Height.Equals(other._Height); }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return HashCode.Combine(_X, _Y, _Width, _Height); }
        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _X, _Y, _Width, _Height); }
    }
}
