/*
 * Holds inspector references for a skill's current and next stat texts and has no behavior of its
 * own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillStatsContainer : MonoBehaviour {
	public Text skillCurrentText;
	public Text skillNextText;
	public float startWidth;
	public RectTransform rectTrans;

	public bool isActive;
}
