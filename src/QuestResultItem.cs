using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of quest results: name, status, and XP and coin rewards.
/// </summary>
public class QuestResultItem : MonoBehaviour {
	public Text baseName;			// name of the quest
	public Image statusImage;		// displays if achievement was earned
	public Text xpRewardText;		// amount of reward xp
	public Text coinRewardText;		// amount of reward coins
}
