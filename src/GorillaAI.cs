using UnityEngine;

/**
 * \brief Monster AI dedicated to Gorilla monster.
 * \details While the player has not completed any level yet this enemy is slower.
 * */

public class GorillaAI : AIHandler
{
	protected override void Start()
	{
		base.Start();

		// -1 means no level completed yet; speed and animation are fixed slower values then.
		if(GameData.Instance.getHighestCompletedLevel() == -1)
		{
			_movementHandler.speed = 3f;
			runAnimationSpeed = 1f;
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void findTarget()
	{
		base.findTarget();
	}

	protected override void attackedBy(GameObject attacker)
	{
		base.attackedBy(attacker);
	}

	protected override void kill()
	{
		base.kill();
	}
}
