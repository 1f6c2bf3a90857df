/*
 * Holds per-skill data and derives the instance limit and cooldown from its skill tree. Both
 * getters walk each tree skill's SkillUpgrades keys. For keys equal to the amount-increase or
 * cooldown upgrade that GameData reports, they add or subtract the value GameData gives for that
 * skill and level offset. Each tree entry needs a non-null skill.
 */
using UnityEngine;
using System;

[Serializable]
public class ActiveSkillTree
{
    public Skill skill;
}

[Serializable]
public class SkillSpecs : IListItem<SkillIds>
{
    public Sprite icon;
    public string description;
    public float duration;
    [Tooltip("If item is destroyed what the cooldown timer is set at.")]
    public float destructionCooldown;
    [Tooltip("The higher this value, the more likely this item will drop.")]
    public float dropWeight;
    public bool ignoreAmmoCount;
    public float activationTime;
    [Tooltip("No longer supported. Use PriceListSpecs levelLock instead.")]
    public int levelLock;
    public SoundIds useSound;
    public PriceListIds prices;
    public ActiveSkillTree[] skillTree;
    [Tooltip("How many items of this type can be placed on the map")]
    public int baseInstanceCount;
    private Skill[] increaseInstanceCountSkills;
    [Tooltip("Basic skill cooldown")]
    public float baseCooldown;
    private Skill shorterCooldownSkiil;

    public int getMaxInstanceCount(int levelOffset=0)
    {
        int ret = baseInstanceCount;
        for (int i = 0; i < skillTree.Length; i++)
        {
            foreach(var skillLevel in skillTree[i].skill.SkillUpgrades.Keys)
            {
                if(skillLevel == GameData.Instance.getSkills().AmountIncreaseUpgrade)
                {
                    // Each match adds its value rounded to the nearest integer. After a match, the
                    // offset drops by one while that skill is still at level 0. So with offset 1
                    // and a first tree skill at level 0, later skills are read with offset 0.
                    ret += Mathf.RoundToInt(GameData.Instance.getSkillValue(skillTree[i].skill.Id,
                                                                            levelOffset,
                                                                            GameData.Instance.getSkills().AmountIncreaseUpgrade));
                    levelOffset = GameData.Instance.getSkillLevel(skillTree[i].skill.Id) == 0 && levelOffset > 0
                                  ? levelOffset - 1
                                  : levelOffset;
                }
            }
        }
        return ret;
    }

    public float getCooldown(int levelOffset=0)
    {
        if (ConsoleManager.Instance && ConsoleManager.Instance.cooldownCheat)
        {
            // With the console cheat on, the cooldown is 1 regardless of upgrades.
            return 1;
        }
        float ret = baseCooldown;
        for (int i = 0; i < skillTree.Length; i++)
        {
            foreach (var skillLevel in skillTree[i].skill.SkillUpgrades.Keys)
            {
                if (skillLevel == GameData.Instance.getSkills().CooldownUpgrade)
                {
                    // Reductions are not clamped, so large upgrades can take the cooldown to zero
                    // or below. levelOffset is passed unchanged to every entry.
                    ret -= GameData.Instance.getSkillValue(skillTree[i].skill.Id,
                        levelOffset,
                        GameData.Instance.getSkills().CooldownUpgrade);
                }
            }
        }
        return ret;
    }
}
