/*
 * Counts the skills in skillsToCheck that can be upgraded now and shows that count on a badge,
 * capped at "9+" above nine and hidden when the count is zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkillsNotificationHandler : MonoBehaviour {

	public Text SkillsCountText;
	public GameObject NotificationObject;
	
	public List<Skill> skillsToCheck = new List<Skill>();

	public void Start()
	{
		UpdateNotificationStatus();
	}

	public void UpdateNotificationStatus()
	{
		int skillsCount = 0;

		for (int i = 0; i < skillsToCheck.Count; i++) 
		{
			if(isAvailableForUpgrade(skillsToCheck[i]))
			{
				skillsCount ++;
			}
		}

		if(skillsCount > 9)
		{
			SkillsCountText.text = "9+";
		}
		else
		{
			SkillsCountText.text = skillsCount.ToString();
		}

		NotificationObject.SetActive(skillsCount != 0);
	}

	private bool isAvailableForUpgrade(Skill skill)
	{
		int skillLevel = GameData.Instance.getSkillLevel(skill.Id);
		// playerSkillLevel holds skill.Levels, the level cap checked below.
		int playerSkillLevel = skill.Levels;
		
		int playerAvailableTokensForSkill = GameData.Instance.getTokenCount(skill.Id);

		// The token cost always comes from the common price list at the current level, whatever
		// list the skill itself uses. For example, level 2 of 5 that needs 10 tokens, with 12
		// owned, counts as available.
		int requiredTokensForLevel = ListConfig<PriceListSpecs, PriceListIds>.getSpecs (PriceListIds.LIST_PRICE_COMMON).getRequiredTokensAtLevel (skillLevel);

		return !((skillLevel >= playerSkillLevel) || (requiredTokensForLevel > playerAvailableTokensForSkill));
	}
}
