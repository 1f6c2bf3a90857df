using UnityEngine;

/**
 * \brief AI for piloted mech monster.
 * \details Spawns a mech pilot on death.
 * */

public class PilotedMechAI : AIHandler
{
	/// <summary>
	/// Pilot appears after the base death handling, at the mech's spot.
	/// </summary>
	protected override void kill()
	{
		base.kill();

		GameObject mechpilot = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_MECH_PILOT);
		mechpilot.transform.position = transform.position;
		// Counted as a spawned enemy like wave mobs.
		GameData.Instance.IncreaseEnemySpawnCount();
	}
}
