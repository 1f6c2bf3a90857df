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

	protected void callActionEnded()
	{
		if(ActionEnded != null)
		{
			ActionEnded();
		}
	}
}
