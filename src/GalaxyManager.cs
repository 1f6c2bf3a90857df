/*
 * Drives the galaxy map. It keeps the selected sector, system, planet and level indices, and
 * answers completion questions from GameData's galaxy config and level records. It also moves the
 * 3D view and the UI between sector and system views. ZoomToSector builds the neighbouring sectors
 * and then picks a system. ZoomToSystem and ZoomToPlanet update the indices, rebuild the zoomed
 * object, notify Sector3DHandler and GalaxyUiHandler, and switch the view type, which in turn
 * shows the matching boss model. GetNextObjectIndicesToPlay finds the first unfinished sector,
 * system and planet and caches the result in static fields. On start, a coroutine waits a frame
 * and then either plays a completion animation or moves straight to the next object to play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Acts as a scene singleton. Instance is reassigned to this object in Awake, Start and every
/// Update, so other code reaches it through GalaxyManager.Instance.
/// </summary>
public class GalaxyManager : MonoBehaviour
{
    [Tooltip("Check this at runtime to have some debug powers.")]
    public bool DebugMode;

    /// <summary>
    /// Passed to Sector3DHandler.GenerateSector and to the world-position lookup, so the same seed
    /// reproduces the same layout.
    /// </summary>
    public int Seed;
    public enum AnimationType
    {
        Immediately,
        Short,
        Long
    }

    [Header("References")]
    public GalaxyUIHandler GalaxyUiHandler;
    public Sector3DHandler Sector3DHandler;
    public MeshRenderer BackgroundRenderer;
    /// <summary>
    /// Raised with the newly selected index after a selection change.
    /// </summary>
    public Action<int> OnSelectedSectorChanged;
    public Action<int> OnSelectedSystemChanged;
    public Action<int> OnSelectedPlanetChanged;
    public Action<int> OnSelectedLevelChanged;
    public Action<ViewType> OnViewTypeChanged;
    /// <summary>
    /// Each entry must carry a BossTypeHint component. SetCurrentViewType activates only the
    /// entries whose enemy type matches the current system's boss, and Update3DBosses tints all of
    /// them.
    /// </summary>
    public GameObject[] bosses3D;
    
    /// <summary>
    /// The deepest runtime object (sector, system or planet) that matches the current indices. It
    /// is rebuilt by UpdateCurrentZoomedObject after every index change.
    /// </summary>
    private IGalaxyObject currentZoomedObject;
    private int currentSectorIndex;
    private int currentSystemIndex;
    private int _currentPlanetIndex;
    private int currentLevel;
    /// <summary>
    /// A value of -1 means no planet is selected. ZoomToSystem sets it so that the zoomed object
    /// resolves to the system itself.
    /// </summary>
    private int currentPlanetIndex
    {
        get { return _currentPlanetIndex; }
        set { _currentPlanetIndex = value; }
    }

    /// <summary>
    /// Reset to zero on every view change and advanced by unscaled time in Update, so it keeps
    /// counting while time scale is zero.
    /// </summary>
    public float TimeFromViewSwitch { get; private set; }
    private ViewType viewType;
    public static GalaxyManager Instance { get; private set; }
    /// <summary>
    /// LateMoveOn checks these flags, testing the system flag first. Each animation coroutine
    /// clears its own flag before running, so the animation plays once per setting.
    /// </summary>
    public static bool PerformAnimationAfterSystemComplete;
    public static bool PerformAnimationAfterPlanetComplete;
    /// <summary>
    /// Set when the view switches to SystemView. ZoomToSystem consumes it and redraws the boss
    /// holograms only then.
    /// </summary>
    bool needRefreshBossHolograms = false;
    
    public static Color BossGreenColor = new Color(0.3f, 1f, 0.2f);
    public static Color BossRedColor = new Color(1f, 0f, 0f);
    public static RandomWrapper Random = new RandomWrapper();

    /// <summary>
    /// Walks the created sectors and picks the one whose SectorIndex equals the current sector. It
    /// then narrows to the system at list position currentSystemIndex and the planet at list
    /// position currentPlanetIndex. Each match overwrites the previous one, so the result is the
    /// deepest level found. Example: with indices (2, 1, -1), sector 2 and its system 1 match, but
    /// no planet has index -1, so the result is system 1. Systems here are matched by list
    /// position, not by their SystemIndex property.
    /// </summary>
    private void UpdateCurrentZoomedObject()
    {
        // Cleared first, so the result stays null when the current sector has not been generated.
        currentZoomedObject = null;
        for (int sector = 0; sector < Sector3DHandler.AllCreatedSectors.Count; ++sector)
        {
            if (Sector3DHandler.AllCreatedSectors[sector].SectorIndex != currentSectorIndex)
            {
                continue;
            }
             currentZoomedObject = Sector3DHandler.AllCreatedSectors[sector];
            for (int system = 0; system < Sector3DHandler.AllCreatedSectors[sector].Systems.Count; ++system)
            {
                if (system != currentSystemIndex)
                {
                    continue;
                }
                currentZoomedObject = Sector3DHandler.AllCreatedSectors[sector].Systems[system];
                for (int planet = 0; planet < Sector3DHandler.AllCreatedSectors[sector].Systems[system].RuntimePlanets.Count; ++planet)
                {
                    if (planet == currentPlanetIndex)
                    {
                        currentZoomedObject = Sector3DHandler.AllCreatedSectors[sector].Systems[system].RuntimePlanets[planet];
                        break;
                    }
                }
            }
        }
    }
    
    public IGalaxyObject GetCurrentGalaxyObject()
    {
        return currentZoomedObject;
    }

    public int GetCurrentLevelToPlay()
    {
        return currentLevel;
    }

    public int GetCurrentSectorIndex()
    {
        return currentSectorIndex;
    }

    public int GetCurrentSystemIndex()
    {
        return currentSystemIndex;
    }

    public int GetCurrentPlanetIndex()
    {
        return currentPlanetIndex;
    }

    public int HowManySystemsIsInSector(int sectorIndex)
    {
        return GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex);
    }
    
    /// <summary>
    /// Negative indices return 0 without querying the config, so callers can pass -1 to mean
    /// nothing is selected.
    /// </summary>
    public int HowManyPlanetsIsInSystem(int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return 0;
        }
        
        if (systemIndex <0)
        {
            return 0;
        }

        return GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex);
    }

    /// <summary>
    /// Each planet holds exactly one level here, so any valid triple gives 1 and any negative index
    /// gives 0.
    /// </summary>
    public int HowManyLevelsIsInPlanet(int planetIndex, int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return 0;
        }
        
        if (systemIndex <0)
        {
            return 0;
        }

        if (planetIndex < 0)
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Flattens the level numbers of every planet in the sector in config order and compares the
    /// given level with the last one.
    /// </summary>
    public bool IsLevelFinalInSector(int level, int sectorIndex)
    { 
        var allLevels = GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(sectorIndex).Systems
            .SelectMany(x => x.Planets)
            .SelectMany(x => x.Levels)
            .ToArray();
        
        return allLevels.Last() == level;
    }
    
    /// <summary>
    /// A planet counts as completed when its single level number, from GetLevelNumber, is recorded
    /// as completed in GameData.
    /// </summary>
    public bool IsPlanetCompleted(int planetIndex, int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return false;
        }
        
        if (systemIndex <0)
        {
            return false;
        }

        if (planetIndex < 0)
        {
            return false;
        }

        bool allLevelsCompleted = GameData.Instance.isLevelCompleted(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex));
        return allLevelsCompleted;
    }

    public bool IsSystemCompleted(int systemIndex, int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return false;
        }
        
        if (systemIndex <0)
        {
            return false;
        }
        
        // Enumerable.All returns true for an empty range, so a system with zero planets counts as
        // completed.
        bool allPlanetsCompleted = Enumerable.Range(0, GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex))
            .All(x => IsPlanetCompleted(x, systemIndex, sectorIndex));

        return allPlanetsCompleted;
    }

    public bool IsSectorCompleted(int sectorIndex)
    {
        if (sectorIndex < 0)
        {
            return false;
        }
        
        // For the same reason, a sector reporting zero systems counts as completed.
        bool allSystemsCompleted = Enumerable.Range(0, GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex))
            .All(x => IsSystemCompleted(x, sectorIndex));

        return allSystemsCompleted;
    }

    /// <summary>
    /// Generates the sector and its immediate neighbours, clamped at 0. For example, sector 0
    /// builds 0 and 1, and sector 3 builds 2, 3 and 4. It then selects a system, refreshes the boss
    /// holograms and updates the UI.
    /// </summary>
    public void ZoomToSector(int sectorIndex, AnimationType fullAnimation)
    {
        for (int i = Mathf.Max(0, sectorIndex-1); i <= sectorIndex+1; ++i)
        {
            var ci = GameData.Instance.GalaxyConfigPrefab.GetSectorInfo(i);
            Sector3DHandler.GenerateSector(ci, Seed, i);   
        }
        
        currentSectorIndex = sectorIndex;
        UpdateCurrentZoomedObject();
        
        int level;
        int planet;
        int system;
        // This overwrites the sectorIndex parameter with the next-to-play sector. The two tests
        // below compare that value with the sector just selected.
        GetNextObjectIndicesToPlay(out sectorIndex, out system, out planet, out level);

        // When the next-to-play sector is elsewhere, the view opens on system 0. Otherwise it
        // opens on the system to play next. The two branches are mutually exclusive.
        if (sectorIndex != currentSectorIndex)
        {
            ZoomToSystem(0, AnimationType.Immediately);
        }

        if (sectorIndex == currentSectorIndex)
        {
            ZoomToSystem(system, AnimationType.Immediately);
        }

        RefreshBossHolograms();
        GalaxyUiHandler.UpdateUIState();
    }

    /// <summary>
    /// For every created sector and every system with at least one planet, the indicator is enabled
    /// only when the system has a boss level and is not yet completed. The flag is cleared first,
    /// so a refresh requested during this pass is not lost.
    /// </summary>
    void RefreshBossHolograms()
    {
        needRefreshBossHolograms = false;

        for (int i = 0; i < Sector3DHandler.AllCreatedSectors.Count; i++)
        {
            RuntimeSector sector = Sector3DHandler.AllCreatedSectors[i];
            var sysCount = GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sector.SectorIndex);

            for (int j = 0; j < sysCount; j++)
            {
                if (GameData.Instance.GalaxyConfigPrefab.GetPlanetCount( sector.SectorIndex, j) > 0)
                {
                    bool enable = HasSystemABoss(j, sector.SectorIndex) && !IsSystemCompleted( j, sector.SectorIndex);
                    IndicateABossSystem( j, sector.SectorIndex, enable);
                }
            }
        }
    }

	private static GameObject tempBossPrefab = null;
    /// <summary>
    /// Loads from the Resources folder under Prefabs/UI. Resources.Load returns null when no asset
    /// has that name.
    /// </summary>
    GameObject GetBossPrefabForLevel(string enemyName)
    {
		return Resources.Load<GameObject>("Prefabs/UI/"+enemyName);
    }
    
    public void ZoomToSystem(int systemIndex, AnimationType fullAnimation)
    {
        // An index outside the current sector means crossing a sector boundary. SeekIndices turns
        // the offset from the current system into a sector and system pair.
        if (systemIndex < 0 || systemIndex >= GameData.Instance.GalaxyConfigPrefab.GetSystemCount(currentSectorIndex))
        {
            int system, sector;
            GameData.Instance.GalaxyConfigPrefab.SeekIndices(currentSectorIndex, currentSystemIndex, systemIndex - currentSystemIndex, out sector, out system);
            // The move is refused unless the sector before the target is completed. Sector 0 is
            // exempt, because IsSectorCompleted(-1) always returns false.
            if (!GalaxyManager.Instance.IsSectorCompleted(sector-1) && sector != 0)
                return;
            currentSectorIndex = sector;
            systemIndex = system;
        }

        currentPlanetIndex = -1;
        
        currentSystemIndex = systemIndex;
        
        UpdateCurrentZoomedObject();
        
        Sector3DHandler.ZoomToSystem(systemIndex);
        
        GalaxyUiHandler.SetSnapHints(Sector3DHandler.GetSnapHints());

        SetCurrentViewType(ViewType.SectorView);
        OnSelectedSystemChanged?.Invoke(systemIndex);
        GalaxyUiHandler.UpdateUIState();
        UpdateFogOfWar();

        // The holograms are redrawn only if a system view was entered since the last refresh.
        if(needRefreshBossHolograms)
        {
            RefreshBossHolograms();
        }

    }

    /// <summary>
    /// Reasserts the static Instance so it points at this object. The call runs in Awake, Start and
    /// every Update.
    /// </summary>
    void KeepValidReferences()
    {
        Instance = this;
    }

    void Update()
    {
        KeepValidReferences();
        UpdateBackground();

        TimeFromViewSwitch += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Eases the background tint toward the current sector's colour each frame, by a fraction of
    /// Utils.UnscaledDeltaLerp * 0.1. The tint approaches the target gradually rather than jumping
    /// to it.
    /// </summary>
    void UpdateBackground()
    {
        var current = BackgroundRenderer.material.GetColor("_TintColor");
        var color = Color.Lerp(current, GameData.Instance.GalaxyConfigPrefab.GetSectorColor( currentSectorIndex), Utils.UnscaledDeltaLerp * 0.1f);
        BackgroundRenderer.material.SetColor("_TintColor", color);
    }

    void UpdateFogOfWar()
    {
        int level;
        int planet;
        int system;
        int _sector;
        GetNextObjectIndicesToPlay(out _sector, out system, out planet, out level);
        Vector3 target = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(Seed, _sector+1, 0) 
                         + Vector3.right * 40;
    }

    /// <summary>
    /// A negative index is clamped to 0. A system with no planets is treated as a transit rather
    /// than a destination. The method returns false only when the warp animation has been started
    /// and will finish the move later.
    /// </summary>
    public bool ZoomToPlanet (int planetIndex, AnimationType fullAnimation)
    {
        if (planetIndex < 0)
        {
            planetIndex = 0;
        }

        if (HowManyPlanetsIsInSystem(currentSystemIndex, currentSectorIndex) == 0)
        {
            var sect = GameData.Instance.GetLastCinematicSector();
            // Example: in current sector 2 with the stored cinematic sector at 3, the stored value
            // becomes 4 and the warp plays. On the next visit 2 + 1 is no longer 4, so the move
            // happens without the warp.
            if (currentSectorIndex + 1 == sect)
            {
                GameData.Instance.SetLastCinematicSector(sect + 1);
                GalaxyWarp.Active.PostAnimationAction = MoveOnDelayed;
                GalaxyWarp.Active.AnimationBegin();
                SetCurrentViewType(ViewType.Unset); // switch happens after post animation action is done
                return false;
            }
            else
            {
                SetCurrentViewType(ViewType.Unset);
                MoveOnDelayed();
            }
        }
        else
        {
            // The normal path sets the planet, zooms the 3D view, clears the snap hints, switches
            // to SystemView, refreshes the UI, tints the boss models and then raises the callback.
            currentPlanetIndex = planetIndex;
            UpdateCurrentZoomedObject();
            
            Sector3DHandler.ZoomToPlanet(planetIndex);
            GalaxyUiHandler.SetSnapHints(new IZoomable[]{});

            SetCurrentViewType(ViewType.SystemView);
            GalaxyUiHandler.UpdateUIState();
            Update3DBosses();

            OnSelectedPlanetChanged?.Invoke(planetIndex);   
        }

        return true;
    }

    /// <summary>
    /// Tints every renderer of every boss model green when the current system is completed and red
    /// otherwise.
    /// </summary>
    void Update3DBosses()
    {
        bool completed = IsSystemCompleted(currentSystemIndex, currentSectorIndex);
        bosses3D.ToList().ForEach(x =>
        {
            x.GetComponentsInChildren<Renderer>().ToList().ForEach(o =>
            {
                o.material = new Material(o.material); // apparently material needs to be created manually otherwise the next line wont work.
                o.material.color = completed ? BossGreenColor : BossRedColor;
            });
        });
    }

    /// <summary>
    /// Searches only the current sector for the planet whose level number matches and zooms to it.
    /// If nothing matches, no zoom happens, but currentLevel is still stored and the callback still
    /// fires.
    /// </summary>
    public void ZoomToLevel(int levelNumber, AnimationType animationType)
    {
        if (levelNumber < 0)
        {
            Debug.LogError("ZoomToLevel fail, negative level number was given.");
            return;
        }

        currentLevel = levelNumber;
        
        for (int system = 0; system < GameData.Instance.GalaxyConfigPrefab.GetSystemCount( currentSectorIndex); ++system)
        {
            for (int planet = 0; planet < GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(currentSectorIndex, system); ++planet)
            {
                int currentNumOfLevel = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(currentSectorIndex, system, planet);
                if (currentNumOfLevel == levelNumber)
                {
                    ZoomToPlanet(planet, animationType);
                    // The break leaves only the planet loop; the system loop carries on.
                    break;
                }
            }
        }
        
        OnSelectedLevelChanged?.Invoke(currentLevel);
    }
    
    /// <summary>
    /// Scans the planets from sector 0 upward in system and planet order. An exact match returns
    /// that planet's type. The first larger level number returns PLANET_RANDOM, which relies on
    /// level numbers rising along that order. The outer loop has no exit condition and ends only
    /// through one of the returns. A negative level logs an error instead.
    /// </summary>
    public PlanetIds GetPlanetIdForLevel(int level)
    {
        if (level >= 0)
        {
            var sect = 0;
            for (; ;)
            {
                for (int system = 0; system < GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sect); ++system)
                {
                    for (int planet = 0; planet < GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sect, system); ++planet)
                    {
                        for (int attemptsLoop = 0; attemptsLoop < 1; ++attemptsLoop)
                        {
                            var currentNumOfLevel = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sect, system, planet);
                            if (currentNumOfLevel == level)
                            {
                                return GameData.Instance.GalaxyConfigPrefab.GetPlanetInfo(sect, system, planet).PlanetType;
                            }
                            if (currentNumOfLevel > level)
                            {
                                return PlanetIds.PLANET_RANDOM;
                            }
                        }
                    }
                }
                ++sect;
            }
        }
        
        Debug.LogError("Cannot find PlanetIds for level. " + level);
        return PlanetIds.PLANET_RANDOM;
    }

    /// <summary>
    /// Copies the level numbers of the given planet in the current system into a new array.
    /// </summary>
    int[] GetCurrentSystemPlanetLevels(int planetIndex)
    {
        return GameData.Instance.GalaxyConfigPrefab.GetPlanetInfo(currentSectorIndex, currentSystemIndex, planetIndex).
                        Levels.ToArray();
    }

    /// <summary>
    /// Copies the object's three indices, where a negative value means that level is unset, and
    /// raises the callbacks for the non-negative ones in sector, system, planet order. It changes
    /// neither the 3D camera nor the view type.
    /// </summary>
    public void ZoomToObject(IGalaxyObject objectToZoom)
    {
        currentSectorIndex = objectToZoom.SectorIndex;
        currentSystemIndex = objectToZoom.SystemIndex;
        currentPlanetIndex = objectToZoom.PlanetIndex;
        UpdateCurrentZoomedObject();
        if (objectToZoom.SectorIndex >= 0)
        {
            OnSelectedSectorChanged.Invoke(objectToZoom.SectorIndex);
        }

        if (objectToZoom.SystemIndex >= 0)
        {
            OnSelectedSystemChanged.Invoke(objectToZoom.SystemIndex);
        }

        if (objectToZoom.PlanetIndex >= 0)
        {
            OnSelectedPlanetChanged.Invoke(objectToZoom.PlanetIndex);
        }
    }

    public enum ViewType
    {
        Unset,
        SectorView,
        SystemView
    }

    /// <summary>
    /// Does nothing when the type is unchanged, so the timer and callback are not retriggered.
    /// SectorView informs the UI. SystemView flags the holograms for refresh, shows the matching
    /// boss model and zooms the UI into the planet. Unset only raises the callback and resets the
    /// timer.
    /// </summary>
    void SetCurrentViewType(ViewType type)
    {
        if (type != viewType)
        {
            viewType = type;
            if (viewType == ViewType.SectorView)
            {
                GalaxyUiHandler.SetSectorView();
            }
            else if (viewType == ViewType.SystemView)
            {
                needRefreshBossHolograms = true;
                // The boss config is keyed by galaxy-wide system number, so the sector-relative
                // index is converted first.
                int absoluteIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(currentSectorIndex, currentSystemIndex);
                var bossType = GameData.Instance.getBossFightConfigForSystem(absoluteIndex).EnemyType;
                
                for (int i = 0; i < bosses3D.Length; i++)
                {
                    bosses3D[i].SetActive(bosses3D[i].GetComponent<BossTypeHint>().EnemyType == bossType);
                }
                GalaxyUiHandler.ZoomIntoPlanet(currentPlanetIndex);
            }
            OnViewTypeChanged?.Invoke(viewType);
            TimeFromViewSwitch = 0f;
        }
    }
    
    public ViewType GetCurrentViewType()
    {
        return viewType;
    }
    
    public IGalaxyObject GetCurrentZoomedObject()
    {
        return currentZoomedObject;
    }

    /// <summary>
    /// These fields are static, so the cache outlives this object. Start clears the flag so each
    /// scene start recomputes it.
    /// </summary>
    public static bool cachedIndicesToPlayCalculated = false;
    private static int cachedSectorToPlay;
    private static int cachedSystemToPlay;
    private static int cachedPlanetToPlay;
    private static int cachedLevelToPlay;
    /// <summary>
    /// Returns cached indices when available. Otherwise it finds the first incomplete sector with
    /// an exponential probe followed by a binary search, then takes the first incomplete system and
    /// planet within it. Example: with sectors 0 to 3 complete, the probe visits 0, 2 and 6, then
    /// Search(2, 6) tests the middle index 4, finds sector 3 complete and sector 4 not, and returns
    /// 4.
    /// </summary>
    public void GetNextObjectIndicesToPlay(out int sectorIndex, out int systemIndex, out int planetIndex, out int levelIndex)
    {
        sectorIndex = 0;
        systemIndex = 0;
        planetIndex = 0;
        levelIndex = 0;
        
        if (cachedIndicesToPlayCalculated)
        {
            sectorIndex = cachedSectorToPlay;
            systemIndex = cachedSystemToPlay;
            planetIndex = cachedPlanetToPlay;
            levelIndex = cachedLevelToPlay;
            return;
        }

        int sectorRange = 1;
        // The probe relies on completion being a prefix, meaning every sector before an incomplete
        // one is complete.
        while (IsSectorCompleted(sectorIndex))
        {
            sectorRange *= 2;
            sectorIndex = sectorIndex + sectorRange;
        }
        sectorIndex = Search(i => IsSectorCompleted(i), Mathf.Max(0, sectorIndex - sectorRange), sectorIndex);

        var systemCount = GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex);
        // Stops at the last system, so the index stays in range even when all systems are
        // complete. The planet loop below does the same.
        while (systemIndex < systemCount - 1 && IsSystemCompleted(systemIndex, sectorIndex))
        {
            ++systemIndex;
        }

        var planetCount = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex);
        while (planetIndex < planetCount - 1 && IsPlanetCompleted(planetIndex, systemIndex, sectorIndex))
        {
            ++planetIndex;
        }

		// One level per planet, so this loop never runs and levelIndex stays 0.
		var levelCount = 1;
        while (levelIndex < levelCount - 1 && GameData.Instance.isLevelCompleted(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planetIndex)))
        {
            ++levelIndex;
        }

        cachedSectorToPlay = sectorIndex;
        cachedSystemToPlay = systemIndex;
        cachedPlanetToPlay = planetIndex;
        cachedLevelToPlay = levelIndex;
        cachedIndicesToPlayCalculated = true;
        Debug.Log(String.Format("Next galaxy indices to play: Sector {0}, System {1}, Planet {2}, Level {3}", sectorIndex, systemIndex, planetIndex, levelIndex));
    }

    /// <summary>
    /// Binary search for the first index i where searchFunc(i - 1) is true and searchFunc(i) is
    /// false, on a predicate that is true for a prefix. If none is found it returns 0. Example:
    /// Search(0, 0) with sector 0 incomplete checks middle 0, moves `to` to -1 and returns 0.
    /// </summary>
    public static int Search(Func<int, bool> searchFunc, int rangeFrom, int rangeTo)
    {
        var from = rangeFrom;
        var to = rangeTo;
        while (from <= to)
        {
            var middle = (from + to) / 2;
            if (searchFunc(middle - 1) && !searchFunc(middle))
            {
                return middle;
            }
            if (!searchFunc(middle))
            {
                to = middle - 1;
            }
            else
            {
                from = middle + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns null when no system or planet is selected (negative index). The sector index is not
    /// checked.
    /// </summary>
    public PlanetInfo GetCurrentPlanetInfo()
    {
        if (GetCurrentSystemIndex() < 0)
        {
            return null;
        }
        
        if (GetCurrentPlanetIndex() < 0)
        {
            return null;
        }
        
        PlanetInfo planetConfig = GameData.Instance.GalaxyConfigPrefab.GetPlanetInfo(currentSectorIndex, currentSystemIndex, currentPlanetIndex);
        return planetConfig;        
    }

    public SectorSystemInfo GetCurrentSystemInfo()
    {
        if (GetCurrentSystemIndex() < 0)
        {
            return null;
        }
        
        SectorSystemInfo systemConfig = GameData.Instance.GalaxyConfigPrefab.GetSystemInfo(currentSectorIndex, currentSystemIndex);
        return systemConfig;        
    }
    
    /// <summary>
    /// Finds the runtime system by its SectorIndex and SystemIndex properties. An existing
    /// indicator without a parent transform is destroyed and rebuilt, while a parented one is kept.
    /// The new indicator comes from the hologram for the galaxy-wide system index. It is tinted
    /// green when the system is completed, and BossIndicator stays null when no prefab exists.
    /// </summary>
    public void IndicateABossSystem (int systemIndex, int sectorIndex, bool enabled)
    {
        if (Sector3DHandler != null)
        {
            RuntimeSectorSystem sys = Sector3DHandler.AllCreatedSectors
                .FirstOrDefault(x => x.SectorIndex == sectorIndex)
                .Systems.FirstOrDefault(x => x.SystemIndex == systemIndex);

            if (sys.BossIndicator != null)
            {
                if (sys.BossIndicator.transform.parent == null)
                {
                    Destroy(sys.BossIndicator);
                    sys.BossIndicator = null;
                }
            }

            if (sys.BossIndicator == null)
            {
                int galaxyIndex = GameData.Instance.GalaxyConfigPrefab.RelativeSystemToAbsolute(sectorIndex, systemIndex);
                var prefab = EnemyConfig.GetHologramForSystem(galaxyIndex);
                var go = prefab == null ? null : Instantiate(prefab);
                bool completed = IsSystemCompleted(systemIndex, sectorIndex);
                
                if(go != null)
                {
                    go.GetComponentsInChildren<Renderer>().ToList().ForEach(x =>
                    {
                        if (completed)
                        {
                            x.material =  Instantiate(x.material); // apparently material needs to be created manually. otherwise the next line wont work.
                            x.material.color = BossGreenColor;
                        }
                    });
                    go.name = "Boss Indicator";
                }

                sys.BossIndicator = go;
            }
        }
    }

    /// <summary>
    /// Climbs the ParentGalaxyObject chain until it reaches a RuntimeSectorSystem, and returns null
    /// when the chain runs out. The `is` test is false for null, so checking null second is sound.
    /// </summary>
    public static RuntimeSectorSystem GetObjectParentSystem(IGalaxyObject galaxyObject)
    {
        if (galaxyObject is RuntimeSectorSystem)
        {
            return galaxyObject as RuntimeSectorSystem;
        }

        if (galaxyObject == null)
        {
            return null;
        }
        
        return GetObjectParentSystem(galaxyObject.ParentGalaxyObject);
    }
    
        /// <summary>
        /// Sets Instance before any Start runs, so other scripts can find the manager during their
        /// own Start.
        /// </summary>
        void Awake()
        {
            KeepValidReferences();

    }

    /// <summary>
    /// Clears the next-to-play cache, registers the debug console commands, then schedules the
    /// first move. The background material is replaced with a copy before UpdateBackground starts
    /// tinting it.
    /// </summary>
    void Start()
    {

        cachedIndicesToPlayCalculated = false;

        KeepValidReferences();

        ConsoleCommandManager.RegisterConsoleCommand("movetosystem", (system) =>
        {
            // Takes a 1-based galaxy-wide system number, so "movetosystem 7" is an offset of 6
            // from (0, 0). Int32.Parse throws on non-numeric text.
            var systemIndex = Int32.Parse(system)-1;
            int sectorIndex;
            int systemIndex1;
            GameData.Instance.GalaxyConfigPrefab.SeekIndices(0, 0, systemIndex, out sectorIndex, out systemIndex1);
            // Pulls the sector back to the first incomplete sector below the target, so the
            // command cannot skip unfinished sectors.
            for (int i = 0; i < sectorIndex; ++i)
            {
                if (!GalaxyManager.Instance.IsSectorCompleted(i))
                {
                    sectorIndex = i;
                    break;
                }
            }
            GalaxyManager.Instance.ZoomToSector(sectorIndex, GalaxyManager.AnimationType.Immediately);
            GalaxyManager.Instance.ZoomToSystem(systemIndex1, GalaxyManager.AnimationType.Immediately);
        }, "Moving to x system in galaxy map");

        ConsoleCommandManager.RegisterConsoleCommand("movetonextsystem", (x) =>
        {
            // Indices past either end of the sector rely on ZoomToSystem crossing into the
            // neighbouring sector.
            var systemIndex =GetCurrentSystemIndex()+1;

            GalaxyManager.Instance.ZoomToSystem(systemIndex, GalaxyManager.AnimationType.Immediately);
        }, "Moving to nexy system in galaxy map");
        ConsoleCommandManager.RegisterConsoleCommand("movetoprevsystem", (x) =>
        {
            var systemIndex =GetCurrentSystemIndex()-1;

            GalaxyManager.Instance.ZoomToSystem(systemIndex, GalaxyManager.AnimationType.Immediately);
        }, "Moving to prev system in galaxy map");
        ConsoleCommandManager.RegisterConsoleCommand("movetofirstsystem", (x) =>
        {
            GalaxyManager.Instance.ZoomToSector(0, GalaxyManager.AnimationType.Immediately);
            GalaxyManager.Instance.ZoomToSystem(0, GalaxyManager.AnimationType.Immediately);
        }, "Moving to the first system in galaxy map");
        ConsoleCommandManager.RegisterConsoleCommand("movetolastsystem", (x) =>
        {
            int level, systemIndex, planet, sector;
            // Only the next-to-play system is used; the view stays in the current sector.
            GalaxyManager.Instance.GetNextObjectIndicesToPlay(out sector, out systemIndex, out planet, out level);
            GalaxyManager.Instance.ZoomToSystem(systemIndex, GalaxyManager.AnimationType.Immediately);
        }, "Moving to last playable system in galaxy manager");


        DebugMode = false;		
        MoveOnDelayed();
        BackgroundRenderer.material = new Material(BackgroundRenderer.material);
    }

    void MoveOnDelayed()
    {
        StartCoroutine(LateMoveOn(AnimationType.Immediately));
    }

    /// <summary>
    /// Waits one frame before choosing between the system animation, the planet animation or a
    /// plain move. Afterwards it redraws the connection lines of every created sector.
    /// </summary>
    IEnumerator LateMoveOn(AnimationType animType)
    {
        yield return null;

        if (PerformAnimationAfterSystemComplete)
        {
            yield return AnimationAfterSystemComplete();
        }
        else if (PerformAnimationAfterPlanetComplete)
        {
            yield return AnimationAfterPlanetComplete();
        }
        else
        {
            yield return MoveOn();
        }

        Sector3DHandler.AllCreatedSectors.ForEach(x => x.UpdateConnectionLines());
    }
    
    /// <summary>
    /// Clears its flag, jumps to the next object to play, then selects the previous level. After
    /// one real-time second it selects the new level, so the selection visibly steps forward.
    /// Finally it points the progress indicator at the system that holds the zoomed object.
    /// </summary>
    IEnumerator AnimationAfterPlanetComplete()
    {
        PerformAnimationAfterPlanetComplete = false;

        SetCurrentViewType(ViewType.SystemView);
        int sector;
        int system;
        int planet;
        int level;
        GetNextObjectIndicesToPlay(out sector, out system, out planet, out level);
        ZoomToSector(sector, AnimationType.Immediately);
        ZoomToSystem(system, AnimationType.Immediately);

        yield return null;

        var levelToPlay = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sector, system, planet);
        // ZoomToLevel searches only the current sector, so if levelToPlay - 1 belongs to another
        // sector, only the level callback fires.
        ZoomToLevel(levelToPlay - 1, AnimationType.Immediately);
        yield return new WaitForSecondsRealtime(1f);
        ZoomToLevel(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sector, system, planet), AnimationType.Immediately);

        GalaxyUiHandler.PlanetProgressIndicator.SetIndicatorForSystem( GetObjectParentSystem(GalaxyManager.Instance.GetCurrentGalaxyObject()));
    }

    /// <summary>
    /// Shows the system before the next one to play (SeekIndices with offset -1, possibly in the
    /// previous sector) and zooms the UI out. After 0.6 seconds it moves to the next system, and
    /// after another 0.6 seconds it zooms the UI into a planet.
    /// </summary>
    IEnumerator AnimationAfterSystemComplete()
    {
        PerformAnimationAfterSystemComplete = false;
        
        int system;
        int planet;
        int sector;
        int level;
        GetNextObjectIndicesToPlay(out sector, out system, out planet, out level);
        GameData.Instance.GalaxyConfigPrefab.SeekIndices(sector, system, -1, out sector, out system);
        ZoomToSector(sector, AnimationType.Immediately);
        ZoomToSystem(system, AnimationType.Immediately);
        
        GalaxyUiHandler.ZoomOutOfSystem();
        yield return new WaitForSecondsRealtime(0.6f);

        GetNextObjectIndicesToPlay(out sector, out system, out planet, out level);
        ZoomToSector(sector, AnimationType.Immediately);
        ZoomToSystem(system, AnimationType.Immediately);
        
        yield return new WaitForSecondsRealtime(0.6f);
        GalaxyUiHandler.ZoomIntoPlanet();
    }

        public void InvokeMoveOn()
        {
            StartCoroutine(MoveOn());
        }

        /// <summary>
        /// Selects the next-to-play sector, waits a frame, then selects the system and the level.
        /// The level is mapped to its level number before ZoomToLevel is called.
        /// </summary>
        private IEnumerator MoveOn()
        {
            AnimationType animType = AnimationType.Immediately;
            int planet;
            int system;  
            int sector;
            int level;
            GetNextObjectIndicesToPlay(out sector, out system, out planet, out level);
            
            ZoomToSector(sector, animType);
            
            yield return null;
            ZoomToSystem(system, animType);

            if (level >= 0)
            {
                int numOfLevel = GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sector, system, planet);
                ZoomToLevel(numOfLevel, animType);
            }
        }

        /// <summary>
        /// A system is unlocked when the one before it is completed. The first system of a sector
        /// looks at the last system of the previous sector. Example: (0, 0) gives true, and the
        /// later IsSystemCompleted(-1, -1) call returns false, which leaves the result unchanged.
        /// </summary>
        public bool IsSystemUnlocked(int systemIndex, int sectorIndex)
        {
            bool result = false;

            systemIndex--;
            if (systemIndex < 0)
            {
                sectorIndex--;
                if (sectorIndex < 0)
                {
                    result = true;
                }
                else
                {
                    systemIndex = GameData.Instance.GalaxyConfigPrefab.GetSystemCount(sectorIndex) - 1;
                }
            }
            result |= IsSystemCompleted(systemIndex, sectorIndex);
            return result;
        }

        /// <summary>
        /// Returns true as soon as any planet's level number is marked as a boss level in GameData.
        /// Here levelCount holds the system's planet count.
        /// </summary>
        public bool HasSystemABoss (int systemIndex, int sectorIndex)
        {
            int levelCount = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(sectorIndex, systemIndex);
            
            for (int planet = 0; planet < levelCount; ++planet)
            {
                int attemptCount = 1;
                for (int attemptsLoop = 0; attemptsLoop < attemptCount; ++attemptsLoop)
                {
                    if (GameData.Instance.isBossLevel( GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sectorIndex, systemIndex, planet)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
}
