// Stand-in for the Unity engine (UnityEngine.Quaternion): rotations; Euler angles apply Z, then X, then Y (degrees).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            float theHalf = angle * Mathf.Deg2Rad * 0.5f;
            float theSin = (float)Math.Sin(theHalf);
            return new Quaternion(axis.x * theSin, axis.y * theSin, axis.z * theSin, (float)Math.Cos(theHalf));
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2f * (y * z - w * x);
                float theX, theY, theZ;
                if (Math.Abs(m12) < 0.999999f)
                {
                    theX = (float)Math.Asin(-m12);
                    theY = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                    theZ = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                }
                else
                {
                    theX = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
                    theY = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
                    theZ = 0f;
                }
                return new Vector3(Angle360(theX * Mathf.Rad2Deg), Angle360(theY * Mathf.Rad2Deg), Angle360(theZ * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        private static float Angle360(float aDegrees)
        {
            float theAngle = aDegrees % 360f;
            if (theAngle < 0f) theAngle += 360f;
            return theAngle >= 360f ? 0f : theAngle;
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float theNorm = NormSq(q);
            return new Quaternion(-q.x / theNorm, -q.y / theNorm, -q.z / theNorm, q.w / theNorm);
        }

        private static float NormSq(Quaternion q) { return q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w; }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float theDot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return theDot > 0.999999f ? 0f : (float)Math.Acos(theDot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float theLength = (float)Math.Sqrt(NormSq(q));
            return theLength < 1E-06f ? identity : new Quaternion(q.x / theLength, q.y / theLength, q.z / theLength, q.w / theLength);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 theAxis = Vector3.Cross(fromDirection, toDirection);
            float theAngle = Vector3.Angle(fromDirection, toDirection);
            if (theAxis.sqrMagnitude < 1E-12f)
            {
                if (theAngle < 90f) return identity;
                theAxis = Vector3.Cross(fromDirection, Math.Abs(fromDirection.normalized.x) < 0.9f ? Vector3.right : Vector3.up);
            }
            return AngleAxis(theAngle, theAxis);
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // A zero forward vector gives the identity here with nothing logged, whereas Unity
            // also logs a message that the viewing vector is zero.
            if (forward.sqrMagnitude < 1E-12f) return identity;
            Vector3 theZ = forward.normalized;
            Vector3 theX = Vector3.Cross(upwards, theZ);
            if (theX.sqrMagnitude < 1E-12f) return FromToRotation(Vector3.forward, theZ);
            theX = theX.normalized;
            Vector3 theY = Vector3.Cross(theZ, theX);
            return FromBasis(theX, theY, theZ);
        }

        // Rotation whose matrix has the given columns.
        internal static Quaternion FromBasis(Vector3 c0, Vector3 c1, Vector3 c2)
        {
            float theTrace = c0.x + c1.y + c2.z;
            Quaternion q;
            if (theTrace > 0f)
            {
                float s = (float)Math.Sqrt(theTrace + 1f) * 2f;
                q = new Quaternion((c1.z - c2.y) / s, (c2.x - c0.z) / s, (c0.y - c1.x) / s, 0.25f * s);
            }
            else if (c0.x > c1.y && c0.x > c2.z)
            {
                float s = (float)Math.Sqrt(1f + c0.x - c1.y - c2.z) * 2f;
                q = new Quaternion(0.25f * s, (c1.x + c0.y) / s, (c2.x + c0.z) / s, (c1.z - c2.y) / s);
            }
            else if (c1.y > c2.z)
            {
                float s = (float)Math.Sqrt(1f + c1.y - c0.x - c2.z) * 2f;
                q = new Quaternion((c1.x + c0.y) / s, 0.25f * s, (c2.y + c1.z) / s, (c2.x - c0.z) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + c2.z - c0.x - c1.y) * 2f;
                q = new Quaternion((c2.x + c0.z) / s, (c2.y + c1.z) / s, 0.25f * s, (c0.y - c1.x) / s);
            }
            return Normalize(q);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 theU = new Vector3(q.x, q.y, q.z);
            Vector3 theT = 2f * Vector3.Cross(theU, v);
            return v + q.w * theT + Vector3.Cross(theU, theT);
        }

        public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
        public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

        public bool Equals(Quaternion other) { return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w); }
        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
        public override string ToString() { return string.Format("({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w); }
    }
}
