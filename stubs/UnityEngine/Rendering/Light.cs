// Stand-in for Unity's TextMesh (not Unity): a data holder; nothing is drawn.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        [SerializeField] private string _text = "";

        public string text { get { return _text; } set { _text = value; } }
    }
}
