using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-level countdown shown above an owner (e.g. the player while frozen): the fill empties and
/// the text counts down the seconds left. Placed like HealthBarElement (anchored at the parent's
/// centre, offsetY above the owner). It hides when the time is up and destroys itself when the
/// owner is destroyed.
/// </summary>
public class DurationElement : MonoBehaviour
{
    public Image fill;
    public Text timeText;
    public float offsetY = 100f;

    private GameObject _owner;
    private bool _hasOwner;
    private float _duration = 1f;
    private float _startTime;
    private bool _counting;

    public void assignOwner(GameObject owner)
    {
        _owner = owner;
        _hasOwner = owner != null;
    }

    public void SetDuration(float duration)
    {
        _duration = Mathf.Max(0.01f, duration);
    }

    public void StartCounting()
    {
        refreshStartTimestamp();
    }

    /// <summary>
    /// Restarts the countdown from the full duration.
    /// </summary>
    public void refreshStartTimestamp()
    {
        _startTime = Time.time;
        _counting = true;
        gameObject.SetActive(true);
        LateUpdate();
    }

    void LateUpdate()
    {
        if (_hasOwner && _owner == null)
        {
            Destroy(gameObject);
            _hasOwner = false;
            return;
        }

        if (_counting)
        {
            float remaining = Mathf.Max(0f, _duration - (Time.time - _startTime));
            if (fill != null)
            {
                fill.fillAmount = remaining / _duration;
            }
            if (timeText != null)
            {
                timeText.text = Mathf.CeilToInt(remaining).ToString();
            }
            if (remaining <= 0f)
            {
                _counting = false;
                gameObject.SetActive(false);
                return;
            }
        }

        if (_hasOwner)
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            RectTransform parent = transform.parent as RectTransform;
            Camera cam = Camera.main;
            if (rectTransform != null && parent != null && cam != null)
            {
                Vector3 viewport = cam.WorldToViewportPoint(_owner.transform.position);
                rectTransform.anchoredPosition = new Vector2(
                    (viewport.x - 0.5f) * parent.rect.width,
                    (viewport.y - 0.5f) * parent.rect.height + offsetY);
            }
        }
    }
}
