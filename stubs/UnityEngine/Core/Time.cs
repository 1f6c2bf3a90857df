// Stand-in for Unity's UnityEngine.Time (not Unity): game time advanced by the frame step, one FrameTime a frame.
namespace UnityEngine
{
    public static class Time
    {
        static float s_time;
        static float s_unscaledTime;
        static float s_deltaTime = EngineHost.FrameTime;
        static float s_timeScale = 1f;
        internal static bool InFixedStep;

        public static float time { get { return s_time; } }

        public static float deltaTime { get { return InFixedStep ? fixedDeltaTime : s_deltaTime; } }

        /// <summary>
        /// Unsmoothed here, unlike Unity.
        /// </summary>
        public static float smoothDeltaTime { get { return s_deltaTime; } }

        /// <summary>
        /// Scaled by timeScale here; Unity's fixedDeltaTime is unaffected by timeScale.
        /// </summary>
        public static float fixedDeltaTime { get { return EngineHost.FrameTime * s_timeScale; } }

        public static float unscaledTime { get { return s_unscaledTime; } }

        public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }

        /// <summary>
        /// Counts frame steps, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_unscaledTime; } }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            s_deltaTime = EngineHost.FrameTime * s_timeScale;
            s_time += s_deltaTime;
            s_unscaledTime += EngineHost.FrameTime;
            frameCount++;
        }

        internal static void Reset()
        {
            s_time = 0f;
            s_unscaledTime = 0f;
            s_timeScale = 1f;
            s_deltaTime = EngineHost.FrameTime;
            frameCount = 0;
            InFixedStep = false;
        }
    }
}
