// Stand-in for Unity's UnityEngine.Debug (not Unity): the log goes to standard output.
using System;

namespace UnityEngine
{
    /// <summary>
    /// isDebugBuild is always true here, and DrawRay, DrawLine and Break do nothing, unlike in
    /// Unity.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }

        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }

        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }

        public static void Break() { }
    }
}
