/*
 * Counts down to a deadline, then spawns an explosion effect under the bomb's parent at its world
 * position, plays the explosion sound and destroys the bomb. setExplodeDelay restarts that
 * countdown from the current time.
 */
using UnityEngine;

public class BombExplosion : MonoBehaviour 
{
    public float explodeDelay = 3;

    private float _explodeTime;
    private bool _exploded;

	void Start () 
	{
		setExplodeDelay(explodeDelay);
        _exploded = false;
    }
	
	void Update ()
	{
		if (!_exploded && Time.time > _explodeTime)
		{
		    _exploded = true;
            GameObject explosion = Instantiate(Resources.Load("Prefabs/Particles/ScaleableExplosion"), gameObject.transform.parent) as GameObject;
	        explosion.transform.localPosition = Vector3.zero;
	        explosion.transform.position = transform.position;
            AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);
	        Destroy(gameObject);
        }

        // X and Z pulse between 0.875 and 1.125 with a period of 2/3 second; Y stays 1.
        var scale = 1 + Mathf.Sin(Mathf.PI * Time.time * 3.0f) * 0.125f;
        transform.localScale = new Vector3(scale, 1.0f, scale);
    }

	public void setExplodeDelay(float delay) 
	{
        explodeDelay = delay;
        _explodeTime = Time.time + explodeDelay;
    }
}
