/// <summary>
/// Class of an enemy: infantry and scouts are the small spawns, tanks and elites the large ones.
/// </summary>
public enum EnemyType
{
    ENEMY_TYPE_INFANTRY,
    ENEMY_TYPE_SCOUT,
    ENEMY_TYPE_TANK,
    ENEMY_TYPE_ELITE
}
