/// <summary>
/// Kind of a base slot: builder slots take the standard buildings, defence slots the defences.
/// </summary>
public enum BaseSlotType
{
    TYPE_BUILDER,
    TYPE_DEFENSE
}
