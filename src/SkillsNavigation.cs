/*
 * Slides a highlight ribbon horizontally to the x position of the chosen section button, and
 * resets it to the first button each time the object is enabled.
 */
using UnityEngine;

public class SkillsNavigation : MonoBehaviour {


	public Transform activeSectionRibbon;
	public Transform firstSectionButton;

	public void ChangeActiveSectionButton(Transform targetSectionButton)
	{
		iTween.Stop(gameObject);	
		// Stops any running slide first. The 0.25 second easeOutBack tween overshoots slightly and
		// calls updateRibbonPosition by name on this object.
		iTween.ValueTo(gameObject, iTween.Hash("from", activeSectionRibbon.localPosition.x, "to", targetSectionButton.localPosition.x, "time", 0.25f, "easeType", iTween.EaseType.easeOutBack, "onupdate", "updateRibbonPosition"));
	}

	protected void updateRibbonPosition(float value) {
		Vector3 pos = activeSectionRibbon.transform.localPosition;
		pos.x = value;
		activeSectionRibbon.transform.localPosition = pos;
	}

	public void OnEnable()
	{
		ChangeActiveSectionButton(firstSectionButton);
	}

}
