using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the missions of the levels past the campaign's authored ones. A mission depends only on
/// its index (own seeded generator), so the galaxy's points and the session agree on it.
/// </summary>
public static class MissionsGenerator
{
    private static readonly RandomWrapper _random = new RandomWrapper();

    /// <summary>
    /// The boss objective first (MissionController colours objective 0 of a boss level as the
    /// boss), then the end-of-mission objective, unlocked by the boss objective.
    /// </summary>
    public static Mission GenerateBossMission(int missionIndex, GameObject bossObjective, GameObject endMissionObjective)
    {
        Mission mission = createMission(missionIndex);
        int boss = addObjective(mission, bossObjective, false);
        int end = addObjective(mission, endMissionObjective, false);
        addDependency(mission, boss, end);
        return mission;
    }

    /// <summary>
    /// One or two different mandatory objectives, one optional objective, and the end-of-mission
    /// objective, unlocked once every mandatory objective is done.
    /// </summary>
    public static Mission GenerateRandomMission(int missionIndex, List<GameObject> mandatoryObjectives, List<GameObject> optionalObjectives, GameObject endMissionObjective)
    {
        _random.InitState(missionIndex * 7919 + 104729);
        Mission mission = createMission(missionIndex);

        List<GameObject> mandatoryLeft = mandatoryObjectives == null ? new List<GameObject>() : new List<GameObject>(mandatoryObjectives);
        int mandatoryCount = Mathf.Min(_random.Range(1, 3), mandatoryLeft.Count);
        List<int> mandatoryIndices = new List<int>();
        for (int i = 0; i < mandatoryCount; i++)
        {
            int pick = _random.Range(0, mandatoryLeft.Count);
            int index = addObjective(mission, mandatoryLeft[pick], false);
            if (index >= 0)
            {
                mandatoryIndices.Add(index);
            }
            mandatoryLeft.RemoveAt(pick);
        }

        addObjective(mission, _random.RandomEntry(optionalObjectives), true);

        int end = addObjective(mission, endMissionObjective, false);
        for (int i = 0; i < mandatoryIndices.Count; i++)
        {
            addDependency(mission, mandatoryIndices[i], end);
        }
        return mission;
    }

    private static Mission createMission(int missionIndex)
    {
        Mission mission = (Mission)ScriptableObject.CreateInstance(typeof(Mission));
        mission.name = "GeneratedMission_" + missionIndex;
        // mapSize stays (0, 0): the level generator's defaults apply.
        return mission;
    }

    /// <summary>
    /// The new objective's index, or -1 (nothing added) when there is no prefab.
    /// </summary>
    private static int addObjective(Mission mission, GameObject prefab, bool isOptional)
    {
        if (prefab == null)
        {
            return -1;
        }
        Objective objective = new Objective();
        objective.MainPrefab = prefab;
        objective.IsOptional = isOptional;
        mission.Objectives.Add(objective);
        return mission.Objectives.Count - 1;
    }

    private static void addDependency(Mission mission, int parentIndex, int childIndex)
    {
        if (parentIndex < 0 || childIndex < 0)
        {
            return;
        }
        ObjectiveDependency dependency = new ObjectiveDependency();
        dependency.ParentIndex = parentIndex;
        dependency.ChildIndex = childIndex;
        mission.ObjectivesDependencies.Add(dependency);
    }
}
