/*
 * Runs the player's arrival and departure. The beacon falls at beaconSpeed until it reaches height
 * 0. It then lands with an impact effect and camera shake, and starts timed coroutines that show a
 * warp effect, then place and enable the player and summon the robo buddy when a spawner exists.
 * After setAllowLeaving(true), a nearby player is pulled in. Reaching the beacon warps the player
 * out, pushes nearby non-friendly bodies away and hides the player, and touched lets a tap set the
 * beacon as the movement target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerBeacon : MonoBehaviour, ITouchableItem
{
    public GameObject player;
    public GameObject collisionEffect;
    public GameObject warpEffect;
    public GameObject trail;
    public CameraFollow cameraScript;
    public LevelController levelController;

    public float activatePlayerDelay;
    public float activateWarpDelay;
    public float beaconSpeed;
    public float endGameDelay;

    private RoboBuddySpawner _roboBuddySpawner;

    private bool _playerSpawned;
    private bool _allowLeaving;
    private bool _isLeaving;

	void Start ()
    {
		if (levelController != null)
        {
            // The spawner stays null without a level controller, which skips the buddy spawn at
            // landing.
            _roboBuddySpawner = levelController.GetComponent<RoboBuddySpawner>();
        }

        _playerSpawned = false;
        _allowLeaving = false;
        _isLeaving = false;

        cameraScript.shaking = 0.25f;

        AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART1);
	}
	
	void Update ()
    {
        if (transform.position.y > 0)
        {
            Vector3 newPos = transform.position;
            newPos.y -= Time.deltaTime * beaconSpeed;
            transform.position = newPos;
        }

        // _playerSpawned makes the landing sequence run once. The position is clamped to 0 because
        // the last fall step can overshoot below ground.
        if (transform.position.y <= 0 && !_playerSpawned)
        {
            _playerSpawned = true;
            trail.SetActive(false);

            Vector3 newPos = transform.position;
            newPos.y = 0.0f;
            transform.position = newPos;

            Instantiate(collisionEffect, transform.position, Quaternion.Euler(-90, 0, 0));
            // Shake goes to 1.5 on impact. lowerShaking drops it to 0.25 after 0.3 s, and the
            // decay below then reaches 0 after a further 0.75 s at 1/3 per second.
            cameraScript.shaking = 1.5f;

            StartCoroutine(lowerShaking());
            StartCoroutine(activateWarp());
            StartCoroutine(activatePlayer());

            if (_roboBuddySpawner != null)
            {
                StartCoroutine(_roboBuddySpawner.spawnRoboBuddy(1.0f));
            }

            AudioManager.Instance.playSound(SoundIds.SOUND_PIONEER_WARP_PART2);
        }

        if (_playerSpawned && cameraScript.shaking > 0)
        {
            cameraScript.shaking -= Time.deltaTime / 3.0f;
            if (cameraScript.shaking < 0)
            {
                cameraScript.shaking = 0;
            }
        }

        if(!_isLeaving && _allowLeaving)
        {
            // Distances here are squared: 0.5 is about 0.71 units and 6 about 2.45 units.
            float distToBeacon = (transform.position - player.transform.position).sqrMagnitude;
            if (distToBeacon < 0.5f)
            {
                // Setting _isLeaving first keeps the warp-out from repeating on later frames.
                _isLeaving = true;
                player.transform.position = transform.position;

                GameObject warp = Instantiate(warpEffect);
                warp.transform.position = transform.position;

                AudioManager.Instance.playSound(SoundIds.SOUND_WARP_OUT);

                StartCoroutine(teleportPush( 0.75f ));
            }
            else if(distToBeacon < 6.0f)
            {
                // The pull applies when very close (squared distance under 1) or while the player
                // walks toward a target, such as the one set by touched.
                if(distToBeacon < 1 || player.GetComponent<MovementHandler>().hasTarget())
                {
                    Vector3 dir = transform.position - player.transform.position;
                    // The step shrinks with distance: a squared distance of 4 moves the player (6
                    // - 4) / 120 ≈ 0.017 units this frame.
                    float value = (6 - distToBeacon) / 120.0f;
                    player.transform.position = player.transform.position + dir.normalized * value;
                }
            }
        }
	}

    IEnumerator teleportPush( float delay )
    {
        yield return new WaitForSeconds(delay);
        List<ObjectInfo> objs = LevelInfo.Instance.getObjectsInArea(this.transform.position, 10f);
        for (int i = 0; i < objs.Count; ++i)
        {
            Rigidbody rb = objs[i].healthHandler.affectedBody;
            if(rb)
            {
                if (objs[i].healthHandler.type != HealthType.TYPE_FRIENDLY)
                {
                    Vector3 dir = (objs[i].obj.transform.position - (this.transform.position)).normalized;
                    // Setting y to 1 after normalizing adds an upward lift on top of the outward
                    // push.
                    dir.y = 1;
                    rb.AddForce(dir * 5000.0f);
                }
            }
        }
        // The player is hidden only after the delay, so the warp effect plays first.
        player.gameObject.SetActive(false);
    }

    IEnumerator lowerShaking()
    {
        yield return new WaitForSeconds(0.3f);
        cameraScript.shaking = 0.25f;
    }

    IEnumerator activateWarp()
    {
        yield return new WaitForSeconds(activateWarpDelay);
        GameObject go = Instantiate(warpEffect);
        go.transform.position = transform.position;
    }

    IEnumerator activatePlayer()
    {
        yield return new WaitForSeconds(activatePlayerDelay);
        player.transform.position = transform.position;
        // The arriving player faces diagonally toward negative x and z.
        player.transform.forward = new Vector3(-1, 0, -1);
        player.SetActive(true);
        StartCoroutine(cameraScript.SetCameraGameOffset());
        
        SWRVE.EventBuilder eventParams = new SWRVE.EventBuilder();
        eventParams.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        // The planet is reported as the session level plus one.
        eventParams.AddParam("planet", GameData.Instance.getSessionLevel() + 1);
        eventParams.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        SWRVE.SendEvent("mission.start", eventParams);
        SWRVE.SendUserAttributes();

        //Activate Corners in the Bases
        GameObject BaseControllerObject = GameObject.Find("BaseController");
        if (BaseControllerObject)
        {
            BaseController BControllerComponent = BaseControllerObject.GetComponent<BaseController>();
            BControllerComponent.ActivateBaseSlots();
        }
    }

    public void setAllowLeaving( bool value )
    {
        _allowLeaving = value;
    }

    public bool isLeavingAllowed()
    {
        return _allowLeaving;
    }

    public bool isLeaving()
    {
        return _isLeaving;
    }


    public bool touched()
    {
        // Returns whether the touch was used. Before leaving is allowed, the beacon ignores taps.
        if ( _allowLeaving )
        {
            player.GetComponent<MovementHandler>().setTarget(transform.position);
            return true;
        }
        return false;
    }
}
