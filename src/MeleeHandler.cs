/*
 * Attack handler for melee specs: Start checks that the specs are melee, and OnValidate pins
 * maxAngleDelta to -1.
 */
using UnityEngine;

public class MeleeHandler : AttackHandler 
{
	protected override void Start()
	{
		base.Start();
		if(!_specs.isMeleeAttack)
		{
			Debug.LogError("Assigned a ranged attack for a melee attack handler!");
		}			
	}

	protected override void Update()
	{
        base.Update();
	}


	void OnValidate()
	{
		maxAngleDelta = -1;
	}
	
}
