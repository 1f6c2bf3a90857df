/*
 * On a bullet hit, applies the set status, duration and dps to targets that have a status effect
 * handler.
 */
using UnityEngine;

public class TargetStatusEffect : BulletHitReaction {
	public StatusEffectIds status;
	public float duration;
	public float dps;

	public override void react(GameObject target) {
		if (target && target.GetComponent<StatusEffectHandler>()) {
			target.GetComponent<StatusEffectHandler>().applyStatusEffect(status, duration, dps);
		}
	}
}
