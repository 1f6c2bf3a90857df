/*
 * Spawns waves of enemies from object pools around this object or the player. Start builds the
 * small and large enemy lists from the planet's enemies for the session level. It measures the
 * widest pooled collider and replaces any curve with fewer than two keys by the GameData default.
 * It then evaluates every curve at the session level. Once setActive(true) is called, Update
 * starts a wave when the interval has passed and the whole wave fits under the limit. spawnEnemies
 * picks terrain points on a ring and places a large enemy with a group of small ones near it,
 * through delayed coroutines. LateUpdate drops deactivated enemies from the live count.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour {

	public float spawnDistance = 5f;
	public float spawnRadius = 1f;

	public bool spawnTierTwoSmallEnemies = true;
	public bool spawnTierTwoLargeEnemies = true;
	[Tooltip("-1 for Infinity waves")]
	public int numberOfWaves = -1;

	[Tooltip("Maximum number of enemies spawned at once")]
	public AnimationCurve enemiesLimitCurve;

	[Tooltip("Number of small enemies spawned in one wave")]
	public AnimationCurve smallEnemiesPerWaveCurve;

	[Tooltip("Number of large enemies spawned in one wave")]
	public AnimationCurve largeEnemiesPerWaveCurve;

	[Tooltip("Number of small enemies spawned close to the large one")]
	public AnimationCurve smallEnemiesPerGroupCurve;

	[Tooltip("Time interval between waves")]
	public AnimationCurve waveIntervalCurve;

	[Tooltip("Currently scaling works only when showSkullIcon is on")]
	public float enemyScale = 1f;

	public bool spawnAroundPlayer;
	public bool showSkullIcon;

    [Tooltip("Enabling, will force spawned enemies to return to objective location if they are too far away from it")]
    public bool defendArea;
    
    /// <summary>
    /// Update spawns nothing until setActive(true) is called.
    /// </summary>
    private bool _active = false;

	//Current level stats
	private int _enemiesLimit;
	private int _smallEnemiesPerGroup;
	private int _smallEnemiesPerWave;
	private int _largeEnemiesPerWave;
	private float _waveInterval;

	private float _lastWaveStamp;
	private int _terrainLayer;
	private GameObject _player;

	private List<EnemySpecs> _smallEnemiesList;
	private List<EnemySpecs> _largeEnemiesList;
    private List<GameObject> _spawnedEnemies;

	private int _currentEnemiesCount;
	/// <summary>
	/// Counts every enemy taken from the pool; getProgress subtracts the live count from it to get
	/// kills.
	/// </summary>
	private int _spawnedEnemiesCount;
	/// <summary>
	/// Counts pool fetches and weighted picks that yielded nothing; getProgress removes them from
	/// the kills it expects.
	/// </summary>
	private int _failedSpawnCount;
	private int _currentWaveNumber;
    private float _nextDebugLogTime;
    /// <summary>
    /// Holds the widest x or z bound of any enemy in either list, at least 1. getSpawns adds it to
    /// spawnRadius so probes need room for the largest enemy.
    /// </summary>
    private float _largestColliderRadius;

	public void logSpawnerSettings(int level) {
		Debug.Log("EnemySpawner("+gameObject.name+"): active=" + _active);
		// Each curve is shown at the given level and at levels 0 and 9999 as its range, truncated
		// to int like the live values.
		Debug.Log("  enemiesLimit = " + (int)enemiesLimitCurve.Evaluate(level) + " [" + (int)enemiesLimitCurve.Evaluate(0) + " to " + (int)enemiesLimitCurve.Evaluate(9999)+ "]");
		Debug.Log("  smallEnemiesPerGroup = " + (int)smallEnemiesPerGroupCurve.Evaluate(level) + " [" + (int)smallEnemiesPerGroupCurve.Evaluate(0) + " to " + (int)smallEnemiesPerGroupCurve.Evaluate(9999)+ "]");
		Debug.Log("  smallEnemiesPerWave = " + (int)smallEnemiesPerWaveCurve.Evaluate(level) + " [" + (int)smallEnemiesPerWaveCurve.Evaluate(0) + " to " + (int)smallEnemiesPerWaveCurve.Evaluate(9999)+ "]");
		Debug.Log("  largeEnemiesPerWave = " + (int)largeEnemiesPerWaveCurve.Evaluate(level) + " [" + (int)largeEnemiesPerWaveCurve.Evaluate(0) + " to " + (int)largeEnemiesPerWaveCurve.Evaluate(9999)+ "]");
		Debug.Log("  waveInterval = " + (int)waveIntervalCurve.Evaluate(level) + " [" + (int)waveIntervalCurve.Evaluate(0) + " to " + (int)waveIntervalCurve.Evaluate(9999)+ "]");

		Debug.Log("  waves = " + _currentWaveNumber + " / " + numberOfWaves);
		Debug.Log("  spawnedEnemiesCount = " + _spawnedEnemiesCount);
		Debug.Log("  currentEnemiesCount = " + _currentEnemiesCount);
	}

	// Use this for initialization
	private void Start () {
		_terrainLayer = LayerMask.NameToLayer("TerrainPlane");

		if(spawnTierTwoSmallEnemies) {
			_smallEnemiesList = getSpecsOfType(new EnemyType[] {EnemyType.ENEMY_TYPE_INFANTRY, EnemyType.ENEMY_TYPE_SCOUT});
		} else {
			_smallEnemiesList = getSpecsOfType(new EnemyType[] {EnemyType.ENEMY_TYPE_INFANTRY});
		}

		if(spawnTierTwoLargeEnemies) {
			_largeEnemiesList = getSpecsOfType(new EnemyType[] {EnemyType.ENEMY_TYPE_TANK, EnemyType.ENEMY_TYPE_ELITE});
		} else {
			_largeEnemiesList = getSpecsOfType(new EnemyType[] {EnemyType.ENEMY_TYPE_TANK});
		}

        _largestColliderRadius = 1f;
        // Walks both lists as one sequence: with 2 small and 2 large specs, i = 3 reads
        // _largeEnemiesList[1].
        for (int i = 0; i < _smallEnemiesList.Count+_largeEnemiesList.Count; i++ ) {
            EnemyIds EnemiesId = i < _smallEnemiesList.Count ? _smallEnemiesList[i].id : _largeEnemiesList[i-_smallEnemiesList.Count].id;

            GameObject obj = ListConfig<EnemySpecs, EnemyIds>.getFromPool(EnemiesId);
            if (obj != null)
            {
                Collider col = obj.GetComponent<Collider>();
                // The pooled object is activated while its collider bounds are read, then
                // deactivated again.
                col.gameObject.SetActive(true);
                _largestColliderRadius = Mathf.Max(_largestColliderRadius, col.bounds.size.x);
                _largestColliderRadius = Mathf.Max(_largestColliderRadius, col.bounds.size.z);
                col.gameObject.SetActive(false);
            }
        }

        // A curve with fewer than two keys is treated as unset and replaced by the shared default.
        if(enemiesLimitCurve.length < 2) {
			enemiesLimitCurve = GameData.Instance.enemiesLimitCurve;
		}

		if(smallEnemiesPerGroupCurve.length < 2) {
			smallEnemiesPerGroupCurve = GameData.Instance.smallEnemiesPerGroupCurve;
		}

		if(smallEnemiesPerWaveCurve.length < 2) {
			smallEnemiesPerWaveCurve = GameData.Instance.smallEnemiesPerWaveCurve;
		}

		if(largeEnemiesPerWaveCurve.length < 2) {
			largeEnemiesPerWaveCurve = GameData.Instance.largeEnemiesPerWaveCurve;
		}

		if(waveIntervalCurve.length < 2) {
			waveIntervalCurve = GameData.Instance.waveIntervalCurve;
		}

		int sessionLevel = GameData.Instance.getSessionLevel();
		_enemiesLimit = (int) enemiesLimitCurve.Evaluate(sessionLevel);

		_smallEnemiesPerGroup = (int) smallEnemiesPerGroupCurve.Evaluate(sessionLevel);
		// An empty list forces that per-wave count to 0, so waves never ask for an enemy type the
		// planet does not offer.
		_smallEnemiesPerWave = _smallEnemiesList.Count > 0 ? (int) smallEnemiesPerWaveCurve.Evaluate(sessionLevel) : 0;
		_largeEnemiesPerWave = _largeEnemiesList.Count > 0 ? (int) largeEnemiesPerWaveCurve.Evaluate(sessionLevel) : 0;

		// The int cast truncates the interval to whole seconds, so 7.8 becomes 7.
		_waveInterval = (int) waveIntervalCurve.Evaluate(sessionLevel);

		// Must run after _waveInterval is set, because reset backdates _lastWaveStamp by that
		// interval.
		reset();
	}

    // Update is called once per frame
    void Update () {
		// The player is looked up every frame until found, even while the spawner is inactive.
		if(_player == null) {
			_player = GameObject.FindWithTag("Player");
		}

		if(!_active)
			return;

		// A negative numberOfWaves means unlimited waves; the wave counter only advances when the
		// count is finite.
		if(numberOfWaves >= 0 && _currentWaveNumber >= numberOfWaves)
			return;

		if (Time.time - _lastWaveStamp > _waveInterval)
		{
			// The whole wave must fit. With 8 alive, 3 small, 1 large and a limit of 12 it spawns;
			// with a limit of 11 it waits. _lastWaveStamp is not updated while waiting, so the
			// check repeats every frame.
			if(_currentEnemiesCount + _smallEnemiesPerWave + _largeEnemiesPerWave <= _enemiesLimit)
			{
				_lastWaveStamp = Time.time;
				// If spawnEnemies returns early because no player exists, the wave is still
				// counted below.
				spawnEnemies(_smallEnemiesPerWave, _largeEnemiesPerWave);

				if(numberOfWaves >= 0) {
					_currentWaveNumber++;
				}
			}
			else if(Time.time > _nextDebugLogTime)
			{
				// Limits the log to one message every 10 seconds while the limit blocks waves.
				_nextDebugLogTime = Time.time + 10f;
				Debug.Log("EnemySpawner("+gameObject.name+"): Can't spawn " + (_smallEnemiesPerWave + _largeEnemiesPerWave) + " Enemies. Limit reached (" + _currentEnemiesCount + " / " + _enemiesLimit + ")" );
			}
		}
	}

    void LateUpdate() {
        // Runs after Update so that enemies deactivated this frame free their slots before the
        // next wave check.
        updateSpawnedEnemiesList();
    }

	public void setActive(bool active) {
		_active = active;
	}

	public bool isActive() {
		return _active;
	}

	public void reset() {
		_currentWaveNumber = 0;
		// Backdating by one interval lets the first wave start on the next frame instead of after
		// a full interval.
		_lastWaveStamp = Time.time - _waveInterval;
        _spawnedEnemies = new List<GameObject>();
		_currentEnemiesCount = 0;
		_spawnedEnemiesCount = 0;
		_failedSpawnCount = 0;
	}

    public void pauseSpawner(float pauseTime)
    {
        if(pauseTime < 0)
        {
            return;
        }

        // Places the next wave pauseTime seconds from now, whatever wait remained. With an
        // interval of 10 and a pause of 3, the stamp becomes now minus 7. Negative pauses are
        // ignored.
        _lastWaveStamp = Time.time - _waveInterval + pauseTime;
    }

	public float getProgress() {
		if(numberOfWaves > 0 && _currentWaveNumber >= numberOfWaves && _currentEnemiesCount == 0)
			return 1f;

		// Expected kills are per-wave size times waves, less failed spawns. With 4 per wave, 3
		// waves and 2 failures that is 10; 8 spawned with 3 alive gives 0.5. With numberOfWaves of
		// 0 or -1 the result is not positive, so progress stays 0.
		int enemiesToKillCount = (_smallEnemiesPerWave + _largeEnemiesPerWave) * numberOfWaves - _failedSpawnCount;
		if(enemiesToKillCount > 0)
			return (_spawnedEnemiesCount - _currentEnemiesCount) / (float)enemiesToKillCount;

		return 0f;
	}

	public bool areAllEnemiesKilled() {
		return getProgress() >= 1f;
	}

    private void updateSpawnedEnemiesList() {
        // Each enemy the pool has deactivated lowers the live count. The i-- keeps the element
        // that shifts into the freed slot from being skipped.
        for(int i=0; i<_spawnedEnemies.Count; ++i) {
            if(!_spawnedEnemies[i].activeSelf) {
                _spawnedEnemies.RemoveAt(i);
                _currentEnemiesCount--;
                i--;
            }
        }
    }

	private List<EnemySpecs> getSpecsOfType(EnemyType[] types) {
		EnemySpecs[] enemySpecs = EnemyConfig.getEnemiesOnPlanet(GameData.Instance.getSessionPlanet(), GameData.Instance.getSessionLevel());
		List<EnemySpecs> filteredSpecs = new List<EnemySpecs>();

		// A spec is added once for each requested type it matches.
		for(int i=0; i<enemySpecs.Length; ++i) {
			for(int j=0; j<types.Length; ++j) {
                if(enemySpecs[i].type == types[j]) {
                        filteredSpecs.Add(enemySpecs[i]);
				}
			}
		}

		return filteredSpecs;
	}

	private List<Vector3> getSpawns(Vector3 origin, float distance) {
		List<Vector3> spawnPoints = new List<Vector3>();

        // Probes 36 directions, 10 degrees apart, from 10 units above the ring. A point is kept
        // only if the sphere cast first hits the TerrainPlane layer, so spots where another
        // collider is hit first are dropped.
        for (float angle = 0; angle < 360; angle += 10f)
        {
            Vector3 pos = origin + Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * distance + Vector3.up * 10f;
            RaycastHit hitInfo;

            if (Physics.SphereCast(pos, spawnRadius + _largestColliderRadius, Vector3.down, out hitInfo))
            {
                if (hitInfo.collider.gameObject.layer == _terrainLayer)
                {
					spawnPoints.Add(hitInfo.point);
					Debug.DrawRay(hitInfo.point, Vector3.up * 10f, Color.red, 1f);
                }
            }
        }

		return spawnPoints;
	}

	private EnemySpecs getRandomWeightedEnemyFromList(List<EnemySpecs> enemiesList) {

		float totalWeight = 0f;
		for(int j=0; j<enemiesList.Count; ++j) {
			totalWeight += enemiesList[j].weight;
		}

		// Picks by cumulative weight. With weights 1 and 3 the total is 4; a roll of 2.5 passes
		// the first entry's 1 and lands on the second. An empty list returns null.
		float chance = totalWeight * UnityEngine.Random.value;
		float currentWeight = 0f;

		for(int j=0; j<enemiesList.Count; ++j) {
			currentWeight += enemiesList[j].weight;
			if(chance <= currentWeight) {
				return enemiesList[j];
			}
		}

		return null;
	}

	/// <summary>
	/// Counters change only after the delay, so limit checks made in the same spawnEnemies call do
	/// not yet see enemies requested earlier in it.
	/// </summary>
	private IEnumerator spawnEnemyAt(EnemyIds enemyId, Vector3 spawnPosition, float delay) {
		yield return new WaitForSeconds(delay);
		GameObject enemy = ListConfig<EnemySpecs, EnemyIds>.getFromPool(enemyId);
		
		if(enemy != null) {
            GameData.Instance.IncreaseEnemySpawnCount();
			enemy.transform.position = spawnPosition;
            _spawnedEnemies.Add(enemy);

			_currentEnemiesCount++;
			_spawnedEnemiesCount++;

            if(spawnAroundPlayer) {
                enemy.AddComponent<SpawnedEnemyHandler>();
			}
            
			if(showSkullIcon) {
                enemy.AddComponent<SwarmEnemyHandler>();
                // enemyScale is only passed on here, which is why scaling depends on
                // showSkullIcon.
                enemy.GetComponent<SwarmEnemyHandler>().setSizeGrowth(enemyScale);
			}

            if(defendArea) {
                var handler = enemy.GetComponent<TargetChaseHandler>();
                if (handler)
                {
                    handler.setDefendObject(gameObject);
                }
            }
		} else {
			// A pool that returns nothing counts as a failed spawn, which shrinks the kill target
			// in getProgress.
			_failedSpawnCount++;
		}
	}

	private void spawnEnemiesAt(Vector3 origin, List<EnemySpecs> enemiesList, int enemyCount) {
		for(int i=0; i<enemyCount; ++i) {
			// Enemies are spread evenly on a circle of radius spawnRadius, so 4 enemies sit at 0,
			// 90, 180 and 270 degrees. Each is delayed a further 0.25 seconds.
			Vector3 pos = origin + Quaternion.AngleAxis(i * (360f/enemyCount), Vector3.up) * Vector3.forward * spawnRadius;

			EnemySpecs nextEnemy = getRandomWeightedEnemyFromList(enemiesList);
			if(nextEnemy != null) {
				StartCoroutine(spawnEnemyAt(nextEnemy.id, pos, i * 0.25f));
			} else {
				_failedSpawnCount++;
			}
		}
	}

	private void spawnEnemies (int smallEnemiesCount, int largeEnemiesCount) {
		Vector3 origin = gameObject.transform.position;
		if(spawnAroundPlayer) {
			if(_player == null)
				return;

			origin = _player.transform.position;
		}

		List<Vector3> allSpawnPoints = getSpawns(origin, spawnDistance);

		// Each loop uses up one random terrain point. When the terrain offers too few points, the
		// remaining enemies of the wave are not spawned.
		while(allSpawnPoints.Count > 0 && (smallEnemiesCount > 0 || largeEnemiesCount > 0)) {
			int spawnIndex = UnityEngine.Random.Range(0, allSpawnPoints.Count);
			Vector3 origin1 = allSpawnPoints[spawnIndex];
			Vector3 pos1 = origin1;

			if(largeEnemiesCount > 0) {
				if(_currentEnemiesCount < _enemiesLimit) {
					spawnEnemiesAt(allSpawnPoints[spawnIndex], _largeEnemiesList, 1);
					largeEnemiesCount--;

					// The small group is placed at a random terrain point 3 units from the large
					// enemy, or on the large enemy's point if none is found.
					List<Vector3> smallEnemySpawns = getSpawns(allSpawnPoints[spawnIndex], 3);
					if(smallEnemySpawns.Count > 0) {
						pos1 = smallEnemySpawns[UnityEngine.Random.Range(0, smallEnemySpawns.Count)];
					}
				} else {
					Debug.Log("EnemySpawner("+gameObject.name+"): Can't spawn " + largeEnemiesCount + " Large Enemies. Limit reached (" + _currentEnemiesCount + " / " + _enemiesLimit + ")" );
					largeEnemiesCount = 0;
				}
			}

			if(smallEnemiesCount > 0) {
				// The whole remaining small count must fit under the limit, not just this group;
				// otherwise the rest is abandoned.
				if(_currentEnemiesCount + smallEnemiesCount <= _enemiesLimit) {
					int smallEnemyCount = UnityEngine.Random.Range(1, _smallEnemiesPerGroup + 1);
					// The group size is rolled from 1 to _smallEnemiesPerGroup and capped at what
					// is left: with groups of 3 and 2 remaining, a roll of 3 becomes 2.
					smallEnemyCount = Mathf.Min(smallEnemyCount, smallEnemiesCount);
					spawnEnemiesAt(pos1, _smallEnemiesList, smallEnemyCount);
					smallEnemiesCount -= smallEnemyCount;
				} else {
					Debug.Log("EnemySpawner("+gameObject.name+"): Can't spawn " + smallEnemiesCount + " Small Enemies. Limit reached (" + _currentEnemiesCount + " / " + _enemiesLimit + ")" );
					smallEnemiesCount = 0;
				}
			}

			allSpawnPoints.RemoveAt(spawnIndex);
		}
	}
}
