/*
 * Empty marker asset; skills are grouped by reference to these instances.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewSkillCategory", menuName = "Config/SkillCategory")]
public class SkillCategory : ScriptableObject
{

}
