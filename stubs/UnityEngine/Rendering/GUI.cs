// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, GUIContent), Font, TextAnchor and FontStyle (not Unity): calls draw nothing.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2
    }

    public sealed class Font : Object
    {
        public Font() { name = ""; }

        public Font(string name) { this.name = name; }

        public int fontSize { get { return 0; } }

        public bool dynamic { get { return true; } }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;

        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            alignment = other.alignment;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            font = other.font;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal.textColor = other.normal.textColor;
        }

        public static GUIStyle none { get { return new GUIStyle(); } }

        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public Font font { get; set; }

        public bool wordWrap { get; set; }

        public bool richText { get; set; } = true;

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public string name { get; set; } = "";
    }

    public class GUIContent
    {
        public GUIContent() { }

        public GUIContent(string text) { this.text = text; }

        public GUIContent(Texture image) { this.image = image; }

        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }

        public static GUIContent none { get { return new GUIContent(""); } }

        public string text { get; set; } = "";

        public Texture image { get; set; }

        public string tooltip { get; set; } = "";
    }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static Color backgroundColor { get; set; } = Color.white;

        public static Color contentColor { get; set; } = Color.white;

        public static bool enabled { get; set; } = true;

        public static bool changed { get; set; }

        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image) { }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }

        public static void Label(Rect position, string text) { }

        public static void Label(Rect position, string text, GUIStyle style) { }

        public static void Label(Rect position, GUIContent content) { }

        public static void Label(Rect position, GUIContent content, GUIStyle style) { }

        public static void Box(Rect position, string text) { }

        public static bool Button(Rect position, string text) { return false; }

        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
    }
}
