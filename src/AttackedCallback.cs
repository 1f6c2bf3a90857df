using UnityEngine;

/// <summary>
/// Called by HealthHandler when it is hit, with the attacker (null when unknown).
/// </summary>
public delegate void AttackedCallback(GameObject attacker);
