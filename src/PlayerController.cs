/*
 * Runs the player's per-frame combat display. It reads AttackHandler state to set the "Fire"
 * animator parameter, or "Fire_shotgun" for the shotgun, and aims the character's look target at
 * the current target. In the auto-attack scheme it picks the closest target, and it drops targets
 * that leave attack range. On death it disables the handlers, switches to a ragdoll, plays a sound
 * and ends the game through the level controller 3.5 s later. It also registers debug console
 * commands, shows a running total for coins picked up in quick succession, and exposes movement
 * values from the ThirdPersonCharacter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(HealthHandler))]
[RequireComponent(typeof(ShootingHandler))]
public class PlayerController : MonoBehaviour
{
    public LevelController levelController;

    public GameObject standaloneGun;
    public GameObject heldGun;
    public GameObject joystick;
    
    private AttackHandler _attackHandler;
    private MovementHandler _movementHandler;
    private UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter _character;
    private StatusEffectHandler _statusHandler;
    private HealthHandler _healthHandler;
    private SoundSpecs _footsteps;

    private Collider _collider;
    private Collider[] _allColliders;
    private bool _isDisabled;

    private IngameTextHandler _ingameText;
    private int _addedCoins;
    private float _addedCoinsTimestamp;

    void Start()
    {
        // Each console command is registered under a name string and bound to a private method of
        // this instance.
        ConsoleCommandManager.RegisterConsoleCommand("debugswitchcontrols", switchControls , "Switching player's controls");
        ConsoleCommandManager.RegisterConsoleCommand("debugswitchcontrolstotype", switchControlsToType, "Switchting player's controls to given type [1, 2 or 3]");
        ConsoleCommandManager.RegisterConsoleCommand("changecoinsrange", changeCoinsAttractRange, "Changing range between pioneer and coins needed to attract coins");

        ConsoleCommandManager.RegisterConsoleCommand("mobs", spawnEnemies, "Spawning x enemies around you");

        _attackHandler = GetComponent<AttackHandler>();
        _movementHandler = GetComponent<MovementHandler>();
        _character = GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter>();
        _statusHandler = GetComponent<StatusEffectHandler>();
        _healthHandler = GetComponent<HealthHandler>();
        _ingameText = GetComponent<IngameTextHandler>();
        // The footstep sound comes from the specs of the current session planet.
        _footsteps = ListConfig<SoundSpecs, SoundIds>.getSpecs(ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).footSteps);

        _collider = GetComponent<Collider>();
        _isDisabled = false;
        
        // Child colliders are the ragdoll parts and start disabled. The list includes this
        // object's own collider, which is why it is re-enabled right after the loop.
        _allColliders = GetComponentsInChildren<Collider>();        
        foreach(Collider collider in _allColliders)
        {
            collider.enabled = false;
        }

        _collider.enabled = true;
        _healthHandler.setGodMode(ConsoleManager.Instance.godMode);
        _addedCoins = 0;
        _addedCoinsTimestamp = 0.0f;
    }

    void Update()
    {
        // disablePlayer sets this flag, which also keeps the death branch below from repeating
        // after the frame it first runs.
        if(_isDisabled)
        {
            return;
        }

        if(_statusHandler.isEffectActive(StatusEffectIds.STATUS_STAGGERED))
        {
            _character.Stop();
        }

        // This first pass sets the fire parameter from the target's state. Later blocks in the
        // same frame may overwrite it, and the isFiring block near the end wins.
        if(_attackHandler.getTarget() != null)
        {
            _character.setLookTarget(_attackHandler.getTarget());

            if( !_attackHandler.allowAttack || _attackHandler.isReloading() || !_attackHandler.isInAttackRange())
            {
                if(_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
                {
                    _character.m_Animator.SetFloat("Fire", 0);
                }
                else
                {
                    _character.m_Animator.SetFloat("Fire_shotgun", 0);
                }
                
            }
            else
            {
                if (_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
                {
                    _character.m_Animator.SetFloat("Fire", 1);
                }
                else
                {
                    _character.m_Animator.SetFloat("Fire_shotgun", 1);
                }
            }
        }

        // Auto-targeting runs only in CONTROLS_STICK_AUTO_ATTACK, and only when no target is held
        // and the player is not already firing.
        if (GameData.Instance.getControlsType() == ControlsType.CONTROLS_STICK_AUTO_ATTACK
            && _attackHandler.isTargetingAllowed() && _attackHandler.getTarget() == null && !_attackHandler.isFiring() )
        {
            _attackHandler.setClosestTarget();
        }

        // A target that moves out of range is cleared so a later frame can pick a new one.
        if (_attackHandler.getTarget() != null && !_attackHandler.isInAttackRange())
        {
            _attackHandler.setTarget(null);
        }

        // With no usable target or with attacks blocked, the look target is cleared and the fire
        // animation stopped.
        if (!_attackHandler.enabled || _attackHandler.preventAttacks || _attackHandler.getTarget() == null)
        {
            _character.setLookTarget(null);
            if (_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
            {
                _character.m_Animator.SetFloat("Fire", 0);
            }
            else
            {
                _character.m_Animator.SetFloat("Fire_shotgun", 0);
            }
        }

        // Explicit firing overrides the blocks above and shows the fire animation unless the
        // weapon is reloading.
        if(_attackHandler.isFiring()  && !_attackHandler.isReloading())
        {
            if (_attackHandler.weaponId != WeaponIds.WEAPON_PLAYER_SHOTGUN)
            {
                _character.m_Animator.SetFloat("Fire", 1);
            }
            else
            {
                _character.m_Animator.SetFloat("Fire_shotgun", 1);
            }
        }
        
        if(_healthHandler.isDead())
        {
            disablePlayer();
            setAsRagdoll();
            StartCoroutine(callEndGame());
            AudioManager.Instance.playSound(SoundIds.SOUND_PLAYER_DEATH);
        }
    }

    public void setAsRagdoll()
    {
        foreach(Collider collider in _allColliders)
        {
            collider.enabled = true;
            // Each ragdoll part is launched upward at 2 and at 3 along the direction of the fatal
            // hit. Every collider in _allColliders needs a Rigidbody for this, and this object
            // needs a PlayerHealthHandler.
            collider.GetComponent<Rigidbody>().velocity = Vector3.up * 2.0f +  GetComponent<PlayerHealthHandler>().fatalDamageDirection.normalized * 3.0f;
        }

        _collider.enabled = false;
        // The root body is made kinematic and the animator turned off, so only the ragdoll parts
        // move.
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Animator>().enabled = false;
        // The held gun is swapped for a free copy placed at the same position and rotation.
        standaloneGun.transform.position = heldGun.transform.position;
        standaloneGun.transform.rotation = heldGun.transform.rotation;
        heldGun.SetActive(false);
        standaloneGun.SetActive(true);
    }

    public void playerTookStep( AnimationEvent evt )
    {
        // When clips are blended, only the dominant one (weight above 0.5) plays footsteps, so a
        // blend does not sound two steps.
        if(evt.animatorClipInfo.weight > 0.5f)
        {
           AudioManager.Instance.playSound(_footsteps);
        }
    }

    public void disablePlayer()
    {
        _isDisabled = true;
        if (_attackHandler)
        {
            _attackHandler.setTarget(null);
            _attackHandler.preventAttacks = true;
        }

        if (_movementHandler)
        {
            _movementHandler.enabled = false;
            // The GameObject cast selects the GameObject overload of setTarget, passing null.
            _movementHandler.setTarget((GameObject)null);
        }

        if (_statusHandler)
        {
            _statusHandler.enabled = false;
        }

        if (_character)
        {
            _character.Stop();
            // Both fire parameters are zeroed because either one may be in use.
            _character.m_Animator.SetFloat("Fire", 0.0f);
            _character.m_Animator.SetFloat("Fire_shotgun", 0.0f);
            _character.m_Animator.SetFloat("Forward", 0.0f);
            _character.m_Animator.SetFloat("Turn", 0.0f);
        }
    }

    IEnumerator callEndGame()
    {
        yield return new WaitForSeconds( 3.5f );
        levelController.endGame(0);
    }

    public void enablePlayer()
    {
        _isDisabled = false;

        // Only the three handlers and the flag are restored here.
        _attackHandler.enabled = true;
        _movementHandler.enabled = true;
        _statusHandler.enabled = true;
    }

    private GameObject findTarget()
    { 
        GameObject target = LevelInfo.Instance.findClosestPriorityAdjusted(_collider.bounds.center, true, HealthType.TYPE_HOSTILE, _attackHandler.getRange());
        return target;
    }

    private void switchControls()
    {
        // Cycles TAP → STICK_ATTACK_BUTTON → STICK_AUTO_ATTACK → TAP. Any other type is left
        // unchanged.
        switch (GameData.Instance.getControlsType())
        {
            case ControlsType.CONTROLS_TAP:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_STICK_ATTACK_BUTTON);
                break;
            case ControlsType.CONTROLS_STICK_ATTACK_BUTTON:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_STICK_AUTO_ATTACK);
                break;
            case ControlsType.CONTROLS_STICK_AUTO_ATTACK:
                GameData.Instance.setControlsType(ControlsType.CONTROLS_TAP);
                break;
        }
    }

    private void switchControlsToType( string type )
    {
        // The argument is a 1-based position in the enum's declared values, so "1" picks the
        // first. Non-numeric input makes int.Parse throw, and an out-of-range number makes
        // GetValue throw.
        GameData.Instance.setControlsType((ControlsType)System.Enum.GetValues(typeof(ControlsType)).GetValue(int.Parse(type) - 1 ));
    }

    private void changeCoinsAttractRange(string range)
    {
        // This sets a static value, so it affects every collectible.
        CollectibleHandler.ATTRACT_DISTANCE = float.Parse(range);
    }
    public void AddCoins(int value, CoinsSources coinSource)
    {
        // Every pickup is recorded, whatever happens to the on-screen total.
        GameData.Instance.recordCollectible(value, coinSource);

        // Pickups within 2 s of the previous one add to the shown total. 5 coins at t = 10 then 3
        // at t = 11 shows "+8", while a pickup at t = 14 starts again from its own value.
        if(Time.time - _addedCoinsTimestamp > 2.0f)
        {
            _addedCoins = 0;
        }
        _addedCoinsTimestamp = Time.time;

        _addedCoins += value;
        string coinText = Localizer.Instance.getLocalizedText("COINS_DROP") + " +" + _addedCoins;
        _ingameText.showText(coinText, 2.0f);
        _ingameText.setText(coinText, false);
    }

    public float GetPlayerSpeed()
    {
        return _character.GetSpeed();
    }

    public float GetPlayerForwarAmount()
    {
        // Returns only the sign of forward movement, with zero counting as forward.
        float value = (_character.GetForwardAmount() >= 0.0f) ? 1.0f : -1.0f;
        return value;
    }

    public Vector3 GetPlayerMovementVector()
    {
        return _character.getMovementVector();
    }

    private void spawnEnemies(string enemiesNumber)
    {
        int number = int.Parse(enemiesNumber);

        for(int i = 0; i < number; ++i)
        {
            // Enemies are spread evenly on a 4-unit circle centred one unit in front of the
            // player, so 4 enemies sit 90° apart.
            Vector3 offset = Quaternion.AngleAxis(i * (360.0f / (float)number), Vector3.up) * Vector3.forward * 4.0f;

            GameObject obj = ListConfig<EnemySpecs, EnemyIds>.getFromPool(EnemyIds.ENEMY_DESERT_INFANTRY);
            // The pool may return nothing, and that enemy is then skipped.
            if(obj)
            {
                obj.transform.position = this.transform.position + this.transform.forward + offset;
            }
        }
    }
}
