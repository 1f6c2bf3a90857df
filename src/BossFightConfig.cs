/*
 * Asset naming the boss's enemy type and listing the actions it may pick from.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossFight", menuName = "Config/BossFight")]
public class BossFightConfig : ScriptableObject
{
	public EnemyIds EnemyType;
	public List<BossActionContainer> ActionContainers = new List<BossActionContainer>();
}
