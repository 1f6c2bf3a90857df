/// <summary>
/// Mode of the BaseController, set in the inspector. MODE_SLOT (the player walks the base and
/// picks slots) is the mode that BaseSlotActivityHandler calls MODE_BUILDING; the two names share
/// one value so the controller and the slot handlers agree.
/// </summary>
public enum BaseControllerMode
{
    MODE_SLOT,
    MODE_BUILDING = MODE_SLOT,
    MODE_MENU,
    MODE_SPECTATOR
}
