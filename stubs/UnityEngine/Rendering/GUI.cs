// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle), TextAnchor and FontStyle (not Unity): calls draw nothing.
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

    public class GUIStyle
    {
        public GUIStyle() { }

        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }
    }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture image) { }

        /// <summary>
        /// Empty body that ignores the style; Unity draws the label, and only from inside OnGUI.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
