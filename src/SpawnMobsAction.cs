/*
 * Boss action that spawns waves of pooled enemies around the target. Each wave's types are
 * filtered against the enemies of the current planet and level. A wave with no matching enemy only
 * logs a warning and is skipped without waiting. A spawned wave spreads its mobs over free ground
 * points, then waits BetweenWavesInterval. ActionEnded fires after the last wave. StopAction does
 * nothing, so a running spawn continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/SpawnMobsAction")]
public class SpawnMobsAction : BossAction
{
	public Wave[] Waves;
	public float BetweenWavesInterval;

	public override void StartAction(GameObject parent, GameObject target = null)
	{
		// With no target, mobs spawn around the boss itself.
		target = (target == null) ? parent : target;

		LevelController.Instance.StartCoroutine(spawnMobsAround(target.transform));
	}

	private IEnumerator spawnMobsAround(Transform playerTransform)
	{
		int terrainLayer = LayerMask.NameToLayer("TerrainPlane");

		for(int i = 0; i < Waves.Length; i++)
		{
			List<EnemySpecs> currentEnemySpecs = getSpecsOfType(Waves[i].EnemyTypes);
			List<GameObject> spawnedMobs = new List<GameObject>();

			if(currentEnemySpecs.Count <= 0)
			{
				Debug.LogWarning("[BOSS SPAWN MOBS SKILL] Your settings are not proper for current level, mobs that you try to spawn can't be spawned.");
			}
			else
			{
				// The widest collider, at least 1, widens the spherecast so spawn points fit the
				// largest mob.
				float largestColliderRadius = 1f;
				for(int j = 0; j < Waves[i].MobsToSpawn; j++)
				{
					GameObject mobObject = ListConfig<EnemySpecs, EnemyIds>.getFromPool(currentEnemySpecs.RandomEntry().id);
					if(mobObject != null)
					{
						GameData.Instance.IncreaseEnemySpawnCount();

						Collider collider = mobObject.GetComponent<Collider>();
						largestColliderRadius = Mathf.Max(largestColliderRadius, collider.bounds.size.x);
						largestColliderRadius = Mathf.Max(largestColliderRadius, collider.bounds.size.z);

						spawnedMobs.Add(mobObject);
					}
				}

				// Spawn points are computed once per wave, after all of its mobs are taken from
				// the pool.
				List<Vector3> spawns = getSpawns(playerTransform, Waves[i].SpawnDistanceFromPlayer, largestColliderRadius, terrainLayer);
				for(int j = 0; j < spawnedMobs.Count; j++)
				{
					if(spawns.Count <= 0)
					{
						break;
					}

					int spawnIndex = UnityEngine.Random.Range(0, spawns.Count);

					spawnedMobs[j].transform.position = spawns[spawnIndex];
					// A used point is removed, so no two mobs share one. Mobs beyond the number of
					// points keep their pooled position.
					spawns.RemoveAt(spawnIndex);
				}

				yield return new WaitForSeconds(BetweenWavesInterval);
			}
		}

		callActionEnded(); // boss fight stuff
	}

	private List<EnemySpecs> getSpecsOfType(EnemyType[] types)
	{
		List<EnemySpecs> specs = new List<EnemySpecs>(EnemyConfig.getEnemiesOnPlanet(GameData.Instance.getSessionPlanet(), GameData.Instance.getSessionLevel()));
		// Keeps only the enemies available on the session's planet and level whose type is listed
		// for the wave.
		return specs.FindAll(spec => types.ToList().Contains(spec.type));
	}

	private List<Vector3> getSpawns(Transform playerTransform, float spawnDistance, float largestColliderRadius, int terrainLayer)
	{
		List<Vector3> spawns = new List<Vector3>();
		// Checks 36 directions at the given distance, each cast down from 10 units up. A point is
		// kept only if the first thing hit is on the TerrainPlane layer.
		for(float angle = 0; angle < 360; angle += 10) // get spawns at every 10* angle (36 spawns in total) around player at given distance from him
		{
			Vector3 spawnPoint = playerTransform.transform.position;
			spawnPoint += Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * spawnDistance;
			spawnPoint += Vector3.up * 10f;

			RaycastHit hit;
			if(Physics.SphereCast(spawnPoint, 1f + largestColliderRadius, Vector3.down, out hit) && hit.collider.gameObject.layer == terrainLayer)
			{
				spawns.Add(hit.point);
				Debug.DrawRay(hit.point, Vector3.up * 10f, Color.red, 1f);
			}
		}

		return spawns;
	}
	public override void StopAction()
	{
	}
}
