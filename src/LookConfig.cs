using System;
using UnityEngine;

/// <summary>
/// Bullet colours on one planet (an entry of BulletLookConfig).
/// </summary>
[Serializable]
public class LookConfig
{
    public PlanetIds planetId;
    public Gradient RootGradient;
    public Gradient ChildGradient;
    [Tooltip("Only the colour is used; each hit effect keeps its own alpha")]
    public Color HitFxColor;
}
