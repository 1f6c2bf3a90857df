using UnityEngine;

// Class that defines sound to play on bullet impact
public class BulletHitSound : MonoBehaviour
{
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
