using System;

/// <summary>
/// One weapon stat that a WeaponStatBar shows: its label and how to read the stat's base value
/// from a weapon's specs.
/// </summary>
public class WeaponStatsContainer
{
    public string Name;
    public Func<WeaponSpecs, float> GetWeaponBaseStat;
}
