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

        public static Material defaultGraphicMaterial { get { return s_defaultMaterial ?? (s_defaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); } }

        public virtual Color color { get { return _color; } set { _color = value; } }

        public virtual Material material { get { return _material != null ? _material : defaultMaterial; } set { _material = value; } }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public RectTransform rectTransform { get { return transform as RectTransform ?? GetComponent<RectTransform>(); } }

        public virtual void SetNativeSize() { }

        /// <summary>Tweens are not run: the alpha is set at once.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Here the alpha is written into color itself; Unity's CrossFadeAlpha fades the
            // CanvasRenderer's alpha over the duration and leaves color unchanged.
            Color c = _color;
            c.a = alpha;
            color = c;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";
        [SerializeField] private int _fontSize = 14;

        /// <summary>The text; null is kept as "".</summary>
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }

        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;
        [SerializeField] private int _fillOrigin;
        private Sprite _overrideSprite;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }

        public Sprite overrideSprite { get { return _overrideSprite != null ? _overrideSprite : _sprite; } set { _overrideSprite = value; } }

        /// <summary>Fill fraction, kept within 0..1.</summary>
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

        public int fillOrigin { get { return _fillOrigin; } set { _fillOrigin = value; } }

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

        public Texture texture { get { return _texture; } set { _texture = value; } }
    }
}
