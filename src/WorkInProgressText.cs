/*
 * Keeps its object alive across scene loads once Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorkInProgressText : MonoBehaviour {
	protected virtual void Start() {
		DontDestroyOnLoad(gameObject);
	}
}
