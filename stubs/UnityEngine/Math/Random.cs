// Stand-in for Unity's UnityEngine.Random (not Unity): a seedable xorshift128 generator with Unity's ranges.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] private int s0;
            [SerializeField] private int s1;
            [SerializeField] private int s2;
            [SerializeField] private int s3;

            internal State(uint a, uint b, uint c, uint d)
            {
                s0 = (int)a;
                s1 = (int)b;
                s2 = (int)c;
                s3 = (int)d;
            }

            internal uint A { get { return (uint)s0; } }
            internal uint B { get { return (uint)s1; } }
            internal uint C { get { return (uint)s2; } }
            internal uint D { get { return (uint)s3; } }
        }

        private static readonly object _lock = new object();
        private static uint _x;
        private static uint _y;
        private static uint _z;
        private static uint _w;
        private static int _seed;

        static Random()
        {
            // Unity seeds the generator from the clock at start-up.
            InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
        }

        public static void InitState(int seed)
        {
            lock (_lock)
            {
                _seed = seed;
                unchecked
                {
                    _x = (uint)seed;
                    _y = _x * 1812433253u + 1u;
                    _z = _y * 1812433253u + 1u;
                    _w = _z * 1812433253u + 1u;
                }
            }
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return _seed; }
            set { InitState(value); }
        }

        public static State state
        {
            get
            {
                lock (_lock)
                {
                    return new State(_x, _y, _z, _w);
                }
            }
            set
            {
                lock (_lock)
                {
                    _x = value.A;
                    _y = value.B;
                    _z = value.C;
                    _w = value.D;
                }
            }
        }

        internal static uint NextUInt()
        {
            lock (_lock)
            {
                unchecked
                {
                    uint t = _x ^ (_x << 11);
                    _x = _y;
                    _y = _z;
                    _z = _w;
                    _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
                    return _w;
                }
            }
        }

        // A float in [0, 1], both ends included, as Unity's Random.value.
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        // min included, max excluded; if max < min the range is (max, min]; equal bounds return min.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
            }
            if (min > max)
            {
                return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
            }
            return min;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float radius = Mathf.Sqrt(value);
                return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * 2f * Mathf.PI;
                float r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                float radius = (float)Math.Pow(value, 1.0 / 3.0);
                return onUnitSphere * radius;
            }
        }

        public static Quaternion rotation
        {
            get { return rotationUniform; }
        }

        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = value;
                float u2 = value * 2f * Mathf.PI;
                float u3 = value * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1);
                float b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }

        public static Color ColorHSV()
        {
            return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
