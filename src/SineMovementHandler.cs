/*
 * Moves the object along _direction at speed each frame, swinging its heading by a sine of time
 * with period Interval seconds. The swing is clamped to ±90 degrees.
 */
using UnityEngine;

public class SineMovementHandler : LinearMovementHandler
{
    [Header("Sine Movement Variables")]
    [Tooltip("This varaiable means how much in degress your forward vector will be rotated in plus and negative")]
    public float Amplitude = 60.0f;
    [Tooltip("Amplitude in seconds")]
    public float Interval = 0.5f;

    void Update()
    {
        Vector3 position = transform.position + (Quaternion.Euler(0, Mathf.Clamp(Mathf.Sin(Time.time * (Mathf.PI * 2) / Interval) * Amplitude, -90f, 90.0f), 0) * _direction) * Time.deltaTime * speed;
        transform.position = position;
    }
}
