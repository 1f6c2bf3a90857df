using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the warp passage between sectors on the galaxy map: the warp effect shows and the
/// optional flash fades in and out over Duration seconds (unscaled), then PostAnimationAction
/// runs once. Active is the scene's instance; one is created when the scene has none.
/// </summary>
public class GalaxyWarp : MonoBehaviour
{
    [Tooltip("Optional object shown while the warp plays (particles, tunnel...)")]
    public GameObject WarpEffect;
    [Tooltip("Optional full-screen flash faded in and out during the warp")]
    public CanvasGroup Flash;
    public float Duration = 1.5f;

    public Action PostAnimationAction;

    private static GalaxyWarp _active;
    private bool _playing;

    public static GalaxyWarp Active
    {
        get
        {
            if (_active == null)
            {
                _active = FindObjectOfType<GalaxyWarp>();
            }
            if (_active == null)
            {
                _active = new GameObject("GalaxyWarp").AddComponent<GalaxyWarp>();
            }
            return _active;
        }
    }

    void Awake()
    {
        _active = this;
        if (WarpEffect != null)
        {
            WarpEffect.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (_active == this)
        {
            _active = null;
        }
    }

    public void AnimationBegin()
    {
        if (_playing)
        {
            return;
        }
        _playing = true;
        StartCoroutine(playWarp());
    }

    private IEnumerator playWarp()
    {
        if (WarpEffect != null)
        {
            WarpEffect.SetActive(true);
        }
        float elapsed = 0f;
        while (elapsed < Duration)
        {
            elapsed += Time.unscaledDeltaTime;
            if (Flash != null)
            {
                // Rises to full at the middle of the warp and falls back by its end.
                Flash.alpha = 1f - Mathf.Abs(elapsed / Duration * 2f - 1f);
            }
            yield return null;
        }
        if (Flash != null)
        {
            Flash.alpha = 0f;
        }
        if (WarpEffect != null)
        {
            WarpEffect.SetActive(false);
        }
        _playing = false;

        Action action = PostAnimationAction;
        PostAnimationAction = null;
        if (action != null)
        {
            action();
        }
    }
}
