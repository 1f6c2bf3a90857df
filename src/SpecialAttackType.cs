// SpecialShootingHandler reads WeaponSpecs.specialAttackType (a WeaponSpecialAttakIds) into a
// SpecialAttackType and switches on SpecialAttackType values: both names are one enum.
global using SpecialAttackType = WeaponSpecialAttakIds;
