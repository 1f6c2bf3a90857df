/*
 * Holds per-planet level content and filters it by level. Pieces, replacements, collectibles and
 * deco groups are lists of PieceSpecs, each a prefab with a level range. getAvailable keeps the
 * entries valid at a level and returns their T component. Fog and ambient effects are picked at
 * random and return null when none are configured. LevelConfig.clearPiecePrefabs drops every piece
 * prefab reference across all planets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelSpecs : IListItem<PlanetIds>
{
    public string longName;
    public string description;
    [Tooltip("When should this planet be available")]
    public int minLevel;
    public SoundIds footSteps;
    public AudioClip calmMusic;
    public AudioClip combatMusic;
    public PieceSpecs[] pieces;
    public DecoGroup[] decoGroups;
    public PieceSpecs[] replacements;
    public PieceSpecs[] collectibles;
    public FogSpecs[] fog;
    public AmbientSpecs[] ambientEffects;

    public LevelPiece[] getPieces(int level)
    {
        return getAvailable<LevelPiece>(level, pieces);
    }

    public LevelPiece[] getReplacements(int level)
    {
        return getAvailable<LevelPiece>(level, replacements);
    }

    public DecoPiece[] getDecos(int level)
    {
        // A deco group is drawn anew on every call, so repeated calls can return different groups.
        // decoGroups must not be empty.
        return getAvailable<DecoPiece>(level, decoGroups[UnityEngine.Random.Range(0, decoGroups.Length)].decos);
    }

    public CollectibleSpawn[] getCollectibles(int level)
    {
        return getAvailable<CollectibleSpawn>(level, collectibles);
    }

    public T[] getAvailable<T>(int level, PieceSpecs[] array)
    {
        List<T> ret = new List<T>();
        foreach (PieceSpecs item in array)
        {
            // The range is inclusive and a maxLevel of -1 means no upper bound. With minLevel 2
            // and maxLevel 4, levels 2 to 4 qualify and level 5 does not. Null prefabs are
            // skipped, and a prefab without a T component adds a null entry.
            if (item.prefab != null && level >= item.minLevel)
            {
                if (item.maxLevel == -1 || level <= item.maxLevel)
                {
                    ret.Add(item.prefab.GetComponent<T>());
                }
            }
        }
        return ret.ToArray();
    }

    public AmbientSpecs getRandomAmbientEffect()
    {
        // Returns null instead of picking from an empty array, so callers must handle null.
        if (ambientEffects.Length == 0)
        {
            return null;
        }
        return Utils.randomFromArray(ambientEffects);
    }

    public FogSpecs getRandomFog()
    {
        if(fog.Length == 0)
        {
            return null;
        }
        return Utils.randomFromArray(fog);
    }
}

[Serializable]
public class DecoGroup
{
    public PieceSpecs[] decos;
}

[Serializable]
public class PieceSpecs
{
    public GameObject prefab;
    [Tooltip("The first level this piece will be encountered in.")]
    public int minLevel;
    [Tooltip("The last level this piece will be encountered in. -1 to disable this feature.")]
    public int maxLevel;
}

[Serializable]
public class FogSpecs
{
    public Color fogCenter;
    public Color fogEdge;
    public Color ShadowColor;
    public float fogRadius;
}

[Serializable]
public class AmbientSpecs
{
    public GameObject effect;
    public AudioClip audio;
}

public class LevelConfig : ListConfig<LevelSpecs, PlanetIds>
{
    /// <summary>
    /// Sets each prefab in pieces, replacements, collectibles and all deco groups to null. Since
    /// getAvailable skips null prefabs, later lookups return empty arrays. Fog and ambient effects
    /// are left as they are.
    /// </summary>
    public static void clearPiecePrefabs()
    {
        LevelSpecs[] specs = getSpecsList();
        for(int i=0; i<specs.Length; i++)
        {
            for(int j=0; j<specs[i].pieces.Length; j++)
            {
                if(specs[i].pieces[j].prefab != null)
                {
                    specs[i].pieces[j].prefab = null;
                }
            }
            for (int j = 0; j < specs[i].replacements.Length; j++)
            {
                if (specs[i].replacements[j].prefab != null)
                {
                    specs[i].replacements[j].prefab = null;
                }
            }
            for (int j = 0; j < specs[i].collectibles.Length; j++)
            {
                if (specs[i].collectibles[j].prefab != null)
                {
                    specs[i].collectibles[j].prefab = null;
                }
            }
            for (int j=0; j< specs[i].decoGroups.Length; j++)
            {
                for(int k=0; k< specs[i].decoGroups[j].decos.Length; k++)
                {
                    if (specs[i].decoGroups[j].decos[k].prefab != null)
                    {
                        specs[i].decoGroups[j].decos[k].prefab = null;
                    }
                }
            }
        }
    }
}
