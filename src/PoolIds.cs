/// <summary>
/// Ids of the PoolConfig list (pooled effects and projectiles). POOLED_UNNASSIGNED (the default)
/// is no effect; BossEnemyHandler calls it NONE.
/// </summary>
public enum PoolIds
{
    POOLED_UNNASSIGNED,
    NONE = POOLED_UNNASSIGNED,
    POOLED_BOSS_DESERT_BULLET,
    POOLED_CANVAS_FLOATER_TEXT,
    POOLED_ELECTRICITY_EFFECT,
    POOLED_FREEZING_BULLET,
    POOLED_HOMING_BULLET,
    POOLED_HOOK,
    POOLED_ITEM_BEACON,
    POOLED_MECH_PILOT,
    POOLED_SCALEABLE_EXPLOSION,
    POOLED_TESLA_BEAM,
    POOLED_TIMED_GRENADE
}
