/*
 * Empty marker asset, compared by reference as a key for skill upgrade values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSkillUpgradeType", menuName = "Config/SkillUpgradeType")]
public class SkillUpgradeType : ScriptableObject
{
}
