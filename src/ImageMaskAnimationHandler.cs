/*
 * Animates a UI image's fillAmount to reveal or hide a menu. Each public fade method sets the
 * starting fill, a direction flag and the fill origin. Update then steps the fill by fadeSpeed
 * every frame and writes it to the image. Both fade-outs deactivate this object once the fill
 * drops below zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ImageMaskAnimationHandler : MonoBehaviour
{
	public Image MaskImage;

	float fill = 1f;
	public float fadeSpeed = 0.025f;
	public float hidetime = 0.025f;

	bool FadeIn;
	bool FadeOut;
	bool InvertFadeIn;
	bool InvertFadeOut;

	public GameObject ObjectToHide;

	// Use this for initialization
	void Start()
	{
		MaskImage.fillAmount = fill;
	}

	// Update is called once per frame
	void Update()
	{
		if (FadeIn)
		{
			if (fill < 1)
			{
				// The step is per frame, not per second: with fadeSpeed 0.025 a fade from 0 to 1
				// takes about 40 frames.
				fill += fadeSpeed;
			}
			else
			{
				FadeIn = false;
			}
		}

		if (FadeOut)
		{
			// The fill must pass below zero before the object is deactivated, so one frame at or
			// just under zero is still drawn.
			if (fill < 0)
			{
				FadeOut = false;
				
				//pasar y desactivar el menu actual
				gameObject.SetActive(false);
				
			}
			else
			{
				fill -= fadeSpeed;
			}
		}

		if (InvertFadeIn)
		{
			if (fill < 1)
			{
				fill += fadeSpeed;
			}
			else
			{
				InvertFadeIn = false;
			}
		}
		
		if (InvertFadeOut)
		{
			if (fill < 0)
			{
				InvertFadeOut = false;
				
				//pasar y desactivar el menu actual
				this.gameObject.SetActive(false);
				
			}
			else
			{
				fill -= fadeSpeed;
			}
		}
		
		MaskImage.fillAmount = fill;
	}

	IEnumerator HideMenuObj(float time)
	{
		yield return new WaitForSeconds(time);
		if (ObjectToHide)
		{
			ObjectToHide.SetActive(false);
		}
	}

	public void hideMenu()
	{
		// The coroutine is started by name, so ObjectToHide is hidden hidetime seconds later if it
		// is still assigned.
		StartCoroutine("HideMenuObj", hidetime);
	}

	public void FadeMaskIn()
	{
		fill = 0f;
		FadeIn = true;
		FadeOut = false;
		
		MaskImage.fillOrigin = 1;
	}

	public void FadeMaskOut()
	{
		fill = 1f;
		FadeOut = true;
		FadeIn = false;
		
		MaskImage.fillOrigin = 0;
	}

	public void InvertFadeMaskIn()
	{
		fill = 0f;
		InvertFadeIn = true;
		InvertFadeOut = false;
		
		MaskImage.fillOrigin = 0;
	}
	
	public void InvertFadeMaskOut()
	{
		fill = 1f;
		InvertFadeOut = true;
		InvertFadeIn = false;
		
		MaskImage.fillOrigin = 1;
	}
}
