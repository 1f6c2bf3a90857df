/*
 * Base for timed skills and pickups: activate records a start and end time, plays an optional
 * sound and takes an optional effect from the pool, placing it at this object. Each frame Update
 * drains the duration fill, keeps the effect following this object, and after the end time calls
 * the subclass deactivate once. The duration bar is shown only while active.
 */
using UnityEngine;

public abstract class Activatable : MonoBehaviour
{
    public GameObject durationFillBase;
    public UnityEngine.UI.Image durationFill;
    public PoolIds activationEffect;
    public SoundIds activatedSound;
    public bool dropFromOrbit;

    float _startTime;
    float _endTime;

    GameObject _effect = null;
    bool _isActivated = false;

    public virtual void activate(float end)
    {
        _isActivated = true;
        _startTime = Time.time;
        _endTime = end;

        if (activatedSound != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSound(activatedSound);
        }

        if (activationEffect != PoolIds.POOLED_UNNASSIGNED)
        {
            _effect = ListConfig<PoolSpecs, PoolIds>.getFromPool(activationEffect);
            _effect.transform.position = this.transform.position;
        }
    }

    protected virtual void Start()
    {
        if (durationFillBase)
        {
            durationFillBase.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        if (durationFill)
        {
            // The fill runs from 1 at activation to 0 at the end time, e.g. start 10, end 20 and
            // now 15 gives 1 - 5/10 = 0.5.
            durationFill.fillAmount = Mathf.Clamp(1f - ((Time.time - _startTime) / (_endTime - _startTime)), 0f, 1f);
        }

        if(_effect != null && _effect.activeSelf) {
            _effect.transform.position = this.transform.position;
        }

        // An end time of zero or less never expires, and clearing _isActivated first keeps
        // deactivate from being called again on later frames.
        if (_endTime > 0f && Time.time > _endTime && _isActivated){
            _isActivated = false;
            deactivate();
        }

        if (durationFillBase)
        {
            durationFillBase.SetActive(_isActivated);

        }
    }

    void onDestroy()
    {
        StopAllCoroutines();
    }

    public abstract void deactivate();

    public abstract Vector3[] getSpawnPosition();
}
