/*
 * Once in Awake, sets every state of this object's Animation to play at Speed.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
    public float Speed = 0.1f;

    // Use this for initialization
    protected virtual void Awake()
    {
        var animation = GetComponent<Animation>();
        foreach (AnimationState state in animation)
        {
            state.speed = Speed;
        }
    }
}
