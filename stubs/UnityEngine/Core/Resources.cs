// Stand-in for Unity's UnityEngine.Resources and TextAsset (not Unity): registered assets, else text files of the Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] s_extensions = { ".txt", ".csv", ".json", ".bytes", ".xml" };
        internal static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> s_files = new Dictionary<string, TextAsset>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (Registered.TryGetValue(path, out Object asset) && Object.IsAlive(asset))
            {
                if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
                return null;
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            if (s_files.TryGetValue(path, out TextAsset cached)) return cached;
            string folder = EngineHost.ResourcesFolder;
            if (string.IsNullOrEmpty(folder)) return null;
            // Only TextAssets come from disk here, by trying these five extensions in order;
            // Unity's Resources.Load finds assets of any type in its Resources folders.
            foreach (string extension in s_extensions)
            {
                string file = Path.Combine(folder, path + extension);
                if (!File.Exists(file)) continue;
                var text = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                s_files[path] = text;
                return text;
            }
            return null;
        }

        internal static void Reset()
        {
            Registered.Clear();
            s_files.Clear();
        }
    }
}
