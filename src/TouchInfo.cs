/*
 * Holds one touch's position, id and phase as a plain mutable object.
 */
using UnityEngine;

public class TouchInfo
{
    public Vector3 position;

    public int id;

    public TouchPhase phase;

    public TouchInfo(Vector3 position, int id, TouchPhase phase)
    {
        this.position = position;
        this.id = id;
        this.phase = phase;
    }
}
