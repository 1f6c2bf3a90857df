using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Browses a row of elements left and right: one element at a time is active, a horizontal
/// swipe over the browser or a click on an element's Button activates another browsable one,
/// and Content (when wired) scrolls so the active element sits in the middle.
/// OnActivateElement receives the element's index (-1 for none) and its custom tag.
/// </summary>
public class HorizontalBrowser : MonoBehaviour, IDragHandler, IEndDragHandler
{
    [Tooltip("Optional row to scroll so the active element is centred")]
    public RectTransform Content;
    [Tooltip("Horizontal drag distance (pixels) that counts as a swipe")]
    public float SwipeThreshold = 50f;
    public float ScrollSpeed = 10f;

    public Action<int, string> OnActivateElement;

    private IBrowsableElement[] _elements = new IBrowsableElement[0];
    private IBrowsableElement _active;
    private float _dragDistance;

    public void SetBrowsableElements(IBrowsableElement[] elements)
    {
        _elements = elements ?? new IBrowsableElement[0];
        _active = null;
        foreach (IBrowsableElement element in _elements)
        {
            MonoBehaviour behaviour = element as MonoBehaviour;
            Button button = behaviour != null ? behaviour.GetComponent<Button>() : null;
            if (button != null)
            {
                IBrowsableElement captured = element;
                button.onClick.AddListener(() => ActivateElement(captured));
            }
        }
    }

    /// <summary>
    /// Activates the element (null for none) and reports it; a non-browsable element is ignored.
    /// </summary>
    public void ActivateElement(IBrowsableElement element)
    {
        if (element != null && !element.IsBrowsable())
        {
            return;
        }
        if (_active != null && _active != element)
        {
            setActive(_active, false);
        }
        _active = element;
        int index = element == null ? -1 : Array.IndexOf(_elements, element);
        if (element != null)
        {
            setActive(element, true);
        }
        if (OnActivateElement != null)
        {
            OnActivateElement(index, element != null ? element.CustomTag : null);
        }
    }

    public void Clear()
    {
        _elements = new IBrowsableElement[0];
        _active = null;
        _dragDistance = 0f;
    }

    public void OnDrag(PointerEventData eventData)
    {
        _dragDistance += eventData.delta.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float distance = _dragDistance;
        _dragDistance = 0f;
        if (Mathf.Abs(distance) >= SwipeThreshold)
        {
            // Swiping left moves on to the next element.
            step(distance < 0f ? 1 : -1);
        }
    }

    void Update()
    {
        MonoBehaviour active = _active as MonoBehaviour;
        if (Content == null || active == null)
        {
            return;
        }
        RectTransform elementRect = active.GetComponent<RectTransform>();
        if (elementRect == null)
        {
            return;
        }
        Vector2 position = Content.anchoredPosition;
        position.x = Mathf.Lerp(position.x, -elementRect.anchoredPosition.x, Mathf.Clamp01(ScrollSpeed * Time.unscaledDeltaTime));
        Content.anchoredPosition = position;
    }

    private void step(int direction)
    {
        int index = _active == null ? -1 : Array.IndexOf(_elements, _active);
        for (int i = index + direction; i >= 0 && i < _elements.Length; i += direction)
        {
            if (_elements[i].IsBrowsable())
            {
                ActivateElement(_elements[i]);
                return;
            }
        }
    }

    /// <summary>
    /// Activation is not part of IBrowsableElement; the progress indicator elements have it.
    /// </summary>
    private static void setActive(IBrowsableElement element, bool active)
    {
        ProgressIndicatorElement indicatorElement = element as ProgressIndicatorElement;
        if (indicatorElement != null)
        {
            indicatorElement.SetActive(active);
        }
    }
}
