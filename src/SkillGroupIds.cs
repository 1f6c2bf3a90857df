/// <summary>
/// Ids of the SkillGroupConfig list. The list has no entries and no code names an id.
/// </summary>
public enum SkillGroupIds
{
}
