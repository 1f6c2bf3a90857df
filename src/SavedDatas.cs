using UnityEngine;

/// <summary>
/// Another stuff intead Dictionaries used since Newtonsoft works well
/// with Arrays.
/// Not sure if still needed, since we are using .NET4 already.
/// </summary>
[System.Serializable]
public class SavedLevel<T>
{
    /// <summary>
    /// A list of these id/value pairs stands in for a dictionary, because list-shaped data
    /// serializes well as JSON arrays.
    /// </summary>
    public T id = default(T);
    public int value = 0;
}
/// <summary>
/// Contains information about current games session.
/// E.g. time, how many jumps player done,
/// reset after game over etc.
/// </summary>
public class SessionData
{
    public int activeLevel;
    public PlanetIds activePlanet;
    public Mission mission;
    public float startTimestamp;
    public float lowestPlayerHealthPercentage;
    public float finalPlayerHealthPercentage;

    public int mandatoryObjectivesRankAmount;
    public int mandatoryObjectivesXpAmount;
    public int mandatoryObjectivesCoinsAmount;

    public int optionalObjectivesRankAmount;
    public int optionalObjectivesXpAmount;
    public int optionalObjectivesCoinsAmount;

    public int enemySpawnCount;
    public int enemyKillCount;
    public int enemyRankAmount;
    public int enemyXpAmount;
    public int enemyCoinsAmount;

    public int attackButtonUse;
    public int skillIndex0ButtomUse;
    public int skillIndex1ButtomUse;
    public int skillIndex2ButtomUse;

    public int collectedCoinCount;
    public int collectedCrystalCount;
    public Vector2 mapSize;

    //state to be returned
    public LevelEndState levelReturnState;

    /// <summary>
    /// Sets up a fresh session: level 0, no end state, the jungle planet, and a default map size of
    /// 20 by 30.
    /// </summary>
    public void reset()
    {
        activeLevel = 0;
        levelReturnState = LevelEndState.STATE_NONE;

        activePlanet = PlanetIds.PLANET_JUNGLE;
        // A start time of -1 means the session timer has not started yet.
        startTimestamp = -1;

        clearCounts();

        mapSize = new Vector2(20f, 30f);

        skillIndex0ButtomUse = 0;
        skillIndex1ButtomUse = 0;
        skillIndex2ButtomUse = 0;

        // Lowest health starts at full (1 = 100%), so any damage taken lowers it. attackButtonUse
        // and finalPlayerHealthPercentage are not reset here.
        lowestPlayerHealthPercentage = 1f;
    }
    /// <summary>
    /// Zeroes only the counters for pickups, kills and rewards, leaving level, planet and skill-use
    /// data as they are.
    /// </summary>
    public void clearCounts()
    {
        collectedCoinCount = 0;
        collectedCrystalCount = 0;
        enemyKillCount = 0;
        enemySpawnCount = 0;

        mandatoryObjectivesRankAmount = 0;
        mandatoryObjectivesXpAmount = 0;
        mandatoryObjectivesCoinsAmount = 0;

        optionalObjectivesRankAmount = 0;
        optionalObjectivesXpAmount = 0;
        optionalObjectivesCoinsAmount = 0;

        enemyRankAmount = 0;
        enemyXpAmount = 0;
        enemyCoinsAmount = 0;
    }
}
/// <summary>
/// Contains information about Difficult.
/// Might be e.g. Medium, Hard,
/// Only used for DifficultyData viewing in InspectorGUI.
/// Another solution might be to not derive from ScriptableObject, but
/// use .json file to handle such features.
/// </summary>
[System.Serializable]
public class DifficultyExample {
    public string level;
    public int enemiesLimit;
    public int smallEnemiesPerWave;
    public int smallEnemiesPerGroup;
    public int largeEnemiesPerWave;
    public float waveInterval;
    public float spawnerPauseDuration;
}
