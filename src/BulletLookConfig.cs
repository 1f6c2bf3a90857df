/*
 * A creatable asset that only holds an editable list of LookConfig entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName="BulletLookConfig", menuName="Config/BulletLookConfig")]
public class BulletLookConfig : ScriptableObject
{
    public List<LookConfig> lookConfigs = new List<LookConfig>();
}
