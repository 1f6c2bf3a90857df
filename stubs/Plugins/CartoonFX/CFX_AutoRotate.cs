// Stand-in for Cartoon FX's CFX_AutoRotate and CFX2_AutoRotate (not the asset's): each turns its transform every frame by
// its angular speed, degrees a second about x, y, z (zero until the inspector, here the host, or the caller sets it).
using UnityEngine;

public class CFX_AutoRotate : MonoBehaviour
{
    public Vector3 rotation;

    void Update()
    {
        transform.Rotate(rotation.x * Time.deltaTime, rotation.y * Time.deltaTime, rotation.z * Time.deltaTime);
    }
}

public class CFX2_AutoRotate : MonoBehaviour
{
    public Vector3 speed;

    void Update()
    {
        transform.Rotate(speed.x * Time.deltaTime, speed.y * Time.deltaTime, speed.z * Time.deltaTime);
    }
}
