/*
 * Holds the Text that displays an objective's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivePopup : MonoBehaviour {
		
	public Text objectiveName;

}
