using System.Collections.Generic;
using UnityEngine;


// Class that controls turret object
public class TurretAI : AIHandler
{
    public HealthType targetType;           // If I do not shoot at enemies, what do I shoot at
    public SoundIds attackSoundLoop;        // Turret active sound

    public HealthType[] explosionTargetTypes; // On explosion, what health types do I damage
    [Range(0.0f, 1.0f), Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
    public float explosionFriendlyFireReduction;
    public float explosionDamage;           // On explosion, how much damage do I do
    public float explosionRadius;

    ShootingHandler _shootingHandler;       // Shooting handler 
    AudioSource _audioSource;               // Sound player
    HealthBarElement _element;              // Health bar element

    // Initialization
	protected override void Start () {

        base.Start();

        _shootingHandler = GetComponent<ShootingHandler>();

        // Each turret takes a health bar element from LevelController and routes its health,
        // reload and timer fills into that element.
        _element = GameObject.Find("LevelController").GetComponent<LevelController>().requestHealthElement();
        _element.offsetY = 125;
        _element.assignOwner(gameObject);
        _healthHandler.healthbar = _element.healthFill;
        _healthHandler.healthBarRoot = _element.healthBase;
        _shootingHandler.reloadIndicator = _element.reloadFill;
        _shootingHandler.reloadIndicatorBase = _element.reloadBase;
        GetComponent<PlayerSpawned>().durationFill = _element.timerFill;

    }
	
    // Update is called once per frame
	protected override void Update () {

        base.Update();

        // Clearing the target when out of range lets LateUpdate take over with the idle sweep.
        if (!_shootingHandler.isInAttackRange())                        // If I shouldnt attack
        {
            _shootingHandler.setTarget(null);                           // Stop shooting
        }

        // While time is paused the loop is stopped but the reference is kept, so it is not started
        // again by the block below.
        if (_audioSource != null && Time.timeScale <= 0)
        {
            _audioSource.Stop();
        }

        if (_shootingHandler.isInAttackRange() && 
            !_shootingHandler.isReloading() && 
            _shootingHandler.isAllowedAttackAngle())                    // If I should attack
        {
            if (_audioSource == null)
            {
                // The first clip of the spec is always used for the loop, never a random one.
                _audioSource = ListConfig<SoundSpecs, SoundIds>.getSpecs(attackSoundLoop).getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(attackSoundLoop).sounds[0]);
                _audioSource.loop = true;
                AudioManager.Instance.playSound(_audioSource);          // Start played looping sound
            }
        }
        else                                                            // If I shouldn't be attacking
        {
            if (_audioSource != null)
            {
                _audioSource.Stop();                                    // Stop the sound

                _audioSource = null;
            }
        }
    }

    private void LateUpdate()
    {
        if (_shootingHandler.getTarget() == null)                       // If we are not target anything
        {
            Vector3 dir = _shootingHandler.getLocalForward();
            Vector3 xzDir = dir;
            xzDir.y = 0;
            // Only the yaw sweeps: the flattened forward is turned by 90 degrees per second, and
            // the turn is also capped by maxAngleDelta in degrees per second.
            xzDir = Quaternion.AngleAxis(Time.deltaTime * 90, Vector3.up) * xzDir;                          // Rotate at 90 degrees per second

            _shootingHandler.rotatedTransform.forward = Vector3.RotateTowards(dir, xzDir, Mathf.PI / 180.0f * Time.deltaTime * _shootingHandler.maxAngleDelta, 0);  // Turn the turret towards the rotated direction
        }
    }

    private void OnDisable()
    {
        if (_audioSource != null)
        {
            _audioSource.Stop();
        }

        if (_element)
            _element.gameObject.SetActive(false);
    }

    // Process my death
    protected override void kill()
    {
        // Check if nuke skill is active
        string nuk=GameData.Instance.getSkills().TurretExplosion.Id;

        // The turret explodes on death only when the TurretExplosion skill is at level 1 exactly.
        if (GameData.Instance.getSkillLevel(nuk) == 1)
        {
            List<ObjectInfo> obj = LevelInfo.Instance.getObjectsInArea(transform.position, explosionRadius); // Get anything that should be hit

            for (int i = 0; i < obj.Count; i++)
            {
                if (obj[i].healthHandler)                                                                   // If there is health on what we hit
                {
                    if (Utils.isHealthTypeInArray(obj[i].healthHandler.type, explosionTargetTypes))         // and health type can be hit
                    {
                        Vector3 dir = (obj[i].obj.transform.position - transform.position).normalized;      // Direction to where we hit

                        float dmg = explosionDamage;

                        if (obj[i].healthHandler.type == HealthType.TYPE_FRIENDLY)                                // If its friendly
                            dmg *= (1.0f - explosionFriendlyFireReduction);                                 // Reduce damage

                        // The impulse points away from the turret with a fixed size of 5000.
                        obj[i].healthHandler.getHit(dir * 5000.0f, dmg, DamageType.TYPE_DEFAULT, gameObject); // Impact it
                    }
                }
            }
        }

        // The explosion runs before base.kill so the turret still counts as the damage source
        // while it is active.
        base.kill();

        if (_audioSource != null)
        {
            _audioSource.Stop();
        }
    }

    // Find nice enemy
    protected override void findTarget()
    {
        // Targets are chosen by the targetType field and limited to the attack range.
        _attackHandler.setTarget(LevelInfo.Instance.findClosestPriorityAdjusted(getCenter(), true, targetType, _attackHandler.getRange()));
    }

    public override void reset()
    {
        base.reset();
        if (_element)
        {
            _element.gameObject.SetActive(true);
            _element.healthBase.SetActive(true);
        }
    }
};
