using UnityEngine;

/// <summary>
/// Pooled marker placed where a skill's item will drop from orbit. It stays for the drop delay
/// plus lingerTime (the fall itself), its marker shrinking as the drop nears, then goes back to
/// the pool by deactivating itself.
/// </summary>
public class ItemBeacon : MonoBehaviour
{
    [Tooltip("Seconds the beacon stays after the delay, while the item falls")]
    public float lingerTime = 0.5f;
    [Tooltip("Optional child scaled from 1 down to 0.3 while waiting for the drop")]
    public Transform marker;

    private float _startTime;
    private float _delay;

    public void init(float delay)
    {
        _delay = Mathf.Max(0f, delay);
        _startTime = Time.time;
        gameObject.SetActive(true);
        if (marker != null)
        {
            marker.localScale = Vector3.one;
        }
    }

    void Update()
    {
        float elapsed = Time.time - _startTime;
        if (marker != null && _delay > 0f)
        {
            marker.localScale = Vector3.one * Mathf.Lerp(1f, 0.3f, Mathf.Clamp01(elapsed / _delay));
        }
        if (elapsed >= _delay + lingerTime)
        {
            gameObject.SetActive(false);
        }
    }
}
