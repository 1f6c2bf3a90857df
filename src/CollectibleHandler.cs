/*
 * Pickup that spins and waits one second after spawning. Once the player is within
 * ATTRACT_DISTANCE horizontally, it flies toward the player's collider center at MOVE_SPEED; on
 * arrival it adds coins, plays a sound and destroys itself.
 */
using UnityEngine;
using ExtentionMethods;

public class CollectibleHandler : MonoBehaviour
{
    private const float MOVE_SPEED = 10;
    /// <summary>
    /// Static, so a change applies to every collectible.
    /// </summary>
    public static float ATTRACT_DISTANCE = 3f;

	public int coinIncrease;
    public CoinsSources coinSource;
    private Collider _playerCollider;
    private float _activeAttractTime;
    private bool _attracted;

    public SoundIds pickupSoundId = SoundIds.SOUND_NONE;

    // Use this for initialization
    void Start ()
    {
        _activeAttractTime = Time.time + 1;
        _playerCollider = LevelController.Instance.player.GetComponent<Collider>();
        transform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
	}

    // Update is called once per frame
    void Update ()
    {
        transform.Rotate(0, Time.deltaTime * 180, 0);
        // Using the player's center height removes the height difference, so only horizontal
        // distance counts.
        float distToPlayerSqr = (new Vector3(transform.position.x, _playerCollider.bounds.center.y, transform.position.z) - _playerCollider.bounds.center).sqrMagnitude;
        if (!_attracted  && Time.time > _activeAttractTime && distToPlayerSqr < ATTRACT_DISTANCE * ATTRACT_DISTANCE)
        {
            _attracted = true;
        }

        if (_attracted)
        {
            transform.position += (_playerCollider.bounds.center-transform.position).normalized * Time.deltaTime * MOVE_SPEED;
            // Arrival is tested against the player's transform position within 1 unit, while the
            // pull aims at the collider center.
            if (Vector3.Distance(transform.position, _playerCollider.transform.position) < 1)
            {
				if (coinIncrease > 0)
				{
					_playerCollider.gameObject.GetComponent<PlayerController>().AddCoins(coinIncrease, coinSource);
				}
                if (pickupSoundId != SoundIds.SOUND_NONE)
                {
                    AudioManager.Instance.playSound(pickupSoundId);
                }
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
	}
}
