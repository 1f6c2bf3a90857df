/*
 * Runs QualityManager's quality calculation when the object awakes.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour
{
	private void Awake()
	{
		QualityManager.CalculateQualitySettings();
	}

	void Start ()
    {
        
    }
}
