/// <summary>
/// Kind of an AchievementSpecs entry. No code reads it and no value is named.
/// </summary>
public enum AchievementType
{
}
