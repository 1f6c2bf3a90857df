/*
 * Watches how far a spawned enemy is from the object named "Player". Once the enemy is farther
 * than maxDistanceToPlayer, it is removed through AIHandler.kill if present, or otherwise
 * deactivated.
 */
using UnityEngine;

public class SpawnedEnemyHandler : MonoBehaviour
{
    private bool movementHack = false;
    private GameObject _player;
    private MovementHandler _movementHandler;
    private float _baseMovementSpeed;
    private float maxDistanceToPlayer = 27.5f;

    void Start()
    {
        _movementHandler = GetComponent<MovementHandler>();
        if (_movementHandler)
        {
            _baseMovementSpeed = _movementHandler.speed;
        }

    }

    void OnDisable()
    {
        if (_movementHandler)
        {
            _movementHandler.speed = _baseMovementSpeed;
        }
        
        // After restoring the base speed, the handler destroys itself, so the enemy object no
        // longer carries it once disabled.
        Destroy(this);
    }

    void Update()
    {
        if (_player == null)
        {
            _player = GameObject.Find("Player");
        }

        if (_player)
        {
            float distSqare = Vector3.SqrMagnitude(transform.position - _player.transform.position);
            if (movementHack && _movementHandler)
            {
                if (distSqare > 400f)
                {
                    _movementHandler.speed = _baseMovementSpeed * 3;
                }
                else
                {
                    _movementHandler.speed = _baseMovementSpeed;
                }
            }

            // Compared as squares: 27.5 units is 756.25.
            if (distSqare > maxDistanceToPlayer * maxDistanceToPlayer)
            {
                AIHandler _AIHandlerComponent = gameObject.GetComponent<AIHandler>();
				if (_AIHandlerComponent)
				{
					_AIHandlerComponent.kill (false,false);
				}
				else
				{
					gameObject.SetActive (false);
				}
					

            }
                
        }
    }
}
