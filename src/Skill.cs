/*
 * Config asset for one upgradeable skill. It derives its Id from the asset name and stores a value
 * range per upgrade type, which GetSkillValue interpolates linearly across Levels. GetName and
 * GetShortDescription find localized text by comparing Category and the first upgrade type against
 * the PioneerSkills assets, and by searching weapon and active-skill specs. initialize rebuilds
 * the Id and the lookup dictionary on OnValidate and Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

[CreateAssetMenu(fileName = "NewSkill", menuName = "Config/Skill")]
public class Skill : ScriptableObject
{
    public string Id;
    public Sprite Icon;
    public Sprite SecondaryIcon;
    public PriceListIds UpgradePrices;
    public int LevelRequirement;
    public int Levels;
    public SkillCategory Category;
    /// <summary>
    /// Inspector-edited list; SkillUpgrades is the lookup built from it.
    /// </summary>
    [SerializeField] private List<SkillUpgrade> skillUpgrades = new List<SkillUpgrade>();
    public Dictionary<SkillUpgradeType, SkillUpgrade> SkillUpgrades = new Dictionary<SkillUpgradeType, SkillUpgrade>();

    protected virtual void OnValidate()
    {
        initialize();
    }

    protected virtual void Awake()
    {
        initialize();
    }

    private void initialize()
    {
        // Splits the asset name before each capital letter except the first, joins the parts with
        // underscores, and uppercases the result. "OrbitalStrikeDamageIncrease" becomes
        // "ORBITAL_STRIKE_DAMAGE_INCREASE" and "Passive10xCoins" becomes "PASSIVE10X_COINS".
        Id = string.Join("_", Regex.Split(this.name, @"(?<!^)(?=[A-Z])")).ToUpper();

        SkillUpgrades.Clear();
        for (int i = 0; i < skillUpgrades.Count; i++)
        {
            // Entries without an upgrade type are skipped; a duplicate type makes Add throw.
            if(skillUpgrades[i].UpgradeType != null)
            SkillUpgrades.Add(skillUpgrades[i].UpgradeType, skillUpgrades[i]);
        }
    }

    public float GetSkillValue(SkillUpgradeType upgradeType, int level)
    {
        // Level 0 or below means the skill is not owned and contributes nothing.
        if (level <= 0) return 0;

        // Levels above the maximum are clamped to Levels.
        level = level > Levels ? Levels : level;

        // Throws if the upgrade type is not configured; HasUpgradeType checks this first.
        SkillUpgrade skillUpgrade = SkillUpgrades[upgradeType];

        float perLevelIncrease = Levels > 1 ? ((skillUpgrade.MaxLevelValue - skillUpgrade.FirstLevelValue) / (Levels - 1)) : 0;

        // With FirstLevelValue 10, MaxLevelValue 50 and Levels 5, the step is 10 and level 3 gives
        // 30. A single-level skill has step 0 and always returns FirstLevelValue.
        return level == 1 ? skillUpgrade.FirstLevelValue : skillUpgrade.FirstLevelValue + perLevelIncrease * (level - 1);
    }

    public float GetSkillStep(SkillUpgradeType upgradeType)
    {
        SkillUpgrade skillUpgrade = SkillUpgrades[upgradeType];

        // Uses the same per-level step as GetSkillValue, without any level applied.
        float perLevelIncrease = Levels > 1 ? ((skillUpgrade.MaxLevelValue - skillUpgrade.FirstLevelValue) / (Levels - 1)) : 0;

        return perLevelIncrease;
    }

    public bool HasUpgradeType(SkillUpgradeType upgradeType)
    {
        return SkillUpgrades.ContainsKey(upgradeType);
    }

    public string GetName()
    {
        PioneerSkills skills = GameData.Instance.getSkills();
        if (Category == skills.PassiveSkill)
        {
            // Passive skills use the key "SKILL_" plus the Id.
            return Localizer.text("SKILL_" + Id);
        }
        
        else if (Category == skills.WeaponSkill)
        {
            List<WeaponIds> weaponIds = new List<WeaponIds>()
            {
                WeaponIds.WEAPON_PLAYER_DEFAULT,
                WeaponIds.WEAPON_PLAYER_FLAMER,
                WeaponIds.WEAPON_PLAYER_SHOTGUN,
                WeaponIds.WEAPON_PLAYER_HAND_CANNON,
                WeaponIds.WEAPON_PLAYER_LASER_GUN,
                WeaponIds.WEAPON_PLAYER_TESLA_GUN,
            };

            // Returns the name of the first of the six player weapons whose upgrade list contains
            // this skill.
            for (int i = 0; i < weaponIds.Count; i++)
            {
                WeaponSpecs specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponIds[i]);
                if (specs.WeaponUpgradeSkills.Contains(this))
                {
                    return Localizer.text(specs.id.ToString());
                }
            }
        }
        else if (Category == skills.ActiveSkill)
        {
            // Returns the name of the first active skill spec whose skill tree includes this
            // skill.
            SkillSpecs[] skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecsList();
            for (int i = 0; i < skillSpecs.Length; i++)
            {
                ActiveSkillTree[] skillTree = skillSpecs[i].skillTree;

                for (int j = 0; j < skillTree.Length; j++)
                {
                    if (skillTree[j].skill == this)
                    {
                        return Localizer.text(skillSpecs[i].name);
                    }
                }
            }
        }

        // Fallback when no category or spec matches.
        return "???";
    }

    public string GetShortDescription()
    {
        // Only the first configured upgrade type chooses the description; an empty list throws
        // here.
        SkillUpgradeType upgradeType = skillUpgrades[0].UpgradeType;
        PioneerSkills skills = GameData.Instance.getSkills();
        if (Category == skills.PassiveSkill)
        {
            if (skills.DefensiveSkills.Contains(this))
            {
                return Localizer.Instance.getLocalizedText("SKILLS_PASS_DEF");
            }
            else if (skills.OffensiveSkills.Contains(this))
            {
                return Localizer.Instance.getLocalizedText("SKILLS_PASS_OFF");
            }
            else if (skills.UtilitySkills.Contains(this))
            {
                return Localizer.Instance.getLocalizedText("SKILLS_PASS_UT");
            }
        }
        else if (Category == skills.WeaponSkill)
        {
            // Weapon parts are told apart by the upgrade type they carry.
            if (upgradeType == skills.WeaponRange)
            {
                return Localizer.Instance.getLocalizedText("WEAPONS_BODY_UPG");
            }
            else if (upgradeType == skills.WeaponCriticalDamage)
            {
                return Localizer.Instance.getLocalizedText("WEAPONS_BARREL_UPG");
            }
            else if (upgradeType == skills.WeaponOverheat)
            {
                return Localizer.Instance.getLocalizedText("WEAPONS_STOCK_UPG");
            }
        }
        else if (Category == skills.ActiveSkill)
        {
            if (upgradeType == skills.AmountIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_AMOUNT");
            }
            else if (upgradeType == skills.DamageIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_DMGINC");
            }
            else if (upgradeType == skills.FasterHealingUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_FASTHEAL");
            }
            else if (upgradeType == skills.HealIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_HEALINC");
            }
            else if (upgradeType == skills.RadiusIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_RADIUSINC");
            }
            else if (upgradeType == skills.RobotHealUpgrade)
            {
                return Localizer.Instance.getLocalizedText("ROBOT_HEAL");
            }
            else if (upgradeType == skills.CooldownUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_SHRTCD");
            }
            else if (upgradeType == skills.ExplosionHarmUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_EXPEFF");
            }
            else if (upgradeType == skills.HealthIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_HPINC");
            }
            else if (upgradeType == skills.StrikesIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_STRIKEINC");
            }
            else if (upgradeType == skills.CountIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_COUNT");
            }
            else if (upgradeType == skills.RangeIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_RANGE");
            }
            else if (upgradeType == skills.DurationIncreaseUpgrade)
            {
                return Localizer.Instance.getLocalizedText("SKILLS_DURINC");
            }
        }

       return "???";
    }
}
