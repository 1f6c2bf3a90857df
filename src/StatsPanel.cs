/*
 * Serializable group of fill images and a status text for one stat row.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class StatsPanel{
	public Image fillImage;
	public Image upgradedFillImage;
	public Text statusText;
}
