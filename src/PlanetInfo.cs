using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One planet of a system: its kind and its level numbers. GalaxyConfig fills in the indices.
/// </summary>
[Serializable]
public class PlanetInfo
{
    public PlanetIds PlanetType;
    public List<int> Levels = new List<int>();

    [HideInInspector]
    public int SectorIndex;
    [HideInInspector]
    public int SystemIndex;
    [HideInInspector]
    public int PlanetIndex;
}
