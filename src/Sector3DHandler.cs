/*
 * Owns the generated sector objects and switches the 3D scene between sector view and a single
 * system's view. Start generates sectors 0 and 1 with seed 0 and gives the camera a sector-view
 * token. GenerateSector caches sectors by index. ZoomToSystem and ZoomToPlanet set expansion,
 * visibility, and the choice of low- or high-poly planet models across every created system, then
 * give the camera the matching token.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class Sector3DHandler : MonoBehaviour
{
    [Header("References")]
    public CameraLogic MainCamera;

    public List<RuntimeSector> AllCreatedSectors = new List<RuntimeSector>();

    public RuntimeSector CurrentSectorObject
    {
        // Null when the current sector index has not been generated.
        get { return AllCreatedSectors.FirstOrDefault(x => x.SectorIndex == GalaxyManager.Instance.GetCurrentSectorIndex()); }
    }

    // Use this for initialization
    void Start()
    {
        GenerateSector(GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(0), 0, 0);
        GenerateSector(GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(1), 0, 1);
        MainCamera.SetToken(new SectorViewLogicToken());
    }
    
	// Update is called once per frame
	void Update ()
    {
	}

    public RuntimeSector GenerateSector(SectorInfo info, int seed, int index)
    {
        // Check if this sector was created already
        var existing = AllCreatedSectors.FirstOrDefault(x => x.SectorIndex == index);
        if (existing != null)
        {
            return existing;
        }

        // No sector was created, so create a new one
        var runtimeSectorObject = SectorGenerator.GenerateSingleSector(info, seed, index);
        runtimeSectorObject.transform.SetParent(this.transform);
        AllCreatedSectors.Add(runtimeSectorObject);

        return runtimeSectorObject;
    }
    
    /// <summary>
    /// Expands only the matching system of the current sector and collapses all others. It shows
    /// every system with low-poly planets and restores all connections.
    /// </summary>
    public void ZoomToSystem(int systemIndex)
    {
        var allSysttems = AllCreatedSectors.SelectMany(x => x.Systems).ToArray();
        for (int i = 0; i < allSysttems.Length; i++)
        {
            // Only sets the flag; RuntimeSectorSystem.Update applies it, and only for unlocked
            // systems.
            allSysttems[i].ExpandedState = (allSysttems[i].SystemIndex == systemIndex && allSysttems[i].SectorIndex == GalaxyManager.Instance.GetCurrentSectorIndex());
            allSysttems[i].SetHidden(false);
            allSysttems[i].gameObject.SetActive(true);
            for (int j = 0; j < allSysttems[i].RuntimePlanets.Count; j++)
            {
                allSysttems[i].HighPolyPlanets[j].SetActive(false);
                allSysttems[i].LowPolyPlanets[j].SetActive(true);
            }
        }
        AllCreatedSectors.ForEach(x => x.HideConnections(false));
        MainCamera.SetToken(new SectorViewLogicToken());
    }

    public IZoomable[] GetSnapHints()
    {
        return AllCreatedSectors.SelectMany(x => x.Systems).Select(x => (IZoomable)x).ToArray();
    }

    /// <summary>
    /// Hides every system's boss indicator and deactivates every system except the current one. It
    /// hides connections of other sectors, swaps the current sector's planets to high-poly models,
    /// then hides the current sector's connections too.
    /// </summary>
    public void ZoomToPlanet(int planetIndex)
    {
        var systemIndex = GalaxyManager.Instance.GetCurrentSystemIndex();
        var targetSystem = CurrentSectorObject.Systems[systemIndex];
        
        // Set visibility levels
        var allSysttems = AllCreatedSectors.SelectMany(x => x.Systems).ToArray();
        for (int i = 0; i < allSysttems.Length; i++)
        {
            allSysttems[i].SetHidden(true);
            allSysttems[i].gameObject.SetActive(allSysttems[i].SystemIndex == systemIndex
                && allSysttems[i].SectorIndex == GalaxyManager.Instance.GetCurrentSectorIndex());
        }
        var currentSector = GalaxyManager.Instance.GetCurrentSectorIndex();
        for (int i = 0; i < AllCreatedSectors.Count; i++)
        {
            AllCreatedSectors[i].HideConnections(AllCreatedSectors[i].SectorIndex != currentSector);
        }
        CurrentSectorObject.Systems.SelectMany(x => x.LowPolyPlanets).ToList().ForEach(x => x.SetActive(false));
        CurrentSectorObject.Systems.SelectMany(x => x.HighPolyPlanets).ToList().ForEach(x => x.SetActive(true));

        MainCamera.SetToken(new SystemViewLogicToken());
        CurrentSectorObject.HideConnections(true);
    }
}
