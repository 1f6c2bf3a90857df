/*
 * Debug-build shortcuts: releasing A, S or D activates the SkillSlot on the first, second or third
 * skill button, and releasing P pauses the editor through Debug.Break.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyboardInput : MonoBehaviour {

	public Button skillActionNr1;
	public Button skillActionNr2;
	public Button skillActionNr3;
	
	// Update is called once per frame
	void Update () {
		// Builds that are not debug builds skip all keyboard handling, and keys act on release, so
		// holding one fires once.
		if (Debug.isDebugBuild)
        {
			if (Input.GetKeyUp(KeyCode.A))
			{
				SkillSlot skill = skillActionNr1.GetComponent<SkillSlot>();
				if (skillActionNr1 != null && skill != null)
				{
					skill.activated();
				}
			}
			if (Input.GetKeyUp(KeyCode.S))
			{
				SkillSlot skill = skillActionNr2.GetComponent<SkillSlot>();
				if (skillActionNr2 != null && skill != null)
				{
					skill.activated();
				}
			}
			if (Input.GetKeyUp(KeyCode.D))
			{
				SkillSlot skill = skillActionNr3.GetComponent<SkillSlot>();
				if (skillActionNr3 != null && skill != null)
				{
					skill.activated();
				}
			}

			if (Input.GetKeyUp(KeyCode.P))
			{
				Debug.Break();
			}
		}
	}
}
