/*
 * Fires a boss attack made of several volleys, each a ring of pooled bullets laid out as a regular
 * polygon around the boss. StartAction fixes the difficulty-scaled damage and runs actionCoroutine
 * on the LevelController. For each shot the coroutine builds the pattern and groups its bullets
 * under a new "BulletsParent" object. It then either pins that group to the boss or moves the
 * whole group toward a point near the target's predicted position, and an optional child
 * "RotationParent" spins the bullets around the group. After NumberOfShots volleys the coroutine
 * calls callActionEnded, and StopAction only halts that coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "NewBossAction", menuName = "Config/BossActions/BulletPatternShootAction")]
public class BulletPatternShootAction : BossAction
{
	public int PatternBulletsCount = 3;
	public float PatternRadius = 3f;
	public int PatternSidesCount = 3;
	/// <summary>
	/// Added to the unsigned angle between the target direction and world forward before the
	/// polygon is generated.
	/// </summary>
	public float PatternStartingAngle;
	public PoolIds ProjectileId = PoolIds.POOLED_BOSS_DESERT_BULLET;
	public int NumberOfShots = 4;
	public float BulletsSpeed = 6.0f;
	public float ShootInterval = 1.0f;
	public float BulletDamage = 6.0f;
	/// <summary>
	/// When set, the group follows the boss and BulletsSpeed is not used for movement.
	/// </summary>
	public bool StickToParent;
	/// <summary>
	/// Any non-zero value of either sign adds the spinning child; zero leaves the bullets fixed
	/// inside their group.
	/// </summary>
	public float PatternRotationSpeed;

	GameObject bulletsPoolParent;
	Coroutine bulletShootCoroutine;

	/// <summary>
	/// Holds only the most recent sticking volley, because each such volley replaces the list.
	/// </summary>
	List<GameObject> bulletsStickedToParent;
	/// <summary>
	/// Set in StartAction before the coroutine builds any pattern, so every volley of one run
	/// shares the same difficulty multiplier.
	/// </summary>
	private float scaledBulletDamage;

	List<GameObject> generateRegularPolygonBulletsPattern (GameObject parent, GameObject target = null)
	{
		// With no target the boss stands in, so the direction is zero and Unity's Vector3.Angle
		// returns 0, leaving only PatternStartingAngle.
		target = target == null ? parent : target;

		// Vector3.Angle is unsigned (0 to 180), so targets mirrored left and right of forward give
		// the same angle; a target straight behind gives 180.
		float startingAngle = PatternStartingAngle + Vector3.Angle(
			target.transform.position - parent.transform.position,
			Vector3.forward
		);

		List<GameObject> bullets = BulletPatternsGenerator.GenerateRegularPolygonBulletsPattern (
			parent.transform.position, 
			PatternRadius, 
			PatternSidesCount, 
			PatternBulletsCount, 
			startingAngle,
			ProjectileId
		);

		for (int i = 0; i < bullets.Count; i++) {
			BulletHandler bulletHandler = bullets [i].GetComponent<BulletHandler> ();
			// Speed 0 means the bullets do not move by themselves; any motion comes from the
			// components added to their parent objects in actionCoroutine.
			bulletHandler.init(0, 0, scaledBulletDamage, DamageType.TYPE_DEFAULT, parent.GetComponent<AttackHandler> ());
			bulletHandler.maxLife = 10;
		}

		return bullets;
	}

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		scaledBulletDamage = BulletDamage * GameData.Instance.getDamageDifficultyMultiplier();
		// A ScriptableObject cannot host coroutines, so the LevelController runs it and the handle
		// is kept for StopAction.
		bulletShootCoroutine = LevelController.Instance.StartCoroutine (actionCoroutine (parent, target));
	}

	IEnumerator actionCoroutine (GameObject parent, GameObject target = null)
	{
		int shotIndex = 0;
		while (shotIndex < NumberOfShots)
		{
			List<GameObject> bullets = generateRegularPolygonBulletsPattern (parent, target);

			GameObject bulletsParent = new GameObject ("BulletsParent");
			bulletsParent.transform.position = parent.transform.position;
			// The group's yaw uses the player's position, not the target passed in, and is also an
			// unsigned angle.
			float rotation = Vector3.Angle(LevelController.Instance.player.transform.position - parent.transform.position, Vector3.forward);
			bulletsParent.transform.Rotate (Vector3.up, rotation);
			// The pool container is looked up once and cached in the field for later volleys.
			if (bulletsPoolParent == null) {
				bulletsPoolParent = GameObject.Find ("PoolContainer_PoolIds");
			}

			TimedDestroy TimedDestroy = bulletsParent.AddComponent<TimedDestroy> ();
			// The 10 second delay matches the maxLife of 10 given to each bullet when it was
			// built.
			TimedDestroy.DestroyDelay = 10.0f;
			TimedDestroy.TargetParent = bulletsPoolParent;

			for (int i = 0; i < bullets.Count; i++) {
				// worldPositionStays is true, so the bullets keep the positions the generator gave
				// them.
				bullets [i].transform.SetParent (bulletsParent.transform, true);
			}

			if (StickToParent)
			{
				FollowObjectPosition followObjectPosition = bulletsParent.AddComponent<FollowObjectPosition> ();
				followObjectPosition.TargetTransform = parent.transform;

				// A copy, so later changes to the volley list do not change what the death
				// callback sees.
				bulletsStickedToParent = new List<GameObject> (bullets);
				// A callback is added for every sticking volley, not only the first.
				parent.GetComponent<HealthHandler> ().addOnDeathCallback (destroyBulletsStickedToParent);
			}
			else if (BulletsSpeed > 0)
			{
				// The target needs a MovementHandler.
				GameObject aimTarget = targetOrPlayer(target);
				MovementHandler targetMovementHandler = aimTarget.GetComponent<MovementHandler> ();
				// The shooter's velocity is passed as zero, and the target's velocity is its
				// MovementHandler speed times its direction.
				Vector3 position = ShootInterception.FirstOrderIntercept (
					parent.transform.position, 
					Vector3.zero, 
					BulletsSpeed, 
					aimTarget.transform.position,
					targetMovementHandler.speed * targetMovementHandler.getDirectionVector ()
				);

				Vector3 predictedTargetPosition = aimTarget.transform.position;

				// A random t between 0 and 1 blends the intercept point with the target's current
				// position; for example, t = 0.5 aims halfway between the two.
				Vector3 finalTargetPosition = Vector3.Lerp (position, predictedTargetPosition, Random.Range (0f, 1f));

				LinearMovementHandler movementHandler = bulletsParent.AddComponent<LinearMovementHandler> ();
				movementHandler.speed = BulletsSpeed;
				// The whole group moves toward this point, carrying all of its bullets.
				movementHandler.setTarget (finalTargetPosition);
			}

			if (Mathf.Abs(PatternRotationSpeed) > 0)
			{
				GameObject rotationParent = new GameObject ("RotationParent");
				rotationParent.transform.position = parent.transform.position;
				// The spinner sits at the boss position as a child of the moving group, so the
				// bullets orbit that point while the group travels.
				rotationParent.transform.SetParent (bulletsParent.transform, true);
				for (int i = 0; i < bullets.Count; i++) {
					bullets [i].transform.SetParent (rotationParent.transform, true);
				}

				CFX2_AutoRotate autoRotate = rotationParent.AddComponent<CFX2_AutoRotate> ();
				autoRotate.speed = new Vector3 (0, PatternRotationSpeed, 0);
			}

			// The wait also follows the last volley, so the action ends ShootInterval after the
			// final shot.
			yield return new WaitForSeconds (ShootInterval);
			shotIndex++;
		}

		callActionEnded();
	}
	
	public override void StopAction()
	{
		// The handle is null if StartAction has never run.
		if (bulletShootCoroutine != null)
		{
			 LevelController.Instance.StopCoroutine (bulletShootCoroutine);
		}
	}

	void destroyBulletsStickedToParent ()
	{
		if (bulletsStickedToParent != null)
		{
			for (int i = 0; i < bulletsStickedToParent.Count; i++) {
				// Lowers each remaining bullet's maxLife from 10 to 1 when the boss dies.
				bulletsStickedToParent [i].GetComponent<BulletHandler> ().maxLife = 1;
			}
		}
	}
}
