using UnityEngine.UI;

/// <summary>
/// The in-game pause button: a Button that the tutorial switches off and on through interactable.
/// </summary>
public class DelayedButton : Button
{
}
