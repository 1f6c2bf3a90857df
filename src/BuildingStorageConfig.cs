using System;

/// <summary>
/// Storage that a building adds, at a level, to the capacity of one resource.
/// </summary>
[Serializable]
public class BuildingStorageConfig
{
    public int Level;
    public BuildingResourceType GrindType;
    public int GrindStorageCapacity;
}
