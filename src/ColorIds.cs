/// <summary>
/// Ids of the ColorConfig list: the rarity colours of the price lists and the objective colours.
/// </summary>
public enum ColorIds
{
    COLOR_COMMON,
    COLOR_RARE,
    COLOR_EPIC,
    COLOR_GALACTIC,
    COLOR_COMPLETED,
    COLOR_FAILED
}
