using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A type of ObjectiveKillEnemy that adds an EliteEnemyHandler to the defined enemy and may spawn more enemies of the same type around it
/// </summary>
public class ObjectiveKillElite : ObjectiveKillEnemy
{
    public List<BossActionContainer> EliteActions;
    public EnemyType EnemyType;

    /// <summary>
    /// Overriden spawning in function, spawns a enemy that has an EliteEnemyHandler and if required spawns more of the same enemy around it
    /// </summary>
	override public void SetActive()
	{
        GameData.Instance.IncreaseEnemySpawnCount();
        PlanetIds planetId = GameData.Instance.getSessionPlanet();
        EnemyIds eId = EnemyConfig.getRandomOfType(planetId, EnemyType).id;
        enemy = ListConfig<EnemySpecs, EnemyIds>.getFromPool(eId);
        if (enemy == null)
        {
            EnemySpecs enemySpecs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(eId);
			enemy = Instantiate(Resources.Load(enemySpecs.resourcePath), LevelController.Instance.gameObject.transform) as GameObject;
        }
        // The defend area is a separate object placed at this objective and parented to its
        // parent, so chasers hold position here.
        GameObject defendArea = new GameObject("DefendArea");
        defendArea.transform.position = base.transform.position;
        defendArea.transform.SetParent(base.transform.parent);
        

        TargetChaseHandler chaseHandler = enemy.GetComponent<TargetChaseHandler>();
        if (chaseHandler)
        {
            chaseHandler.setDefendObject(defendArea);
        }
        // These three elite types spawn alone, while every other type gets 5 minions in a ring of
        // radius 5.
        if (eId != EnemyIds.ENEMY_DESERT_ELITE &&
            eId != EnemyIds.ENEMY_ICE_ELITE &&
            eId != EnemyIds.ENEMY_JUNGLE_ELITE)
        {
            spawnMinions(eId, 5, defendArea, 5);
        }
        enemy.AddComponent<EliteEnemyHandler>();
        if (EliteActions.Count > 0)
        {
            BossBehaviour bb = enemy.AddComponent<BossBehaviour>();
            // Seeding with the session level makes the same level always pick the same elite
            // action. This also reseeds Unity's shared random generator for later callers.
            Random.InitState(GameData.Instance.getSessionLevel());
            int rand = Random.Range(0, EliteActions.Count);
            bb.BossFightConfig = ScriptableObject.CreateInstance(typeof (BossFightConfig)) as BossFightConfig;
            bb.BossFightConfig.ActionContainers.Add(EliteActions[rand]);
        }
        base.SetActive ();
    }

    /// <summary>
    /// Spawns more enemies around the defend area
    /// </summary>
    /// <param name="eId">Enemy Id that will be spawned</param>
    /// <param name="numMinions">How many more will be spawned</param>
    /// <param name="defendArea">Defend area object to chase to</param>
    /// <param name="spawnRadius">The size of the area where the enemies will be spawned fairly distributed</param>
    private void spawnMinions(EnemyIds eId, int numMinions, GameObject defendArea, float spawnRadius)
	{
        for (int i = 0; i < numMinions; i++)
        {
            // Each minion is registered in the spawn count, as the elite itself is.
            GameData.Instance.IncreaseEnemySpawnCount();

            // Minions are spread evenly around the ring; 5 minions sit 72 degrees apart.
            Vector3 initialOffset = Quaternion.AngleAxis(i * (360f/ (numMinions)), Vector3.up) * Vector3.forward * spawnRadius;
            GameObject minion = ListConfig<EnemySpecs, EnemyIds>.getFromPool(eId);
            if (minion == null)
            {
                EnemySpecs enemySpecs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(eId);
                minion = Instantiate(Resources.Load(enemySpecs.resourcePath), LevelController.Instance.gameObject.transform) as GameObject;

            }
            minion.transform.position = defendArea.transform.position + initialOffset;

            TargetChaseHandler chaseHandler = minion.GetComponent<TargetChaseHandler>();
            if (chaseHandler != null)
            {
                chaseHandler.setDefendObject(defendArea);
            }
        }

    }
}
