/*
 * Holds a campaign's authored missions and boss fights and extends them without end: indexes past
 * the authored lists get generated missions and fights. Generated boss missions are placed with a
 * table of per-system planet counts, built once per session, in which the last mission of each
 * system is the boss.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCampaign", menuName = "Config/Campaign")]
public class Campaign : ScriptableObject
{
    /// <summary>
    /// Shared by all Campaign assets and reseeded before each draw in IsBossMission.
    /// </summary>
    private static RandomWrapper random = new RandomWrapper();

    public List<Mission> Missions;
    public List<GameObject> RandomMandatoryObjectives;
    public List<GameObject> RandomOptionalObjectives;
    public GameObject EndMissionObjective;
    public GameObject BossObjective;

    [Space(8)]
    public List<BossFightConfig> BossFights;
    /// <summary>
    /// One container is drawn from each of these groups for every generated boss fight.
    /// </summary>
    public List<BossActionContainer> BossActionsGoupA;
    public List<BossActionContainer> BossActionsGoupB;
    public List<BossActionContainer> BossActionsGoupC;

    /// <summary>
    /// Starts null when loaded and is built on first use by IsBossMission.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    private List<int> randomPlanetCountsInSystems;
    [System.NonSerialized]
    [HideInInspector]
    private int totalPlanetCount;

    public Mission GetMission(int missionIndex)
    {
        if (Missions.Count > missionIndex)
        {
            return Missions[missionIndex];
        }
        else if (IsBossMission(missionIndex))
        {
            return MissionsGenerator.GenerateBossMission(missionIndex, BossObjective, EndMissionObjective);
        }
        else
        {
            return MissionsGenerator.GenerateRandomMission(missionIndex, RandomMandatoryObjectives, RandomOptionalObjectives, EndMissionObjective);
        }
    }

    public BossFightConfig GetBossFightConfigForMission(int missionIndex)
    {
        var galaxyConfig = GameData.Instance.GalaxyConfigPrefab;
        int systemIndex = galaxyConfig.GetSystemOfLevel(missionIndex);
        int sectorIndex = galaxyConfig.GetSectorOfLevel(missionIndex);
        // BossFights is indexed by system across the whole galaxy, so the system's index within
        // its sector is converted to an absolute index first.
        int absoluteSystemIndex = galaxyConfig.RelativeSystemToAbsolute(sectorIndex, systemIndex);
        if (BossFights.Count > absoluteSystemIndex)
        {
            return BossFights[absoluteSystemIndex];
        }
        else
        {
            return BossFightsGenerator.GenerateRandomBossFight(missionIndex, BossActionsGoupA, BossActionsGoupB, BossActionsGoupC);
        }
    }

    /// <summary>
    /// Takes an absolute system index; a generated fight is seeded with that system's boss mission
    /// index.
    /// </summary>
    public BossFightConfig GetBossFightConfigForSystem(int systemIndex)
    {
        if (BossFights.Count > systemIndex)
        {
            return BossFights[systemIndex];
        }
        else
        {
            var galaxyConfig = GameData.Instance.GalaxyConfigPrefab;
            var bossMissionIndex = galaxyConfig.GetBossMissionIndexForAbsoluteSystemIndex(systemIndex);
            return BossFightsGenerator.GenerateRandomBossFight(bossMissionIndex, BossActionsGoupA, BossActionsGoupB, BossActionsGoupC);
        }
    }

    public bool IsBossMission(int missionIndex)
    {
        if (missionIndex < this.Missions.Count)
        {
            // An authored mission is a boss mission if any of its objectives uses the
            // BossObjective prefab.
            for (int i = 0; i < Missions[missionIndex].Objectives.Count; i++)
            {
                if (Missions[missionIndex].Objectives[i].MainPrefab == BossObjective)
                {
                    return true;
                }
            }

            return false;
        }
        else
        {
            if (randomPlanetCountsInSystems == null || randomPlanetCountsInSystems.Count == 0)
            {
                randomPlanetCountsInSystems = new List<int>();
                // The table covers 200 systems, and each count is drawn right after InitState(i ^
                // 2889), which ties it to the system's index.
                for (int i = 0; i < 200; i++)
                {
                    random.InitState(i ^ 2889);
                    var count = random.Range(3, 7);
                    randomPlanetCountsInSystems.Add(count);
                    totalPlanetCount += count;
                }
            }

            // This is the position among generated missions; the modulo wraps indexes beyond all
            // 200 systems back onto the table.
            int indexOfLevelInGalaxyWithoutMissions = (missionIndex - Missions.Count) % totalPlanetCount;
            int sumOfPlanetsBeforeSystemIndex = 0;
            for (int i = 0; i < randomPlanetCountsInSystems.Count; i++)
            {
                int levelCountInSystem = randomPlanetCountsInSystems[i];
                sumOfPlanetsBeforeSystemIndex += levelCountInSystem;
                // Example: with 10 authored missions and counts 4, 5, index 13 maps to 3; the
                // first sum, 4, exceeds 3, and the relative index is 4 - (4 - 3) = 3, the last
                // slot, so it is a boss. Index 14 maps to 4, which falls in the second system at 5
                // - (9 - 4) = 0, so it is not a boss.
                if (sumOfPlanetsBeforeSystemIndex > indexOfLevelInGalaxyWithoutMissions)
                {
                    int relativeMissionIdexInSystem = levelCountInSystem - (sumOfPlanetsBeforeSystemIndex - indexOfLevelInGalaxyWithoutMissions);
                    if (relativeMissionIdexInSystem == levelCountInSystem - 1)//last mission
                    {
                        return true;
                    }
                    return false;
                }
            }

            return false;
        }
    }
}
