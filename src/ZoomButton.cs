/*
 * Shows or hides a zoom button and its lock overlay through their AlphaAnimator components, always
 * in opposite directions. Enabling targets full alpha for the button and zero for the lock and
 * enables the Button; disabling does the reverse. OnViewChange fades both in, OnViewFocused fades
 * both out and SetAlpha sets both, each only on an animator that is present and enabled. Lock must
 * be assigned, since every method reads its components.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomButton : MonoBehaviour {
	
	public Button ButtonObject;
	public Image Lock;

	public void OnEnable () {
		AlphaAnimator alphaAnim = GetComponent<AlphaAnimator>();
		if(alphaAnim != null) {
			alphaAnim.TargetAlphaMultiplier = 1.0f;
		}
		alphaAnim = Lock.GetComponent<AlphaAnimator>();
		if(alphaAnim != null) {
			alphaAnim.TargetAlphaMultiplier = 0.0f;
		}
		ButtonObject.enabled = true;
	}

	public void OnDisable () {
		AlphaAnimator alphaAnim = GetComponent<AlphaAnimator>();
		if(alphaAnim != null) {
			alphaAnim.TargetAlphaMultiplier = 0.0f;
		}
		alphaAnim = Lock.GetComponent<AlphaAnimator>();
		if(alphaAnim != null) {
			alphaAnim.TargetAlphaMultiplier = 1.0f;
		}
		ButtonObject.enabled = false;
	}

	public void OnViewChange () {
		AlphaAnimator alphaAnim = GetComponent<AlphaAnimator>();
		// The enabled check lets a disabled animator keep its current alpha during view changes.
		if(alphaAnim != null && alphaAnim.enabled){
			alphaAnim.FadeIn(0.1f);
		}
		alphaAnim = Lock.GetComponent<AlphaAnimator>();
		if(alphaAnim != null && alphaAnim.enabled) {
			alphaAnim.FadeIn(0.1f);
		}
	}

	public void OnViewFocused () {
		AlphaAnimator alphaAnim = GetComponent<AlphaAnimator>();
		if(alphaAnim != null  && alphaAnim.enabled) {
			alphaAnim.FadeOut(0.1f);
		}
		alphaAnim = Lock.GetComponent<AlphaAnimator>();
		if(alphaAnim != null  && alphaAnim.enabled) {
			alphaAnim.FadeOut(0.1f);
		}
	}

	public void SetAlpha (float alpha) {
		AlphaAnimator alphaAnim = GetComponent<AlphaAnimator>();
		if(alphaAnim != null  && alphaAnim.enabled) {
			alphaAnim.Fade = alpha;
		}
		alphaAnim = Lock.GetComponent<AlphaAnimator>();
		if(alphaAnim != null  && alphaAnim.enabled) {
			alphaAnim.Fade = alpha;
		}
	}
}
