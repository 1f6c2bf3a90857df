/*
 * Builds one RuntimeSector GameObject with one RuntimeSectorSystem per event place and per
 * configured system. It first reseeds the shared GalaxyManager.Random with the given seed.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SectorGenerator
{
    public static RuntimeSector GenerateSingleSector(SectorInfo info, int seed, int sectorIndex, float scale = 1f, float thicknessMultiplier = 1f)
    {
        GalaxyManager.Random.InitState(seed);

        RuntimeSector sector = new GameObject("Sector").AddComponent<RuntimeSector>();
        sector.SectorIndex = sectorIndex;
        sector.transform.eulerAngles = new Vector3(90, 0, 0);

        int systemCount = info.Systems.Count + info.EventPlaces.Count;
        int counterLimit = systemCount;

        List<RuntimeSectorSystem> systemList = new List<RuntimeSectorSystem>();

        // Generate systems
        for (int i = 0; i < counterLimit; i++)
        {
            var sectorSystem = new GameObject("System").AddComponent<RuntimeSectorSystem>();
            // Event places take the first slots with null Info, and configured systems follow in
            // order. Example: 2 events and 3 systems give null at i = 0 and 1, and Systems[0..2]
            // at i = 2 to 4.
            sectorSystem.Info = i < info.EventPlaces.Count ? null : info.Systems[i - info.EventPlaces.Count];
            var pin = sectorSystem.gameObject.AddComponent<ScreenPin>();
            pin.SectorIndex = sectorIndex;
            // Offsets by the event count, so in that example the pins get -2, -1, 0, 1, 2.
            pin.SystemIndex = i - info.EventPlaces.Count;
            pin.PlanetIndex = -1;
            sectorSystem.SectorIndex = sectorIndex;
            sectorSystem.ParentSector = sector;
            sectorSystem.Scale = scale;
            sectorSystem.transform.SetParent(sector.transform);
            systemList.Add(sectorSystem);

            // Place the system using precalculated values
            sectorSystem.transform.position = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(seed, sectorIndex, i);
            pin.PositionToRestore = sectorSystem.transform.position;
        }

        var connectionLines = new List<DottedLink>();

        // Filled after the loop. Each system's Start runs later, so its SystemIndex can be
        // resolved from this list there.
        sector.Systems.AddRange(systemList);
        sector.ConnectionLines = connectionLines.ToArray();
        return sector;
    }

    private static Vector2 GetDirection(float angle)
    {
        Vector2 direction = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
        return direction;
    }
}
