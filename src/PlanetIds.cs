/// <summary>
/// Planet kinds, and the ids of the LevelConfig list. PLANET_RANDOM is no planet: it stands for a
/// level past the configured ones.
/// </summary>
public enum PlanetIds
{
    PLANET_DESERT,
    PLANET_JUNGLE,
    PLANET_ICE,
    PLANET_RANDOM
}
