/*
 * An asset pairing a prefab and icon with a list of skills, each given a frequency value.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "NewChest", menuName = "Config/Chest")]
public class Chest : ScriptableObject
{
    public GameObject Prefab;
    public Sprite Icon;
    public List<ChestToken> Tokens;
}

[Serializable]
public class ChestToken
{
    public Skill Skill;
    public float Frequency;
}
