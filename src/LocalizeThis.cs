/*
 * Treats the Text's authored string as a localization key and puts the translation in its place on
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeThis : MonoBehaviour {
	
	void Awake () 
	{
		Text text = GetComponent<Text>();
		if(text)
		{
			text.text = Localizer.Instance.getLocalizedText(text.text);
			text.text = text.text.Replace(@"\N", "\n");
		}
	}
	
}
