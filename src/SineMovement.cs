using UnityEngine;

/// <summary>
/// Bobs the object around its starting local position along Axis, with an amplitude of
/// MaxPositionOffset and a period of Period seconds.
/// </summary>
public class SineMovement : MonoBehaviour
{
    public float MaxPositionOffset = 0.25f;
    public float Period = 2f;
    public Vector3 Axis = Vector3.up;

    private Vector3 _startPosition;
    private float _time;

    void Awake()
    {
        _startPosition = transform.localPosition;
    }

    void Update()
    {
        // Unscaled, so the menu chests keep floating while the game is paused.
        _time += Time.unscaledDeltaTime;
        float phase = Period > 0f ? _time / Period * Mathf.PI * 2f : 0f;
        transform.localPosition = _startPosition + Axis * (Mathf.Sin(phase) * MaxPositionOffset);
    }
}
