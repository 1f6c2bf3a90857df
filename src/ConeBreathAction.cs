/*
 * Plays a flame cone in front of the boss that is themed by the session planet, and for Duration
 * seconds damages every friendly health handler inside it on each frame. StartAction creates the
 * matching prefab as a child of the boss, sizes its particle shape from ConeLength and ConeAngle,
 * and runs applyBreathDamage on the LevelController. The same two values drive the cone query, so
 * the visible flame and the hit area agree. The coroutine destroys the particles and calls
 * callActionEnded, while StopAction halts it and removes the particles early.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "NewBossAction", menuName = "Config/BossActions/ConeBreathAction")]
public class ConeBreathAction : BossAction
{
	public float Duration;
	[Tooltip("This means how much damage will be applied in a cone of breath for each DamageInterval")]
	public float DamagePerSecond;

	[Header("Required prefabs/configs")]
	public GameObject FlameParticlesDesertPrefab;
	public GameObject FlameParticlesJunglePrefab;
	public GameObject FlameParticlesArcticPrefab;
	GameObject flameParticles;
	Coroutine coroutine;

	[Header("Skill configuration")]
	[Range(5f, 10f)]
	public float ConeLength = 5f;
	[Range(10f, 60f)]
	public float ConeAngle = 30f;
	
	public override void StartAction(GameObject parent, GameObject target = null)
	{
		switch (GameData.Instance.getSessionPlanet()) {
			case PlanetIds.PLANET_DESERT:
				flameParticles = (GameObject)Instantiate(this.FlameParticlesDesertPrefab, parent.transform, false);
				break;
			case PlanetIds.PLANET_JUNGLE:
				flameParticles = (GameObject)Instantiate(this.FlameParticlesJunglePrefab, parent.transform, false);
				break;
			case PlanetIds.PLANET_ICE:
				flameParticles = (GameObject)Instantiate(this.FlameParticlesArcticPrefab, parent.transform, false);
				break;
		}

		ParticleSystem flameParticlesPs = flameParticles.GetComponent<ParticleSystem>();
		var flameParticlesShape = flameParticlesPs.shape;
		flameParticlesShape.length = this.ConeLength;
		flameParticlesShape.angle = this.ConeAngle;

		// One unit forward and 0.3 up in the boss's local space; the cone query uses this
		// transform as its origin.
		flameParticles.transform.localPosition  = Vector3.forward + Vector3.up * 0.3f;
		
		this.coroutine = LevelController.Instance.StartCoroutine(this.applyBreathDamage(parent));
	}
	
	IEnumerator applyBreathDamage(GameObject parent)
	{
		float startTimestamp = Time.time;
		// The comparison is <=, so even a Duration of 0 runs one damage frame.
		while (Time.time - startTimestamp <= Duration)
		{
			List<ObjectInfo> objectsInCone = LevelInfo.Instance.GetObjectsInConeWithHealthHandler (flameParticles.transform, ConeAngle, ConeLength);
			for (int i = 0; i < objectsInCone.Count; i++)
			{
				// Handlers of any other type inside the cone take no damage.
				if (objectsInCone[i].healthHandler.type == HealthType.TYPE_FRIENDLY)
				{
					// Scaling by deltaTime makes one second of frames add up to about
					// DamagePerSecond; for example, 12 at 30 fps deals 0.4 per frame.
					objectsInCone[i].healthHandler.getHit (Vector3.zero, DamagePerSecond * Time.deltaTime, DamageType.TYPE_DEFAULT, parent);
				}
			}
			yield return null;
		}

		Destroy(this.flameParticles);

		// The handle is cleared so a later StopAction does not try to stop a finished coroutine.
		this.coroutine = null;
		this.callActionEnded();
	}
	
	public override void StopAction()
	{
		if (this.coroutine != null)
		{
			LevelController.Instance.StopCoroutine (this.coroutine);
		}
		if (this.flameParticles)
		{
			Destroy (this.flameParticles);
		}
	}
	
}
