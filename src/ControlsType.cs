/// <summary>
/// The player's controls; the default is CONTROLS_STICK_ATTACK_BUTTON (PlayerData). The console
/// command debugswitchcontrolstotype picks one by its 1-based position in Enum.GetValues, which
/// runs in value order, so the values count from 1 in the order of debugswitchcontrols' cycle.
/// </summary>
public enum ControlsType
{
    CONTROLS_TAP = 1,
    CONTROLS_STICK_ATTACK_BUTTON = 2,
    CONTROLS_STICK_AUTO_ATTACK = 3
}
