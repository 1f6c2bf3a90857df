// Stand-in for Unity's UnityEngine.Quaternion (not Unity): rotations with Unity's conventions (Euler order Z, X, Y).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion
    {
        public const float kEpsilon = 1E-06f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public Vector3 eulerAngles
        {
            get { return MakePositive(ToEulerRad(this) * Mathf.Rad2Deg); }
            set { this = FromEulerRad(value * Mathf.Deg2Rad); }
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float num = rotation.x * 2f;
            float num2 = rotation.y * 2f;
            float num3 = rotation.z * 2f;
            float num4 = rotation.x * num;
            float num5 = rotation.y * num2;
            float num6 = rotation.z * num3;
            float num7 = rotation.x * num2;
            float num8 = rotation.x * num3;
            float num9 = rotation.y * num3;
            float num10 = rotation.w * num;
            float num11 = rotation.w * num2;
            float num12 = rotation.w * num3;
            Vector3 result;
            result.x = (1f - (num5 + num6)) * point.x + (num7 - num12) * point.y + (num8 + num11) * point.z;
            result.y = (num7 + num12) * point.x + (1f - (num4 + num6)) * point.y + (num9 - num10) * point.z;
            result.z = (num8 - num11) * point.x + (num9 + num10) * point.y + (1f - (num4 + num5)) * point.z;
            return result;
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < kEpsilon)
            {
                return identity;
            }
            axis = axis / mag;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return FromEulerRad(new Vector3(x, y, z) * Mathf.Deg2Rad);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return FromEulerRad(euler * Mathf.Deg2Rad);
        }

        [Obsolete("Use Quaternion.Euler instead. This function was deprecated because it uses radians instead of degrees")]
        public static Quaternion EulerAngles(float x, float y, float z)
        {
            return FromEulerRad(new Vector3(x, y, z));
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fromMag = fromDirection.magnitude;
            float toMag = toDirection.magnitude;
            if (fromMag < Vector3.kEpsilon || toMag < Vector3.kEpsilon)
            {
                return identity;
            }
            Vector3 from = fromDirection / fromMag;
            Vector3 to = toDirection / toMag;
            float dot = Vector3.Dot(from, to);
            if (dot > 1f - Vector3.kEpsilon)
            {
                return identity;
            }
            if (dot < -1f + Vector3.kEpsilon)
            {
                return AngleAxis(180f, Vector3.OrthoNormalVectorFast(from));
            }
            Vector3 axis = Vector3.Cross(from, to);
            float angle = (float)Math.Acos(Mathf.Clamp(dot, -1f, 1f)) * Mathf.Rad2Deg;
            return AngleAxis(angle, axis);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            if (mag < Vector3.kEpsilon)
            {
                // The warning goes to standard output here, while Unity writes this message to its
                // own log; in both cases the identity rotation is returned.
                Console.Out.WriteLine("Look rotation viewing vector is zero");
                return identity;
            }
            Vector3 zAxis = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xMag = xAxis.magnitude;
            if (xMag < Vector3.kEpsilon)
            {
                // Up and forward are parallel: Unity falls back to the rotation from +Z to forward.
                return FromToRotation(Vector3.forward, zAxis);
            }
            xAxis = xAxis / xMag;
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            return FromBasis(xAxis, yAxis, zAxis);
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        // Unity's Euler order: the rotation about Z is applied first, then X, then Y (q = qy * qx * qz).
        internal static Quaternion FromEulerRad(Vector3 euler)
        {
            float hx = euler.x * 0.5f;
            float hy = euler.y * 0.5f;
            float hz = euler.z * 0.5f;
            Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
            return qy * qx * qz;
        }

        internal static Vector3 ToEulerRad(Quaternion q)
        {
            float xx = q.x * q.x;
            float yy = q.y * q.y;
            float zz = q.z * q.z;
            float xy = q.x * q.y;
            float xz = q.x * q.z;
            float yz = q.y * q.z;
            float wx = q.w * q.x;
            float wy = q.w * q.y;
            float wz = q.w * q.z;
            float m00 = 1f - 2f * (yy + zz);
            float m01 = 2f * (xy - wz);
            float m02 = 2f * (xz + wy);
            float m10 = 2f * (xy + wz);
            float m11 = 1f - 2f * (xx + zz);
            float m12 = 2f * (yz - wx);
            float m22 = 1f - 2f * (xx + yy);
            Vector3 v;
            if (m12 < 0.999f)
            {
                if (m12 > -0.999f)
                {
                    v.x = (float)Math.Asin(-m12);
                    v.y = (float)Math.Atan2(m02, m22);
                    v.z = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    v.x = (float)Math.PI * 0.5f;
                    v.y = (float)Math.Atan2(m01, m00);
                    v.z = 0f;
                }
            }
            else
            {
                v.x = -(float)Math.PI * 0.5f;
                v.y = (float)Math.Atan2(-m01, m00);
                v.z = 0f;
            }
            return SanitizeEuler(v);
        }

        private static Vector3 SanitizeEuler(Vector3 euler)
        {
            const float negativeFlip = -0.0001f;
            const float positiveFlip = (float)Math.PI * 2f - 0.0001f;
            for (int i = 0; i < 3; i++)
            {
                if (euler[i] < negativeFlip)
                {
                    euler[i] += (float)Math.PI * 2f;
                }
                else if (euler[i] > positiveFlip)
                {
                    euler[i] -= (float)Math.PI * 2f;
                }
            }
            return euler;
        }

        private static Vector3 MakePositive(Vector3 euler)
        {
            const float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            const float positiveFlip = 360f + negativeFlip;
            for (int i = 0; i < 3; i++)
            {
                if (euler[i] < negativeFlip)
                {
                    euler[i] += 360f;
                }
                else if (euler[i] > positiveFlip)
                {
                    euler[i] -= 360f;
                }
            }
            return euler;
        }

        // Rotation whose local axes are the given orthonormal x, y, z (columns of the rotation matrix).
        internal static Quaternion FromBasis(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
        {
            return FromMatrix(xAxis.x, yAxis.x, zAxis.x, xAxis.y, yAxis.y, zAxis.y, xAxis.z, yAxis.z, zAxis.z);
        }

        internal static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
        {
            Quaternion q;
            float trace = m00 + m11 + m22;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f);
                q.w = s * 0.5f;
                s = 0.5f / s;
                q.x = (m21 - m12) * s;
                q.y = (m02 - m20) * s;
                q.z = (m10 - m01) * s;
            }
            else if (m00 >= m11 && m00 >= m22)
            {
                float s = (float)Math.Sqrt(m00 - m11 - m22 + 1f);
                q.x = s * 0.5f;
                s = 0.5f / s;
                q.y = (m01 + m10) * s;
                q.z = (m02 + m20) * s;
                q.w = (m21 - m12) * s;
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(m11 - m00 - m22 + 1f);
                q.y = s * 0.5f;
                s = 0.5f / s;
                q.x = (m01 + m10) * s;
                q.z = (m12 + m21) * s;
                q.w = (m02 - m20) * s;
            }
            else
            {
                float s = (float)Math.Sqrt(m22 - m00 - m11 + 1f);
                q.z = s * 0.5f;
                s = 0.5f / s;
                q.x = (m02 + m20) * s;
                q.y = (m12 + m21) * s;
                q.w = (m10 - m01) * s;
            }
            return Normalize(q);
        }

        public override bool Equals(object other)
        {
            if (!(other is Quaternion))
            {
                return false;
            }
            Quaternion q = (Quaternion)other;
            return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2}, {3})", MathFormat.F(x, "F1"), MathFormat.F(y, "F1"), MathFormat.F(z, "F1"), MathFormat.F(w, "F1"));
        }
    }
}
