using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the Text on its object one letter at a time. A new text comes through setText or by
/// assigning the Text directly (the change is noticed on the next frame). onCompletionEnded runs
/// once each time a non-empty text has been fully written.
/// </summary>
[RequireComponent(typeof(Text))]
public class Typewriter : MonoBehaviour
{
    [Tooltip("Letters written per second (unscaled time)")]
    public float lettersPerSecond = 40f;
    public Action onCompletionEnded;

    private Text _label;
    private string _fullText = string.Empty;
    private string _shownText = string.Empty;
    private float _letters;
    private bool _typing;

    public void setText(string text)
    {
        ensureLabel();
        _fullText = text ?? string.Empty;
        _letters = 0f;
        _typing = _fullText.Length > 0;
        show(string.Empty);
    }

    void Awake()
    {
        ensureLabel();
        // Text already in the label when the object wakes is typed in as well.
        if (_label != null && !string.IsNullOrEmpty(_label.text) && !_typing)
        {
            setText(_label.text);
        }
    }

    void Update()
    {
        if (_label == null)
        {
            return;
        }
        // Someone assigned the Text directly: type that text instead.
        if (_label.text != _shownText)
        {
            setText(_label.text);
        }
        if (!_typing)
        {
            return;
        }

        _letters += Mathf.Max(1f, lettersPerSecond) * Time.unscaledDeltaTime;
        int count = Mathf.Min(_fullText.Length, Mathf.FloorToInt(_letters));
        show(_fullText.Substring(0, count));
        if (count >= _fullText.Length)
        {
            _typing = false;
            if (onCompletionEnded != null)
            {
                onCompletionEnded();
            }
        }
    }

    private void ensureLabel()
    {
        if (_label == null)
        {
            _label = GetComponent<Text>();
        }
    }

    private void show(string text)
    {
        _shownText = text;
        if (_label != null)
        {
            _label.text = text;
        }
    }
}
