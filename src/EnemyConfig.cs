/*
 * Holds per-enemy data and static queries over the whole list. getRandomOfType picks among enemies
 * matching a planet and type. The two planet queries keep enemies whose levelLock is at most the
 * given level and return entries or ids in list order. GetHologramForSystem finds a system's boss
 * enemy through GameData and returns its hologram prefab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class EnemySpecs : IListItem<EnemyIds>
{
    [Tooltip("This value on its own doesn't tell how many enemies of this type are spawned. All the weight values of the enemies encountered " +
            "are summed and enemies are spawned based on weight/summed value.")]
    public float weight;
    public PlanetIds planet;
    public int xp;
    public AnimationCurve expCurve;
    public EnemyType type;
    public int levelLock;
    public string description;
    public Sprite icon;
    public GameObject HologramIndicatorPrefab;
}

public class EnemyConfig : ListConfig<EnemySpecs, EnemyIds>
{
    public static EnemySpecs getRandomOfType(PlanetIds planet, EnemyType type)
    {
        List<EnemySpecs> returnList = new List<EnemySpecs>();
        foreach (EnemySpecs enemy in getSpecsList())
        {
            if (enemy.planet == planet && enemy.type == type)
            {
                returnList.Add(enemy);
            }
        }
        // The pick is uniform among matches. With no match, Range(0, 0) returns 0 and indexing the
        // empty list throws.
        return returnList[UnityEngine.Random.Range(0, returnList.Count)];
    }

    public static EnemySpecs[] getEnemiesOnPlanet(PlanetIds planet, int level)
    {
        List<EnemySpecs> ret = new List<EnemySpecs>();
        foreach (EnemySpecs enemy in getSpecsList())
        {
            // The lock is inclusive: an enemy with levelLock 3 is included for level 3 but not for
            // level 2.
            if (enemy.planet == planet && enemy.levelLock <= level)
            {
                ret.Add(enemy);
            }
        }
        return ret.ToArray();
    }

    public static EnemyIds[] getEnemyIdsOnPlanet(PlanetIds planet, int level)
    {
        List<EnemyIds> ret = new List<EnemyIds>();
        foreach (EnemySpecs enemy in getSpecsList())
        {
            // Uses the same filter as getEnemiesOnPlanet, so both return matching results in the
            // same order.
            if (enemy.planet == planet && enemy.levelLock <= level)
            {
                ret.Add(enemy.id);
            }
        }
        return ret.ToArray();
    }

    public static GameObject GetHologramForSystem(int systemIndex)
    {
        BossFightConfig bossFight = GameData.Instance.getBossFightConfigForSystem(systemIndex);
        EnemySpecs enemySpecs = getSpecs(bossFight.EnemyType);
        return enemySpecs.HologramIndicatorPrefab;
    }
}
