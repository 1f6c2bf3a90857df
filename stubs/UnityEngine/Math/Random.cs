// Stand-in for Unity's UnityEngine.Random (not Unity): a seedable xorshift128 generator with Unity's ranges.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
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
    }
}
