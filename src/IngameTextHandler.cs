using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating in-level text of a unit or objective (coin pickups, objective progress, robot
/// comments, tutorial hints). It writes into the wired UI Text when there is one, otherwise into
/// a TextMesh child created textOffset above the object that faces the main camera.
/// A duration of 0 keeps the text until it is hidden or replaced; an empty text hides it.
/// </summary>
public class IngameTextHandler : MonoBehaviour
{
    [Tooltip("Optional UI text to write into; a floating TextMesh is created when empty")]
    public Text uiText;
    [Tooltip("Seconds a text shown without a duration stays (0 = until hidden or replaced)")]
    public float defaultDuration;
    [Tooltip("Local position of the created floating text")]
    public Vector3 textOffset = new Vector3(0f, 3f, 0f);

    private TextMesh _textMesh;
    private string _text = string.Empty;
    private bool _visible;
    private float _hideTime = -1f;

    public void showText(string text)
    {
        showText(text, defaultDuration);
    }

    public void showText(string text, float duration)
    {
        if (string.IsNullOrEmpty(text))
        {
            hideText();
            return;
        }
        _text = text;
        _visible = true;
        _hideTime = duration > 0f ? Time.time + duration : -1f;
        refresh();
    }

    /// <summary>
    /// Replaces the text and keeps the current visibility and timeout.
    /// </summary>
    public void setText(string text)
    {
        setText(text, false);
    }

    /// <summary>
    /// Replaces the text; with show, a hidden text is shown again until hidden or replaced.
    /// </summary>
    public void setText(string text, bool show)
    {
        _text = text ?? string.Empty;
        if (show && !_visible)
        {
            _visible = true;
            _hideTime = -1f;
        }
        refresh();
    }

    public void hideText()
    {
        _visible = false;
        _hideTime = -1f;
        refresh();
    }

    void Update()
    {
        if (_visible && _hideTime >= 0f && Time.time >= _hideTime)
        {
            hideText();
        }
    }

    void LateUpdate()
    {
        if (_textMesh != null && _visible && Camera.main != null)
        {
            _textMesh.transform.rotation = Camera.main.transform.rotation;
        }
    }

    void OnDisable()
    {
        if (_visible)
        {
            hideText();
        }
    }

    private void refresh()
    {
        bool show = _visible && !string.IsNullOrEmpty(_text);
        if (uiText != null)
        {
            uiText.text = show ? _text : string.Empty;
            uiText.gameObject.SetActive(show);
            return;
        }

        if (_textMesh == null)
        {
            if (!show)
            {
                return;
            }
            GameObject textObject = new GameObject("IngameText");
            textObject.transform.SetParent(transform, false);
            textObject.transform.localPosition = textOffset;
            _textMesh = textObject.AddComponent<TextMesh>();
        }
        _textMesh.text = show ? _text : string.Empty;
        _textMesh.gameObject.SetActive(show);
    }
}
