/// <summary>
/// Building standing in a base slot; BUILDING_NONE (the default) is an empty slot. The other ids
/// are the buildings of the base config.
/// </summary>
public enum BaseBuildingType
{
    BUILDING_NONE,
    BUILDING_CRYSTAL_MINE,
    BUILDING_DEFENSE_TURRET
}
