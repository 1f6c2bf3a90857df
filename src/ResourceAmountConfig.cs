using System;

/// <summary>
/// An amount of one base resource (the default storage capacity of BaseController).
/// </summary>
[Serializable]
public class ResourceAmountConfig
{
    public BuildingResourceType GrindType;
    public int Amount;
}
