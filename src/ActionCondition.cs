/*
 * Base for pluggable gates: Init prepares, IsConditionMet checks, ActionUsed records.
 */
using UnityEngine;

public abstract class ActionCondition : ScriptableObject
{
    public abstract bool IsConditionMet (GameObject self);

    public virtual void Init (GameObject self)
    {
    }

    public virtual void ActionUsed ()
    {
    }
}
