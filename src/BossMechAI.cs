/*
 * Boss that, once per cooldown, launches a ring of timed grenades spaced evenly around itself. It
 * starts from a random angle and lands each grenade at a random distance within the range.
 * Grenades come from a pool and are thrown from the launch point. Each grenade's collider stays
 * off for half a second, then a coroutine turns it back on. reset restarts the cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * \brief Boss monster that periodically launches grenades around itself.
 * */

public class BossMechAI : BossAI
{
	//! Point where grenades are spawned.
	public Transform grenadeLaunchPoint;
	//! Grenade cooldown.
	public float grenadeCooldown;
	//! Grenades count.
	public int grenadeCount;
	//! Grenade spawning range.
	public float grenadeRange;

	//! Last grenade timestamp.
	private float _grenadeStamp;

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();

		if(Time.time - _grenadeStamp > grenadeCooldown)
		{
			_grenadeStamp = Time.time;

			// Random base angle, so each volley's ring is rotated differently.
			float randomAngle = Random.value * 360f;

			for(int i = 0; i < grenadeCount; i++)
			{
				// Distance ranges from grenadeRange/2 to grenadeRange; with a range of 10, each
				// grenade lands 5 to 10 units away.
				Vector3 direction = Vector3.forward * (Random.value * grenadeRange / 2f + grenadeRange / 2f);
				// Spreads grenades evenly; with 4 grenades they sit 90° apart from the base angle.
				direction = Quaternion.AngleAxis(randomAngle + i * (360f / grenadeCount), Vector3.up) * direction;
				// Turns the offset into a world point around the boss, which setTarget then
				// receives.
				direction += transform.position;
				
				GameObject projectile = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_TIMED_GRENADE);

				SelfExploder explode = projectile.GetComponent<SelfExploder>();

				if(explode)
				{
					explode.assignOwner(gameObject);
				}

				projectile.transform.position = grenadeLaunchPoint.position;

				Collider projectileCollider = projectile.GetComponent<Collider>();
				// The collider stays off until enableCollider turns it on 0.5 seconds later.
				projectileCollider.enabled = false;

				projectile.GetComponent<PhysicsLauncher>().setTarget(direction);

				StartCoroutine(enableCollider(projectileCollider));
			}
		}
	}

	public override void reset()
	{
		base.reset();

		// A reset boss waits a full cooldown before its first volley.
		_grenadeStamp = Time.time;
	}

	private IEnumerator enableCollider(Collider coll)
	{
		yield return new WaitForSeconds(0.5f);
		coll.enabled = true;
	}
}
