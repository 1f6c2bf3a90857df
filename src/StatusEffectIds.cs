/// <summary>
/// Status effect of a StatusEffectHandler; STATUS_NONE for none.
/// </summary>
public enum StatusEffectIds
{
    STATUS_NONE,
    STATUS_STUNNED,
    STATUS_STAGGERED,
    STATUS_POISONED
}
