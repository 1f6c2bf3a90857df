using UnityEngine;
using UnityEngine.UI;

public class JoystickHandler : MonoBehaviour
{
	/// <summary>
	/// Normalized to unit length when past the dead zone, otherwise zero.
	/// </summary>
	public Vector2 stickDirection; // stores the direction (-1f to 1f) that the joystick is moved

	private Image _joystickImage;
	private Image _joystickInnerCircle;

	// Use this for initialization
	void Start()
	{
		_joystickImage = GetComponent<Image>();
		_joystickInnerCircle = transform.GetChild(0).GetComponent<Image>();
		stickDirection = Vector2.zero;
	}

	// Update is called once per frame
	void Update()
	{

	}

	private void setAlpha(float alpha)
    {
		_joystickImage.color = new Color(1f, 1f, 1f, alpha);
		_joystickInnerCircle.color = new Color(1f, 1f, 1f, alpha);
    }

	private float getAlpha()
    {
		return _joystickImage.color.a;
    }

	private void setAlphaTween(float alpha, float time)
	{
		// The alpha is nudged before the tween starts so the start value differs from the current
		// alpha. The green and blue channels are passed swapped, which has no effect while both
		// are 1.
		_joystickImage.color = new Color(_joystickImage.color.r, _joystickImage.color.b, _joystickImage.color.g, getAlpha() + 0.001f); // stupid trick to make this work!
		// Stops any running fade so two tweens never fight over the alpha.
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash(
            "from", getAlpha(),
            "to", alpha,
            "time", time,
            "onupdate", "setAlpha"
           ));
	}

	public void OnDrag(Vector2 pointerPosition)
	{
		// Step 1: Get local cursor position
		Camera uiCamera = GameObject.Find("UICamera").GetComponent<Camera>(); // NOTE: instead of sending cursor postion, we could send this camera (reference) from Aoi class
		Vector2 localPointerPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_joystickImage.rectTransform, pointerPosition, uiCamera, out localPointerPosition);

		// Step 2: Normalize the values
		stickDirection.x = (_joystickImage.rectTransform.pivot.x == 1f) ? localPointerPosition.x * 2 + 1 : localPointerPosition.x * 2 - 1;
		stickDirection.y = (_joystickImage.rectTransform.pivot.y == 1f) ? localPointerPosition.y * 2 + 1 : localPointerPosition.y * 2 - 1;

		// Step 3: Clamp the values and update the joystick's position
		if (stickDirection.sqrMagnitude > Mathf.Pow(20, 2)) // 20 is the minimum threshold value in which Aoi will start moving (to protect from when the player touches random points and still moves because of a big value)
		{
			// JOYSTIK LIMIT (So you can't go past a certain point)
			float joystickLimit = Mathf.Clamp(0.4f * (stickDirection.magnitude / _joystickImage.rectTransform.sizeDelta.x), 0f, 0.4f);
			stickDirection.Normalize(); // so we don't get any unexpcted results
			_joystickInnerCircle.rectTransform.anchoredPosition = new Vector2(stickDirection.x * _joystickImage.rectTransform.sizeDelta.x, stickDirection.y * _joystickImage.rectTransform.sizeDelta.y) * joystickLimit;
		}
		else
		{
			stickDirection = Vector2.zero;
		}

		// Fade in joystick image if it's transparent
		if (getAlpha() == 0f)
		{
			setAlphaTween(1f, .5f);
        }
	}

    public void OnPointerDown(Vector2 pointerPosition)
    {
		// Run a pointer drag (after getting local position)
		OnDrag(pointerPosition);

		// Finally, Fade in joystick image if it's transparent
		if (getAlpha() < 1f)
		{
			setAlphaTween(1f, .5f);
        }
	}

	public void OnPointerUp(Vector2 pointerPosition)
    {
		stickDirection = Vector2.zero; // to make aoi stop when the players letf's go of the joystick
		_joystickInnerCircle.rectTransform.anchoredPosition = Vector2.zero;

		// Fade out joystick image (if it's not completely transparent)
		if (getAlpha() > 0f && GameData.Instance.tutorialFirstGameplayCompleted)
		{
			setAlphaTween(0f, 1f);
		}
	}
}
