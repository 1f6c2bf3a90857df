/*
 * Splits a bullet's damage evenly among the non-friendly objects within radius of the target, with
 * at most maxTargets of them hit.
 */
using UnityEngine;

public class DamegeShotgun : BulletHitReaction {
	public float radius;
	/// <summary>
	/// Max targets affected by this split
	/// </summary>
	public float maxTargets;

	public override void react(GameObject target)
	{
		BulletHandler bulletHandler = gameObject.GetComponent<BulletHandler>();
		float dmg = 0;
		float targetsApply = 0;
		DamageType type = bulletHandler.getDmgType();
		GameObject owner = bulletHandler.getOwner();
		
		var objects = LevelInfo.Instance.getObjectsInArea(target.transform.position, radius);
		var targetsObject = new System.Collections.Generic.List<ObjectInfo>();
		
		foreach (ObjectInfo temp in objects)
		{
			if(temp.healthHandler.type == HealthType.TYPE_FRIENDLY)
			{
				targetsObject.Add(temp);
			}
		}
		
		// Friendly objects in the area are removed first, so they neither take damage nor count
		// toward the split.
		for(int i = 0; i < targetsObject.Count && targetsObject.Count > 0; i++)
		{
			objects.Remove(targetsObject[i]);
		}

		// For example, 30 damage with 5 targets and maxTargets 3 deals 10 each to the first 3 in
		// list order; with 2 targets, each one takes 15.
		if(objects.Count <= maxTargets)
		{
			dmg = (bulletHandler.damage) / objects.Count;
			targetsApply = objects.Count;
		}
		else
		{
			dmg = (bulletHandler.damage) / maxTargets;
			targetsApply = maxTargets;
		}
	

		
		for(int i = 0; i < targetsApply && i < objects.Count; i++) {
			
			objects[i].healthHandler.getHit(Vector3.forward * 10 , dmg, type, owner);
		}
		}
}
