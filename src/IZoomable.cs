using UnityEngine;

/// <summary>
/// A galaxy map object that the camera can zoom to.
/// </summary>
public interface IZoomable
{
    Vector3 ZoomCenter { get; }
}
