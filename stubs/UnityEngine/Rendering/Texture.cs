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

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        [SerializeField] internal int _width;
        [SerializeField] internal int _height;
        [SerializeField] private TextureWrapMode _wrapMode = TextureWrapMode.Repeat;

        protected Texture() { name = ""; }

        public virtual int width { get { return _width; } set { _width = value; } }

        public virtual int height { get { return _height; } set { _height = value; } }

        public TextureWrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }
    }

    public class Texture2D : Texture
    {
        private static Texture2D s_white;

        [SerializeField] private Color[] _pixels;
        [SerializeField] private TextureFormat _format;

        internal Texture2D() : this(2, 2) { }

        /// <summary>A texture of the size; its pixels start clear.</summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap argument is ignored: this stub keeps one level of pixels, where Unity builds
        /// a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _width = Mathf.Max(1, width);
            _height = Mathf.Max(1, height);
            _format = format;
            _pixels = new Color[_width * _height];
        }

        public static Texture2D whiteTexture { get { return s_white ?? (s_white = Filled(Color.white, "UnityWhite")); } }

        private static Texture2D Filled(Color c, string name)
        {
            var t = new Texture2D(4, 4) { name = name };
            for (int i = 0; i < t._pixels.Length; i++) t._pixels[i] = c;
            return t;
        }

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
    }

    public class RenderTexture : Texture
    {
        [SerializeField] private int _depth;
        [SerializeField] private RenderTextureFormat _format;

        internal RenderTexture() : this(256, 256, 24) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            _width = width;
            _height = height;
            _depth = depth;
            _format = format;
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Rect _rect;

        private Sprite() { name = ""; }

        public Rect rect { get { return _rect; } }
    }
}
