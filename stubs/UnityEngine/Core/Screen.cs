// Stand-in for Unity's UnityEngine.Screen, SleepTimeout and SystemInfo (not Unity): a 1920x1080 landscape phone.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        /// <summary>
        /// Fixed at 320 here; Unity reports the device's dpi.
        /// </summary>
        public static float dpi { get { return 320f; } }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class SystemInfo
    {
        public static string graphicsDeviceName
        {
            get { return Environment.GetEnvironmentVariable("UNITY_GPU_NAME") ?? "Stand-in GPU"; }
        }
    }
}
