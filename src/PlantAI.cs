/*
 * Plant monster AI whose overrides only call AIHandler's versions.
 */
using UnityEngine;

/**
 * \brief AI for plant monster.
 * */

public class PlantAI : AIHandler
{
	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void findTarget()
	{
		base.findTarget();
	}
}
