// Stand-in for the Unity engine (UnityEngine.Bounds, Ray, Plane, GeometryUtility): box, ray and plane maths.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        private Vector3 _Center, _Extents;

        public Bounds(Vector3 center, Vector3 size) { _Center = center; _Extents = size * 0.5f; }

        public Vector3 center { get { return _Center; } set { _Center = value; } }
        public Vector3 extents { get { return _Extents; } set { _Extents = value; } }
        public Vector3 size { get { return _Extents * 2f; } set { _Extents = value * 0.5f; } }

        public override string ToString() { return string.Format("Center: {0}, Extents: {1}", _Center, _Extents); }
    }

    public struct Ray
    {
        private Vector3 _Origin, _Direction;

        public Ray(Vector3 origin, Vector3 direction) { _Origin = origin; _Direction = direction.normalized; }

        public Vector3 origin { get { return _Origin; } set { _Origin = value; } }
        public Vector3 direction { get { return _Direction; } set { _Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return _Origin + _Direction * distance; }
    }

    public struct Plane
    {
        private Vector3 _Normal;
        private float _Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { _Normal = inNormal.normalized; _Distance = -Vector3.Dot(_Normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { _Normal = inNormal.normalized; _Distance = d; }

        public Vector3 normal { get { return _Normal; } set { _Normal = value; } }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(_Normal, point) + _Distance; }

        public bool Raycast(Ray ray, out float enter)
        {
            float theDot = Vector3.Dot(ray.direction, _Normal);
            float theDistance = -Vector3.Dot(ray.origin, _Normal) - _Distance;
            if (Math.Abs(theDot) < 1E-06f)
            {
                enter = 0f;
                return false;
            }
            enter = theDistance / theDot;
            return enter > 0f;
        }
    }

    public static class GeometryUtility
    {
        // Planes of the view frustum of a world-to-clip matrix: left, right, bottom, top, near, far; normals point inward.
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Vector4 theW = worldToProjectionMatrix.GetRow(3);
            var thePlanes = new Plane[6];
            for (int i = 0; i < 6; i++)
            {
                Vector4 theRow = worldToProjectionMatrix.GetRow(i / 2);
                float theSign = i % 2 == 0 ? 1f : -1f;
                var theNormal = new Vector3(theW.x + theSign * theRow.x, theW.y + theSign * theRow.y, theW.z + theSign * theRow.z);
                float theLength = theNormal.magnitude;
                thePlanes[i] = new Plane(theNormal, (theW.w + theSign * theRow.w) / theLength);
            }
            return thePlanes;
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var thePlane in planes)
            {
                Vector3 theN = thePlane.normal, theE = bounds.extents;
                float theRadius = theE.x * Math.Abs(theN.x) + theE.y * Math.Abs(theN.y) + theE.z * Math.Abs(theN.z);
                if (thePlane.GetDistanceToPoint(bounds.center) + theRadius < 0f) return false;
            }
            return true;
        }
    }
}
