// Stand-in for Unity's UnityEngine.UI Graphic, MaskableGraphic, Text, Image and RawImage (not Unity): data holders; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_defaultMaterial;

        [SerializeField] private Color _color = Color.white;
        [SerializeField] private Material _material;
        [SerializeField] private bool _raycastTarget = true;

        public static Material defaultGraphicMaterial { get { return s_defaultMaterial ?? (s_defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); } }

        public virtual Color color { get { return _color; } set { _color = value; } }

        public virtual Material material { get { return _material != null ? _material : defaultMaterial; } set { _material = value; } }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Material materialForRendering { get { return material; } }

        public virtual Texture mainTexture { get { return Texture2D.whiteTexture; } }

        public virtual bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform ?? GetComponent<RectTransform>(); } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public int depth { get { return -1; } }

        public virtual void SetAllDirty() { }

        public virtual void SetLayoutDirty() { }

        public virtual void SetVerticesDirty() { }

        public virtual void SetMaterialDirty() { }

        public virtual void SetNativeSize() { }

        /// <summary>Tweens are not run: the alpha is set at once.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = _color;
            c.a = alpha;
            color = c;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color c = targetColor;
            if (!useAlpha) c.a = _color.a;
            color = c;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool _maskable = true;

        public bool maskable { get { return _maskable; } set { _maskable = value; } }
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private Font _font;
        [SerializeField] private int _fontSize = 14;
        [SerializeField] private FontStyle _fontStyle;
        [SerializeField] private TextAnchor _alignment;
        [SerializeField] private bool _supportRichText = true;
        [SerializeField] private bool _resizeTextForBestFit;
        [SerializeField] private int _resizeTextMinSize = 10;
        [SerializeField] private int _resizeTextMaxSize = 40;
        [SerializeField] private float _lineSpacing = 1f;
        [SerializeField] private HorizontalWrapMode _horizontalOverflow;
        [SerializeField] private VerticalWrapMode _verticalOverflow;

        /// <summary>The text; null is kept as "".</summary>
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }

        public Font font { get { return _font; } set { _font = value; } }

        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }

        public FontStyle fontStyle { get { return _fontStyle; } set { _fontStyle = value; } }

        public TextAnchor alignment { get { return _alignment; } set { _alignment = value; } }

        public bool supportRichText { get { return _supportRichText; } set { _supportRichText = value; } }

        public bool resizeTextForBestFit { get { return _resizeTextForBestFit; } set { _resizeTextForBestFit = value; } }

        public int resizeTextMinSize { get { return _resizeTextMinSize; } set { _resizeTextMinSize = value; } }

        public int resizeTextMaxSize { get { return _resizeTextMaxSize; } set { _resizeTextMaxSize = value; } }

        public float lineSpacing { get { return _lineSpacing; } set { _lineSpacing = value; } }

        public HorizontalWrapMode horizontalOverflow { get { return _horizontalOverflow; } set { _horizontalOverflow = value; } }

        public VerticalWrapMode verticalOverflow { get { return _verticalOverflow; } set { _verticalOverflow = value; } }

        /// <summary>An estimate: half the font size a character, on the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in _text.Split('\n')) longest = Mathf.Max(longest, line.Length);
                return longest * _fontSize * 0.5f;
            }
        }

        public float preferredHeight { get { return _text.Split('\n').Length * _fontSize * _lineSpacing; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        public enum OriginHorizontal
        {
            Left = 0,
            Right = 1
        }

        public enum OriginVertical
        {
            Bottom = 0,
            Top = 1
        }

        [SerializeField] private Sprite _sprite;
        [SerializeField] private Type _type;
        [SerializeField] private FillMethod _fillMethod = FillMethod.Radial360;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private int _fillOrigin;
        [SerializeField] private bool _fillClockwise = true;
        [SerializeField] private bool _fillCenter = true;
        [SerializeField] private bool _preserveAspect;
        private Sprite _overrideSprite;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        public Sprite overrideSprite { get { return _overrideSprite != null ? _overrideSprite : _sprite; } set { _overrideSprite = value; } }

        public Type type { get { return _type; } set { _type = value; } }

        public FillMethod fillMethod { get { return _fillMethod; } set { _fillMethod = value; } }

        /// <summary>Fill fraction, kept within 0..1.</summary>
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

        public int fillOrigin { get { return _fillOrigin; } set { _fillOrigin = value; } }

        public bool fillClockwise { get { return _fillClockwise; } set { _fillClockwise = value; } }

        public bool fillCenter { get { return _fillCenter; } set { _fillCenter = value; } }

        public bool preserveAspect { get { return _preserveAspect; } set { _preserveAspect = value; } }

        public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null && s.texture != null ? s.texture : base.mainTexture; } }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = s.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture _texture;
        [SerializeField] private Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return _texture; } set { _texture = value; } }

        public Rect uvRect { get { return _uvRect; } set { _uvRect = value; } }

        public override Texture mainTexture { get { return _texture != null ? _texture : base.mainTexture; } }

        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (_texture == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(_texture.width * _uvRect.width, _texture.height * _uvRect.height);
        }
    }
}
