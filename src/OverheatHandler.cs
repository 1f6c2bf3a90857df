/*
 * Tracks a weapon's temperature and overheat state, and drives cooling and the overheat
 * indicators. Initialization copies the limits from WeaponSpecs, and SetNewWeaponTemperature adds
 * overheatStep on each call, while outside code sets IsOverheat. While the weapon is overheated,
 * Update counts overheatPause down once per second and then starts cooling. Cooling lowers the
 * temperature every 0.1 seconds until it reaches zero, and then WeaponReady clears the state.
 * CoolEntirely skips the wait and resets everything at once.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class OverheatHandler : MonoBehaviour
{
    [Header("Overheat settings")]
    [Tooltip("Path to weapon overheat effect")]
    public string OverheatEffectPath;
    [Tooltip("Must be filled image")]
    public Image CoolingIndicator;
    [Tooltip("Image effect for overheat state")]
    public Image OverheatIndicator;
    public GameObject CoolingIndicatorBase;

    /// <summary>
    /// Instance spawned under the object tagged "Weapon" while overheated, and destroyed in
    /// WeaponReady.
    /// </summary>
    private GameObject overheatEffect;
    private WeaponSpecs weaponSpecs;

    public bool IsOverheat { get => isOverheat; set => isOverheat = value; }
    public bool SentOverheatMessage { get => sentOverheatMessage; set => sentOverheatMessage = value; }
    public bool IsCooling { get => isCooling; }
    public float WeaponTemperature { get => weaponTemperature;}
    public float Overheat { get => overheat;}
    public float CoolingPause { get => coolingPause;}

    private bool isOverheat;
    private bool sentOverheatMessage;
    private bool _isOverheatEffectSpawned;

    private bool isCooling;
    private float weaponTemperature;

    private float overheat;
    private float coolingPause;
    private float overheatStep;
    private float overheatPause;

    private float overheatTimeStamp;
    private float coolingTimeStamp;
    private float coolingSpeed;

    private void Update()
    {
        // Cooling ticks every 0.1 seconds regardless of frame rate; temperature 10 with
        // coolingSpeed 1 takes 10 ticks, about one second.
        if (isCooling && (Time.time - coolingTimeStamp >= 0.1f))
        {
            WeaponCoolingProcess();
        }

        if (isOverheat)
        {
            // The pause counter drops by one each second, and every other frame calls
            // weaponOverheated, which starts cooling once the counter is below zero. With
            // overheatPause 2 the counter goes 2, 1, 0, -1, and the first drop can be immediate if
            // the timestamp is old.
            if (Time.time - overheatTimeStamp >= 1 && !isCooling)
            {
                overheatTimeStamp = Time.time;
                overheatPause--;
            }
            else
            {
                weaponOverheated();
            }
        }
    }

    public void Initialization(WeaponSpecs specs)
    {
        weaponSpecs = specs;
        isOverheat = false;
        _isOverheatEffectSpawned = false;
        sentOverheatMessage = false;
        isCooling = false;

        if (CoolingIndicatorBase)
        {
            CoolingIndicatorBase.SetActive(true);
        }

        weaponTemperature = 0;
        // Maximum temperature, used to scale the cooling fill.
        overheat = weaponSpecs.overheatMaxValue;
        overheatStep = weaponSpecs.overheatStep;
        overheatPause = weaponSpecs.overheatPause;
        coolingPause = weaponSpecs.pauseBeforeCooling;
        coolingSpeed = weaponSpecs.coolingSpeed;
    }

    public void CoolEntirely()
    {
        weaponTemperature = 0;
        isOverheat = false;
        WeaponReady();
    }

    private void weaponOverheated()
    {
        if(OverheatIndicator)
        {
            var tmp = GameObject.FindGameObjectWithTag("Weapon");
            OverheatIndicator.gameObject.SetActive(true);
            // The effect is spawned once per overheat, and the flag is cleared when cooling
            // finishes.
            if (!_isOverheatEffectSpawned && tmp != null)
            {
                overheatEffect = UnityEngine.Object.Instantiate(Resources.Load(OverheatEffectPath), tmp.transform) as GameObject;
                overheatEffect.transform.localPosition = new Vector3(0, 0, 3f);
                overheatEffect.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                _isOverheatEffectSpawned = true;
            }
        }
        isOverheat = true;

        if (!isCooling && overheatPause < 0)
        {
            if (OverheatIndicator)
            {
                OverheatIndicator.gameObject.SetActive(false);
            }
            // Restores the countdown so the next overheat waits the full time again.
            overheatPause = weaponSpecs.overheatPause;
            StartWeaponCoolingProcess();
        }
    }

    private void WeaponCoolingProcess()
    {
        coolingTimeStamp = Time.time;
        if (CoolingIndicator)
        {
            weaponTemperature -= coolingSpeed;
            // The fill shows remaining heat relative to the maximum, e.g. 30 of 100 gives 0.3.
            CoolingIndicator.fillAmount = Mathf.Clamp(weaponTemperature / overheat, 0.0f, 1.0f);
        }
        if (weaponTemperature <= 0)
        {
            if (isOverheat)
            {
                isOverheat = false;
            }
            if (OverheatIndicator)
            {
                OverheatIndicator.gameObject.SetActive(false);
            }
            _isOverheatEffectSpawned = false;
            weaponTemperature = 0;
            WeaponReady();
        }
    }


    public void StartWeaponCoolingProcess()
    {
        if (CoolingIndicatorBase)
        {
            CoolingIndicatorBase.SetActive(true);
        }
        // Cooling only starts when there is heat, so at zero temperature isCooling stays false.
        if(weaponTemperature > 0)
        {
            isCooling = true;
        }
    }

    public void StopWeaponCoolingProcess()
    {
        isCooling = false;
    }

    /// <summary>
    /// Shared end of cooling: clears the cooling and sent-message flags, removes the effect and
    /// empties the fill.
    /// </summary>
    private void WeaponReady()
    {
        isCooling = false;
        sentOverheatMessage = false;
        if(overheatEffect)
        {
            Destroy(overheatEffect);
        }
        if (CoolingIndicator)
        {
            CoolingIndicator.fillAmount = 0;
        }
    }

    public void SetNewWeaponTemperature()
    {
        weaponTemperature += overheatStep ;
    }
}
