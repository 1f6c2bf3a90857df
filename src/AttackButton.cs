/*
 * Each frame, Update tests touches and then the mouse against the rectangle through contains to
 * decide whether the button is held, and it turns a change from not held to held into one click,
 * counted here and reported to GameData; isPressed and getClickCount expose that state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen attack button. It is held while a touch (or the left mouse button) stays inside its
/// rectangle and its Button is interactable; every new press counts as a click.
/// </summary>
public class AttackButton : MonoBehaviour
{
    [Tooltip("Camera rendering the UI canvas (found by the name UICamera when empty)")]
    public Camera uiCamera;

    private RectTransform _rectTransform;
    private Button _button;
    private bool _pressed;
    private int _clickCount;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _button = GetComponent<Button>();
        if (uiCamera == null)
        {
            GameObject cameraObject = GameObject.Find("UICamera");
            if (cameraObject != null)
            {
                uiCamera = cameraObject.GetComponent<Camera>();
            }
        }
    }

    void OnDisable()
    {
        // Clears the held state, so the first held frame after re-enabling counts as a new click.
        _pressed = false;
    }

    void Update()
    {
        bool held = false;
        // A missing Button counts as interactable, so the rectangle alone decides.
        if (_button == null || _button.interactable)
        {
            for (int i = 0; i < Input.touchCount && !held; i++)
            {
                Touch touch = Input.GetTouch(i);
                // Any touch phase except Ended or Canceled counts as a finger down; the loop stops
                // at the first touch inside.
                held = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && contains(touch.position);
            }
            if (!held && Input.GetMouseButton(0))
            {
                held = contains(Input.mousePosition);
            }
        }

        // Counts only the frame a press begins: a touch kept down for 30 frames adds one click.
        if (held && !_pressed)
        {
            _clickCount++;
            GameData.Instance.countAttackButtonUse();
        }
        _pressed = held;
        // While held, the pioneer's gun takes the closest enemy in range when it has no target.
        AttackHandler gun = held && LevelController.Instance != null ? LevelController.Instance.player.GetComponent<AttackHandler>() : null;
        if (gun != null && gun.getTarget() == null && gun.isTargetingAllowed())
        {
            gun.setClosestTarget();
        }
    }

    public bool isPressed()
    {
        return _pressed;
    }

    public int getClickCount()
    {
        return _clickCount;
    }

    private bool contains(Vector2 screenPosition)
    {
        if (_rectTransform == null)
        {
            return false;
        }
        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, screenPosition, uiCamera, out local))
        {
            return false;
        }
        Rect rect = _rectTransform.rect;
        // Measures from the rectangle's centre, so its pivot does not matter; width 200 centred at
        // 0 accepts x from -100 to 100.
        return Mathf.Abs(local.x - rect.center.x) <= rect.width * 0.5f
            && Mathf.Abs(local.y - rect.center.y) <= rect.height * 0.5f;
    }
}
