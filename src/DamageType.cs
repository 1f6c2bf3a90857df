/// <summary>
/// Kind of a hit, for the damage number's look and its side effects. TYPE_NORMAL is the plain
/// weapon damage that turns critical on a weak spot; TYPE_DEFAULT is the plain damage of enemies,
/// skills and effects.
/// </summary>
public enum DamageType
{
    TYPE_DEFAULT,
    TYPE_NORMAL,
    TYPE_CRITICAL,
    TYPE_FIRE,
    TYPE_ELECTRIC,
    TYPE_POISON,
    TYPE_HEAL,
    TYPE_CHARGE
}
