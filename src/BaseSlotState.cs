/// <summary>
/// State of a base slot. A new slot is empty (the default).
/// </summary>
public enum BaseSlotState
{
    STATE_EMPTY,
    STATE_BUILDING,
    STATE_COMPLETE,
    STATE_DESTROYED
}
