/*
 * Fires a fan of bullets whose bullets split into smaller fans over time. actionCoroutine first
 * fires PatternBulletsCount[0] bullets from the boss toward the target. For each later entry it
 * waits SplitInterval, then deactivates every bullet of the previous generation that is still
 * active. Each of those bullets is replaced by a fan of PatternBulletsCount[shotIndex] bullets
 * that starts at its position and spreads around its heading. Two overloads build the fans: one
 * aims from the boss, the other from an old bullet. For example, {3, 2} gives 3 bullets, then up
 * to 6.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "NewBossAction", menuName = "Config/BossActions/BulletsSplitShootAction")]
public class BulletsSplitShootAction : BossAction
{
	/// <summary>
	/// Must hold at least one entry, because the first volley reads index 0 without a check.
	/// </summary>
	public int[] PatternBulletsCount = new int[] { 3 };
	public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
	public float BulletsSpeed = 6.0f;
	public float SplitInterval = 2.0f;
	public float AngularSpread = 15.0f;
	public float BulletSpawnDistance = 4.0f;
	public float BulletDamage = 6.0f;
	private float scaledBulletDamage;

	List<GameObject> generateSpreadBulletsPattern(GameObject oldBullet, int count)
	{
		List<GameObject> bullets = new List<GameObject> ();
		
		for (int i = 0; i < count; i++) {
			GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool (ProjectileId);
			// The owner comes from the bullet being split, so child bullets credit the same
			// AttackHandler as the first volley.
			bullet.GetComponent<BulletHandler>().init(BulletsSpeed, 0, scaledBulletDamage, DamageType.TYPE_DEFAULT, oldBullet.GetComponent<BulletHandler>().getOwner().GetComponent<AttackHandler>());
			
			float targetAngle = i * AngularSpread - (count - 1) * AngularSpread * 0.5f;
			// The heading comes from the old bullet's forward axis, so children fan around the
			// direction that bullet faces.
			Vector3 dirForwardTargetVector = Quaternion.Euler (0, targetAngle, 0) * oldBullet.transform.forward;
			
			// forward is unit length and the rotation keeps that length, so the aim point lies one
			// unit ahead of the old bullet.
			Vector3 targetPosition = oldBullet.transform.position + dirForwardTargetVector;
			// Children start exactly where their parent bullet was, with no spawn distance.
			bullet.transform.position = oldBullet.transform.position;

			MovementHandler movementHandler = bullet.GetComponent<MovementHandler>();
			if (movementHandler)
			{
				movementHandler.setTarget (targetPosition);
			}

			bullets.Add (bullet);
		}

		return bullets;
	}
	
	List<GameObject> generateSpreadBulletsPattern(GameObject parent, GameObject target, int count)
	{
		target = target == null ? parent : target;
		AttackHandler attackHandler = parent.GetComponent<AttackHandler> ();
		
		List<GameObject> bullets = new List<GameObject> ();
		
		for (int i = 0; i < count; i++) {
			GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool (ProjectileId);
			bullet.GetComponent<BulletHandler> ().init (BulletsSpeed, 0, scaledBulletDamage, DamageType.TYPE_DEFAULT, attackHandler);

			// Uses the same centring as the other overload; count 3 with spread 15 gives -15, 0
			// and 15 degrees.
			float targetAngle = i * AngularSpread - (count - 1) * AngularSpread * 0.5f;
			Vector3 dirForwardTargetVector = Quaternion.Euler (0, targetAngle, 0) * (target.transform.position - parent.transform.position);
			
			Vector3 targetPosition = parent.transform.position + dirForwardTargetVector + Vector3.up * 0.5f;
			Vector3 spawnPosition = parent.transform.position + dirForwardTargetVector.normalized * BulletSpawnDistance;
			spawnPosition.y = 0.5f;
			bullet.transform.position = spawnPosition;
			
			MovementHandler movementHandler = bullet.GetComponent<MovementHandler> ();
			if (movementHandler)
			{
				movementHandler.setTarget (targetPosition);
			}
			bullets.Add (bullet);
		}
		
		return bullets;
	}
	
	public override void StartAction(GameObject parent, GameObject target = null)
	{
		target = targetOrPlayer(target);
		scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
		LevelController.Instance.StartCoroutine (actionCoroutine (parent, target));
	}
	
	IEnumerator actionCoroutine (GameObject parent, GameObject target = null)
	{
		// The first generation is fired immediately, without waiting for SplitInterval.
		List<GameObject> bulletsSpawned = generateSpreadBulletsPattern (parent, target, PatternBulletsCount[0]);
		
		int shotIndex = 1;
		while (shotIndex < PatternBulletsCount.Length)
		{
			yield return new WaitForSeconds (SplitInterval);
			List<GameObject> newBullets = new List<GameObject> ();
			
			for(int i = 0; i < bulletsSpawned.Count; i++)
			{
				// Bullets that are already inactive produce no children, so a generation can
				// shrink.
				if (bulletsSpawned[i].activeSelf)
				{
					bulletsSpawned[i].SetActive (false);
					List<GameObject> dividedBullets = generateSpreadBulletsPattern (bulletsSpawned[i], PatternBulletsCount[shotIndex]);
					for(int j = 0; j < dividedBullets.Count; j++)
					{
						newBullets.Add (dividedBullets[j]);
					}
				}
			}
			
			// Only the children of this round are split in the next one.
			bulletsSpawned = newBullets;
			shotIndex++;
		}
		
		callActionEnded();
	}
	
	public override void StopAction()
	{
	}
}
