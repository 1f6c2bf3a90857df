/*
 * Describes each weapon's stats: damage, crit, fire rate, ranged ballistics, overheating and the
 * special-attack charge system, plus skills that upgrade it. getDmgValue rolls one hit's damage
 * from these stats. getUpgradeValue and getMaxUpgradeValue add up values from GameData for the
 * upgrade skills that match a given upgrade type. copy makes a separate WeaponSpecs with the same
 * settings. In the editor, WeaponConfig.OnValidate forces melee weapons' ranged and muzzle-flash
 * fields to fixed values, and clears chargeValue when special mode is off.
 */
using UnityEngine;

[System.Serializable]
public class WeaponSpecs : IListItem<WeaponIds>
{
    [SerializeField]
    public bool isMeleeAttack = false;
    [SerializeField]
    public bool isSpecialModeActive = false;
    [SerializeField]
    public float minDamage = 0;
    [SerializeField]
    public float maxDamage = 0;
    [SerializeField, Range(0.0f, 1.0f)]
    public float critChance = 0;
    [SerializeField]
    public float critModifier = 0;
    [SerializeField]
    public float firerate = 0;
    [SerializeField]
    public float range = 0;
    [SerializeField]
    public float radius = 0;
    [SerializeField]
    public DamageType damageType;
    [SerializeField]
    public string muzzleFlashPath;
    [SerializeField]
    public float muzzleFlashTime = 0;
    [SerializeField]
    public bool isWeaponWithMuzzleFlash = false;
    // Ranged only
    [SerializeField, Header("Ranged Only")]
    public float projectileSpeed = 0;
    [SerializeField, Tooltip("Set to -1 to prevent reloading, will change to default weapon instead")]
    public float reloadTime = 0;
    [SerializeField, Tooltip("Set to -1 for infinite ammo")]
    public int clipSize = 0;
    [SerializeField, Range(0.0f, 1.0f)]
    public float accuracy = 0;
    [SerializeField, Range(1.0f, 20f), Tooltip("Force of bullet after enemy hit")]
    public float bulletForce = 0;
    [SerializeField, Range(1, 10), Tooltip("Nr of bullets")]
    public int nrOfBullets = 0;
    [SerializeField, Range(1, 25), Tooltip("If weapon has more then one bullet this is spread of fire")]
    public float spreadOfFire = 0;
    // Ranged: Overheat system setup
    [SerializeField, Header("Overheat System"), Tooltip("Vakue of one step of overheating")]
    public float overheatStep = 0;
    [SerializeField, Tooltip("Max value of overheat")]
    public float overheatMaxValue = 0;
    [SerializeField, Tooltip("How long player have to wait after overheat of weapon")]
    public float overheatPause = 0;
    [SerializeField, Tooltip("How long player have to wait for cooling after release fire")]
    public float pauseBeforeCooling = 0;
    [SerializeField, Tooltip("Speed of cooling of the weapon in points per seconds")]
    public float coolingSpeed = 0;
    // Ranged: weapon special attack setup
    [SerializeField, Tooltip("Nr of kills to unlock special mode of weapon"), Header("Weapon special attack system")]
    public int chargeRange = 0;
    /// <summary>
    /// Being an int, the 0 to 1 range lets this be only 0 or 1.
    /// </summary>
    [SerializeField, Range(0, 1)]
    public int chargeValue = 0;     // How many charges going off after one kill
    [SerializeField, Tooltip("Time to start discharge weapon special attack system")]
    public float timeToDischarge = 0;
    /// <summary>
    /// As with chargeValue, an int limited to 0 or 1.
    /// </summary>
    [SerializeField, Range(0, 1)]
    public int dischargeValue = 0;  // Discharge per second
    [SerializeField, Tooltip("Time in seconds of weapon special mode")]
    public int specialAttackDuration = 0;
    [SerializeField]
    public WeaponSpecialAttakIds specialAttackType;
    [SerializeField, Tooltip("Level of weapon special mode power")]
    public int specialAttackPowerLevel = 0;
    [SerializeField]
    public Skill[] WeaponUpgradeSkills;

    /// <summary>
    /// Copies every listed field into a new instance, including the inherited name, id, poolSize
    /// and resourcePath.
    /// </summary>
    public WeaponSpecs copy(){
        WeaponSpecs copy = new WeaponSpecs();
        copy.name = name;
        copy.id = id;
        copy.poolSize = poolSize;
        copy.resourcePath = resourcePath;
        copy.isMeleeAttack = isMeleeAttack;
        copy.isSpecialModeActive = isSpecialModeActive;
        copy.minDamage = minDamage;
        copy.maxDamage = maxDamage;
        copy.critChance = critChance;
        copy.critModifier = critModifier;
        copy.firerate = firerate;
        copy.range = range;
        copy.radius = radius;
        copy.projectileSpeed = projectileSpeed;
        copy.reloadTime = reloadTime;
        copy.clipSize = clipSize;
        copy.overheatStep = overheatStep;
        copy.overheatMaxValue = overheatMaxValue;
        copy.overheatPause = overheatPause;
        copy.pauseBeforeCooling = pauseBeforeCooling;
        copy.coolingSpeed = coolingSpeed;
        copy.chargeValue = chargeValue;
        copy.chargeRange = chargeRange;
        copy.timeToDischarge = timeToDischarge;
        copy.dischargeValue = dischargeValue;
        copy.specialAttackDuration = specialAttackDuration;
        copy.accuracy = accuracy;
        copy.bulletForce = bulletForce;
        copy.nrOfBullets = nrOfBullets;
        copy.spreadOfFire = spreadOfFire;
        copy.damageType = damageType;
        copy.muzzleFlashPath = muzzleFlashPath;
        copy.muzzleFlashTime = muzzleFlashTime;
        copy.isWeaponWithMuzzleFlash = isWeaponWithMuzzleFlash;
        copy.specialAttackType = specialAttackType;
        copy.specialAttackPowerLevel = specialAttackPowerLevel;
        // A new array is made so that replacing entries in the copy's array does not change this
        // spec's array.
        copy.WeaponUpgradeSkills = new Skill[WeaponUpgradeSkills.Length];
        WeaponUpgradeSkills.CopyTo(copy.WeaponUpgradeSkills, 0);
        return copy;
    }


    [SerializeField]
    public int LevelRequirement = 0;

    /// <summary>
    /// Walks every upgrade entry of every skill and adds GameData's value for that skill each time
    /// an entry's type matches. A skill with two matching entries is counted twice. Example: two
    /// skills, each with one matching entry, worth 0.1 and 0.2, give 0.3. levelOffset is passed to
    /// GameData unchanged. With no skills or no matches the result is 0.
    /// </summary>
    public float getUpgradeValue(SkillUpgradeType skillUpgradeType, int levelOffset = 0) {
        float ret = 0.0f;
        foreach(Skill skill in WeaponUpgradeSkills)
        {
            foreach (var skillUpgrade in skill.SkillUpgrades)
            {
                if(skillUpgrade.Value.UpgradeType == skillUpgradeType)
                {
                    ret += GameData.Instance.getSkillValue(skill.Id, levelOffset, skillUpgradeType);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Same walk as getUpgradeValue, but sums GameData's maximum value for each match and takes no
    /// level offset.
    /// </summary>
    public float getMaxUpgradeValue(SkillUpgradeType skillUpgradeType) {
        float ret = 0.0f;
        foreach (Skill skill in WeaponUpgradeSkills)
        {
            foreach (var skillUpgrade in skill.SkillUpgrades)
            {
                if (skillUpgrade.Value.UpgradeType == skillUpgradeType)
                {
                    ret += GameData.Instance.getSkillMaxValue(skill.Id, skillUpgradeType);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Random.value lies in 0 to 1, so a critChance of 0 never crits. Example: critChance 0.25,
    /// maxDamage 10 and critModifier 2 give 20 on about a quarter of calls. A crit is based on
    /// maxDamage alone and ignores minDamage. Otherwise the roll is uniform between minDamage and
    /// maxDamage.
    /// </summary>
    public float getDmgValue() {
        if(Random.value < critChance) {
            return maxDamage * critModifier;
        }
        else {
            return Random.Range(minDamage, maxDamage);
        }
    }
}

public class WeaponConfig : ListConfig<WeaponSpecs, WeaponIds> {
    /// <summary>
    /// Unity calls this when inspector values change. It overwrites fields on every spec, so edits
    /// to these fields on a melee weapon are undone at once.
    /// </summary>
    void OnValidate() {
        foreach(var spec in specs) {
            if (spec.isMeleeAttack) {
                // Melee weapons have no projectile resource to load.
                spec.resourcePath = string.Empty;
                spec.projectileSpeed = -1.0f;
                // The -1 values match the tooltips: no reloading, infinite clip and no cooling.
                spec.reloadTime = -1.0f;
                spec.coolingSpeed = -1.0f;
                spec.clipSize = -1;
                spec.muzzleFlashPath = string.Empty;
                spec.muzzleFlashTime = -1;
                spec.isWeaponWithMuzzleFlash = false;
                // Weapon mechanic
                spec.accuracy = 1;
                spec.bulletForce = 1;
                spec.nrOfBullets = 0;
                spec.spreadOfFire = 1;
            }
            // Without special mode, kills add no charge.
            if(spec.isSpecialModeActive == false) {
                spec.chargeValue = 0;
            }
        }
    }
}
