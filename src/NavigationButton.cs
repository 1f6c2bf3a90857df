/*
 * Holds a section icon and name with an activation flag, and sizes the section's ribbon from the
 * length of its name.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationButton : MonoBehaviour 
{
	public Image SectionIcon;
	public Text SectionName;

	bool isActivated = false;
	
	virtual protected void Awake()
	{
	
	}

	public void Activate()
	{
		if(!isActivated)
		{
			isActivated = true;
		}
	}

	public void Deactivate()
	{
		if(isActivated)
		{
			isActivated = false;
		}
	}

	void updateAnimationProgress(float value)
	{

	}

	public float GetRibbonWidth()
	{
		// 25 units per character plus 190; for example, "PLAY" (4 characters) gives 290.
		return SectionName.text.Length * 25 + 190;
	}
}
