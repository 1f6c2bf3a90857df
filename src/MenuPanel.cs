/*
 * Slides and fades one UI panel in and out with iTween value tweens, whose callbacks write the
 * CanvasGroup alpha and the local X position. Show and ShowWithoutAnimation turn on the panel and
 * its companion objects. Hide turns the companions off at once, tweens the panel out, and then
 * starts a coroutine that turns the panel off after animTime. isShown stops repeated calls from
 * restarting the tweens. currentAnimationValue keeps the last alpha so that a new fade starts from
 * wherever the last one stopped.
 */
using UnityEngine;
using System.Collections;

public class MenuPanel : MonoBehaviour 
{
	public System.Collections.Generic.List<GameObject> ObjectsVisibleWithThisPanel;
	/// <summary>
	/// Slide distance in local units. With a resting X of 0, Show slides from -300 to 0 and Hide
	/// slides from the current X to 300.
	/// </summary>
	float animationXOffset = 300;
	float animTime = 0.15f;

	/// <summary>
	/// Kept so that a later Show or Hide can cancel a pending disable; otherwise an earlier Hide
	/// would switch off a panel that has just been shown again.
	/// </summary>
	Coroutine delayedDisableCoroutine;
		
	private CanvasGroup canvasGroup;
	float initialPositionX;
	RectTransform rectTransform;
	float currentAnimationValue;
	bool isShown;

	/// <summary>
	/// Needs a CanvasGroup and a RectTransform on the same object. Alpha starts at 0, so the panel
	/// stays invisible until it is shown.
	/// </summary>
	virtual protected void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0;

		rectTransform = GetComponent<RectTransform>();
		// Only X is recorded as the resting position; updatePositionValue and the disable
		// coroutine write 0 for Y and Z.
		initialPositionX = rectTransform.localPosition.x;

	}

	public void Show()
	{
		if(isShown == false)
		{
			if(delayedDisableCoroutine != null) StopCoroutine(delayedDisableCoroutine);

			for (int i = 0; i < ObjectsVisibleWithThisPanel.Count; i++) 
			{
				ObjectsVisibleWithThisPanel[i].SetActive(true);
			}

			gameObject.SetActive(true);

			// Cancels any running fade or slide on this object so that the new tweens do not fight
			// an unfinished Hide.
			iTween.Stop(gameObject);
			// The fade starts from the last alpha written, so showing halfway through a hide
			// continues from that partial alpha instead of jumping to 0.
			iTween.ValueTo(gameObject, iTween.Hash("from", currentAnimationValue, "to", 1f, "time", animTime, "onupdate", "updateAlphaValue"));
			iTween.ValueTo(gameObject, iTween.Hash("from", initialPositionX - animationXOffset, "to", initialPositionX, "time", animTime, "easeType", iTween.EaseType.easeOutCubic, "onupdate", "updatePositionValue"));
			isShown = true;
		}
	}

	public void ShowWithoutAnimation()
	{
		if (isShown == false)
		{
			if (delayedDisableCoroutine != null) StopCoroutine(delayedDisableCoroutine);

			for (int i = 0; i < ObjectsVisibleWithThisPanel.Count; i++)
			{
				ObjectsVisibleWithThisPanel[i].SetActive(true);
			}

			gameObject.SetActive(true);

			iTween.Stop(gameObject);
			isShown = true;
			canvasGroup.alpha = 1;
		}
	}

	public void Hide()
	{
		if(isShown)
		{
			if(delayedDisableCoroutine != null) StopCoroutine(delayedDisableCoroutine);

			for (int i = 0; i < ObjectsVisibleWithThisPanel.Count; i++) 
			{
				ObjectsVisibleWithThisPanel[i].SetActive(false);
			}

			iTween.Stop(gameObject);
			// The fade-out takes half the time (0.075 s) while the slide takes the full 0.15 s, so
			// the panel is invisible before it finishes moving.
			iTween.ValueTo(gameObject, iTween.Hash("from", currentAnimationValue, "to", 0f, "time", animTime * 0.5f, "easeType", iTween.EaseType.easeOutCubic, "onupdate", "updateAlphaValue"));
			iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.localPosition.x, "to", initialPositionX + animationXOffset, "time", animTime, "onupdate", "updatePositionValue"));
			isShown = false;
			// Waits the full slide time before deactivating; this coroutine is what Show and Hide
			// stop.
			delayedDisableCoroutine = StartCoroutine(delayedObjectDisable(animTime));
		}
	}

	void updateAlphaValue(float value)
	{
		canvasGroup.alpha = value;
		currentAnimationValue = value;
	}

	void updatePositionValue(float value)
	{
		rectTransform.localPosition = new Vector3(value, 0 , 0);
	}

	IEnumerator delayedObjectDisable(float time)
	{
		yield return new WaitForSeconds(time);
		// Puts the panel back at its resting X so that the next Show begins from a known place.
		gameObject.transform.localPosition = new Vector3(initialPositionX, 0, 0);
		gameObject.SetActive(false);
	}
}
