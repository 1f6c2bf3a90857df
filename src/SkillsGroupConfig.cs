/*
 * Per-group config entries, each listing the skill ids in that group.
 */
using UnityEngine;

[System.Serializable]
public class SkillGroupSpecs : IListItem<SkillGroupIds> {
    [SerializeField]
    public SkillIds[] skills;
}

public class SkillGroupConfig : ListConfig<SkillGroupSpecs, SkillGroupIds> {}
