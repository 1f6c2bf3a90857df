/*
 * Spawns a ring of pooled items around the object once it is armed. activate() arms it. Update
 * then fires when the required HealthHandler dies, or once onTimer seconds have passed; in the
 * timer case the object is also deactivated. reset() disarms it, and getCount raises the item
 * count with a skill value.
 */
using UnityEngine;

[RequireComponent(typeof(HealthHandler))]
public class SpawnItems : MonoBehaviour, IResetable {

	public PoolIds[] spawnIds;
	public int count;
	[Range(0.0f, 1.0f)]
	public float chance;
	public float spawnForce;
	[Tooltip("If > 0 will spawn & deactivate on timer")]
	public float onTimer;
	public bool onDeath;

	private HealthHandler _healthHandler;

	private float _startTimeStamp;

	private bool _isActivated;

	public Skill countIncreaseSkill;

	void Start() {
		_healthHandler = GetComponent<HealthHandler>();

		// When onDeath is set, this component takes over destruction: it spawns the items first
		// and then calls kill itself.
		if (onDeath && _healthHandler && _healthHandler.useGenericDeath) {
			Debug.LogWarning("Disabled useGenericDeath on healthHandler. SpawnItems will take care of destroy!");
			_healthHandler.useGenericDeath = false;
		}
	}

	void Update() {
		if (!_isActivated)
			return;
		
		if (onDeath && _healthHandler && _healthHandler.isDead()) {
			spawnItems();
			_healthHandler.kill();
		}

		if (onTimer > 0 && Time.time - _startTimeStamp > onTimer) {
			spawnItems();
			gameObject.SetActive(false);
		}
	}

	public void activate() {
		_startTimeStamp = Time.time;
		_isActivated = true;
	}

	private void spawnItems() {
        Debug.Log("Spawn items");
		int spawnCount = getCount();

		// One roll against chance decides the whole batch, and a single pool id is used for every
		// item in it.
		if (spawnCount > 0 && Random.value <= chance) {
			PoolIds randomId = spawnIds.randomFromArray();
			float spawnAngle = 360.0f / spawnCount;

			for (int i = 0; i < spawnCount; i++) {
				// Items are spaced evenly around the vertical axis, each tilted 45 degrees upward,
				// and placed 1.5 units out. With 4 items the directions are 0, 90, 180 and 270
				// degrees.
				Vector3 direction = (Quaternion.AngleAxis(spawnAngle * i, Vector3.up) * Vector3.forward + Vector3.up).normalized;

				GameObject spawned = ListConfig<PoolSpecs, PoolIds>.getFromPool(randomId);
				spawned.transform.position = transform.position + direction * 1.5f;

				if (spawned.GetComponent<Rigidbody>()) {
					spawned.GetComponent<Rigidbody>().AddForce(direction * spawnForce);
				}
			}
		}
	}

	public void reset() {
		_isActivated = false;
	}

    public int getCount(int levelOffset = 0) {
		if (countIncreaseSkill) {
			// The skill value is rounded to whole items and added to count. levelOffset is passed
			// through to getSkillValue.
			return count + Mathf.RoundToInt(GameData.Instance.getSkillValue(countIncreaseSkill.Id, levelOffset, 
				GameData.Instance.getSkills().CountIncreaseUpgrade));
		} else {
			return count;
		}
	}
}
