using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One column of the results table: objective counts, enemies, total XP and its status image.
/// </summary>
[Serializable]
public class TableCol
{
	public Text mainObjectivesText;	// amout of main objectives completed
	public Text bonusObjectivesText;	// amount of bonus objectives completed
	public Text enemiesText;			// amount of enemies killed
	public Text totalText;			// total collected xp
	public GameObject totalImage;		// image of total col (checkmark or X)
}
