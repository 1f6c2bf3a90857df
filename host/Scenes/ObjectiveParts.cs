// The host's objective pieces beyond the plain objective prefabs: the capture area's drone.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The capture-area objective is a drone (DroneMovement on the objective, reading its
    /// ObjectiveCaptureArea): it hovers around its spot, carrying the capture circle, until the area
    /// is captured, then flies off before the camera. Its body (Rigidbody, Animator, AudioSource)
    /// is a child.
    /// </summary>
    internal static class ObjectiveParts
    {
        public static void Drone(GameObject capture)
        {
            DroneMovement drone = capture.AddComponent<DroneMovement>();
            // Short legs (at most about 4 units from its spot), so a pioneer standing in the
            // circle (radius 6) stays in it.
            drone.sphereRadius = 1.5f;
            drone.flyTime = 3f;
            drone.pauseTime = 1.5f;
            drone.minAnglePerTimeUnit = 10f;
            drone.maxAnglePerTimeUnit = 30f;
            GameObject body = obj("Drone", capture.transform, typeof(Animator), typeof(AudioSource));
            body.transform.localPosition = Vector3.up * 2f;
            Rigidbody rigidbody = body.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
            renderer(body);
        }
    }
}
