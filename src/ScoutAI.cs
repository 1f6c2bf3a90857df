using UnityEngine;
using UnityEngine.UI;

// Same as AIHandler but has special scouting modifiers
public class ScoutAI : AIHandler
{
    public float scoutingAngle;
    public float scoutingDistance;
    public float scoutTimeSeconds;
    public GameObject scoutIndicator;
    public Image scoutIndicatorFill;
    public float healthIncreaseModifier;
    public int maxSpawnedSmallEnemyGroups;
    public float chanceToSpawnLargeEnemy;

    public SoundIds detectSound;           // Sound played when I detected you
    public SoundIds alarmSound;            // Sound played when time is up 

    float _normalSpeed;                       // Normal speed
    int _normalHealth;                        // Normal health
    float _scoutedTimestamp;                  // When did I spot you
    bool _scoutingComplete;                   // Am I done scouting
    GameObject _player;                       // who is the player

    // Initialization
    protected override void Start()
    {

        base.Start();

        // Both values are read before reset(), which uses them to set one third speed and the base
        // max health.
        _normalSpeed = _movementHandler.speed;
        _normalHealth = _healthHandler.getMaxHealth();
        reset();
    }


    // Every frame update
    protected override void Update()
    {

        base.Update();

        // A scout looks for the player at most every 0.2 seconds, and only before it has spotted
        // or been hit.
        if (_scoutedTimestamp < 0 &&                                // If I haven't been hit
            Time.time - _lastTargetCheckStamp > 0.2f)               // and haven't scouted.
            findTarget();                                           // Do so 

        if (_scoutedTimestamp > 0 && !_scoutingComplete)            // If I am scouting
        {
            // Full speed is restored once scouting starts; reset() sets one third speed for
            // wandering.
            _movementHandler.speed = _normalSpeed;                  // Resume normal speed

            // Ratio of scouting time passed, such as 1.5 s of 3 s giving 0.5; at 1 or more the
            // alarm goes off.
            float passedPart = (Time.time - _scoutedTimestamp) / scoutTimeSeconds; // What percentage of the scouting have I done
            scoutIndicatorFill.fillAmount = passedPart;             // Update the visual reference

            if (passedPart >= 1.0f)                                 // I am done
            {
                AudioManager.Instance.playSound(alarmSound);        // Play sound
                scoutingFinished();                                 // Finish scouting
            }
        }
    }

    // Called when scouting is finished
    protected void scoutingFinished()
    {         
        // Set first so the findTarget call below takes the base branch and picks a real target.
        _scoutingComplete = true;

        findTarget();
        
        // Activate normal actions
        if (_attackHandler)
        {
            _attackHandler.enabled = true;
        }

        // The scout becomes hostile and tougher after raising the alarm; reset() puts back neutral
        // type and the stored max health.
        _healthHandler.increaseMaxHealth(healthIncreaseModifier);
        _healthHandler.type = HealthType.TYPE_HOSTILE;

        TargetChaseHandler aa = GetComponent<TargetChaseHandler>();

        if (aa)
        {
            // Melee attackers close to 1 unit and ranged ones hold at 7; minDistance -1 lets them
            // come all the way in.
            if (_attackHandler && _attackHandler.getSpecs().isMeleeAttack)
                aa.maxDistance = 1;
            else
                aa.maxDistance = 7;

            aa.minDistance = -1;
        }

        scoutIndicator.SetActive(false);
    }

    // Find the player/turret and spot them
    protected override void findTarget()
    {
        _lastTargetCheckStamp = Time.time;

        // Find ourselves player
        if (_player == null)
            _player = GameObject.FindWithTag("Player");

        // Scouting starts if Player is fully visible and within angle and line of sight
        if (!_scoutingComplete && _scoutedTimestamp < 0)
        {
            if (_player)
            {
                Vector2 v1 = new Vector2(_player.transform.position.x - transform.position.x, _player.transform.position.z - transform.position.z); // Player position minus our position
                float angle = Vector2.Angle(v1, new Vector2(transform.forward.x, transform.forward.z));

                // scoutingAngle is the full cone width, so half of it is allowed on each side of
                // forward, measured on the XZ plane only.
                if (angle < scoutingAngle / 2.0f)                                                                                       // If Player angle - our angle is smaller than scouting
                {
                    Vector3 dir = _player.transform.position - transform.position;                                                      // Get direction to the player

                    RaycastHit hit;
                    // The ray begins at the collider center and must hit the player first, so any
                    // wall in between blocks spotting.
                    if (Physics.Raycast(_collider.bounds.center, dir, out hit, scoutingDistance))                                       // Get what the raycast hits
                    {
                        if (hit.collider.gameObject == _player)                                                                         // If the hit is the player
                        {
                            _scoutedTimestamp = Time.time;                                                                              // Start the scouting now
                            scoutIndicator.SetActive(true);

                            _movementHandler.movementVector = null;                                                                     // Stop moving
                            _movementHandler.setTarget(_player);                                                                        // Set the player as target

                            AudioManager.Instance.playSound(detectSound);                                                               // Play sound
                        }
                    }
                }
            }

            if (!_movementHandler.hasTarget())                                                                                          // If we arent going towards the player
            {
                // The wander point is 15 to 30 units off on each of X and Z, with a random sign
                // for each axis.
                _movementHandler.movementVector = new Vector3(transform.position.x + Random.Range(15, 30) * Mathf.Sign(Random.value - 0.5f),    // Wander around random because scouts cant shoot.
                    transform.position.y, transform.position.z + Random.Range(15, 30) * Mathf.Sign(Random.value - 0.5f));
            }
        }
        else
        {
            base.findTarget();
        }
    }

    // Got hit incase player shoots from a distance
    protected override void attackedBy(GameObject attacker)
    {
        base.attackedBy(attacker);

        // Being hit from outside the cone still starts the countdown, but only if scouting has not
        // already begun.
        if (attacker != null && _scoutedTimestamp < 0)                                 // If we have been shot and didn't scout
        {
            _scoutedTimestamp = Time.time;                                             // Start scouting
            scoutIndicator.SetActive(true);
        }
    }

    // Reset to default
    public override void reset()
    {
        // -1 means not yet spotted; Update and findTarget both test for a negative value.
        _scoutedTimestamp = -1;
        if (_healthHandler)
        {
            _healthHandler.setMaxHealth(_normalHealth);

            _healthHandler.type = HealthType.TYPE_NEUTRAL;

        }
        scoutIndicatorFill.fillAmount = 0;
        scoutIndicator.SetActive(false);
        _scoutingComplete = false;

        if (_movementHandler)
        {
            _movementHandler.speed = _normalSpeed / 3.0f; // One third speed
            _movementHandler.setTarget(null);
        }

        TargetChaseHandler aa = GetComponent<TargetChaseHandler>();
        if (aa)
        {
            // Chase distance 11 to 13 keeps a neutral scout hovering at range while it watches.
            aa.minDistance = 11;
            aa.maxDistance = 13;
        }

        if (_attackHandler) // scouts don't shoot
        {
            _attackHandler.enabled = false;
        }
    }
};
