// Stand-in for Unity's Material, MaterialPropertyBlock and Shader (not Unity): named placeholders that keep their properties; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly List<string> s_names = new List<string>();
        private static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
        private static readonly HashSet<string> s_keywords = new HashSet<string>();

        private Shader() { }

        /// <summary>A named placeholder shader (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Any unknown name gets a new placeholder shader here; Unity's Shader.Find returns
            // null when no shader of that name exists.
            if (!s_shaders.TryGetValue(name, out s) || !IsAlive(s))
            {
                s = new Shader { name = name };
                s_shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_ids.TryGetValue(name, out id))
            {
                id = s_names.Count;
                s_ids[name] = id;
                s_names.Add(name);
            }
            return id;
        }

        internal static string NameOf(int id) { return id >= 0 && id < s_names.Count ? s_names[id] : "#" + id; }

        public static void SetGlobalColor(string name, Color value) { s_globals[name] = value; }

        public static void SetGlobalFloat(string name, float value) { s_globals[name] = value; }

        public static void SetGlobalVector(string name, Vector4 value) { s_globals[name] = value; }

        public static Color GetGlobalColor(string name) { object v; return s_globals.TryGetValue(name, out v) && v is Color ? (Color)v : default(Color); }

        public static Vector4 GetGlobalVector(string name) { object v; return s_globals.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : default(Vector4); }

        public static void EnableKeyword(string keyword) { s_keywords.Add(keyword); }

        public static void DisableKeyword(string keyword) { s_keywords.Remove(keyword); }

        public static bool IsKeywordEnabled(string keyword) { return s_keywords.Contains(keyword); }
    }

    public class Material : Object
    {
        [SerializeField] private Shader _shader;
        private Dictionary<string, object> _props;
        private HashSet<string> _keywords;
        [SerializeField] private int _renderQueue = -1;

        private Dictionary<string, object> Props { get { return _props ?? (_props = new Dictionary<string, object>()); } }

        private HashSet<string> Keywords { get { return _keywords ?? (_keywords = new HashSet<string>()); } }

        internal Material() { name = ""; }

        public Material(Shader shader)
        {
            _shader = shader;
            name = "";
        }

        /// <summary>A copy of the material: same shader, properties and keywords.</summary>
        public Material(Material source)
        {
            if (source == null) return;
            _shader = source._shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get { return _shader; } set { _shader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { Props[name] = value; }

        public Color GetColor(string name) { object v; return Props.TryGetValue(name, out v) && v is Color c ? c : v is Vector4 w ? (Color)w : default(Color); }

        public void SetFloat(string name, float value) { Props[name] = value; }

        public float GetFloat(string name) { object v; return Props.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public void SetInt(string name, int value) { SetFloat(name, value); }

        public void SetVector(string name, Vector4 value) { Props[name] = value; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (KeyValuePair<string, object> p in mat.Props) Props[p.Key] = p.Value;
            foreach (string k in mat.Keywords) Keywords.Add(k);
            _renderQueue = mat._renderQueue;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();

        public void SetColor(int nameID, Color value) { _props[Shader.NameOf(nameID)] = value; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _props.Clear();
            if (other != null) foreach (KeyValuePair<string, object> p in other._props) _props[p.Key] = p.Value;
        }
    }
}
