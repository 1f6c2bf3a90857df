/*
 * Rolls two independent chances on each hit: the passive poison skill value gates the inherited
 * status effect, and the passive stun skill value staggers the target for 0.2.
 */
using UnityEngine;

public class PlayerPoisonBulletEffect : TargetStatusEffect {

	public override void react(GameObject target) {
		//chance to poison
		if(UnityEngine.Random.value <= GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassivePoisonChance.Id,0, null)) {
			base.react(target);
		}
			
		if(UnityEngine.Random.value <= GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveStunChance.Id,0, null)) {
			StatusEffectHandler statusHandler = target.GetComponent<StatusEffectHandler>();
			if(statusHandler) {
				statusHandler.applyStatusEffect(StatusEffectIds.STATUS_STAGGERED, 0.2f);
			}
		}
	}
}
