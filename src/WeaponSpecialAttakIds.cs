/// <summary>
/// Special attack of a weapon's special mode (WeaponSpecs.specialAttackType). SpecialShootingHandler
/// reads it as SpecialAttackType, the same type (see SpecialAttackType.cs). Any value but the range
/// attack works like the fire-rate attack.
/// </summary>
public enum WeaponSpecialAttakIds
{
    SPECIAL_ATTACK_NONE,
    SPECIAL_ATTACK_INCREASE_FIRERATE,
    SPECIAL_ATTACK_INCREASE_RANGE
}
