using UnityEngine;

/// <summary>
/// Places the joystick at a new touch in the lower-left screen area and routes that one finger to
/// JoystickHandler until it ends or disappears.
/// </summary>
public class JoystickPlacer : MonoBehaviour
{
	private GameObject _joystick;
	private JoystickHandler _joystickHandler;

	private const int _maxTrackedTouches = 5;

	private TouchInfo _touchInfo;

	// Store the current touch` unique identifier
	private int _touchId;
	// Store the last touch position in case we lose track of it
	private Vector2 _lastTouchPosition;
	
	// Use this for initialization
	void Start () 
	{
		_joystick = GameObject.Find("Joystick");
		_joystickHandler = _joystick.GetComponent<JoystickHandler>();
		// set current touch ID to -1 to not track any touch on start
		_touchId = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Only the first five touches are considered; a tracked finger beyond that counts as lost.
		TouchInfo[] t = new TouchInfo[_maxTrackedTouches];
		int touchCount = 0;
		for(int i = 0; i < Input.touchCount && i < _maxTrackedTouches; i++)
		{
			Touch touch = Input.GetTouch(i);
			t[touchCount++] = new TouchInfo(touch.position, touch.fingerId, touch.phase);

			// Lifted finger means stop tracking this touch
			if(_touchId >= 0 && touch.fingerId == _touchId && touch.phase == TouchPhase.Ended)
			{
				OnPointerUp(_lastTouchPosition);
				_touchId = -1;
			}
		}
		
		// If platform doesn't support touch, spoof a touch on mouse down
		if(!Input.touchSupported)
		{
			if(Input.GetMouseButton(0))
			{
				t[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Moved);
				touchCount = 1;
			}
			if(Input.GetMouseButtonDown(0))
			{
				t[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Began);
				touchCount = 1;
			}
			if(Input.GetMouseButtonUp(0))
			{
				t[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Ended);
				touchCount = 1;
			}
		}
		
		// Follow touch if we're tracking it already
		if(_touchId >= 0)
		{
			// The tracked touch is cleared before the search so the previous frame's touch is
			// never reused.
			_touchInfo = null;
			for(int i = 0; i < touchCount; i++)
			{
				if(t[i].id == _touchId)
				{
					_touchInfo = t[i];
					break;
				}
			}
			if(_touchInfo != null)
			{
				_lastTouchPosition = _touchInfo.position;
				if(_touchInfo.phase == TouchPhase.Moved)
				{
					// Moved, update tap cursor position
					OnDrag(_touchInfo.position);
				}
				else if(_touchInfo.phase == TouchPhase.Ended)
				{
					// Lifted finger, stop tracking touch
					OnPointerUp(_touchInfo.position);
				}
			}
			else
			{
				// We lost track of our touch, maybe finger lifted. Use last touch position
				OnPointerUp(_lastTouchPosition); 
				_touchId = -1;
			}
		}
		
		// Didn't find any touch to track, look for new tap
		if(_touchId < 0)
		{
			// The loop keeps going after a match, so when several qualifying touches begin in one
			// frame the last one is tracked.
			for(int i = 0; i < touchCount; i++)
			{
				TouchInfo newTouch = t[i];
				
				// Only watch touches in left third and lower half of screen
				if(newTouch.position.x < Screen.width * 0.33f && newTouch.position.y < Screen.height * 0.5f && newTouch.phase == TouchPhase.Began)
				{
					// A new touch started, store it and start tracking
					_touchId = newTouch.id;
					OnPointerDown(newTouch.position);
				}
			}
		}
    }

	private void OnDrag(Vector2 pointerPosition)
    {
		// Don't need to check if the platform supports touch here because it requires direct access to this
		if (LevelController.Instance != null && !LevelController.Instance.gameRunning)
		{
			return;
		}

		_joystickHandler.OnDrag(pointerPosition);
    }

	private void OnPointerDown(Vector2 pointerPosition)
	{
		// Don't need to check if the platform supports touch here because it requires direct access to this
		if (LevelController.Instance != null && !LevelController.Instance.gameRunning)
		{
			return;
		}

		Camera uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
		Vector2 localPointerPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), pointerPosition, uiCamera, out localPointerPosition);

		RectTransform joystickRectTransform = _joystick.GetComponent<RectTransform>();
		joystickRectTransform.localPosition = localPointerPosition;

		// Ensure we don't go off the screen
		joystickRectTransform.anchoredPosition = new Vector2(Mathf.Clamp(joystickRectTransform.anchoredPosition.x, joystickRectTransform.sizeDelta.x * .5f, 9999f), 
															 Mathf.Clamp(joystickRectTransform.anchoredPosition.y, joystickRectTransform.sizeDelta.y * .5f, 9999f));

		// Make the joystick handler handle pointer down and give it appropriate values
		_joystickHandler.OnPointerDown(pointerPosition);
	}

	private void OnPointerUp(Vector2 pointerPosition)
	{
		// Don't need to check if the platform supports touch here because it requires direct access to this
		if (LevelController.Instance != null && !LevelController.Instance.gameRunning) // UI is not "in-game" now
		{
			return;
		}

		_joystickHandler.OnPointerUp(pointerPosition);
	}
}
