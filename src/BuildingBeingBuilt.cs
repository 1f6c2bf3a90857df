/// <summary>
/// The base building under construction, as BaseController.GetBuildingBeingBuilt reports it
/// (BUILDING_NONE, level -1 and time -1 when none). A struct, so its fields can be set one by one
/// on an unassigned local.
/// </summary>
public struct BuildingBeingBuilt
{
    public BaseBuildingType BuildingType;
    public int Level;
    /// <summary>
    /// Seconds until it is done, by the system clock; negative once the end has passed.
    /// </summary>
    public double TimeLeft;
}
