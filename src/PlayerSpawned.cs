/*
 * Activatable spawned around the player object, found by its "Player" tag. getSpawnPosition picks
 * one position aimed at the closest target, one straight ahead of the bullet spawn, or eight
 * points in a ring. activate assigns the player as owner, starts item spawning, and sets a
 * movement target, reusing the _target and _playerForward cached by getSpawnPosition, so
 * getSpawnPosition should run first. deactivate kills the object through its health or makes it
 * explode.
 */
using UnityEngine;

public class PlayerSpawned : Activatable
{
    public bool setTarget;
    public bool autoTargeting;

    private GameObject _player;
    private GameObject _target;
    private Vector3 _playerForward;


    public override Vector3[] getSpawnPosition()
    {
        if (_player == null)
        {
            _player = GameObject.FindWithTag("Player");
        }

        if (autoTargeting)
        {
            ShootingHandler playerWS = _player.GetComponent<ShootingHandler>();
            if(playerWS != null)
            {
                _target = playerWS.getClosestTarget();
                if(_target)
                {
                    // Points from the player to the target; the y component is dropped next so the
                    // direction stays horizontal.
                    _playerForward = (_target.transform.position - _player.transform.position);
                    _playerForward = new Vector3(_playerForward.x, 0, _playerForward.z);
                }
                else
                {
                    _playerForward = _player.transform.forward;
                }
                _playerForward.Normalize();
                // One unit beyond the bullet spawn in the flattened, normalized direction.
                return new Vector3[] { playerWS.bulletSpawn.position + _playerForward };
            }
        }

        if (setTarget)
        {
            ShootingHandler playerWS = _player.GetComponent<ShootingHandler>();
            if (playerWS != null)
            {
                return new Vector3[] { playerWS.bulletSpawn.position + _player.transform.forward };
            }

        }

        Vector3[] ret = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            // Rotates the player's forward vector about the up axis in 45° steps (0, 45, up to
            // 315), giving eight points one unit around the player.
            ret[i] = Quaternion.AngleAxis(45*i,Vector3.up)*_player.transform.forward + _player.transform.position;
        }
        return ret;   
    }

    public override void activate(float end)
    {
        base.activate(end);

        if (_player == null)
        {
            _player = GameObject.FindWithTag("Player");
        }

        if (GetComponent<SelfExploder>())
        {
            GetComponent<SelfExploder>().assignOwner(_player);
        }

        if (GetComponent<SpawnItems>())
        {
            GetComponent<SpawnItems>().activate();
        }

        if (setTarget || autoTargeting)
        {
            ShootingHandler playerWS = _player.GetComponent<ShootingHandler>();
            if (playerWS != null)
            {
                MovementHandler movHand = GetComponent<MovementHandler>();
                if(movHand != null)
                {
                    // A target the player is already shooting at takes priority over the cached
                    // one.
                    if(playerWS.getTarget() == null)
                    {
                        if (_target)
                        {
                            // Turns the player to face the target cached by getSpawnPosition.
                            _player.transform.forward = _playerForward;
                            movHand.setTarget(_target);
                        }
                        else
                        {
                            // With no target, the object heads for a point 10 units ahead of the
                            // player.
                            movHand.setTarget(_player.transform.position + _player.transform.forward * 10);
                        }
                    }
                    else
                    {
                        movHand.setTarget(playerWS.getTarget());
                    }
                }
            }
        }
        
    }

    public override void deactivate()
    {
        HealthHandler health = GetComponent<HealthHandler>();
        SelfExploder explode = GetComponent<SelfExploder>();
        // An object with health is killed by setting its health to 0; explode is used only when it
        // has no health component.
        if (health)
        {
            health.setHealth(0);
        }
        else if (explode)
        {
            explode.explode();
        }
    }
}
