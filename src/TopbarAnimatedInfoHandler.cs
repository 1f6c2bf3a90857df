using UnityEngine;
using System.Collections;

/// <summary>
/// Cycles through informationsToShow one at a time by flipping each about its X axis. Showing
/// rotates from -90° to 0°, and hiding rotates to 90°; each takes half of animationDuration.
/// iTween's oncomplete calls onHidden, which advances the index cyclically. With duration 1 and gap
/// 3, the first item settles at 0.5 s, hides at 3.5 s, and the next settles at 4.5 s.
/// </summary>
public class TopbarAnimatedInfoHandler : MonoBehaviour {
	[Tooltip("How long is rotating animation going to last")] public float animationDuration;
	[Tooltip("Time from one animation end to start next")] public float timeBetweenChanges;

	//rotating X axis only
	[Tooltip("Drag here informations you want to show")] public GameObject[] informationsToShow;

	private int _currentIndex;

	private Hashtable _hideArgs;
	private Hashtable _showArgs;

	private float _timestamp;

	void Start () {
		_showArgs = new Hashtable();
		_showArgs.Add("rotation",new Vector3(0,0,0));
		_showArgs.Add("time",animationDuration/2);
		_showArgs.Add("easetype",iTween.EaseType.easeInSine);
		_hideArgs = new Hashtable();
		_hideArgs.Add("rotation",new Vector3(90,0,0));
		_hideArgs.Add("time",animationDuration/2);
		_hideArgs.Add("easetype",iTween.EaseType.easeInSine);
		_hideArgs.Add("oncomplete","onHidden");
		_hideArgs.Add("oncompletetarget",gameObject);

		for(int i=0; i<informationsToShow.Length; i++)
		{
			informationsToShow[i].SetActive(false);
		}

		informationsToShow[0].transform.localEulerAngles = new Vector3(-90,0,0);
		informationsToShow[0].SetActive(true);
		iTween.RotateTo(informationsToShow[0],_showArgs);

		_currentIndex = 0;

		// Marks when the show rotation ends, so the gap is measured from a fully shown item.
		_timestamp = Time.time + animationDuration/2;
	}
	
	void Update () {
		if(Time.time - _timestamp >= timeBetweenChanges)
		{
			iTween.RotateTo(informationsToShow[_currentIndex],_hideArgs);
			// Pushes the next check past the hide plus the next show, which together take a full
			// animationDuration.
			_timestamp = Time.time + animationDuration;
		}
	}

	void onHidden()
	{
		informationsToShow[_currentIndex].SetActive(false);
		// Wraps to the first item after the last, so three items cycle 0, 1, 2, 0.
		_currentIndex = (_currentIndex+1)%informationsToShow.Length;
		informationsToShow[_currentIndex].transform.localEulerAngles = new Vector3(-90,0,0);
		informationsToShow[_currentIndex].SetActive(true); 
		iTween.RotateTo(informationsToShow[_currentIndex],_showArgs);
	}

}
