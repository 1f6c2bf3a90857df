// The game's own effect script VFX_laserBeamSize (missing from src), rebuilt from its one caller, OrbitalStriker.
using UnityEngine;

/// <summary>
/// Sizes the orbital strike's laser beam effect: its width across (x and z) follows the radius that
/// the striker hands over every frame while the strike area shrinks.
/// </summary>
public class VFX_laserBeamSize : MonoBehaviour
{
    private float _radius;
    private float _time;

    /// <summary>
    /// radius: the beam's current radius; time: how long after a strike the next one's preparation starts (kept only).
    /// </summary>
    public void setRadiusOfEffect(float radius, float time)
    {
        _radius = radius;
        _time = time;
        transform.localScale = new Vector3(radius, transform.localScale.y, radius);
    }
}
