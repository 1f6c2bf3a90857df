/*
 * Gate that passes once CooldownSeconds have elapsed since ActionUsed was last called.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "NewCondition", menuName = "Config/ActionCondition/CooldownCondition")]
public class CooldownCondition : ActionCondition
{
    private float lastUsageTimestamp;
    public float CooldownSeconds = 10.0f;

    public override void Init (GameObject self)
    {
        // Because the stamp starts at 0, the first check passes only after CooldownSeconds of game
        // time.
        lastUsageTimestamp = 0.0f;
    }

    public override bool IsConditionMet (GameObject self)
    {
        return Time.time > lastUsageTimestamp + CooldownSeconds;
    }

    public override void ActionUsed ()
    {
        lastUsageTimestamp = Time.time;
    }
}
