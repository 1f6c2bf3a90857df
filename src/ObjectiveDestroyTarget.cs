/*
 * Reports objective state from the HealthHandler on the same object: finished means dead, progress
 * is the fraction of health lost, and complete forces health to zero; it never fails and never
 * asks enemies to target it.
 */
using UnityEngine;

[RequireComponent(typeof(HealthHandler))]
public class ObjectiveDestroyTarget : MonoBehaviour
{
    private HealthHandler _healthHandler;

    // Use this for initialization
    private void Start()
    {
        _healthHandler = GetComponent<HealthHandler>();
    }

    public void complete()
    {
        _healthHandler.setHealth(0);
    }

    public bool isFinished()
    {
        // isFinished may be called before Start has run, so it fetches the handler itself;
        // complete and getProgress do not.
        if (_healthHandler == null)
        {
            _healthHandler = GetComponent<HealthHandler>();
        }
        return _healthHandler.isDead();
    }

    public float getProgress()
    {
        return 1f - (_healthHandler.getHealth() / _healthHandler.getMaxHealth());
    }

    public bool isFailed()
    {
        return false;
    }

    public bool shouldTarget()
    {
        return false;
    }

    public GameObject getGameObject()
    {
        return gameObject;
    }
}
