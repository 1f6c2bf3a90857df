using System.Collections.Generic;
using UnityEngine;

/**
 * \brief Monster that explodes on death.
 * */

public class ExploderSpiderAI : SpiderAI
{
	//! Explosion area prefab.
	public GameObject DoTAreaPrefab;
	//! Explosion particles prefab.
	public GameObject ExplosionPrefab;
	//! Explosion damage
	public int explosionDmg;
	//! Is monster exploded?
	private bool exploded;

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();

		// Reaching its target sets health to 0, which triggers the death explosion.
		if(_movementHandler.hasReachedTarget())
		{
			_healthHandler.setHealth(0f);
		}
	}

	protected override void kill()
	{
		// explode
		if(!exploded)
		{
			exploded = true;
			List<ObjectInfo> allInRange = LevelInfo.Instance.getObjectsInArea(transform.position, 3f);
			foreach(ObjectInfo obj in allInRange)
			{
				if(obj.healthHandler)
				{
					// Hits friendly and neutral health only, in a 3-unit radius; other enemies are
					// spared.
					if(obj.healthHandler.type == HealthType.TYPE_FRIENDLY || obj.healthHandler.type == HealthType.TYPE_NEUTRAL)
					{
						obj.healthHandler.getHit(Vector3.zero, explosionDmg, DamageType.TYPE_POISON, gameObject);
					}
				}
			}

			Instantiate(DoTAreaPrefab, transform.position, Quaternion.identity);
			Instantiate(ExplosionPrefab, transform.position, Quaternion.LookRotation(Vector3.up));
		}

		base.kill();
	}

	public override void reset()
	{
		base.reset();
		// A spider handed out again by its pool explodes again.
		exploded = false;
	}
}
