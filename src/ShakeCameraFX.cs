/*
 * Shakes the main camera's CameraFollow for shakeTime at shakeAmount. It shakes once when the
 * object starts, or, with shakeOnDisable set, each time the object is disabled.
 */
using UnityEngine;

public class ShakeCameraFX : MonoBehaviour
{
    public bool shakeOnDisable;
    public float shakeTime = 0.25f;
    public float shakeAmount = 2.0f;

    void Start()
    {
        if (!shakeOnDisable)
        {
            doShake();
        }
    }

    void OnDisable()
    {
        if (shakeOnDisable)
        {
            doShake();
        }
    }

    private void doShake()
    {
        GameObject cameraRoot = GameObject.FindWithTag("MainCamera");
        cameraRoot.GetComponent<CameraFollow>().shake(shakeTime, shakeAmount);
    }
}
