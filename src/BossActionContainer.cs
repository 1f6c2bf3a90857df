/*
 * Holds one boss action with its selection weight and the conditions that gate it. InitConditions
 * replaces each condition with its own copy and initialises it for the boss. Afterwards
 * AreAllConditionsMet filters the action and NotifyConditions reports each use.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BossActionContainer
{
	public BossAction BossAction;
	/// <summary>
	/// Relative weight in the weighted pick; 1 and 3 give about 25% and 75%.
	/// </summary>
	public float Frequency = 1f;
	public List<ActionCondition> ActionConditions = new List<ActionCondition>();

	public void InitConditions(GameObject self)
	{
		for(int i = 0; i < ActionConditions.Count; i++)
		{
			ActionConditions[i] = GameObject.Instantiate(ActionConditions[i]);
			ActionConditions[i].Init(self);
		}
	}

	public void NotifyConditions()
	{
		for(int i = 0; i < ActionConditions.Count; i++)
		{
			ActionConditions[i].ActionUsed();
		}
	}

	public bool AreAllConditionsMet(GameObject self)
	{
		for(int i = 0; i < ActionConditions.Count; i++)
		{
			if(!ActionConditions[i].IsConditionMet(self))
			{
				return false;
			}
		}

		// An empty condition list lets the action be picked.
		return true;
	}
}
