using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD arrow that circles the screen centre (where the camera keeps the player) and points at
/// its objective. Anchored at the parent's centre; its graphic hides while the objective is well
/// inside the screen.
/// </summary>
public class ObjectiveArrow : MonoBehaviour
{
    [Tooltip("Tinted with the objective colour (the Image on this object when empty)")]
    public Image arrowImage;
    [Tooltip("Distance from the screen centre, in canvas units")]
    public float radius = 200f;
    [Tooltip("Viewport margin inside which the objective counts as on screen")]
    public float onScreenMargin = 0.1f;

    private Transform _target;

    public void setTargetObjective(Transform target)
    {
        _target = target;
        LateUpdate();
    }

    public void SetColor(Color color)
    {
        if (arrowImage == null)
        {
            arrowImage = GetComponent<Image>();
        }
        if (arrowImage != null)
        {
            arrowImage.color = color;
        }
    }

    void LateUpdate()
    {
        Camera cam = Camera.main;
        if (_target == null || cam == null)
        {
            return;
        }

        Vector3 viewport = cam.WorldToViewportPoint(_target.position);
        Vector2 direction = new Vector2(viewport.x - 0.5f, viewport.y - 0.5f);
        // Behind the camera the projection is mirrored.
        if (viewport.z < 0f)
        {
            direction = direction * -1f;
        }
        bool onScreen = viewport.z > 0f
            && viewport.x > onScreenMargin && viewport.x < 1f - onScreenMargin
            && viewport.y > onScreenMargin && viewport.y < 1f - onScreenMargin;
        if (arrowImage != null)
        {
            arrowImage.enabled = !onScreen;
        }
        if (direction.sqrMagnitude < 0.000001f)
        {
            return;
        }

        direction = direction.normalized;
        RectTransform rectTransform = GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = direction * radius;
        }
        // The arrow graphic points up at rotation 0.
        float angle = (float)System.Math.Atan2(direction.y, direction.x) * 180f / Mathf.PI - 90f;
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }
}
