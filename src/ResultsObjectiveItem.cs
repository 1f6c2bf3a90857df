using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One objective row in the results, serialized so it can be set up in the inspector.
/// </summary>
[Serializable]
public class ResultsObjectiveItem
{
	public Image statusImage;			// image which indicates the achievement status 
	public Text nameText;				// description of the achievement
}
