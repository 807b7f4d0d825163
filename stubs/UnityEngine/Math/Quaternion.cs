// Stand-in for Unity's UnityEngine.Quaternion: the members the game calls, with Unity's math.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        /// <summary>
        /// Internal in this stub, whereas Unity declares Quaternion.kEpsilon as a public constant,
        /// so code in other assemblies cannot read it here.
        /// </summary>
        internal const float kEpsilon = 0.000001F;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0F, 0F, 0F, 1F); } }

        // Rotation by z degrees about z, then x about x, then y about y (Unity's ZXY order).
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5F, hy = y * Mathf.Deg2Rad * 0.5F, hz = z * Mathf.Deg2Rad * 0.5F;
            float cX = (float)Math.Cos(hx), sX = (float)Math.Sin(hx);
            float cY = (float)Math.Cos(hy), sY = (float)Math.Sin(hy);
            float cZ = (float)Math.Cos(hz), sZ = (float)Math.Sin(hz);
            Quaternion qX = new Quaternion(sX, 0F, 0F, cX);
            Quaternion qY = new Quaternion(0F, sY, 0F, cY);
            Quaternion qZ = new Quaternion(0F, 0F, sZ, cZ);
            return (qY * qX) * qZ;
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // Angles in degrees, each in 0..360, such that Euler(eulerAngles) gives this rotation back.
        public Vector3 eulerAngles
        {
            // Only a getter in this stub; Unity's eulerAngles also has a setter that rebuilds the
            // rotation from the given degrees, so assigning to eulerAngles does not compile
            // against this stub.
            get
            {
                // Rotation matrix entries m[row, col], as Unity's QuaternionToMatrix gives them.
                float qx = x * 2F, qy = y * 2F, qz = z * 2F;
                float xx = x * qx, yy = y * qy, zz = z * qz;
                float xy = x * qy, xz = x * qz, yz = y * qz;
                float wx = w * qx, wy = w * qy, wz = w * qz;
                float m00 = 1F - (yy + zz), m01 = xy - wz, m02 = xz + wy;
                float m10 = xy + wz, m11 = 1F - (xx + zz), m12 = yz - wx;
                float m22 = 1F - (xx + yy);

                // Unity's MatrixToEuler for Y*X*Z matrices.
                Vector3 v;
                if (m12 < 0.999F)
                {
                    if (m12 > -0.999F)
                    {
                        v.x = (float)Math.Asin(-m12);
                        v.y = (float)Math.Atan2(m02, m22);
                        v.z = (float)Math.Atan2(m10, m11);
                    }
                    else
                    {
                        // Not unique: only y - z is fixed.
                        v.x = (float)Math.PI * 0.5F;
                        v.y = (float)Math.Atan2(m01, m00);
                        v.z = 0F;
                    }
                }
                else
                {
                    // Not unique: only y + z is fixed.
                    v.x = -(float)Math.PI * 0.5F;
                    v.y = (float)Math.Atan2(-m01, m00);
                    v.z = 0F;
                }
                return MakePositive(v * Mathf.Rad2Deg);
            }
        }

        private static Vector3 MakePositive(Vector3 euler)
        {
            float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            float positiveFlip = 360.0f + negativeFlip;

            if (euler.x < negativeFlip) euler.x += 360.0f;
            else if (euler.x > positiveFlip) euler.x -= 360.0f;

            if (euler.y < negativeFlip) euler.y += 360.0f;
            else if (euler.y > positiveFlip) euler.y -= 360.0f;

            if (euler.z < negativeFlip) euler.z += 360.0f;
            else if (euler.z > positiveFlip) euler.z -= 360.0f;

            return euler;
        }

        // Rotation of angle degrees about axis (any length); a zero axis gives identity.
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag > 0.000001F)
            {
                float halfAngle = angle * Mathf.Deg2Rad * 0.5F;
                float s = (float)Math.Sin(halfAngle) / mag;
                return new Quaternion(s * axis.x, s * axis.y, s * axis.z, (float)Math.Cos(halfAngle));
            }
            return identity;
        }

        // Shortest rotation turning fromDirection into toDirection, built as Unity does
        // (Moller-Hughes matrix, then matrix to quaternion); opposite directions turn half way
        // round an axis perpendicular to them.
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fromMag = fromDirection.magnitude;
            float toMag = toDirection.magnitude;
            if (fromMag < Vector3.kEpsilon || toMag < Vector3.kEpsilon) return identity;
            Vector3 from = fromDirection / fromMag;
            Vector3 to = toDirection / toMag;

            const float EPSILON = 0.000001F;
            float[,] m = new float[3, 3];
            Vector3 v = Vector3.Cross(from, to);
            float e = Vector3.Dot(from, to);
            if (e > 1.0F - EPSILON)
            {
                m[0, 0] = 1F; m[1, 1] = 1F; m[2, 2] = 1F;
            }
            else if (e < -1.0F + EPSILON)
            {
                // left = from x (1,0,0), or from x (0,1,0) when that is too short
                Vector3 left = new Vector3(0F, from.z, -from.y);
                if (Vector3.Dot(left, left) < EPSILON) left = new Vector3(-from.z, 0F, from.x);
                left = left / (float)Math.Sqrt(Vector3.Dot(left, left));
                Vector3 up = Vector3.Cross(left, from);
                float fxx = -from.x * from.x, fyy = -from.y * from.y, fzz = -from.z * from.z;
                float fxy = -from.x * from.y, fxz = -from.x * from.z, fyz = -from.y * from.z;
                float uxx = up.x * up.x, uyy = up.y * up.y, uzz = up.z * up.z;
                float uxy = up.x * up.y, uxz = up.x * up.z, uyz = up.y * up.z;
                float lxx = -left.x * left.x, lyy = -left.y * left.y, lzz = -left.z * left.z;
                float lxy = -left.x * left.y, lxz = -left.x * left.z, lyz = -left.y * left.z;
                m[0, 0] = fxx + uxx + lxx; m[0, 1] = fxy + uxy + lxy; m[0, 2] = fxz + uxz + lxz;
                m[1, 0] = m[0, 1]; m[1, 1] = fyy + uyy + lyy; m[1, 2] = fyz + uyz + lyz;
                m[2, 0] = m[0, 2]; m[2, 1] = m[1, 2]; m[2, 2] = fzz + uzz + lzz;
            }
            else
            {
                float h = (1.0F - e) / Vector3.Dot(v, v);
                float hvx = h * v.x, hvz = h * v.z;
                float hvxy = hvx * v.y, hvxz = hvx * v.z, hvyz = hvz * v.y;
                m[0, 0] = e + hvx * v.x; m[0, 1] = hvxy - v.z; m[0, 2] = hvxz + v.y;
                m[1, 0] = hvxy + v.z; m[1, 1] = e + h * v.y * v.y; m[1, 2] = hvyz - v.x;
                m[2, 0] = hvxz - v.y; m[2, 1] = hvyz + v.x; m[2, 2] = e + hvz * v.z;
            }
            return FromMatrix(m);
        }

        private static Quaternion FromMatrix(float[,] m)
        {
            float[] q = new float[4]; // x, y, z, w
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0.0f)
            {
                float root = (float)Math.Sqrt(trace + 1.0f);
                q[3] = 0.5f * root;
                root = 0.5f / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = next[i];
                int k = next[j];
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0f);
                q[i] = 0.5f * root;
                root = 0.5f / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return NormalizeSafe(new Quaternion(q[0], q[1], q[2], q[3]));
        }

        // Normalised linear blend, taking the shorter way round; t is clamped to 0..1.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return LerpClamped(a, b, Mathf.Clamp01(t));
        }

        private static Quaternion LerpClamped(Quaternion q1, Quaternion q2, float t)
        {
            Quaternion tmp;
            if (Dot(q1, q2) < 0.0F)
            {
                tmp = new Quaternion(
                    q1.x + t * (-q2.x - q1.x),
                    q1.y + t * (-q2.y - q1.y),
                    q1.z + t * (-q2.z - q1.z),
                    q1.w + t * (-q2.w - q1.w));
            }
            else
            {
                tmp = new Quaternion(
                    q1.x + t * (q2.x - q1.x),
                    q1.y + t * (q2.y - q1.y),
                    q1.z + t * (q2.z - q1.z),
                    q1.w + t * (q2.w - q1.w));
            }
            return NormalizeSafe(tmp);
        }

        // Spherical blend, taking the shorter way round; t is clamped to 0..1. Close rotations
        // (cosine 0.95 or more) are blended with Lerp, as Unity does.
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = Dot(a, b);
            Quaternion tmp;
            if (dot < 0.0f)
            {
                dot = -dot;
                tmp = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            else
            {
                tmp = b;
            }

            if (dot < 0.95f)
            {
                float angle = (float)Math.Acos(dot);
                float sinadiv = 1.0f / (float)Math.Sin(angle);
                float sinat = (float)Math.Sin(angle * t);
                float sinaomt = (float)Math.Sin(angle * (1.0f - t));
                return new Quaternion(
                    (a.x * sinaomt + tmp.x * sinat) * sinadiv,
                    (a.y * sinaomt + tmp.y * sinat) * sinadiv,
                    (a.z * sinaomt + tmp.z * sinat) * sinadiv,
                    (a.w * sinaomt + tmp.w * sinat) * sinadiv);
            }
            return LerpClamped(a, tmp, t);
        }

        // Angle in degrees between two rotations, 0..180.
        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1.0F);
            return IsEqualUsingDot(dot) ? 0.0f : (float)Math.Acos(dot) * 2.0F * Mathf.Rad2Deg;
        }

        // The conjugate, as in Unity (exact inverse for unit quaternions); for the Transform stand-in.
        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        /// <summary>
        /// Private in this stub, unlike Unity, where Quaternion.Dot is public, so only code inside
        /// this struct can call it here.
        /// </summary>
        private static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        private static bool IsEqualUsingDot(float dot)
        {
            return dot > 1.0f - kEpsilon;
        }

        internal static Quaternion NormalizeSafe(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Vector3.kEpsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        // lhs * rhs applies rhs first, then lhs; for the Transform stand-in and Euler.
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        // Rotates point by rotation.
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2F;
            float y = rotation.y * 2F;
            float z = rotation.z * 2F;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;

            Vector3 res;
            res.x = (1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z;
            return res;
        }

        // Equal when the dot product exceeds 1 - 1e-6 (so q and -q are not equal, as in Unity).
        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return IsEqualUsingDot(Dot(lhs, rhs)); }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
