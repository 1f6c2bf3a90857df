using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the alpha of a UI object. The shown alpha is the original alpha times a multiplier
/// that eases toward TargetAlphaMultiplier, times Fade. Fade can be set directly or animated with
/// FadeIn/FadeOut. A CanvasGroup on the object is used when present, otherwise every Graphic
/// below it is tinted.
/// </summary>
public class AlphaAnimator : MonoBehaviour
{
    [Tooltip("Speed (per second) at which the multiplier follows TargetAlphaMultiplier")]
    public float Speed = 4f;

    private float _targetAlphaMultiplier = 1f;
    private float _currentMultiplier = 1f;
    private float _fade = 1f;
    private float _fadeFrom;
    private float _fadeTo = 1f;
    private float _fadeDuration;
    private float _fadeElapsed;

    private CanvasGroup _canvasGroup;
    private readonly List<Graphic> _graphics = new List<Graphic>();
    private readonly List<float> _baseAlphas = new List<float>();
    private bool _initialized;

    public float TargetAlphaMultiplier
    {
        get { return _targetAlphaMultiplier; }
        set { _targetAlphaMultiplier = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// Setting it stops a running FadeIn/FadeOut.
    /// </summary>
    public float Fade
    {
        get { return _fade; }
        set
        {
            _fade = Mathf.Clamp01(value);
            _fadeDuration = 0f;
            Apply();
        }
    }

    public void FadeIn(float duration)
    {
        StartFade(1f, duration);
    }

    public void FadeOut(float duration)
    {
        StartFade(0f, duration);
    }

    void Awake()
    {
        Initialize();
    }

    void Update()
    {
        // Unscaled, because the menu keeps animating while the game time is stopped.
        float dt = Time.unscaledDeltaTime;
        if (_fadeDuration > 0f)
        {
            _fadeElapsed += dt;
            float t = Mathf.Clamp01(_fadeElapsed / _fadeDuration);
            _fade = Mathf.Lerp(_fadeFrom, _fadeTo, t);
            if (t >= 1f)
            {
                _fadeDuration = 0f;
            }
        }

        float step = Speed * dt;
        if (Mathf.Abs(_targetAlphaMultiplier - _currentMultiplier) <= step)
        {
            _currentMultiplier = _targetAlphaMultiplier;
        }
        else
        {
            _currentMultiplier += Mathf.Sign(_targetAlphaMultiplier - _currentMultiplier) * step;
        }
        Apply();
    }

    private void StartFade(float target, float duration)
    {
        if (duration <= 0f)
        {
            Fade = target;
            return;
        }
        _fadeFrom = _fade;
        _fadeTo = target;
        _fadeDuration = duration;
        _fadeElapsed = 0f;
    }

    private void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
        {
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                _graphics.Add(graphic);
                _baseAlphas.Add(graphic.color.a);
            }
        }
    }

    private void Apply()
    {
        Initialize();
        float alpha = _currentMultiplier * _fade;
        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = alpha;
            return;
        }
        for (int i = 0; i < _graphics.Count; i++)
        {
            if (_graphics[i] == null)
            {
                continue;
            }
            Color c = _graphics[i].color;
            c.a = _baseAlphas[i] * alpha;
            _graphics[i].color = c;
        }
    }
}
