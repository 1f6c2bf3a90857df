/*
 * Throws NumberOfThrows pooled timed grenades at the target, or at the player, one every
 * ThrowInterval. Each grenade gets the boss as owner, spawns 3 units above it with its collider
 * off, and is launched toward the target's position at the moment of the throw. A separate
 * coroutine turns the collider back on 0.5 seconds later, and callActionEnded follows the final
 * wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "NewBossAction", menuName = "Config/BossActions/GrenadeThrowAction")]
public class GrenadeThrowAction : BossAction
{
	public int NumberOfThrows = 3;
	public float ThrowInterval = 1.0f;
	Coroutine grenadeThrowCoroutine;

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		target = targetOrPlayer(target);
		grenadeThrowCoroutine = LevelController.Instance.StartCoroutine (actionCoroutine (parent, target));
	}

	IEnumerator actionCoroutine (GameObject parent, GameObject target = null)
	{
		int throwIndex = 0;
		while (throwIndex < NumberOfThrows)
		{
			GameObject grenade = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_TIMED_GRENADE);

			SelfExploder selfExploder = grenade.GetComponent<SelfExploder>();
			if (selfExploder)
			{
				selfExploder.assignOwner(parent);
			}
			
			grenade.transform.position = parent.transform.position + Vector3.up * 3;
			
			Collider coll = grenade.GetComponent<Collider> ();
			// The collider stays off for the first half second of flight.
			coll.enabled = false;

			// The position is sampled at each throw, so later grenades follow a moving target.
			Vector3 grenadeTarget = target.transform.position;

			grenade.GetComponent<PhysicsLauncher>().setTarget(grenadeTarget);

			// This coroutine is not stored, so StopAction does not cancel it; grenades already in
			// flight still get their colliders back.
			LevelController.Instance.StartCoroutine (enableCollider (coll));

			yield return new WaitForSeconds (ThrowInterval);
			throwIndex++;
		}

		callActionEnded();
	}

	IEnumerator enableCollider (Collider coll)
	{
		yield return new WaitForSeconds (0.5f);
		coll.enabled = true;
	}
	
	public override void StopAction()
	{
		if (grenadeThrowCoroutine != null)
		{
			LevelController.Instance.StopCoroutine (grenadeThrowCoroutine);
		}
	}
}
