/*
 * Before the base kill-enemy activation runs, spawns the configured boss from the pool or from its
 * resource path and attaches boss handler and behaviour components. It also stops its shooting,
 * caps its speed at 4, replaces a derived AI component with a plain AIHandler that copies the
 * public instance fields, sends a boss-fight analytics event, and routes its health display to the
 * mission's boss bar.
 */
using UnityEngine;
using System.Linq;
using System.Reflection;

public class ObjectiveKillBoss : ObjectiveKillEnemy
{
	override public void SetActive()
	{
        GameData.Instance.IncreaseEnemySpawnCount();

        BossFightConfig config = GameData.Instance.getBossFightConfig();
        EnemyIds eId = config.EnemyType;

        enemy = ListConfig<EnemySpecs, EnemyIds>.getFromPool(eId);
        if (enemy == null)
        {
            EnemySpecs enemySpecs = ListConfig<EnemySpecs, EnemyIds>.getSpecs(eId);
            enemy = Instantiate(Resources.Load(enemySpecs.resourcePath), LevelController.Instance.gameObject.transform) as GameObject;

        }

		enemy.AddComponent<BossEnemyHandler>();

		BossBehaviour bb = enemy.AddComponent<BossBehaviour>();
        bb.BossFightConfig = config;
		
		var handler = enemy.GetComponent<ShootingHandler>();
		if (handler)
		{
			handler.preventAttacks = true;
		}

		var movementHandler = enemy.GetComponent<MovementHandler>();
		if (movementHandler)
		{
			movementHandler.speed = Mathf.Min(4f, movementHandler.speed);
		}

		var ai = enemy.GetComponent<AIHandler>();
		// Only a subclass of AIHandler is swapped: reflection copies the public instance fields of
		// AIHandler into the new component, then the old one is destroyed.
		if (!ai.GetType().Equals(typeof(AIHandler)))
		{
			var lizaAi = enemy.AddComponent<AIHandler>();
			var fs = typeof(AIHandler).GetFields(BindingFlags.Public | BindingFlags.Instance).ToList();
			for (int i = 0; i < fs.Count; i++)
			{
				fs[i].SetValue(lizaAi, fs[i].GetValue(ai));
			}
			Destroy(ai);
		}

		SWRVE.EventBuilder parameters = new SWRVE.EventBuilder ();
		// The boss number is the session level plus one, so level 0 reports "Boss 1".
		parameters.AddParam ("bossName", "Boss " + (GameData.Instance.getSessionLevel() + 1));
		parameters.AddParam ("missionId", GameData.Instance.getTotalMissionNo());
		SWRVE.SendEvent ("mission.bossFight",parameters);
		SWRVE.SendUserAttributes ();
        enemy.GetComponent<HealthHandler>().healthbar = MissionController.Instance.BossHealthBar;
        enemy.GetComponent<HealthHandler>().healthBarRoot = MissionController.Instance.BossHealthUI;
        // Runs last, after the enemy field has been set and configured.
        base.SetActive();
    }

}
