/*
 * Plays the loading animation on a child Animation and shows a localized robot comment, picked
 * with randomFromArray, through the Typewriter, then replaces it every five seconds for as long as
 * the coroutine runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingScreenRobot : MonoBehaviour
{
	public AnimationClip LoadingAnimation;
	public Typewriter Typewriter;
	private string[] _texts;
	private string IdPrefix = "ROBO_COMMENTS_";
	
	[Tooltip("Type here last ID's number, e.g.: 29")]
	public int LastIdNumber = 29;

	protected virtual void Start ()
	{
		var anim = GetComponentInChildren<Animation>();
		anim.Play(LoadingAnimation.name);
		
		// Keys run from ROBO_COMMENTS_0 to ROBO_COMMENTS_ plus LastIdNumber inclusive, so 29 loads
		// 30 texts.
		_texts = new string[LastIdNumber+1];
		for (var i=0; i<=LastIdNumber; i++) _texts[i] = Localizer.Instance.getLocalizedText(IdPrefix+i);
		
		Typewriter.setText(_texts.randomFromArray());
		StartCoroutine(changeLoadingText());
	}
	
	System.Collections.IEnumerator changeLoadingText()
	{
		while(true)
		{
			yield return new WaitForSeconds(5f);
			Typewriter.setText(_texts.randomFromArray());
		}
	}
}
