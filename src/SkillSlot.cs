/*
 * Drives one in-game item button. activated finds a spawn point, marks the use and starts
 * coroutines that drop the pooled item in place. Update turns the elapsed time into the cooldown
 * overlay, the instance counter and whether the button can be pressed. Single-instance skills
 * count their cooldown from the last use. Multi-instance skills keep a list of live uses that
 * expire after the cooldown time, and require a short gap between uses. init must run before the
 * first Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SkillSlot : MonoBehaviour
{
    public int skillIndex;
    public GameObject cooldownBase;
    public Image cooldownImage;
    public Image iconImage;
    public GameObject instanceCountBase;
    public Image instanceCountFill;
    public Text instanceCountText;
    public Text cooldownText;
    public SkillIds id;
    public HealthHandler playerHealthHandler;
    
    private SoundIds _useSoundId;
    private float _cooldownTime;
    private float _skillDuration;
    private float _skillDelay;
    /// <summary>
    /// Minimum gap in seconds between uses of a multi-instance skill. It is enforced through the
    /// cooldown overlay, which activated checks.
    /// </summary>
    private float _durationBetweenUsages = 3.0f;
    
    private int _maxInstanceCount;
    /// <summary>
    /// Time of the last successful use. The large negative value set in init makes the slot count
    /// as cooled down from the start.
    /// </summary>
    private float _timestamp;
    /// <summary>
    /// Live uses, oldest first. Only skills with a positive duration are added here.
    /// </summary>
    private List<SkillInstance> _instances;
    private float _targetFillAmount;
    
    private Button _button;
    private bool _buttonInteractable;
    
    /// <summary>
    /// Uses currently counted against the maximum. The label shows the maximum minus this value.
    /// </summary>
    private int _currentInstanceCount;
    
    void Start()
    {
        _button = GetComponent<Button>();
        _buttonInteractable = true;
    }
    
    void Update()
    {
        float cooldownFillAmount = 1.0f;
        // For example, with a cooldown of 8 and a use at t=10, at t=12 the fill is 0.25 and the
        // text reads "6".
        if(_maxInstanceCount == 1)
        {
            cooldownFillAmount = (Time.time - _timestamp) / _cooldownTime;
            if (cooldownFillAmount > 1.0f)
            {
                cooldownFillAmount = 1.0f;
            }
            
            cooldownText.text = "" + ((int)(_cooldownTime - (Time.time - _timestamp)));
            
        }
        else
        {
            // Determine cooldown state per instance.
            if(_instances.Count == _maxInstanceCount)
            {
                // With every instance in use, the overlay follows the oldest one, because its
                // expiry frees the next slot.
                cooldownFillAmount = (Time.time - _instances[0].timestamp) / _cooldownTime;
                cooldownText.text = "" + ((int)(_cooldownTime - (Time.time - _instances[0].timestamp)));
            }
            else if(_instances.Count > 0)
            {
                // Otherwise the overlay counts the 3-second gap from the newest use. With no uses
                // the fill stays at 1.
                cooldownFillAmount = (Time.time - _instances[_instances.Count - 1].timestamp) / _durationBetweenUsages;
                cooldownText.text = "" + ((int)(_durationBetweenUsages - (Time.time - _instances[_instances.Count - 1].timestamp)));
            }
        }
        
        if(cooldownFillAmount > 1.0f)
        {
            cooldownFillAmount = 1.0f;
        }
        
        cooldownImage.fillAmount = cooldownFillAmount;
        
        // The overlay's active state is the lock that activated checks, so an unfilled overlay
        // blocks use.
        if(cooldownFillAmount >= 1.0f)
        {
            if(cooldownBase.activeSelf)
            {
                cooldownBase.SetActive(false);
            }
        }
        else
        {
            if(!cooldownBase.activeSelf)
            {
                cooldownBase.SetActive(true);
            }
        }
        
        // Walks backwards so that RemoveAt does not skip elements. The instance that moves into
        // slot i gets its remaining cooldown recorded in ownCooldown, timed from now.
        for(int i = _instances.Count - 1; i >= 0; --i)
        {
            if(Time.time - _instances[i].timestamp > _cooldownTime)
            {
                updateInstanceCount(-1);
                _instances.RemoveAt(i);
                if(_instances.Count > i)
                {
                    _instances[i].tempStamp = Time.time;
                    _instances[i].ownCooldown = _cooldownTime - (_instances[i].tempStamp - _instances[i].timestamp);
                }
            }
        }
        
        if(_instances.Count > 0)
        {
            // For example, with a cooldown of 10 and uses at t=0 and t=4, the first expires at
            // about t=10.1. The second moves to index 0 with ownCooldown 3.9, so the fill restarts
            // at 0 and reaches 1 as that instance expires.
            if(_instances[0].tempStamp != -1.0f)
            {
                _targetFillAmount = (Time.time - _instances[0].tempStamp) / _instances[0].ownCooldown;
            }
            else
            {
                _targetFillAmount = (Time.time - _instances[0].timestamp) / _cooldownTime;
            }
            instanceCountFill.fillAmount = _targetFillAmount;
        }
        else
        {
            instanceCountFill.fillAmount = 1.0f;
        }

        // The button can be pressed only when it is externally allowed and not all instances are
        // in use.
        if(_buttonInteractable)
        {
            if (_instances.Count == _maxInstanceCount)
            {
                _button.interactable = false;
            }
            else
            {
                _button.interactable = true;
            }
        }
        else
        {
            _button.interactable = false;
        }
    }
    
    public bool isInCooldown()
    {
        // Looks only at the last use time, whatever the instance count.
        return (Time.time - _timestamp >= _cooldownTime) ? false : true;
    }
    
    public void setButtonInteractable(bool interactable)
    {
        _buttonInteractable = interactable;
    }

    public void init(SkillSpecs specs)
    {
        // With null specs, only the counter label is refreshed.
        if (specs != null)
        {
            _cooldownTime = specs.getCooldown(0);
            _skillDuration = specs.duration;
            // The passive skill value cuts the activation delay in proportion. For example, an
            // activationTime of 2 and a value of 0.25 give 1.5 seconds.
            _skillDelay = specs.activationTime * (1 - GameData.Instance.getSkillValue(
                GameData.Instance.getSkills().PassiveDecreaseItemsCooldown.Id, 0));
            _maxInstanceCount = specs.getMaxInstanceCount();
            
            _instances = new List<SkillInstance>();
            if(_maxInstanceCount == 1)
            {
                instanceCountBase.SetActive(false);
            }
            else
            {
                instanceCountBase.SetActive(true);
            }
            iconImage.sprite = specs.icon;
            id = specs.id;
            _useSoundId = specs.useSound;

            _timestamp = -10000.0f;
        }
        updateInstanceCount(0);
    }
    
    public void setSkillDelay(float delay)
    {
        _skillDelay = delay;
    }
    
    /// <summary>
    /// Counts below zero are clamped back to 0. For example, a maximum of 3 with 2 uses shows "1".
    /// </summary>
    private void updateInstanceCount(int amount)
    {
        _currentInstanceCount += amount;
        if(_currentInstanceCount < 0)
        {
            Debug.Log("Something weird happened. Our instance count is negative!");
            _currentInstanceCount = 0;
        }
        
        instanceCountText.text = "" + (_maxInstanceCount - _currentInstanceCount);
    }
    
    public int getInstanceCount()
    {
        return _currentInstanceCount;
    }
    
    public void activated()
    {
        // Use requires a cleared overlay and a living player that is active in the hierarchy.
        if(!cooldownBase.activeSelf && !playerHealthHandler.isDead() && playerHealthHandler.gameObject.activeInHierarchy)
        {
            // This pooled object is deactivated and used only to read spawn data. The drop
            // coroutines fetch the object that is actually placed.
            GameObject itemObj = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);
            itemObj.SetActive(false);
        
            Activatable activatable = itemObj.GetComponent<Activatable>();
            Vector3[] spawnPositions = activatable.getSpawnPosition();
            
            Vector3? pos = null;
            if(activatable.dropFromOrbit)
            {
                // Takes the first spawn point where a sphere cast down from 3 units above hits
                // only TerrainPlane objects. A point with no hits at all is also accepted.
                for(int i = 0; !pos.HasValue && i < spawnPositions.Length; ++i)
                {
                    RaycastHit[] hits = Physics.SphereCastAll(
                        new Ray(spawnPositions[i] + Vector3.up * 3.0f, Vector3.down), 0.5f, 5.0f);
                    int layerMask = LayerMask.NameToLayer("TerrainPlane");
                    pos = spawnPositions[i];
                    for (int hitsIt = 0; hitsIt < hits.Length; ++hitsIt)
                    {
                        if (hits [hitsIt].collider.gameObject.layer != layerMask)
                        {
                            pos = null;
                            break;
                        }
                    }
                }
            }
            else if (spawnPositions.Length > 0)
            {
                pos = spawnPositions[0];
            }
            
            // Returns before the timestamp or the count is changed, so a failed placement costs
            // nothing.
            if(!pos.HasValue)
            {
                Debug.Log("Failed to find a position for item, cancelled use");
                return;
            }
            
            _timestamp = Time.time;
            updateInstanceCount(1);
        
            AudioManager.Instance.playSound(_useSoundId);
        
            if(activatable.dropFromOrbit)
            {
                GameObject beaconObj = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_ITEM_BEACON);
                beaconObj.transform.position = pos.Value;
                // The beacon marks the landing point for the same delay that handleDropItem waits.
                beaconObj.GetComponent<ItemBeacon>().init(_skillDelay);
            }

            SkillInstance instance = new SkillInstance();
            // Instances are tracked for expiry only when the skill has a duration. Count
            // increments for untracked uses are never matched by the expiry loop.
            if(_skillDuration > 0.0f)
            {
                instance.isDead = false;
                instance.timestamp = Time.time;
                _instances.Add(instance);
            }
            
            StartCoroutine(handleDropItem(_skillDelay, activatable.dropFromOrbit, pos.Value, instance));
            GameData.Instance.recordItemUsed(skillIndex);
            AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_DEPLOYING);
        }
    }
    
    /// <summary>
    /// Runs after the delay. It resets every IResetable child, places and activates the item, and
    /// passes the end time to activate, or -1 when there is no duration.
    /// </summary>
    private IEnumerator onDropComplete(float delay, Activatable item, Vector3 position, SkillInstance inst)
    {
        yield return new WaitForSeconds(delay);

        // The direct, non-dropped path passes null, so the item is taken from the pool here.
        if(item == null)
        {
            GameObject itemObj = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);
            item = itemObj.GetComponent<Activatable>();
            inst.skillObject = itemObj;
        }

        IResetable[] resetable = item.GetComponentsInChildren<IResetable>();
        for(int i = 0; i < resetable.Length; ++ i)
        {
            resetable[i].reset();
        }
        
        item.gameObject.transform.position = position;
        item.gameObject.SetActive(true);
        
        float endTime = -1.0f;
        if(_skillDuration > 0.0f)
        {
            endTime = Time.time + _skillDuration;
        }
        
        item.activate(endTime);

        // For orbit drops, the LineRenderer is switched off when the item lands and the second
        // warp sound plays.
        LineRenderer lr = item.GetComponent<LineRenderer>();
        if(lr && item.dropFromOrbit)
        {
            lr.enabled = false;
            AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART2);
        }
    }

    /// <summary>
    /// Waits for the skill delay. Orbit items then appear 100 units above the point and tween down
    /// over 0.5 seconds before onDropComplete, so they land at the skill delay plus 0.5 seconds.
    /// </summary>
    private IEnumerator handleDropItem(float delay, bool isDropped, Vector3 position, SkillInstance inst)
    {
        yield return new WaitForSeconds(delay);
        
        if (isDropped)
        {
            GameObject itemObj = ListConfig<SkillSpecs, SkillIds>.getFromPool(id);
            Activatable activatable = itemObj.GetComponent<Activatable>();
            inst.skillObject = itemObj;
            
            float duration = 0.5f;
            
            activatable.gameObject.SetActive(true);
            activatable.gameObject.transform.position = position + Vector3.up * 100.0f;
            iTween.MoveTo(activatable.gameObject, position, duration);
            StartCoroutine(onDropComplete(duration, activatable, position, inst));
            AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART1);
        }
        else
        {
            StartCoroutine(onDropComplete(0.0f, null, position, inst));
        }
    }
}
