/*
 * Serializable value range for one upgrade type, interpolated by Skill.GetSkillValue.
 */
using System;

[Serializable]
public class SkillUpgrade
{
    public SkillUpgradeType UpgradeType;
    public float FirstLevelValue;
    public float MaxLevelValue;
}
