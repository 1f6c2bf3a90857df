using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One building of the base (an entry of BaseController.BuildingsConfiguration). A building is
/// offered only while Enabled and while MaximumBuildLevel equals the number of BuildLevels; its
/// per-level lists hold one entry a level, matched by their Level.
/// </summary>
[Serializable]
public class BuildingConfig
{
    public bool Enabled;
    public BaseBuildingType Type;
    public BaseSlotType SlotType;
    public int MaximumBuildLevel;
    [Tooltip("0 means no limit")]
    public int MaximumNumberOfInstances;
    public BuildingResourceType GrindType;

    [Tooltip("Prefab shown at each level, indexed by level")]
    public GameObject[] BuildingPrefabs;
    public GameObject BuildingDestroyedPrefab;
    public Material BuildingInProgressMaterial;

    public List<BuildingLevelConfig> BuildLevels = new List<BuildingLevelConfig>();
    public List<BuildingPriceConfig> BuildPrices = new List<BuildingPriceConfig>();
    public List<BuildingTimeConfig> BuildTimes = new List<BuildingTimeConfig>();
    public List<BuildingGrindConfig> GrindLevels = new List<BuildingGrindConfig>();
    public List<BuildingHealthConfig> HealthLevels = new List<BuildingHealthConfig>();
    public List<BuildingStorageConfig> StorageLevels = new List<BuildingStorageConfig>();
}
