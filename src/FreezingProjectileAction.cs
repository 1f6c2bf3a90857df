/*
 * Fires one pooled freezing projectile toward the target and ends in the same call. The projectile
 * gets difficulty-scaled damage and FreezeDuration, spawns ProjectileSpawnDistance from the boss,
 * and flies horizontally toward the target through its MovementHandler.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/FreezingProjectileAction")]
public class FreezingProjectileAction : BossAction
{
	[Tooltip("Freeze effect prefab")]
	public GameObject FreezeEffect;
	public PoolIds ProjectileId = PoolIds.POOLED_FREEZING_BULLET;
	
	[Header("Projectile settings")]
	[Tooltip("Speed of a projectile")]
	public float ProjectileSpeed = 6.0f;
	[Tooltip("Damage of a projectile")]
	public float ProjectileDamage = 6.0f;
	[Tooltip("This means how far from pivot point of parent this projectile should spawn")]
	public float ProjectileSpawnDistance = 2.0f;
	[Tooltip("How long pioneer should be frozen")]
	public float FreezeDuration = 2f;

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		// With no target the boss stands in, so the direction normalizes to zero and the
		// projectile spawns straight above the boss.
		target = target == null ? parent : target;
		GameObject projectile = ListConfig<PoolSpecs, PoolIds>.getFromPool (ProjectileId);
		FreezingBulletHandler projectileHandler = projectile.GetComponent<FreezingBulletHandler> ();

		AttackHandler attackHandler = parent.GetComponent<AttackHandler> ();
		float scaledDamage = this.ProjectileDamage * GameData.Instance.getDamageDifficultyMultiplier();
		projectileHandler.init (this.ProjectileSpeed, 0f, scaledDamage, DamageType.TYPE_DEFAULT, attackHandler);
		projectileHandler.SetFreezeDuration (FreezeDuration);

		Vector3 dirForwardTargetVector = (target.transform.position - parent.transform.position).normalized;
		// y is set after normalizing: for a target at the same height with distance 2, the spawn
		// point is 2 units out and 1 unit up.
		dirForwardTargetVector.y = 0.5f;
		Vector3 position = parent.transform.position + dirForwardTargetVector * this.ProjectileSpawnDistance;
		projectile.transform.position = position;

		MovementHandler movementHandler = projectile.GetComponent<MovementHandler> ();
		if (movementHandler)
		{
			// Zeroing y makes the aim point one flat step ahead at spawn height, so the flight
			// stays level.
			dirForwardTargetVector.y = 0;
			movementHandler.setTarget (position + dirForwardTargetVector);
		}

		// The action ends at once; the projectile keeps flying on its own.
		callActionEnded ();
	}
	
	public override void StopAction()
	{
	}
}
