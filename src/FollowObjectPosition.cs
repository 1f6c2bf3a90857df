/*
 * Copies the target transform's world position onto this object every frame, leaving its rotation
 * unchanged.
 */
using UnityEngine;

public class FollowObjectPosition : MonoBehaviour {
    public Transform TargetTransform;

    protected virtual void Update() {
        transform.position = TargetTransform.position;
    }
}
