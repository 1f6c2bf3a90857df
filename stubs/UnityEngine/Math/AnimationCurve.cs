// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe (not Unity): Hermite keys, clamped outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;
        [SerializeField] private int m_TangentMode;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
            m_TangentMode = 0;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
        public int tangentMode { get { return m_TangentMode; } set { m_TangentMode = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get { return m_Curve.ToArray(); }
            set
            {
                m_Curve.Clear();
                if (value != null)
                {
                    m_Curve.AddRange(value);
                    Sort();
                }
            }
        }

        public int length { get { return m_Curve.Count; } }

        private void Sort()
        {
            // Stable sort by time, as Unity keeps keys ordered.
            List<Keyframe> sorted = new List<Keyframe>(m_Curve);
            sorted.Sort((a, b) => a.time.CompareTo(b.time));
            m_Curve.Clear();
            m_Curve.AddRange(sorted);
        }

        public float Evaluate(float time)
        {
            int count = m_Curve.Count;
            if (count == 0)
            {
                return 0f;
            }
            // Times outside the keys always clamp to the end values. Unity can also loop or
            // ping-pong there through preWrapMode and postWrapMode, which this stub lacks.
            if (count == 1 || time <= m_Curve[0].time)
            {
                return m_Curve[0].value;
            }
            if (time >= m_Curve[count - 1].time)
            {
                return m_Curve[count - 1].value;
            }
            int i = 0;
            while (i < count - 2 && time >= m_Curve[i + 1].time)
            {
                i++;
            }
            return HermiteInterpolate(time, m_Curve[i], m_Curve[i + 1]);
        }

        private static float HermiteInterpolate(float curveT, Keyframe lhs, Keyframe rhs)
        {
            float dx = rhs.time - lhs.time;
            if (dx == 0f)
            {
                return lhs.value;
            }
            float m1 = lhs.outTangent * dx;
            float m2 = rhs.inTangent * dx;
            if (float.IsInfinity(m1) || float.IsNaN(m1) || float.IsInfinity(m2) || float.IsNaN(m2))
            {
                // Infinite tangents make a step (constant) segment.
                return lhs.value;
            }
            float t = (curveT - lhs.time) / dx;
            float t2 = t * t;
            float t3 = t2 * t;
            float a = 2f * t3 - 3f * t2 + 1f;
            float b = t3 - 2f * t2 + t;
            float c = t3 - t2;
            float d = -2f * t3 + 3f * t2;
            return a * lhs.value + b * m1 + c * m2 + d * rhs.value;
        }

        // Returns the index of the added key, or -1 when a key already exists at that time.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index != -1)
            {
                RecalculateSmoothTangent(index);
            }
            return index;
        }

        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_Curve.Count && m_Curve[index].time < key.time)
            {
                index++;
            }
            if (index < m_Curve.Count && m_Curve[index].time == key.time)
            {
                return -1;
            }
            m_Curve.Insert(index, key);
            return index;
        }

        private void RecalculateSmoothTangent(int index)
        {
            int count = m_Curve.Count;
            if (count < 2)
            {
                return;
            }
            Keyframe key = m_Curve[index];
            float slope;
            if (index == 0)
            {
                slope = SafeDiv(m_Curve[1].value - key.value, m_Curve[1].time - key.time);
            }
            else if (index == count - 1)
            {
                slope = SafeDiv(key.value - m_Curve[index - 1].value, key.time - m_Curve[index - 1].time);
            }
            else
            {
                float m1 = SafeDiv(key.value - m_Curve[index - 1].value, key.time - m_Curve[index - 1].time);
                float m2 = SafeDiv(m_Curve[index + 1].value - key.value, m_Curve[index + 1].time - key.time);
                slope = 0.5f * m1 + 0.5f * m2;
            }
            key.inTangent = slope;
            key.outTangent = slope;
            m_Curve[index] = key;
        }

        private static float SafeDiv(float y, float x)
        {
            return Math.Abs(x) > 1e-6f ? y / x : 0f;
        }
    }
}
