// Stand-in for Unity's Texture, Texture2D, RenderTexture and Sprite (not Unity): blank placeholders; Texture2D keeps its pixels.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        RGB565 = 4,
        ARGB4444 = 5,
        Default = 7
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        [SerializeField] internal int _width;
        [SerializeField] internal int _height;
        [SerializeField] private FilterMode _filterMode = FilterMode.Bilinear;
        [SerializeField] private TextureWrapMode _wrapMode = TextureWrapMode.Repeat;

        protected Texture() { name = ""; }

        public virtual int width { get { return _width; } set { _width = value; } }

        public virtual int height { get { return _height; } set { _height = value; } }

        public FilterMode filterMode { get { return _filterMode; } set { _filterMode = value; } }

        public TextureWrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }
    }

    public class Texture2D : Texture
    {
        private static Texture2D s_white;
        private static Texture2D s_black;

        [SerializeField] private Color[] _pixels;
        [SerializeField] private TextureFormat _format;

        internal Texture2D() : this(2, 2) { }

        /// <summary>A texture of the size; its pixels start clear.</summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _width = Mathf.Max(1, width);
            _height = Mathf.Max(1, height);
            _format = format;
            _pixels = new Color[_width * _height];
        }

        public static Texture2D whiteTexture { get { return s_white ?? (s_white = Filled(Color.white, "UnityWhite")); } }

        public static Texture2D blackTexture { get { return s_black ?? (s_black = Filled(Color.black, "UnityBlack")); } }

        private static Texture2D Filled(Color c, string name)
        {
            var t = new Texture2D(4, 4) { name = name };
            for (int i = 0; i < t._pixels.Length; i++) t._pixels[i] = c;
            return t;
        }

        public TextureFormat format { get { return _format; } }

        public int mipmapCount { get { return 1; } }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % _width) + _width) % _width;
                y = ((y % _height) + _height) % _height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, _width - 1);
                y = Mathf.Clamp(y, 0, _height - 1);
            }
            return y * _width + x;
        }

        public Color GetPixel(int x, int y) { return _pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = color;
        }

        public Color GetPixelBilinear(float u, float v) { return GetPixel(Mathf.FloorToInt(u * _width), Mathf.FloorToInt(v * _height)); }

        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
            {
                Debug.LogError("SetPixels: size of data to be filled was larger than the texture size.");
                return;
            }
            System.Array.Copy(colors, _pixels, colors.Length);
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[_pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = _pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length) return;
            for (int i = 0; i < colors.Length; i++) _pixels[i] = colors[i];
        }

        public void Apply() { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        public bool Resize(int width, int height)
        {
            _width = Mathf.Max(1, width);
            _height = Mathf.Max(1, height);
            _pixels = new Color[_width * _height];
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture s_active;

        [SerializeField] private int _depth;
        [SerializeField] private RenderTextureFormat _format;
        private bool _created;

        internal RenderTexture() : this(256, 256, 24) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            _width = width;
            _height = height;
            _depth = depth;
            _format = format;
        }

        public static RenderTexture active { get { return s_active; } set { s_active = value; } }

        public int depth { get { return _depth; } set { _depth = value; } }

        public RenderTextureFormat format { get { return _format; } set { _format = value; } }

        public bool Create() { _created = true; return true; }

        public void Release() { _created = false; }

        public bool IsCreated() { return _created; }

        public void DiscardContents() { }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D _texture;
        [SerializeField] private Rect _rect;
        [SerializeField] private Vector2 _pivot;
        [SerializeField] private float _pixelsPerUnit = 100f;

        private Sprite() { name = ""; }

        /// <summary>A sprite over the rectangle of the texture (pivot in 0..1 of the rectangle).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { _texture = texture, _rect = rect, _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), _pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }

        public Texture2D texture { get { return _texture; } }

        public Rect rect { get { return _rect; } }

        public Rect textureRect { get { return _rect; } }

        public Vector2 pivot { get { return _pivot; } }

        public float pixelsPerUnit { get { return _pixelsPerUnit; } }

        public Bounds bounds
        {
            get
            {
                Vector2 size = _rect.size / _pixelsPerUnit;
                Vector2 center = (_rect.size * 0.5f - _pivot) / _pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
    }
}
