/*
 * Keeps a charge meter that fills when ChargeSpecialAttack is called and, once it reaches
 * chargeRange, switches the weapon into a timed special mode that grants firerate, damage or range
 * bonuses. Initialization copies the charge, drain and duration settings from WeaponSpecs and
 * clears the bonuses and the meter, so it must run before the other methods. Update drains the
 * meter every timeToDischarge seconds while the mode is off. While the mode is on, it counts the
 * duration down one unit per second, and at zero the mode, meter, UI and bonuses reset.
 * ShootingHandler reads the mode flag and RangeMultiplier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialShootingHandler : MonoBehaviour
{
    [Tooltip("Weapon special shoot indycator")]
    [Header("Special shoot settings")]
    public Image SpecialAttackCounterIndicator;
    public GameObject SpecialAttackIndicator;
    public Animation SpecialAttackWhiteCircleBorder;
    public Animation SpecialAttackText;
    public ParticleSystem SpecialAttackGlowFX;
    public ParticleSystem SpecialAttackCompleteFX;
    [Tooltip("Path to weapon special shoot effect")]
    public string SpecialShootEffectPath;

    private WeaponSpecs weaponSpecs;

    private bool isWeaponInSpecialMode;
    public bool IsWeaponInSpecialMode
    {
        get
        {
            return isWeaponInSpecialMode;
        }
    }

    /// <summary>
    /// chargeRange is the threshold and currentChargeRange is the meter; chargeValue and
    /// dischargeValue are the amounts added per charge and removed per drain.
    /// </summary>
    private int chargeRange;
    private int currentChargeRange;
    private int chargeValue;
    private int dischargeValue;

    /// <summary>
    /// Seconds without a charge or drain before the next drain.
    /// </summary>
    private float timeToDischarge;
    public float TimeToDischarge
    {
        get
        {
            return timeToDischarge;
        }
    }

    private float timeStampOfDischarge;
    public float TimeStampOfDischarge
    {
        get
        {
            return timeStampOfDischarge;
        }
    }

    /// <summary>
    /// Time.time of the last one-second countdown tick.
    /// </summary>
    private float weaponSpecialShootTimeStamp;
    public float WeaponSpecialShootTimeStamp
    {
        get
        {
            return weaponSpecialShootTimeStamp;
        }
    }

    /// <summary>
    /// Countdown ticks left in special mode, restored from the specs when the mode ends.
    /// </summary>
    private int _specialAttackDuration;
    private float firerateMultiplier;
    public float FirerateMultiplier
    {
        get
        {
            return firerateMultiplier;
        }
    }

    private float dmgMultiplier;
    public float DmgMultiplier
    {
        get
        {
            return dmgMultiplier;
        }
    }

    private float rangeMultiplier;
    public float RangeMultiplier
    {
        get
        {
            return rangeMultiplier;
        }
    }

    /// <summary>
    /// If the first branch ends special mode, the second can run in the same frame; it changes
    /// nothing, because the meter has just been set to zero.
    /// </summary>
    private void Update()
    {
        if (isWeaponInSpecialMode)
        {
            if (Time.time - weaponSpecialShootTimeStamp >= 1f)
            {
                CountdownDurationOfWeaponSpecialShoot();
            }
        }
        if (!isWeaponInSpecialMode)
        {
            if (Time.time - timeStampOfDischarge >= timeToDischarge)
            {
                DischargeSpecialAttack();
            }
        }
    }

    /// <summary>
    /// Called on equip and on reset; it drops any active mode and its bonuses and loads the new
    /// weapon's thresholds.
    /// </summary>
    public void Initialization(WeaponSpecs specs)
    {
        isWeaponInSpecialMode = false;
        weaponSpecs = specs;
        if (SpecialAttackCounterIndicator)
        {
            SpecialAttackCounterIndicator.fillAmount = 0;
        }
        firerateMultiplier = 0;
        dmgMultiplier = 0;
        rangeMultiplier = 0;
        currentChargeRange = 0;
        chargeRange = weaponSpecs.chargeRange;
        chargeValue = weaponSpecs.chargeValue;
        dischargeValue = weaponSpecs.dischargeValue;
        timeToDischarge = weaponSpecs.timeToDischarge;
        _specialAttackDuration = weaponSpecs.specialAttackDuration;
    }

    /// <summary>
    /// Each charge adds chargeValue and restarts the drain timer; charges are ignored during
    /// special mode. Example: with chargeRange 100 and chargeValue 20, the fifth charge enters
    /// special mode, and the bar rises by 0.2 per step.
    /// </summary>
    public void ChargeSpecialAttack()
    {
        if (!isWeaponInSpecialMode)
        {
            currentChargeRange += chargeValue;
            timeStampOfDischarge = Time.time;
            if (SpecialAttackCounterIndicator)
            {
                SpecialAttackCounterIndicator.fillAmount = Mathf.Clamp(currentChargeRange / (float)chargeRange, 0, 1);
            }
        }
        // Entering the mode spawns the effect and sets the bonuses once. It then shows the
        // indicator, starts the text and circle animations unless they are already playing, and
        // turns on the glow.
        if (currentChargeRange >= chargeRange && !isWeaponInSpecialMode)
        {
            if (!isWeaponInSpecialMode)
            {
                TurnOnWeaponSpecialShoot();
            }
            isWeaponInSpecialMode = true;
            if (SpecialAttackIndicator)
            {
                SpecialAttackIndicator.gameObject.SetActive(true);
            }
            if (SpecialAttackText)
            {
                if (!SpecialAttackText.IsPlaying("SpecialAttackText_anim"))
                {
                    SpecialAttackText.Play("SpecialAttackText_anim");
                }
            }
            if (SpecialAttackWhiteCircleBorder)
            {
                if (!SpecialAttackWhiteCircleBorder.IsPlaying("SpecialAttackWhiteCircle_anim"))
                {
                    SpecialAttackWhiteCircleBorder.Play("SpecialAttackWhiteCircle_anim");
                }
            }
            if (SpecialAttackGlowFX)
            {
                SpecialAttackGlowFX.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Removes dischargeValue only while the meter is above zero, then restarts the timer; the fill
    /// is clamped to 0..1.
    /// </summary>
    public void DischargeSpecialAttack()
    {
        if (currentChargeRange > 0)
        {
            currentChargeRange -= dischargeValue;
            timeStampOfDischarge = Time.time;
            if (SpecialAttackCounterIndicator)
            {
                SpecialAttackCounterIndicator.fillAmount = Mathf.Clamp(currentChargeRange / (float)chargeRange,0,1);
            }
        }
        
    }

    /// <summary>
    /// Each call is one tick. Callers space the ticks a second apart, because each tick resets the
    /// stamp they check, so a duration of 5 lasts about five seconds. At zero it restores the
    /// duration, empties the meter, hides the mode UI, plays the completion effect and clears the
    /// bonuses.
    /// </summary>
    public void CountdownDurationOfWeaponSpecialShoot()
    {
        weaponSpecialShootTimeStamp = Time.time;
        _specialAttackDuration -= 1;
        if (_specialAttackDuration <= 0)
        {
            isWeaponInSpecialMode = false;
            _specialAttackDuration = weaponSpecs.specialAttackDuration;
            currentChargeRange = 0;
            if (SpecialAttackCounterIndicator)
            {
                SpecialAttackCounterIndicator.fillAmount = 0;
            }

            if (SpecialAttackIndicator)
            {
                SpecialAttackIndicator.gameObject.SetActive(false);
            }
            if (SpecialAttackText)
            {
                StartCoroutine(StopUIAnimationAtFrame(SpecialAttackText));
            }
            if (SpecialAttackWhiteCircleBorder)
            {
                StartCoroutine(StopUIAnimationAtFrame(SpecialAttackWhiteCircleBorder));
            }
            if (SpecialAttackGlowFX)
            {
                SpecialAttackGlowFX.gameObject.SetActive(false);
            }
            if (SpecialAttackCompleteFX)
            {
                SpecialAttackCompleteFX.gameObject.SetActive(true);
            }
            TurnOffWeaponSpecialSoot();
        }
    }

    /// <summary>
    /// Bonuses come from the power level: the firerate type at level 3 gives a firerate bonus of
    /// 0.06 and a damage bonus of 0.3; the range type gives a range bonus equal to the level; any
    /// other type is treated like firerate.
    /// </summary>
    private void TurnOnWeaponSpecialShoot()
    {
        SpecialAttackType type = weaponSpecs.specialAttackType;
        int powerLvl = weaponSpecs.specialAttackPowerLevel;
        SpawnEffectOfSpecialShoot();
        switch (type)
        {
            case SpecialAttackType.SPECIAL_ATTACK_INCREASE_FIRERATE:
                firerateMultiplier = powerLvl * 0.02f;
                dmgMultiplier = powerLvl * 0.1f;
                break;
            case SpecialAttackType.SPECIAL_ATTACK_INCREASE_RANGE:
                rangeMultiplier = powerLvl;
                break;
            default:
                firerateMultiplier = powerLvl * 0.02f;
                dmgMultiplier = powerLvl * 0.1f;
                break;
        }
    }

    private void TurnOffWeaponSpecialSoot()
    {
        firerateMultiplier = 0;
        dmgMultiplier = 0;
        rangeMultiplier = 0;
    }

    /// <summary>
    /// Loads the effect prefab from Resources at SpecialShootEffectPath, places it at this object
    /// and parents it here, keeping its world position.
    /// </summary>
    private void SpawnEffectOfSpecialShoot()
    {
        Vector3 pos = transform.position;
        GameObject effect = Instantiate(Resources.Load(SpecialShootEffectPath, typeof(GameObject))) as GameObject;
        effect.transform.position = pos;
        effect.transform.parent = transform;
    }

    /// <summary>
    /// Rewinds to the first frame and stops one frame later, so the rewound pose is shown before
    /// playback halts.
    /// </summary>
    IEnumerator StopUIAnimationAtFrame(Animation currentAnmiation)
    {
        currentAnmiation.Rewind();
        yield return null;
        currentAnmiation.Stop();
    }
}
