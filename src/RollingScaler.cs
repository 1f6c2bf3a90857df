/*
 * Grows the object by 0.01 on every axis each frame after Update; reset restores the scale
 * recorded at Start.
 */
using UnityEngine;

public class RollingScaler : MonoBehaviour, IResetable {

    Vector3? _startingScale;


    void Start ()
    {
        _startingScale = transform.localScale;
	}

    void LateUpdate()
    {
        float enlargementPerSecond = 0.01f;

        transform.localScale += new Vector3(enlargementPerSecond, enlargementPerSecond, enlargementPerSecond);
    }

    public void reset()
    {
        // Before Start has run there is no recorded scale, so reset leaves the scale as it is.
        if (_startingScale.HasValue)
        {
            transform.localScale = _startingScale.Value;
        }
    }
}
