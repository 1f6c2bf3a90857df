// Stand-in only, not Unity's API: what the host and the tests use to play the Unity player's part.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 30f;

        static string s_persistentDataPath;

        // engine-rest's Physics registers its FixedStep here.
        internal static Action FixedStepHook;

        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Builders.RemoveAll(b => b.Key == name);
            SceneManager.Builders.Add(new System.Collections.Generic.KeyValuePair<string, Action>(name, build));
        }

        public static void RegisterPrefab(string resourcesPath, Object asset) { Resources.Registered[resourcesPath] = asset; }

        public static string ResourcesFolder { get; set; }

        public static string PersistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                    Directory.CreateDirectory(s_persistentDataPath);
                }
                return s_persistentDataPath;
            }
            set
            {
                s_persistentDataPath = value;
                if (value != null) Directory.CreateDirectory(value);
            }
        }

        public static GameObject CreatePrefab(string name) { return new GameObject(name, true, null); }

        public static void Step() { PlayerLoop.Step(); }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameTime * 0.5f;
            while (Time.unscaledTime < end) Step();
        }

        public static void Reset()
        {
            PlayerLoop.Reset();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Physics.ResetState();
            Application.targetFrameRate = -1;
            QuitRequested = false;
        }

        public static bool QuitRequested { get; internal set; }

        public static void SetKey(KeyCode key, bool held) { Input.SetKey(key, held); }

        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
    }
}
