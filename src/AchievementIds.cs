/// <summary>
/// Ids of the AchievementConfig list. The list has no entries and no code names an id.
/// </summary>
public enum AchievementIds
{
}
