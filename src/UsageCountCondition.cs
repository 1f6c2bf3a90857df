/*
 * Gate that allows an action until it has been used numberOfUses times since Init.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "NewCondition", menuName = "Config/ActionCondition/UsageCountCondition")]
public class UsageCountCondition : ActionCondition
{
    private int currentNumberOfUses;
    public int numberOfUses = 1;

    public override void Init (GameObject self)
    {
        currentNumberOfUses = 0;
    }

    public override bool IsConditionMet (GameObject self)
    {
        // With the default of 1, the first check passes, and every check after one ActionUsed
        // fails.
        return currentNumberOfUses < numberOfUses;
    }

    public override void ActionUsed ()
    {
        currentNumberOfUses += 1;
    }
}
