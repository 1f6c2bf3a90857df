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

        public int renderQueue { get { return 2000; } }

        public bool isSupported { get { return true; } }

        /// <summary>A named placeholder shader (the same object for the same name).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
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

        public static void SetGlobalColor(int nameID, Color value) { s_globals[NameOf(nameID)] = value; }

        public static void SetGlobalFloat(string name, float value) { s_globals[name] = value; }

        public static void SetGlobalFloat(int nameID, float value) { s_globals[NameOf(nameID)] = value; }

        public static void SetGlobalInt(string name, int value) { s_globals[name] = (float)value; }

        public static void SetGlobalVector(string name, Vector4 value) { s_globals[name] = value; }

        public static void SetGlobalVector(int nameID, Vector4 value) { s_globals[NameOf(nameID)] = value; }

        public static void SetGlobalTexture(string name, Texture value) { s_globals[name] = value; }

        public static Color GetGlobalColor(string name) { object v; return s_globals.TryGetValue(name, out v) && v is Color c ? c : default(Color); }

        public static float GetGlobalFloat(string name) { object v; return s_globals.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public static Vector4 GetGlobalVector(string name) { object v; return s_globals.TryGetValue(name, out v) && v is Vector4 f ? f : default(Vector4); }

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

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Vector2 mainTextureOffset { get { return GetVector("_MainTex_Offset"); } set { SetVector("_MainTex_Offset", value); } }

        public Vector2 mainTextureScale { get { object v; return Props.TryGetValue("_MainTex_Scale", out v) ? (Vector2)(Vector4)v : Vector2.one; } set { SetVector("_MainTex_Scale", value); } }

        public int renderQueue { get { return _renderQueue >= 0 ? _renderQueue : 2000; } set { _renderQueue = value; } }

        public string[] shaderKeywords { get { return new List<string>(Keywords).ToArray(); } set { Keywords.Clear(); if (value != null) foreach (string k in value) Keywords.Add(k); } }

        public bool HasProperty(string name) { return Props.ContainsKey(name); }

        public bool HasProperty(int nameID) { return HasProperty(Shader.NameOf(nameID)); }

        public void SetColor(string name, Color value) { Props[name] = value; }

        public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }

        public Color GetColor(string name) { object v; return Props.TryGetValue(name, out v) && v is Color c ? c : v is Vector4 w ? (Color)w : default(Color); }

        public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }

        public void SetFloat(string name, float value) { Props[name] = value; }

        public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }

        public float GetFloat(string name) { object v; return Props.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }

        public void SetInt(string name, int value) { SetFloat(name, value); }

        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }

        public int GetInt(string name) { return (int)GetFloat(name); }

        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetVector(string name, Vector4 value) { Props[name] = value; }

        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.NameOf(nameID), value); }

        public Vector4 GetVector(string name) { object v; return Props.TryGetValue(name, out v) && v is Vector4 w ? w : v is Color c ? (Vector4)c : default(Vector4); }

        public Vector4 GetVector(int nameID) { return GetVector(Shader.NameOf(nameID)); }

        public void SetTexture(string name, Texture value) { Props[name] = value; }

        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.NameOf(nameID), value); }

        public Texture GetTexture(string name) { object v; return Props.TryGetValue(name, out v) ? v as Texture : null; }

        public Texture GetTexture(int nameID) { return GetTexture(Shader.NameOf(nameID)); }

        public void SetTextureOffset(string name, Vector2 value) { SetVector(name + "_Offset", value); }

        public void SetTextureScale(string name, Vector2 value) { SetVector(name + "_Scale", value); }

        public void EnableKeyword(string keyword) { Keywords.Add(keyword); }

        public void DisableKeyword(string keyword) { Keywords.Remove(keyword); }

        public bool IsKeywordEnabled(string keyword) { return Keywords.Contains(keyword); }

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

        internal Dictionary<string, object> Props { get { return _props; } }

        public bool isEmpty { get { return _props.Count == 0; } }

        public void Clear() { _props.Clear(); }

        public void SetColor(string name, Color value) { _props[name] = value; }

        public void SetColor(int nameID, Color value) { _props[Shader.NameOf(nameID)] = value; }

        public Color GetColor(string name) { object v; return _props.TryGetValue(name, out v) && v is Color c ? c : default(Color); }

        public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }

        public void SetFloat(string name, float value) { _props[name] = value; }

        public void SetFloat(int nameID, float value) { _props[Shader.NameOf(nameID)] = value; }

        public float GetFloat(string name) { object v; return _props.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }

        public void SetVector(string name, Vector4 value) { _props[name] = value; }

        public void SetVector(int nameID, Vector4 value) { _props[Shader.NameOf(nameID)] = value; }

        public Vector4 GetVector(string name) { object v; return _props.TryGetValue(name, out v) && v is Vector4 w ? w : default(Vector4); }

        public void SetTexture(string name, Texture value) { _props[name] = value; }

        public void SetTexture(int nameID, Texture value) { _props[Shader.NameOf(nameID)] = value; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            _props.Clear();
            if (other != null) foreach (KeyValuePair<string, object> p in other._props) _props[p.Key] = p.Value;
        }
    }
}
