/*
 * Scrolls a ScrollRect downward each frame at scrollSpeed of its height per scaled second,
 * stopping short of the bottom, and jumps back to the top on re-enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectAutoScroll : MonoBehaviour
{
	private ScrollRect _scrollRect;

	[Tooltip("Fraction of whole rect per second")]
	public float scrollSpeed;

	void Start ()
	{
		_scrollRect = GetComponent<ScrollRect>();
	}

	void Update()
	{
		if (_scrollRect.verticalNormalizedPosition - scrollSpeed * Time.deltaTime > 0)
		{
			_scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
		}
	}

	void OnEnable()
	{
		// OnEnable runs before Start on first activation, so the reset applies only from the
		// second enable onward.
		if (_scrollRect)
		{
			_scrollRect.verticalNormalizedPosition = 1;
		}
	}
}
