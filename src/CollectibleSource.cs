/*
 * Drops collectibles in a ring when the HealthHandler on its object reports death. onDeath rolls
 * dropChance. For enemies with neither an elite nor a boss handler, it also rolls a chance shared
 * by all instances to spawn ten times as many. spawnCollectibles instantiates the prefab around
 * the centre, flings each copy with an impulse and parents it under the container.
 */
using UnityEngine;

public class CollectibleSource : MonoBehaviour {
	public int minSpawnCount = 1;
	public int maxSpawnCount = 1;

	public float dropChance = 1;

	public GameObject collectablePrefab;
	public CoinsSources coinSource;

	/// <summary>
	/// Static, so once the skill is unlocked its value is read and kept for all instances. It stays
	/// 0 while the skill is locked, so each Awake checks again.
	/// </summary>
	private static float tenMultiplierChance = 0;
	private HealthHandler _healthHandler;

	private void Awake() {
		if(tenMultiplierChance == 0) {
			string id = GameData.Instance.getSkills().Passive10xCoinsChanceFromEnemies.Id;
			bool multiplierUnlocked = GameData.Instance.getSkillLevel(id) > 0;
			if(multiplierUnlocked) {
				tenMultiplierChance = GameData.Instance.getSkillValue(id, 0, null);
			}
		}
		_healthHandler = GetComponent<HealthHandler>();
	}

	private void OnEnable () {
		if(_healthHandler) {
			_healthHandler.addOnDeathCallback(onDeath);
		}
	}

	public void spawnCollectibles(Transform container, Vector3 center, bool multiplyTenTimes = false) {

		// Integer Random.Range excludes its max, so the +1 makes maxSpawnCount reachable.
		int spawnCount = Random.Range(minSpawnCount, maxSpawnCount + 1);
		if(multiplyTenTimes) {
			spawnCount *= 10;
		}

		// Items are spaced evenly and the whole ring is rotated by a random amount: 20 items sit
		// 18 degrees apart, turned by up to 18 degrees. With zero items the loop does not run.
		float angleBetweenObjects = 360.0f / spawnCount;
		float angleOffset = Random.value * angleBetweenObjects;

		for(int i = 0; i < spawnCount; i++) {
			Vector3 offset = Quaternion.AngleAxis(angleBetweenObjects * i + angleOffset, Vector3.up) * Vector3.forward * Random.Range(0.45f, 0.55f);
			Vector3 position = center + (offset * 3.5f);

			var obj = Instantiate(collectablePrefab, position, transform.rotation) as GameObject;
			var handler = obj.GetComponent<CollectibleHandler>();
			handler.coinSource = coinSource;

			Rigidbody rb = obj.GetComponent<Rigidbody>();
			rb.AddForce((offset + Vector3.up * Random.Range(2.0f, 2.5f)) * Random.Range(60f, 80f), ForceMode.Impulse);
			obj.transform.SetParent(container);
		}
	}

	private void onDeath() {
		// A dropChance of 1 never returns here, since Random.value does not exceed 1.
		if(Random.value > dropChance)
			return;
			
		EliteEnemyHandler eliteHand = GetComponent<EliteEnemyHandler>();
		BossEnemyHandler bossHand = GetComponent<BossEnemyHandler>();

		if(eliteHand == null && bossHand == null && Random.value <= tenMultiplierChance) {
			spawnCollectibles(transform.parent, transform.position + Vector3.up, true);
		} else {
			spawnCollectibles(transform.parent, transform.position + Vector3.up);
		}
	}
}
