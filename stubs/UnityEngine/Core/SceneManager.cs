// Stand-in for Unity's UnityEngine.SceneManagement (not Unity): scenes are builders that the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal int _handle;
        internal string _name;

        public string name { get { return _name; } }

        public override bool Equals(object other) { return other is Scene s && s._handle == _handle; }

        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<KeyValuePair<string, Action>> Builders = new List<KeyValuePair<string, Action>>();
        internal static Scene s_active;
        static int s_nextHandle;
        static string s_pending;
        static AsyncOperation s_pendingOperation;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return s_active; }

        public static void LoadScene(string sceneName) { Request(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Request(sceneName); }

        static AsyncOperation Request(string sceneName)
        {
            if (IndexOf(sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            s_pending = sceneName;
            // Requests made before the next ProcessPendingLoad share one AsyncOperation and only
            // the last name is built; Unity returns a separate AsyncOperation for each
            // LoadSceneAsync call.
            s_pendingOperation = s_pendingOperation ?? new AsyncOperation();
            return s_pendingOperation;
        }

        static int IndexOf(string sceneName)
        {
            for (int i = 0; i < Builders.Count; i++) if (Builders[i].Key == sceneName) return i;
            return -1;
        }

        internal static void ProcessPendingLoad()
        {
            if (s_pending == null) return;
            string sceneName = s_pending;
            AsyncOperation operation = s_pendingOperation;
            s_pending = null;
            s_pendingOperation = null;
            int index = IndexOf(sceneName);
            PlayerLoop.DestroySceneObjects();
            Scene previous = s_active;
            s_active = new Scene { _handle = ++s_nextHandle, _name = sceneName };
            PlayerLoop.BeginDefer();
            try
            {
                Builders[index].Value();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                PlayerLoop.EndDefer();
            }
            sceneLoaded?.Invoke(s_active, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(previous, s_active);
            if (operation != null) operation._isDone = true;
        }

        internal static void Reset()
        {
            Builders.Clear();
            s_active = default(Scene);
            s_pending = null;
            s_pendingOperation = null;
            sceneLoaded = null;
            activeSceneChanged = null;
        }
    }
}
