// Stand-in for Unity's Light and TextMesh (not Unity): data holders; nothing is lit or drawn.
namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        [SerializeField] private LightType _type = LightType.Point;
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private float _intensity = 1f;
        [SerializeField] private float _range = 10f;
        [SerializeField] private float _spotAngle = 30f;
        [SerializeField] private LightShadows _shadows;
        [SerializeField] private float _shadowStrength = 1f;
        [SerializeField] private int _cullingMask = -1;

        public LightType type { get { return _type; } set { _type = value; } }

        public Color color { get { return _color; } set { _color = value; } }

        public float intensity { get { return _intensity; } set { _intensity = value; } }

        public float range { get { return _range; } set { _range = value; } }

        public float spotAngle { get { return _spotAngle; } set { _spotAngle = value; } }

        public LightShadows shadows { get { return _shadows; } set { _shadows = value; } }

        public float shadowStrength { get { return _shadowStrength; } set { _shadowStrength = value; } }

        public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] private string _text = "";
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private int _fontSize;
        [SerializeField] private FontStyle _fontStyle;
        [SerializeField] private float _characterSize = 1f;
        [SerializeField] private TextAnchor _anchor;
        [SerializeField] private TextAlignment _alignment;
        [SerializeField] private Font _font;

        public string text { get { return _text; } set { _text = value; } }

        public Color color { get { return _color; } set { _color = value; } }

        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }

        public FontStyle fontStyle { get { return _fontStyle; } set { _fontStyle = value; } }

        public float characterSize { get { return _characterSize; } set { _characterSize = value; } }

        public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }

        public TextAlignment alignment { get { return _alignment; } set { _alignment = value; } }

        public Font font { get { return _font; } set { _font = value; } }
    }
}
