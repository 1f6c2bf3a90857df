using System;

/// <summary>
/// Health of a defence building at a level.
/// </summary>
[Serializable]
public class BuildingHealthConfig
{
    public int Level;
    public float MaxHealth;
}
