/*
 * Central config asset that holds references to every Skill, upgrade type and category asset,
 * grouped under Inspector headers. initialize uses reflection over its public instance fields of
 * type Skill and fills SkillsDictionary keyed by each skill's Id, on both OnValidate and Awake.
 * Skill.GetName and GetShortDescription compare a skill's Category and upgrade types by reference
 * against the assets held here, and they use the three passive lists to pick a label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPioneerSkills", menuName = "Config/PioneerSkills")]
public class PioneerSkills : ScriptableObject
{
    /// <summary>
    /// Unity does not serialize Dictionary fields, so this is rebuilt by initialize rather than
    /// saved with the asset.
    /// </summary>
    public Dictionary<string, Skill> SkillsDictionary = new Dictionary<string, Skill>();

    [Header("PASSIVE SKILLS")]
    [Header("Offensive")]
    public Skill PassiveIncreasedHealth;
    public Skill PassiveStunPoisonResistance;
    public Skill PassiveDamageAbsorbtion;
    public Skill PassiveLifeLeech;
    public Skill PassiveMeleeDamageReturn;
    public Skill PassiveHealthRegeneration;
    public Skill PassiveReduceBossDamage;

    [Space(8)]
    [Header("Defensive")]
    public Skill PassiveCriticalChance;
    public Skill PassiveInstantCooling;
    public Skill PassivePoisonChance;
    public Skill PassiveKillsIncreaseFireRate;
    public Skill PassiveStunChance;
    public Skill PassiveLowHealthDamageIncrease;
    public Skill PassiveBossDamageIncrease;

    [Space(8)]
    [Header("Utility")]
    public Skill PassiveFasterMovement;
    public Skill PassiveMoreObjectiveCoins;
    public Skill PassiveObjectiveHealthIncreased;
    public Skill PassiveFasterObjectiveCompletion;
    public Skill PassiveDecreaseItemsCooldown;
    public Skill Passive10xCoinsChanceFromEnemies;
    public Skill PassiveBetterBossLoot;

    [Space(8)]
    [Header("Grenade")]
    [Header("ACTIVE SKILLS")]
    public Skill GrenadeDamageIncrease;
    public Skill GrenadeShorterCooldown;
    public Skill GrenadeAmountIncrease;
    public Skill GrenadeRadiusIncrease;
    public Skill GrenadeAmountIncrease2;

    [Space(8)]
    [Header("Health Pack")]
    public Skill HealthPackIncreaseHeal;
    public Skill HealthPackShorterCooldown;
    public Skill HealthPackFasterHealing;
    public Skill HealthPackRobotHeal;

    [Header("Orbital Strike")]
    [Space(8)]
    public Skill OrbitalStrikeDamageIncrease;
    public Skill OrbitalStrikeShorterCooldown;
    public Skill OrbitalStrikeAmountIncrease;
    public Skill OrbitalStrikeAmountIncrease2;
    public Skill OrbitalStrikeRadiusIncrease;
    public Skill OrbitalStrikeStrikesIncrease;

    [Space(8)]
    [Header("Turret")]
    public Skill TurretDamageIncrease;
    public Skill TurretShorterCooldown;
    public Skill TurretHealthIncrease;
    public Skill TurretRangeIncrease;
    public Skill TurretExplosion;
    public Skill TurretAmountIncrease;

    [Space(8)]
    [Header("Charge")]
    public Skill ChargeDamageIncrease;
    public Skill ChargeShorterCooldown;
    public Skill ChargeRadiusIncrease;
    public Skill ChargeDurationIncrease;
    public Skill ChargeExplosion;
    public Skill ChargeAmountIncrease;

    [Header("Minefield")]
    [Space(8)]
    public Skill MinefieldDamageIncrease;
    public Skill MinefieldShorterCooldown;
    public Skill MinefieldRadiusIncrease;
    public Skill MinefieldIncreaseMineCount;
    public Skill MinefieldAmountIncrease;

    [Space(8)]
    [Header("WEAPON UPGRADES")]

    [Header("Assault Rifle")]
    public Skill AssaultRifleBarrel;
    public Skill AssaultRifleBody;
    public Skill AssaultRifleSpecial;
    public Skill AssaultRifleStock;

    [Header("Flamethrower")]
    public Skill FlamethrowerBarrel;
    public Skill FlamethrowerBody;
    public Skill FlamethrowerSpecial;
    public Skill FlamethrowerStock;

    [Header("Shotgun")]
    public Skill ShotgunBarrel;
    public Skill ShotgunBody;
    public Skill ShotgunSpecial;
    public Skill ShotgunStock;

    [Header("Hand Cannon")]
    public Skill HandCannonBarrel;
    public Skill HandCannonBody;
    public Skill HandCannonSpecial;
    public Skill HandCannonStock;

    [Header("Laser Gun")]
    public Skill LaserGunBarrel;
    public Skill LaserGunBody;
    public Skill LaserGunSpecial;
    public Skill LaserGunStock;

    [Header("Tesla Gun")]
    public Skill TeslaGunBarrel;
    public Skill TeslaGunBody;
    public Skill TeslaGunSpecial;
    public Skill TeslaGunStock;

    [Header("SKILL UPGRADE TYPES")]
    [Space(8)]
    public SkillUpgradeType DefaultUpgrade;
    public SkillUpgradeType AmountIncreaseUpgrade;
    public SkillUpgradeType DamageIncreaseUpgrade;
    public SkillUpgradeType FasterHealingUpgrade;
    public SkillUpgradeType HealIncreaseUpgrade;
    public SkillUpgradeType RadiusIncreaseUpgrade;
    public SkillUpgradeType RobotHealUpgrade;
    public SkillUpgradeType CooldownUpgrade;
    public SkillUpgradeType ExplosionHarmUpgrade;
    public SkillUpgradeType HealthIncreaseUpgrade;
    public SkillUpgradeType StrikesIncreaseUpgrade;
    public SkillUpgradeType CountIncreaseUpgrade;
    public SkillUpgradeType RangeIncreaseUpgrade;
    public SkillUpgradeType DurationIncreaseUpgrade;

    [Header("WEAPON UPGRADE TYPES")]
    [Space(8)]
    public SkillUpgradeType WeaponSpecialChargeRate;
    public SkillUpgradeType WeaponSpecialDuration;
    public SkillUpgradeType WeaponSpecialPower;
    public SkillUpgradeType WeaponCriticalDamage;
    public SkillUpgradeType WeaponRange;
    public SkillUpgradeType WeaponRadius;
    public SkillUpgradeType WeaponDamage;
    public SkillUpgradeType WeaponOverheat;
    public SkillUpgradeType WeaponOverheatPause;
    public SkillUpgradeType WeaponCooling;

    [Space(8)]
    [Header("SKILL CATEGORIES")]
    public SkillCategory ActiveSkill;
    public SkillCategory PassiveSkill;
    public SkillCategory WeaponSkill;

    [Header("PASSIVE SKILLS TYPES")]
    [Space(8)]
    public List<Skill> DefensiveSkills;
    public List<Skill> OffensiveSkills;
    public List<Skill> UtilitySkills;

    /// <summary>
    /// Runs after Inspector edits so the dictionary reflects the current field assignments.
    /// </summary>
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
        // Keeps only public fields declared as Skill that are assigned. The List<Skill> fields and
        // the upgrade-type and category fields are excluded by the FieldType check.
        List<FieldInfo> skillFields = typeof(PioneerSkills).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetValue(this) != null && x.FieldType == typeof(Skill)).ToList();

        // Clears first so repeated calls from OnValidate and Awake do not add entries twice.
        SkillsDictionary.Clear();
        for (int i = 0; i < skillFields.Count; i++)
        {
            Skill skill = (Skill)skillFields[i].GetValue(this);
            // Dictionary.Add throws if two fields hold skills with the same Id, for example the
            // same asset assigned twice.
            SkillsDictionary.Add(skill.Id, skill);
        }
    }
}
