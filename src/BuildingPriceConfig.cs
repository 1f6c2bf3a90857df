using System;

/// <summary>
/// Coins and crystals that a building's level costs.
/// </summary>
[Serializable]
public class BuildingPriceConfig
{
    public int Level;
    public int CoinAmount;
    public int CrystalAmount;
}
