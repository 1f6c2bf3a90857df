/*
 * Boss action that grows the boss's local scale by Scale with iTween, then reports the end after
 * AnimationTime seconds. The tween itself always lasts 1 second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/ScaleSizeAction")]
public class ScaleSizeAction : BossAction
{
	public float Scale = 1.5f;
	public float AnimationTime = 1f;

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		// The scale compounds: a factor of 1.5 turns a scale of 2 into 3, and 4.5 on the next use.
		Vector3 currentSize = parent.transform.localScale * Scale;
		iTween.ScaleTo(parent, iTween.Hash("easeType", iTween.EaseType.easeOutSine, "scale", currentSize, "time", 1f, "islocal", true, "delay", 0.02f));

		// The end is timed separately from the tween, so AnimationTime alone sets when the boss
		// may act again.
		LevelController.Instance.StartCoroutine(delayedScaleCompleted());
	}

	private IEnumerator delayedScaleCompleted()
	{
		yield return new WaitForSeconds(AnimationTime);
		callActionEnded(); // boss fight stuff
	}

	public override void StopAction()
	{
	}
}
