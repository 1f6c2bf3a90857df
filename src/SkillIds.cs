/// <summary>
/// Ids of the SkillConfig list: the active skills. PLAYER_SKILL_NONE (the default) is an empty skill slot.
/// </summary>
public enum SkillIds
{
    PLAYER_SKILL_NONE,
    PLAYER_SKILL_HEALTH_PACK,
    PLAYER_SKILL_AIR_STRIKE,
    PLAYER_SKILL_CHARGE,
    PLAYER_SKILL_FRAG_MINEFIELD,
    PLAYER_SKILL_TURRET_BASIC,
    PLAYER_SKILL_GRENADE,
    PLAYER_SKILL_ROBO_BUDDY
}
