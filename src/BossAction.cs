using System;
using UnityEngine;

/// <summary>
/// Each action must raise ActionEnded, or the boss never picks another action.
/// </summary>
public abstract class BossAction : ScriptableObject // base BossAction class for different boss actions, BossBehaviour will pick the one to execute from its configured actions
{
	/// <summary>
	/// BossBehaviour subscribes a new handler on each pick, so handlers pile up on repeated use.
	/// </summary>
	public event Action ActionEnded;

	public abstract void StartAction(GameObject parent, GameObject target = null);
	public abstract void StopAction();

	/// <summary>
	/// The target an action aims at: the one given, or the level player when none is.
	/// </summary>
	protected static GameObject targetOrPlayer(GameObject target)
	{
		return target != null ? target : LevelController.Instance.player;
	}

	protected void callActionEnded()
	{
		if(ActionEnded != null)
		{
			ActionEnded();
		}
	}
}
