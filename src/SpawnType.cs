/// <summary>
/// Kind of a spawn position of a generated level.
/// </summary>
public enum SpawnType
{
    SPAWN_PLAYER,
    SPAWN_OBJECTIVE
}
