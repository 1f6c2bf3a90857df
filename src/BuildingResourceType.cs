/// <summary>
/// Resource that a building grinds or stores; GRIND_NONE (the default) for buildings that grind
/// nothing. Only crystals are paid out to the player.
/// </summary>
public enum BuildingResourceType
{
    GRIND_NONE,
    RESOURCE_CRYSTAL
}
