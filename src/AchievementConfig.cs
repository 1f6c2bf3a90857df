/*
 * Defines one achievement entry with its type and required count, plus the list config holding
 * them.
 */
using System;

[Serializable]
public class AchievementSpecs : IListItem<AchievementIds>
{
	public string achievementId;
	public AchievementType type;
	public int requiredCount = 0;
}

public class AchievementConfig : ListConfig<AchievementSpecs, AchievementIds>
{
}
