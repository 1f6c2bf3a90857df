/*
 * Places the pooled robo buddy near the player and brings it back after it dies. spawnRoboBuddy
 * waits, searches for ground points around the player and picks one at random. It plays a warp
 * effect there and enables the buddy a second later. The buddy's death callback calls
 * respawnRoboBuddy, which shows a fill timer and starts spawnRoboBuddy again with respawnTime.
 * When the player dies, SetDisabled hides the timer and blocks further spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RoboBuddySpawner : MonoBehaviour
{
    public float respawnTime = 10.0f;
    public GameObject warpEffect;
    public Image roboBuddyTimer;
    public Image roboBuddyTimerFill;

    private bool _isTimerOn;
    private float _currentRespawnTime;
    private bool wasSetDisabled = false;

	void Start ()
    {
        roboBuddyTimer.gameObject.SetActive(false);
        _isTimerOn = false;
	}
	
	void Update ()
    {
		if(_isTimerOn)
        {
            _currentRespawnTime += Time.deltaTime;
            // The fill shows the elapsed fraction: with respawnTime 10, 5 s in gives 0.5. This
            // timer runs alongside the respawn coroutine of the same length.
            roboBuddyTimerFill.fillAmount = _currentRespawnTime / respawnTime;

            if( _currentRespawnTime > respawnTime)
            {
                _isTimerOn = false;
                StartCoroutine(hideTimer(1.0f));
            }
        }

        if (LevelController.Instance != null && LevelController.Instance.player.GetComponent<HealthHandler>().isDead() && !wasSetDisabled)
        {
            SetDisabled();
        }
	}

    public void SetDisabled()
    {
        wasSetDisabled = true;
        roboBuddyTimer.gameObject.SetActive(false);
        // Disabling the component stops Update but not coroutines already running, which is why
        // spawnRoboBuddy checks wasSetDisabled after its waits.
        this.enabled = false;
    }

    IEnumerator hideTimer( float delay )
    {
        yield return new WaitForSeconds(delay);
        roboBuddyTimer.gameObject.SetActive(false);
    }

    private void respawnRoboBuddy()
    {
        if (!wasSetDisabled)
        {
            _isTimerOn = true;
            _currentRespawnTime = 0;
            roboBuddyTimerFill.fillAmount = 0.0f;
            roboBuddyTimer.gameObject.SetActive(true);

            StartCoroutine(spawnRoboBuddy(respawnTime));
        }
    }

    IEnumerator activateRoboBuddy( GameObject go, Vector3 position, float delay )
    {
        yield return new WaitForSeconds(delay);
        go.transform.position = position;
        go.SetActive(true);
    }

    private List<Vector3> getSpawns( Vector3 origin, float distance)
    {
        // NameToLayer returns a layer index, which is compared directly with each hit object's
        // layer below.
        int layerMask = LayerMask.NameToLayer("TerrainPlane");
        List<Vector3> spawns = new List<Vector3>();

        // Tests 36 directions 10° apart on a circle of the given distance. Each test casts a
        // sphere of radius 1 down from 10 units above, and only hits on the TerrainPlane layer
        // count.
        for ( float angle = 0; angle < 360; angle += 10)
        {
            Vector3 rayOrigin = origin + Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * distance + Vector3.up * 10;
            RaycastHit hit;

            if (Physics.SphereCast(rayOrigin, 1, Vector3.down, out hit))
            {
                if(hit.collider.gameObject.layer == layerMask)
                {
                    spawns.Add(hit.point);
                    Debug.DrawRay(hit.point, Vector3.up * 10, Color.red, 1);
                }                
            }
        }

        return spawns;
    }

    public IEnumerator spawnRoboBuddy( float delay )
    {
        yield return new WaitForSeconds(delay);

        GameObject player = LevelController.Instance.player;
        List<Vector3> spawns = getSpawns(player.transform.position, 4);

        // If no ground is found, it retries every second on a 3-unit circle until at least one
        // point appears.
        while ( spawns.Count == 0 )
        {
            yield return new WaitForSeconds(1.0f);
            spawns = getSpawns(player.transform.position, 3);
        }

        // Checked after the waits, so a spawn started before the player died does nothing.
        if (wasSetDisabled) yield break;

        GameObject go = ListConfig<SkillSpecs, SkillIds>.getFromPool(SkillIds.PLAYER_SKILL_ROBO_BUDDY);
        // The pooled object stays hidden until activateRoboBuddy shows it one second after the
        // warp effect starts.
        go.SetActive(false);

        RobotFriendController roboBuddy = go.GetComponent<RobotFriendController>();
        roboBuddy.spawnEffect = PoolIds.POOLED_UNNASSIGNED;

        HealthHandler healthHandler = go.GetComponent<HealthHandler>();
        healthHandler.addOnDeathCallback(respawnRoboBuddy);
        healthHandler.healthBarRoot.SetActive(true);

        // Early in the game, while the tutorial is not completed and the highest completed level
        // is below 2, the buddy's health cannot fall under a quarter of its maximum.
        if (!GameData.Instance.isTutorialCompleted()
            && GameData.Instance.getHighestCompletedLevel() + 1 < 3)
        {
            healthHandler.setMinHealth(healthHandler.getMaxHealth() * 0.25f);
        }

        // Random.Range with ints excludes the upper bound, so every index in the list is valid.
        Vector3 spawnPosition = spawns[Random.Range(0, spawns.Count)];

        StartCoroutine(activateRoboBuddy(go, spawnPosition, 1.0f));

        GameObject warp = Instantiate(warpEffect);
        warp.transform.position = spawnPosition;
    }
}
