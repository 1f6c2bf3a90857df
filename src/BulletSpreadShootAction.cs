/*
 * Shoots a sequence of fan-shaped volleys of pooled bullets toward a target, or the player when
 * none is given. StartAction resolves the target, scales damage by difficulty and runs
 * actionCoroutine on the LevelController. Each entry of PatternBulletsCount is one volley of that
 * many bullets, fired ShootInterval apart, and callActionEnded follows the last wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "NewBossAction", menuName = "Config/BossActions/BulletSpreadShootAction")]
public class BulletSpreadShootAction : BossAction
{
	/// <summary>
	/// The array length is the number of volleys and each value is that volley's bullet count; for
	/// example, {3, 5} fires 3 bullets, then 5.
	/// </summary>
	public int[] PatternBulletsCount = new int[] { 3 };
	public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
	public float BulletsSpeed = 6.0f;
	public float ShootInterval = 1.0f;
	public float AngularSpread = 15.0f;
	public float BulletSpawnDistance = 4.0f;
	public float BulletDamage = 6.0f;

	Coroutine bulletShootCoroutine;
	private float scaledBulletDamage;

	void generateSpreadBulletsPattern(GameObject parent, GameObject target, int count)
	{
		target = target == null ? parent : target;
		AttackHandler attackHandler = parent.GetComponent<AttackHandler> ();
		
		for (int i = 0; i < count; i++) {
			GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool (ProjectileId);
			bullet.GetComponent<BulletHandler> ().init (BulletsSpeed, 0, scaledBulletDamage, DamageType.TYPE_DEFAULT, attackHandler);

			// Centres the fan on the target direction: count 3 with spread 15 gives -15, 0 and 15
			// degrees; count 4 gives -22.5, -7.5, 7.5 and 22.5; count 1 gives 0.
			float targetAngle = i * AngularSpread - (count - 1) * AngularSpread * 0.5f;
			// The full boss-to-target vector is rotated, so the aim point keeps the target's
			// distance while only its bearing changes.
			Vector3 dirForwardTargetVector = Quaternion.Euler (0, targetAngle, 0) * (target.transform.position - parent.transform.position);
			
			Vector3 targetPosition = parent.transform.position + dirForwardTargetVector + Vector3.up * 0.5f;
			Vector3 spawnPosition = parent.transform.position + dirForwardTargetVector.normalized * BulletSpawnDistance;
			// Spawn height is fixed at 0.5, which matches the 0.5 lift added to the aim point.
			spawnPosition.y = 0.5f;
			bullet.transform.position = spawnPosition;

			MovementHandler movementHandler = bullet.GetComponent<MovementHandler> ();
			// Bullets without a MovementHandler are only placed, not aimed.
			if (movementHandler)
			{
				movementHandler.setTarget (targetPosition);
			}
		}
	}
	
	public override void StartAction(GameObject parent, GameObject target = null)
	{
		target = targetOrPlayer(target);
		scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
		bulletShootCoroutine = LevelController.Instance.StartCoroutine (actionCoroutine (parent, target));
	}
	
	IEnumerator actionCoroutine (GameObject parent, GameObject target = null)
	{
		int shotIndex = 0;
		while (shotIndex < PatternBulletsCount.Length)
		{
			generateSpreadBulletsPattern (parent, target, PatternBulletsCount[shotIndex]);
			yield return new WaitForSeconds (ShootInterval);
			shotIndex++;
		}
		
		callActionEnded();
	}
	
	public override void StopAction()
	{
		if (bulletShootCoroutine != null)
		{
			LevelController.Instance.StopCoroutine (bulletShootCoroutine);
		}
	}
}
