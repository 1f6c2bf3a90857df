using UnityEngine;

/// <summary>
/// Destroys its object after DestroyDelay seconds. Children are first moved back under
/// TargetParent (when set), so pooled objects parented here survive the destruction.
/// </summary>
public class TimedDestroy : MonoBehaviour
{
    public float DestroyDelay = 5f;
    public GameObject TargetParent;

    private float _elapsed;

    void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed < DestroyDelay)
        {
            return;
        }

        if (TargetParent != null)
        {
            // Iterated backwards because each SetParent removes the child from this transform.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).SetParent(TargetParent.transform, true);
            }
        }
        Destroy(gameObject);
        enabled = false;
    }
}
