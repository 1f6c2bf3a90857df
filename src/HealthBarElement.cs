using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-level UI bar (health, reload, timer) that follows its owner on screen. LevelController
/// clones it from a template under the same parent; the element is anchored at the parent's
/// centre and placed offsetY canvas units above the owner's projected position. It destroys
/// itself when its owner is destroyed.
/// </summary>
public class HealthBarElement : MonoBehaviour
{
    public GameObject healthBase;
    public Image healthFill;
    public GameObject reloadBase;
    public Image reloadFill;
    public Image timerFill;
    public float offsetY;

    private GameObject _owner;
    private bool _hasOwner;

    public void assignOwner(GameObject owner)
    {
        _owner = owner;
        _hasOwner = owner != null;
        gameObject.SetActive(true);
        LateUpdate();
    }

    void LateUpdate()
    {
        if (!_hasOwner)
        {
            return;
        }
        if (_owner == null)
        {
            Destroy(gameObject);
            _hasOwner = false;
            return;
        }

        RectTransform rectTransform = GetComponent<RectTransform>();
        RectTransform parent = transform.parent as RectTransform;
        Camera cam = Camera.main;
        if (rectTransform == null || parent == null || cam == null)
        {
            return;
        }
        Vector3 viewport = cam.WorldToViewportPoint(_owner.transform.position);
        rectTransform.anchoredPosition = new Vector2(
            (viewport.x - 0.5f) * parent.rect.width,
            (viewport.y - 0.5f) * parent.rect.height + offsetY);
    }
}
