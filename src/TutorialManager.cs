using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared pieces of the menu tutorials: the dimming background (clicks on it raise
/// onFadeClicked), the pointing hand, the hint box with its arrow, and highlighting, which lifts
/// UI elements above the background until RemoveAllUIElementsFromHightlight puts them back.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Full-screen dimming image; a Button on it reports clicks through onFadeClicked")]
    public Image BackgroundFade;
    public TutorialHandHandler TutorialHandHandler;
    [Tooltip("Hint box placed next to the highlighted element")]
    public RectTransform TutorialHint;
    public Text HintText;
    public Image UpperHintArrow;
    [Tooltip("Parent drawn above BackgroundFade for highlighted elements (BackgroundFade's parent when empty)")]
    public Transform HighlightLayer;

    [Header("Fade")]
    public float FadeAlpha = 0.75f;
    public float FadeTime = 0.3f;

    public event Action onFadeClicked;

    private static TutorialManager _instance;
    private readonly List<HighlightedElement> _highlighted = new List<HighlightedElement>();
    private Coroutine _fadeCoroutine;

    private struct HighlightedElement
    {
        public Transform Element;
        public Transform Parent;
        public int SiblingIndex;
    }

    public static TutorialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TutorialManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        Button fadeButton = BackgroundFade != null ? BackgroundFade.GetComponent<Button>() : null;
        if (fadeButton != null)
        {
            fadeButton.onClick.AddListener(() =>
            {
                if (onFadeClicked != null)
                {
                    onFadeClicked();
                }
            });
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void FadeBackgroundIn()
    {
        startFade(fadeBackground(FadeAlpha));
    }

    public void FadeBackgroundOut()
    {
        startFade(fadeBackground(0f));
    }

    /// <summary>
    /// Clears the dim and brings it back, marking a new tutorial step.
    /// </summary>
    public void FadeBackgroundOutIn()
    {
        startFade(fadeBackgroundOutIn());
    }

    /// <summary>
    /// Lifts the element above the dimming background, keeping its place on screen.
    /// </summary>
    public void HighlightUIElement(GameObject element)
    {
        Transform layer = HighlightLayer != null ? HighlightLayer : (BackgroundFade != null ? BackgroundFade.transform.parent : null);
        if (element == null || layer == null || element.transform.parent == layer)
        {
            return;
        }
        HighlightedElement entry = new HighlightedElement();
        entry.Element = element.transform;
        entry.Parent = element.transform.parent;
        entry.SiblingIndex = element.transform.GetSiblingIndex();
        _highlighted.Add(entry);

        element.transform.SetParent(layer, true);
        element.transform.SetSiblingIndex(layer.childCount - 1);
    }

    /// <summary>
    /// Puts every highlighted element back where it was, last highlighted first.
    /// </summary>
    public void RemoveAllUIElementsFromHightlight()
    {
        for (int i = _highlighted.Count - 1; i >= 0; i--)
        {
            HighlightedElement entry = _highlighted[i];
            if (entry.Element == null || entry.Parent == null)
            {
                continue;
            }
            entry.Element.SetParent(entry.Parent, true);
            entry.Element.SetSiblingIndex(Mathf.Min(entry.SiblingIndex, entry.Parent.childCount - 1));
        }
        _highlighted.Clear();
    }

    public void SetHintText(string text)
    {
        if (HintText != null)
        {
            HintText.text = text;
        }
    }

    /// <summary>
    /// Points the hand at a UI element (or at a world object without a RectTransform).
    /// </summary>
    public void SetTutorialHand(GameObject target)
    {
        if (TutorialHandHandler == null || target == null)
        {
            return;
        }
        if (target.GetComponent<RectTransform>() != null)
        {
            TutorialHandHandler.setUIPosition(target, false);
        }
        else
        {
            TutorialHandHandler.setWorldPosition(target.transform.position);
        }
    }

    /// <summary>
    /// Places the hint at the target's centre plus relativeOffset times the target's size, e.g.
    /// (0, -1.5) puts it one and a half heights below.
    /// </summary>
    public void SetTutorialHintRelativePosition(RectTransform target, Vector2 relativeOffset)
    {
        if (TutorialHint == null || target == null)
        {
            return;
        }
        Rect rect = target.rect;
        Vector2 local = rect.center + new Vector2(rect.width * relativeOffset.x, rect.height * relativeOffset.y);
        TutorialHint.position = target.TransformPoint(local);
    }

    /// <summary>
    /// Fades the object in (through a CanvasGroup, added when missing) over duration seconds.
    /// </summary>
    public static IEnumerator FadeIn(GameObject obj, float duration)
    {
        CanvasGroup group = canvasGroupOf(obj);
        yield return fadeGroup(group, 0f, 1f, duration);
    }

    /// <summary>
    /// Waits delay seconds, fades the object out over duration seconds, then deactivates it with
    /// its alpha restored.
    /// </summary>
    public static IEnumerator DelayedFadeOut(GameObject obj, float duration, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        if (obj == null)
        {
            yield break;
        }
        CanvasGroup group = canvasGroupOf(obj);
        yield return fadeGroup(group, group.alpha, 0f, duration);
        obj.SetActive(false);
        group.alpha = 1f;
    }

    private static CanvasGroup canvasGroupOf(GameObject obj)
    {
        CanvasGroup group = obj.GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = obj.AddComponent<CanvasGroup>();
        }
        return group;
    }

    private static IEnumerator fadeGroup(CanvasGroup group, float from, float to, float duration)
    {
        float elapsed = 0f;
        while (group != null && elapsed < duration)
        {
            elapsed += Time.unscaledDeltaTime;
            group.alpha = Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration));
            yield return null;
        }
        if (group != null)
        {
            group.alpha = to;
        }
    }

    private void startFade(IEnumerator fade)
    {
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
        }
        _fadeCoroutine = StartCoroutine(fade);
    }

    private IEnumerator fadeBackgroundOutIn()
    {
        yield return fadeBackground(0f);
        yield return fadeBackground(FadeAlpha);
    }

    private IEnumerator fadeBackground(float target)
    {
        if (BackgroundFade == null)
        {
            yield break;
        }
        float from = BackgroundFade.color.a;
        float duration = FadeTime;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.unscaledDeltaTime;
            setBackgroundAlpha(Mathf.Lerp(from, target, Mathf.Clamp01(elapsed / duration)));
            yield return null;
        }
        setBackgroundAlpha(target);
    }

    private void setBackgroundAlpha(float alpha)
    {
        Color color = BackgroundFade.color;
        color.a = alpha;
        BackgroundFade.color = color;
    }
}
