using UnityEngine;

public class DamageSplit : BulletHitReaction {

	// <summary>
	// Radius of affected area
	// </summary>
	public float radius;

	// <summary>
	// Max targets affected by this split
	// </summary>
	public float maxTargets;

	/// <summary>
	/// Percentage of the original damage left
	/// </summary>
	[Tooltip("Percentage of the original damage left")]
	public float damagePercentage;

	/// <summary>
	/// Deals a fraction of the bullet's damage to up to maxTargets random non-friendly objects
	/// around the target.
	/// </summary>
	public override void react(GameObject target) {
		BulletHandler b = gameObject.GetComponent<BulletHandler>();
		// For example, 40 damage at 0.5 gives 20 to each affected object.
		float dmg = b.damage * damagePercentage;
		DamageType type = b.getDmgType();
		GameObject owner = b.getOwner();

		var objects = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);
		
		for(int i = 0; i < maxTargets && objects.Count > 0; i++) {

			int randomIndex = UnityEngine.Random.Range(0, objects.Count);
			
			if(objects[randomIndex].healthHandler.type == HealthType.TYPE_FRIENDLY) {
				// Friendly picks do not use up a slot; the list still shrinks, so the loop ends
				// once it is empty.
				i--;
			}
			else {
				objects[randomIndex].healthHandler.getHit(Vector3.zero, dmg, type, owner);
			}

			objects.RemoveAt(randomIndex);
		}
	}
}
