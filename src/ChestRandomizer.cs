/*
 * Serializable data pairing a chest with a frequency, and a chest with a skill reward.
 */
using UnityEngine;
using System;


[Serializable]
public class ChestFrequency
{
	public Chest Chest;
	public float Frequency;
}

[Serializable]
public class ChestReward
{
	[HideInInspector]
	public GameObject gameObject;
	public Chest Chest;
	public Skill Skill;
}
