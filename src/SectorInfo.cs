using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SectorInfo
{
    [Tooltip("Color which will represent the sector")]
    public Color Color = Color.blue;
    [Tooltip("Children system configuration")]
    public List<SectorSystemInfo> Systems = new List<SectorSystemInfo>();
    [Tooltip("Special events configuration")]
    public List<SpecialEventInfo> EventPlaces = new List<SpecialEventInfo>();

    /// <summary>
    /// Sector indexes wrap around the name list; for example, with 5 names, sector 7 gets name 2
    /// followed by " 2". An empty list makes the modulo throw.
    /// </summary>
    public string GetName(int sector)
    {
        // Sector names repeat with a number suffix once the list is exhausted.
        var totalSectors = GameData.Instance.GalaxyConfigPrefab.SectorNames.Count;
        int wholeNumber = sector % totalSectors;
        int repeatedNumber = sector / totalSectors + 1;
        string name = GameData.Instance.GalaxyConfigPrefab.SectorNames[wholeNumber];
        if (repeatedNumber > 1)
        {
            name += " " + repeatedNumber.ToString();
        }
        return name;
    }
}

/// <summary>
/// Class for storing configuration of a single system
/// </summary>
[Serializable]
public class SectorSystemInfo
{
    [Tooltip("System name, left empty to be auto-generated")]
    public string Name;
    [Tooltip("Star (system central celestial body) prefab")]
    public GameObject SystemStarPrefab;
    [Tooltip("Planet configurations")]
    public List<PlanetInfo> Planets = new List<PlanetInfo>();

    /// <summary>
    /// Returns system name (or generates a new one, if provided is empty)
    /// </summary>
    /// <param name="sector"></param>
    /// <param name="system"></param>
    /// <returns></returns>
    public string GetName(int sector, int system)
    {
        // Seeds the shared generator per sector and system, so a generated name depends only on
        // those indexes.
        GalaxyManager.Random.InitState(sector + 928911 + system * 4);
        // A generated name is stored in Name, so later calls return it without generating again.
        return string.IsNullOrEmpty(Name) ? Name = GameData.Instance.GalaxyConfigPrefab.GalaxyNameGenerator.GetRandomName() : Name;
    }
}

[Serializable]
public class SpecialEventInfo
{

}
