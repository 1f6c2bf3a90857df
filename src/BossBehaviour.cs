/*
 * Runs a boss fight from a BossFightConfig. Start clones the config, every action and every
 * condition, so runtime state stays on this boss. A coroutine then picks an action about every 0.1
 * seconds while none is running. It chooses among the actions whose conditions all hold, weighted
 * by Frequency. The action's ActionEnded event frees the slot, and the boss's death stops whatever
 * is running. A "bossinfo" console command logs the configured actions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class BossBehaviour : MonoBehaviour
{
	public BossFightConfig BossFightConfig;

	private BossActionContainer currentBossAction = null;

	protected virtual void Start()
	{
		ConsoleCommandManager.RegisterConsoleCommand("bossinfo", getBossActionsDescription, "Showing boss' actions info. Syntax: bossinfo [detailed]. If detailed argument is specified additional info about actions and conditions parameters is shown.");

		BossFightConfig = GameObject.Instantiate(BossFightConfig);
		for(int i = 0; i < BossFightConfig.ActionContainers.Count; i++)
		{
			BossFightConfig.ActionContainers[i].BossAction= GameObject.Instantiate(BossFightConfig.ActionContainers[i].BossAction);
			BossFightConfig.ActionContainers[i].InitConditions(gameObject);
		}

		this.GetComponent<HealthHandler>().addOnDeathCallback(stopCurrentAction);

		StartCoroutine(actionSelectionCoroutine());
	}

	private IEnumerator actionSelectionCoroutine() // coroutine that chooses actions according to conditions and frequencies
	{
		while(true)
		{
			// Only one action runs at a time; a new pick waits until ActionEnded has cleared this
			// field.
			if(currentBossAction == null)
			{
				var chosenAction = chooseBossAction();
				if(chosenAction != null)
				{
					currentBossAction = chosenAction;
					chosenAction.BossAction.ActionEnded += () => currentBossAction = null;
					chosenAction.BossAction.StartAction(gameObject, LevelController.Instance.player);
					// Conditions hear about the use only after the action has started.
					chosenAction.NotifyConditions();
				}
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	private BossActionContainer chooseBossAction()
	{
		List<BossActionContainer> allowedActions = new List<BossActionContainer>();
		for(int i = 0; i < BossFightConfig.ActionContainers.Count; i++)
		{
			// Conditions are checked against this boss's own GameObject.
			if(BossFightConfig.ActionContainers[i].AreAllConditionsMet(this.gameObject))
			{
				allowedActions.Add(BossFightConfig.ActionContainers[i]);
			}
		}
		
		if(allowedActions.Count > 0)
		{
			int index = pickRandomActionIndex(allowedActions);
			return allowedActions[index];
		}
		// When nothing is allowed, no action starts and the next tick tries again.
		return null;
	}

	/// <summary>
	/// Weighted pick: draws a number in [0, sum of frequencies] and returns the first index whose
	/// running total reaches it. With frequencies 1 and 3 and a draw of 2.5, the totals are 1 and
	/// then 4, so index 1 is returned. Index 0 is the fallback.
	/// </summary>
	private int pickRandomActionIndex(List<BossActionContainer> bossActions)
	{
		float frequenciesSum = 0;
		for(int i = 0; i < bossActions.Count; i++)
		{
			frequenciesSum += bossActions[i].Frequency;
		}

		float random = Random.Range(0f, frequenciesSum);
		float currentSum = 0f;
		int choosedIndex = 0;

		for(int i = 0; i < bossActions.Count; i++)
		{
			currentSum += bossActions[i].Frequency;
			if(currentSum >= random)
			{
				choosedIndex = i;
				break;
			}
		}

		return choosedIndex;
	}

	private void getBossActionsDescription(string detailedInfo)
	{
		StringBuilder stringBuilder = new StringBuilder();

		stringBuilder.AppendLine("===========BOSS INFO===========")
			.AppendLine();
		for(int i = 0; i < BossFightConfig.ActionContainers.Count; i++)
		{
			var actionContainer = BossFightConfig.ActionContainers[i];
			stringBuilder.Append("Action name: ").AppendLine(actionContainer.BossAction.ToString());

			// Only the exact argument "detailed" adds each public field of the action, read
			// through reflection.
			if(detailedInfo.Equals("detailed"))
			{
				foreach(FieldInfo field in actionContainer.BossAction.GetType().GetFields().Where(f => f.IsPublic).ToArray())
				{
					stringBuilder.Append(field.Name).Append(": ");
					stringBuilder.AppendLine(field.GetValue(actionContainer.BossAction).ToString());
				}
			}

			for(int j = 0; j < actionContainer.ActionConditions.Count; j++)
			{
				ActionCondition condition = actionContainer.ActionConditions[j];
				stringBuilder.AppendFormat("Condition {0}: ", j);
				stringBuilder.AppendLine(condition.ToString());
			}

			stringBuilder.AppendLine();
		}

		Debug.Log(stringBuilder.ToString());
	}

	private void stopCurrentAction()
	{
		if(currentBossAction != null)
		{
			// Only the running action is stopped, and only if one exists.
			currentBossAction.BossAction.StopAction();
		}
	}
}
