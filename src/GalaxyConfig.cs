using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


/// <summary>
/// This class holds basic informations about how whole galaxy is designed.
/// It's supposed to be an asset (ex. GalaxyConfig.asset) that can be changed to make new Galaxy "skin".
/// It also holds main settings like seed and basic Sectors properties.
/// It has basic methods for retrieving infromation about Galaxy.
/// </summary>
[CreateAssetMenu(fileName = "GalaxyConfig", menuName = "Config/GalaxyConfig")]
public class GalaxyConfig : ScriptableObject
{
    #region cache

    /// <summary>
    /// Because we aren't using regular seeks, but even simulate actual god-like
    /// generation of galaxy each time, we have to use cache to acclerate function
    /// that precalculates e.g. how many systems existis until System with given index etc.
    /// </summary>

    public struct GalaxyCoord
    {
        /// <summary>
        /// A sector-level count key uses -1 for system and planet, and a system-level count key
        /// uses -1 for planet, so both kinds of count share countCache without colliding with real
        /// planet coordinates.
        /// </summary>
        public int SectorIndex;
        public int SystemIndex;
        public int PlanetIndex;

        public GalaxyCoord(int sectorIndex, int systemIndex, int planetIndex)
        {
            this.SectorIndex = sectorIndex;
            this.SystemIndex = systemIndex;
            this.PlanetIndex = planetIndex;
        }
    }
    /// <summary>
    /// Entries are nullable so that a missing value reads as "not computed yet"; a cached count of
    /// 0 still has a value and is never recomputed.
    /// </summary>
    static SmartDictionary<GalaxyCoord, int?> countCache = new SmartDictionary<GalaxyCoord, int?>();        // SystemCount and PlanetCount cache for all planets in entire Galaxy
    static SmartDictionary<GalaxyCoord, int?> levelNumberCache = new SmartDictionary<GalaxyCoord, int?>();  // LevelNumber absolute cache in entire Galaxy

    /// <summary>
    /// Shared by every generator method, each of which reseeds it before drawing, so results depend
    /// only on the indices and never on call order.
    /// </summary>
    static RandomWrapper random = new RandomWrapper();

    #endregion

    #region config


    [System.Serializable]
    public class PlanetGenre
    {
        [Tooltip("Set the type of planet: ice, jungle etc.")]
        public PlanetIds PlanetType;
        [Tooltip("Low poly prefab of planet, used to be visualised in the sector map.")]
        public GameObject PlanetPrefab;
        [Tooltip("Highpoly prefab of planet, used to be visualised in the sector map.")]
        public GameObject HighPolyPrefab;
    }

    [System.Serializable]
    public class SystemGenre
    {
        public GameObject SystemStarPrefab;
    }

    [Header("Configuration")]
    [Tooltip("Seed that will generate entire galaxy map and its shape")]
    public int Seed = 0;
    [Tooltip("Random name generator used to generate galaxy names")]
    public RandomNameGenerator GalaxyNameGenerator = null;
    public List<PlanetGenre> PlanetGenres = new List<PlanetGenre>();
    public List<SystemGenre> SystemGenres = new List<SystemGenre>();

    [Tooltip("Configuration of permanent sectors")]
    public List<SectorInfo> ConstantSectors = new List<SectorInfo>();
    [NonSerialized][HideInInspector]
    public List<SectorInfo> RandomSectors = new List<SectorInfo>();
    [Tooltip("Configuration of random systems (when we finish permanent)")]
    public IntRange IntSystemsPerSector = new IntRange();
    [Tooltip("Random color which will be picked up (one) when generating random sectors.")]
    public List<Color> RandomSectorColorPalette = new List<Color>();
    public Color CompletedSystemColor = Color.green;
    public Color IncompleteSystemColor = Color.white;
    public Color LockedSystemColor = Color.gray;
    public Color SystemLinkColor = Color.white;

    public List<string> SectorNames = new List<string>();
    public float GalaxyVerticalOffset = 0;

    #endregion

    /// <summary>
    /// Stamps every configured planet with its own sector, system and planet position, so
    /// PlanetInfo from ConstantSectors carries correct indices before any lookup runs.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("Galaxy Config OnEnable");
        for (int i = 0; i < ConstantSectors.Count; i++)
        {
            for (int j = 0; j < ConstantSectors[i].Systems.Count; j++)
            {
                for (int k = 0; k < ConstantSectors[i].Systems[j].Planets.Count; k++)
                {
                    ConstantSectors[i].Systems[j].Planets[k].PlanetIndex = k;
                    ConstantSectors[i].Systems[j].Planets[k].SystemIndex = j;
                    ConstantSectors[i].Systems[j].Planets[k].SectorIndex = i;
                }
            }
        }
    }

    /// <summary>
    /// Return last generated by this Galaxy Config level number.
    /// In order to pregenerate all levels, we need to know last index.
    /// If game will trigger ending which is based on LevelNumber, we have to set maximum that range.
    /// </summary>
    public int GetLastGeneratedLevelNumber()
    {
        // Assumes ConstantSectors is not empty and its last sector has at least one level;
        // otherwise Last() throws.
        int lastLevel = ConstantSectors.Last().Systems.SelectMany(x => x.Planets.SelectMany(o => o.Levels)).Last();
        if (RandomSectors.Count > 0)
            lastLevel = Mathf.Max(lastLevel, RandomSectors.Last().Systems.SelectMany(x => x.Planets.SelectMany(o => o.Levels)).Last());
        return lastLevel;
    }
    /// <summary>
    /// Get information about Sector by given sector index.
    /// This will generate SectorInfo structure on runtime, so it's important to cache it if you use this function next time.
    /// You can save SectorInfo as part of preferences, which will result in being able to easily implement
    /// completing sectors from some previous game, gained items etc.
    /// Or just save it to file and add import galaxy bonus.
    /// </summary>
    public SectorInfo GetSectorInfo(int sectorIndex)
    {
        // Sectors below ConstantSectors.Count come from the asset; higher indices are generated
        // from Seed.
        if (sectorIndex < ConstantSectors.Count)
        {
            return ConstantSectors[sectorIndex];
        }

        // A new SectorInfo is built on every call for a generated sector, and its Color is not set
        // here, so use GetSectorColor for generated sectors.
        int systemsCount = GetSystemCount(sectorIndex);
        var sectorInfo = new SectorInfo()
        {
            Systems = Enumerable.Range(0, systemsCount)
                                .Select(x => GetSystemInfo(sectorIndex, x))
                                .ToList()
        };
        return sectorInfo;
    }
    /// <summary>
    /// Return the number of systems in given sector. This is cached, sp you may use it for a lot of queries.
    /// </summary>
    public int GetSystemCount(int sectorIndex)
    {
        var galaxyCoord = new GalaxyCoord(sectorIndex, -1, -1);
        if (!countCache[galaxyCoord].HasValue)
        {
            countCache[galaxyCoord] = GetSystemCountNonCached(sectorIndex);
        }

        return countCache[galaxyCoord].Value;
    }
    /// <summary>
    /// Return the number of systems in given sector, without using cache.
    /// </summary>
    int GetSystemCountNonCached(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
        {
            return ConstantSectors[sectorIndex].Systems.Count;
        }

        // Seeding with sectorIndex + Seed makes a generated sector's system count repeat for the
        // same seed.
        random.InitState(sectorIndex + Seed);
        // Whether Max is inclusive depends on RandomWrapper.Range.
        int count = random.Range(IntSystemsPerSector.Min, IntSystemsPerSector.Max);
        return count;
    }
    /// <summary>
    /// Return information about system by given system index, within given sector.
    /// </summary>
    public SectorSystemInfo GetSystemInfo(int sectorIndex, int systemIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
        {
            return ConstantSectors[sectorIndex].Systems[systemIndex];
        }

        int planetsCount = GetPlanetCount(sectorIndex, systemIndex);
        var systemInfo = new SectorSystemInfo()
        {
            Planets = Enumerable.Range(0, planetsCount)
                                .Select(x => GetPlanetInfo(sectorIndex, systemIndex, x))
                                .ToList(),
            SystemStarPrefab = random.RandomEntry(SystemGenres).SystemStarPrefab
        };

        return systemInfo;
    }
    /// <summary>
    /// Return number of planets existing in given system within given sector. Cached, so it's
    /// safe to be used many times.
    /// </summary>
    public int GetPlanetCount(int sectorIndex, int systemIndex)
    {
        var galaxyCoord = new GalaxyCoord(sectorIndex, systemIndex, -1);
        if (!countCache[galaxyCoord].HasValue)
        {
            countCache[galaxyCoord] = GetPlanetCountNonCached(sectorIndex, systemIndex);
        }

        return countCache[galaxyCoord].Value;
    }
    int GetPlanetCountNonCached(int sectorIndex, int systemIndex)
    {
        // Lookup in a database
        if (sectorIndex < ConstantSectors.Count)
        {
            return ConstantSectors[sectorIndex].Systems[systemIndex].Planets.Count;
        }
        // Lookup generator
        else
        {
            // First go to beggining of the galaxy
            int planetCount = 0;
            // Counts every planet that comes before this system, across all earlier sectors and
            // the earlier systems of this sector. This recurses through GetPlanetCount, so earlier
            // systems get cached first.
            for (int i = 0; i <= sectorIndex; i++)
            {
                if (i < sectorIndex)
                {
                    for (int j = 0; j < GetSystemCount(i); j++)
                    {
                        for (int k = 0; k < GetPlanetCount(i, j); k++)
                        {
                            planetCount++;
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < systemIndex; j++)
                    {
                        for (int k = 0; k < GetPlanetCount(i, j); k++)
                        {
                            planetCount++;
                        }
                    }
                }
            }
            // Th last planet is boss, so let's seek for planet which has last planet being boss
            for (int i = 1; i < 100; i++)
            {
                if (GameData.Instance.isBossLevel(planetCount + i))
                    return i + 1;
            }

            // No boss level found in range, this shouldn't happen
            Debug.LogError("Cannot find such planet count for system " + systemIndex + " sector " + sectorIndex + " to have a boss mission!");
            // Fallback when no boss level appears within 99 levels, so generation can still
            // continue.
            return 3;
        }
    }
    /// <summary>
    /// Return information about planet, by given planeti indeo within given System within given Sector.
    /// </summary>
    public PlanetInfo GetPlanetInfo(int sectorIndex, int systemIndex, int planetIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
        {
            // unzip indices
            var config = ConstantSectors[sectorIndex].Systems[systemIndex].Planets[planetIndex];
            config.SectorIndex = sectorIndex;
            config.SystemIndex = systemIndex;
            config.PlanetIndex = planetIndex;
            return config;
        }

        var planetInfo = new PlanetInfo();
        planetInfo.SectorIndex = sectorIndex;
        planetInfo.SystemIndex = systemIndex;
        planetInfo.PlanetIndex = planetIndex;
        // The seed leaves out Seed and overlaps once systemIndex or planetIndex reaches 10. For
        // example, (0, 1, 0) and (0, 0, 10) both seed with 10.
        random.InitState(sectorIndex * 100 + systemIndex * 10 + planetIndex);
        var planetGenre = random.RandomEntry(PlanetGenres);
        planetInfo.PlanetType = planetGenre.PlanetType;
        return planetInfo;
    }

    /// <summary>
    /// This is just expresing absolute level number (since first planet in the game)
    /// for given Galaxy indics within Sector, System and Planet
    /// </summary>
    public int GetLevelNumber(int sectorIndex, int systemIndex, int planetIndex)
    {
        var galaxyCoord = new GalaxyCoord(sectorIndex, systemIndex, planetIndex);
        if (!levelNumberCache[galaxyCoord].HasValue)
        {
            levelNumberCache[galaxyCoord] = GetLevelNumberNonCached(sectorIndex, systemIndex, planetIndex);
        }

        return levelNumberCache[galaxyCoord].Value;
    }
    /// <summary>
    /// Not cached version of GetLevelNumber, so don't use it next time.
    /// </summary>
    int GetLevelNumberNonCached(int sectorIndex, int systemIndex, int planetIndex)
    {
        // The level number is a zero-based count of every planet before the target, ordered by
        // sector, then system, then planet.
        int levelIndex = 0;

        // O(n^3) is not so bad, but should be considered to be turned into dictionary lookup
        for (int i = 0; i <= sectorIndex; i++)
        {
            for (int j = 0; j < GetSystemCount(i); j++)
            {
                for (int k = 0; k < GetPlanetCount(i, j); k++)
                {
                    if (i == sectorIndex && j == systemIndex && k == planetIndex)
                    {
                        return levelIndex;
                    }
                    levelIndex++;
                }
            }
        }

        Debug.LogError("Level not found for given celestial config: " + systemIndex + " " + planetIndex + " ");
        // A coordinate that is never reached gives -1, and that -1 is cached like any other
        // result.
        return -1;
    }
    /// <summary>
    /// Returns actual coordinates in world space for GalaxyMap. This is where e.g. star is located.
    /// </summary>
    public Vector3 GetSystemPositionWorldSpace(int seed, int sectorIndex, int systemIndex)
    {
        // Absolute system index. Each system is placed 35 units further along x, and its z value
        // is random but stable for the same seed and system.
        int sys = 0;
        for (int i = 0; i < sectorIndex; i++)
        {
            sys += GetSystemCount(i);
        }
        sys += systemIndex;
        random.InitState(seed * 17 + sys * 11);
        return new Vector3(sys * 35, 0, random.Range(-16, 16));
    }

    #region seek
    /// <summary>
    /// Seek allows to easily jump back and forth on Levels.
    /// Returns indices of new sector and new system indices.
    /// - Seeking may be useful when implementing tutorial.
    /// - Or allows seeking by 7 or something in order to try out different thing on Galazy map.
    /// </summary>
    public void SeekIndices(int sectorIndex, int systemIndex, int seek, out int seekSectorIndex, out int seekSystemIndex)
    {
        seekSectorIndex = sectorIndex;
        seekSystemIndex = systemIndex;
        // Seeking forward
        if (seek > 0)
        {
            for (int i = 0; i < seek; i++)
            {
                seekSystemIndex++;
                // Moving forward never ends: past the last system of a sector it wraps into the
                // next sector, and generated sectors go on without limit.
                if (seekSystemIndex >= GetSystemCount(seekSectorIndex))
                {
                    seekSectorIndex++;
                    seekSystemIndex = 0;
                }
            }
        }
        // Seeking back
        else if (seek < 0)
        {
            for (int i = 0; i > seek; i--)
            {
                seekSystemIndex--;
                if (seekSystemIndex < 0)
                {
                    seekSectorIndex--;
                    // Seeking back past the first system clamps to (0, 0) and drops any seek steps
                    // left over.
                    if (seekSectorIndex < 0)
                    {
                        // well, there is nothing beyond first system in sector 0
                        seekSectorIndex = 0;
                        seekSystemIndex = 0;
                        return;
                    }
                    seekSystemIndex = GetSystemCount(seekSectorIndex) - 1;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Return color for give sector index.
    /// It takes config stored color if possible or it picks up color from config random palete.
    /// </summary>
    public Color GetSectorColor(int sectorIndex)
    {
        if (sectorIndex < ConstantSectors.Count)
        {
            return ConstantSectors[sectorIndex].Color;
        }
        random.InitState(Seed + sectorIndex);
        // Assumes RandomSectorColorPalette is not empty.
        return random.RandomEntry(RandomSectorColorPalette);
    }

    /// <summary>
    /// Get level/mission index relative to current system.
    /// Useful when we want to display "current mission index/system missions count"
    /// </summary>
    public int GetMissionIndexRelativeToSystem(int levelNumber)
    {
        int sectorIndex = 0;
        int systemIndex = 0;
        int missionCount = 0;

        // Walks through the systems, adding up planet counts, until the running total reaches
        // levelNumber.
        while (missionCount <= levelNumber)
        {
            int planetsCount = GetPlanetCount(sectorIndex, systemIndex);
            missionCount += planetsCount;

            // Uses >= where the sibling methods use >. Example with a first system of 3 planets:
            // level 3 gives (3 - 3 + 3) % 3 = 0, and level 2 gives 2.
            if (missionCount >= levelNumber)
            {
                return (planetsCount - missionCount + levelNumber) % planetsCount;
            }

            systemIndex++;
            if (systemIndex >= GetSystemCount(sectorIndex))
            {
                systemIndex = 0;
                sectorIndex++;
            }
        }
        return -1;
    }

    /// <summary>
    /// Get number of planets inside system of level available in game.
    /// </summary>
    public int GetLevelCountInSystemOfLevel(int levelNumber)
    {
        int sectorIndex = 0;
        int systemIndex = 0;
        int missionCount = 0;

        while (missionCount <= levelNumber)
        {
            int planetsCount = GetPlanetCount(sectorIndex, systemIndex);
            missionCount += planetsCount;

            // Returns once the running total passes levelNumber. Example with systems of 3 and 4
            // planets: level 3 belongs to the second system, so the result is 4.
            if (missionCount > levelNumber)
            {
                return planetsCount;
            }

            systemIndex++;
            if (systemIndex >= GetSystemCount(sectorIndex))
            {
                systemIndex = 0;
                sectorIndex++;
            }
        }
        return -1;
    }
    /// <summary>
    /// Return sector index, to which given level belongs in Galaxy.
    /// </summary>
    public int GetSectorOfLevel(int levelNumber)
    {
        int sectorIndex = 0;
        int systemIndex = 0;
        int missionCount = 0;

        while (missionCount <= levelNumber)
        {
            int planetsCount = GetPlanetCount(sectorIndex, systemIndex);
            missionCount += planetsCount;

            if (missionCount > levelNumber)
            {
                return sectorIndex;
            }

            systemIndex++;
            if (systemIndex >= GetSystemCount(sectorIndex))
            {
                systemIndex = 0;
                sectorIndex++;
            }
        }
        return -1;
    }
    /// <summary>
    /// Return system index, to which given level belongs in Galaxy.
    /// </summary>
    public int GetSystemOfLevel(int levelNumber)
    {
        int sectorIndex = 0;
        int systemIndex = 0;
        int missionCount = 0;

        while (missionCount <= levelNumber)
        {
            int planetsCount = GetPlanetCount(sectorIndex, systemIndex);
            missionCount += planetsCount;

            if (missionCount > levelNumber)
            {
                return systemIndex;
            }

            systemIndex++;
            if (systemIndex >= GetSystemCount(sectorIndex))
            {
                systemIndex = 0;
                sectorIndex++;
            }
        }
        return -1;
    }

    /// <summary>
    /// Return sum of systems that given sector, with system index,
    /// actually includes.
    /// </summary>
    public int RelativeSystemToAbsolute(int sectorIndex, int systemIndex)
    {
        int sys = 0;
        for (int i = 0; i < sectorIndex; i++)
        {
            sys += GetSystemCount(i);
        }
        sys += systemIndex;
        return sys;
    }

    /// <summary>
    /// Return level number of last mission for given system index.
    /// </summary>
    public int GetBossMissionIndexForAbsoluteSystemIndex(int absoluteSystemIndex)
    {
        int sectorIndex, systemIndex;
        // Steps forward from (0, 0) by the absolute index to get back the sector and system
        // indices.
        SeekIndices(0, 0, absoluteSystemIndex, out sectorIndex, out systemIndex);
        int planetCount = GetPlanetCount(sectorIndex, systemIndex);
        // The last planet of a system is its boss mission.
        int levelIndex = GetLevelNumber(sectorIndex, systemIndex, planetCount - 1);
        return levelIndex;
    }
}
