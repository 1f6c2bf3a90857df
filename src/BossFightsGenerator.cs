/*
 * Builds a boss fight for a mission that has no authored one: an enemy type from the mission's
 * planet plus one action container drawn from each of three groups. Unity's global Random is
 * seeded with the mission index before any draw, so the same index yields the same fight.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossFightsGenerator
{
    public static BossFightConfig GenerateRandomBossFight(int missionIndex, List<BossActionContainer> bossActionsGoupA, List<BossActionContainer> bossActionsGoupB, List<BossActionContainer> bossActionsGoupC)
    {
        // Must run before the three container picks, because it calls Random.InitState and those
        // draws depend on that seed.
        var enemyType = getRandomEnemyType(missionIndex);
        var bossFightConfig = (BossFightConfig)ScriptableObject.CreateInstance(typeof(BossFightConfig));
        bossFightConfig.ActionContainers.Add(getRandomActionContainer(bossActionsGoupA));
        bossFightConfig.ActionContainers.Add(getRandomActionContainer(bossActionsGoupB));
        bossFightConfig.ActionContainers.Add(getRandomActionContainer(bossActionsGoupC));
        bossFightConfig.EnemyType = enemyType;
        return bossFightConfig;
    }

    private static BossActionContainer getRandomActionContainer(List<BossActionContainer> bossActions)
    {
        // Unity's integer Range excludes the maximum, so every element can be picked; an empty
        // list gives index 0 and throws.
        return bossActions[Random.Range(0, bossActions.Count)];
    }

    private static EnemyIds getRandomEnemyType(int missionIndex)
    {
        Random.InitState(missionIndex);

        PlanetIds missionPlanetType = getMissionPlanetType(missionIndex);
        var spawnData = EnemyConfig.getEnemyIdsOnPlanet(missionPlanetType, int.MaxValue);
        var randomEnemySpawnDataIndex = Random.Range(0, spawnData.Length);
        var enemyType = spawnData[randomEnemySpawnDataIndex];

        return enemyType;
    }

    private static PlanetIds getMissionPlanetType(int missionIndex)
    {
        var galaxyConfig = GameData.Instance.GalaxyConfigPrefab;
        // Maps the global mission index to sector, system and in-system position to find the
        // planet.
        int systemIndex = galaxyConfig.GetSystemOfLevel(missionIndex);
        int sectorIndex = galaxyConfig.GetSectorOfLevel(missionIndex);
        int indexOfMissioninSystem = galaxyConfig.GetMissionIndexRelativeToSystem(missionIndex);
        var planetInfo = galaxyConfig.GetPlanetInfo(sectorIndex, systemIndex, indexOfMissioninSystem);
        return planetInfo.PlanetType;
    }
}
