using UnityEngine;

/// <summary>
/// One charge of a skill slot: when it was used, the dropped object and its own cooldown once its
/// fill restarts.
/// </summary>
public class SkillInstance
{
    public bool isDead;
    public GameObject skillObject;
    public float timestamp;
    /// <summary>
    /// -1 until the charge's fill is restarted.
    /// </summary>
    public float tempStamp = -1.0f;
    public float ownCooldown;
}
