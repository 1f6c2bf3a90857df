using UnityEngine;

public class CollectibleSpawn : MonoBehaviour {
	
	public int minSpawnCount;
	public int maxSpawnCount;
	
	public float minDistance;
	public float maxDistance;

	// Use this for initialization
	void Start () {
		
	}
	
	/// <summary>
	/// Spawns copies of this collectible in a ring around the center.
	/// </summary>
	/// <param name="container">Container.</param>
	/// <param name="center">Center.</param>
	public void spawnCollectibles (Transform container, Vector3 center) {
		// Random.Range with ints excludes the upper bound, hence +1 so maxSpawnCount can occur.
		int count = Random.Range(minSpawnCount, maxSpawnCount + 1);
		// Example: count 4 gives step 90, and offset in [0,90) rotates the whole ring. Count 0
		// divides by zero.
		float step = 360f/count;
		float offset = Random.value * step;
		
		for (int i = 0; i < count; i++) {
			Vector3 pos = center + Quaternion.AngleAxis(step * i + offset, Vector3.up) * Vector3.forward * Random.Range(minDistance, maxDistance);
			// Clones this object, so each copy also carries this component.
			GameObject col = Instantiate(gameObject, pos, transform.rotation);
			col.transform.SetParent(container, true);
		}
	}
}
