/*
 * Boss action that multiplies the boss's movement speed and run animation speed by Scale, then
 * ends at once. Repeated uses compound: 1.5 twice gives 2.25.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/ScaleSpeedAction")]
public class ScaleSpeedAction : BossAction
{
	public float Scale = 1.5f;

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		parent.GetComponent<MovementHandler>().speed *= Scale;
		parent.GetComponent<AIHandler>().runAnimationSpeed *= Scale;

		callActionEnded(); // boss fight stuff
	}

	public override void StopAction()
	{
	}
}
