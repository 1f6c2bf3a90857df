/// <summary>
/// An object that reacts to the player tapping it (tap controls).
/// </summary>
public interface ITouchableItem
{
    /// <summary>
    /// Returns whether the touch was taken, so the tap does not also move the player.
    /// </summary>
    bool touched();
}
