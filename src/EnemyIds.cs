/// <summary>
/// Ids of the EnemyConfig list: one enemy of each EnemyType a planet, and more infantry on some. ENEMY_NONE (the default)
/// marks an AI that is not a listed enemy; its kills are not recorded.
/// </summary>
public enum EnemyIds
{
    ENEMY_NONE,
    ENEMY_DESERT_INFANTRY,
    ENEMY_DESERT_SCOUT,
    ENEMY_DESERT_TANK,
    ENEMY_DESERT_ELITE,
    ENEMY_JUNGLE_INFANTRY,
    ENEMY_JUNGLE_SCOUT,
    ENEMY_JUNGLE_TANK,
    ENEMY_JUNGLE_ELITE,
    ENEMY_ICE_INFANTRY,
    ENEMY_ICE_SCOUT,
    ENEMY_ICE_TANK,
    ENEMY_ICE_ELITE,
    ENEMY_DESERT_SPIDER_SHOOTER,
    ENEMY_JUNGLE_EXPLODER_SPIDER
}
