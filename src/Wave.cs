using System;

/// <summary>
/// One wave of a boss's SpawnMobsAction: MobsToSpawn enemies of the given types of the session's
/// planet, SpawnDistanceFromPlayer away from the player.
/// </summary>
[Serializable]
public class Wave
{
    public EnemyType[] EnemyTypes;
    public int MobsToSpawn;
    public float SpawnDistanceFromPlayer;
}
