using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-level action panel (object named "IngameActionPanel"). updateLayout shows the attack
/// button only with the stick-and-button controls. The button object stays active, because
/// enemy effects find it by name, so only its graphics and AttackButton are switched.
/// </summary>
public class IngameActionPanel : MonoBehaviour
{
    public GameObject attackButton;

    void Start()
    {
        updateLayout();
    }

    public void updateLayout()
    {
        if (attackButton == null || GameData.Instance == null)
        {
            return;
        }
        bool show = GameData.Instance.getControlsType() == ControlsType.CONTROLS_STICK_ATTACK_BUTTON;
        foreach (Graphic graphic in attackButton.GetComponentsInChildren<Graphic>())
        {
            graphic.enabled = show;
        }
        AttackButton button = attackButton.GetComponent<AttackButton>();
        if (button != null)
        {
            button.enabled = show;
        }
    }
}
