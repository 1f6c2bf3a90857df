/*
 * Objective holds one objective's setup and its runtime references. CreateObjective instantiates
 * the prefab under the MissionController, takes the handler from the instance's children, enlarges
 * mesh bounds, names the object after the handler and resets the parent list. Mission is an asset
 * that lists the objectives and their parent-child dependencies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Objective
{
    public GameObject MainPrefab;
    public bool IsOptional;

    public IObjectiveHandler Handler;

    [HideInInspector]
    public GameObject ObjectiveGameObject;

    [HideInInspector]
    public List<int> ParentObjectives;

    public GameObject CreateObjective()
    {
        // MissionController.Start fills this list from the mission's dependencies.
        ParentObjectives = new List<int>();
        ObjectiveGameObject = UnityEngine.Object.Instantiate(MainPrefab, MissionController.Instance.transform);
        Handler = ObjectiveGameObject.GetComponentInChildren<IObjectiveHandler>();
        LevelController.increaseMeshBounds(ObjectiveGameObject, 2.5f);
        ObjectiveGameObject.name = Handler.GetName();
        return ObjectiveGameObject;
    }
}

[CreateAssetMenu(fileName = "NewMission", menuName = "Config/Mission")]
public class Mission : ScriptableObject
{
    [Tooltip("sets to [0,0] to use level generator defaults")]
    public Vector2 mapSize;
    public List<Objective> Objectives;
    public List<ObjectiveDependency> ObjectivesDependencies;

    public Mission()
    {
        Objectives = new List<Objective>();
        ObjectivesDependencies = new List<ObjectiveDependency>();
    }
}
