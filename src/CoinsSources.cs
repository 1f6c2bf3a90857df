/// <summary>
/// Where collected coins came from, for the session's coin counts. MissionController tags
/// objective coins MISSION / OPTIONAL_MISSION, and GameData.recordCollectible counts them as
/// SOURCE_MANDATORY_OBJECTIVE / SOURCE_BONUS_OBJECTIVE: the same sources under two names.
/// </summary>
public enum CoinsSources
{
    SOURCE_ENEMY,
    SOURCE_MANDATORY_OBJECTIVE,
    SOURCE_BONUS_OBJECTIVE,
    MISSION = SOURCE_MANDATORY_OBJECTIVE,
    OPTIONAL_MISSION = SOURCE_BONUS_OBJECTIVE
}
