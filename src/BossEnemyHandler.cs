/*
 * Turns an ordinary enemy into a boss while enabled and undoes the changes when disabled. OnEnable
 * saves the original health, death effect, material and ticket settings, then overwrites them and
 * adds an aura, a guaranteed ticket drop and a 20-coin CollectibleSource. OnDisable restores the
 * saved values, destroys what it created and then destroys itself, so boss mode lasts for one
 * enable/disable cycle.
 */
using UnityEngine;

public class BossEnemyHandler : MonoBehaviour {

    private float _health = 1000f;
    private float _initialHealth;

    private HealthHandler _healthHandler;
    private AttackHandler _attackHandler;
    private Material _initialMaterial;
    private CollectibleSource _collectibleSource;
    private TicketSource _ticketSource;
    private bool _addedTicketSource;
    private float _initialTicketChance;
    private int _initialTicketAmount;
    private GameObject _bossAuraEfect;
    private PoolIds _initialDeathEffect;
    private float _initialDeathEffectScale;
    private ShakeCameraFX _shakeComponent;
    private AIHandler _aiHandler;

    protected virtual void OnEnable() {

        _aiHandler = GetComponent<AIHandler>();
        // Scale is multiplied here and divided by the same BossModeScaler in OnDisable, so the two
        // must stay paired for the object to return to its original size.
        gameObject.transform.localScale *= _aiHandler.BossModeScaler;

        LevelInfo.Instance.register(gameObject);
        _healthHandler = GetComponent<HealthHandler>();
        _initialHealth = _healthHandler.getInitialHealth();
        // Boss health ignores the enemy's own value and is 1000 times the difficulty multiplier; a
        // multiplier of 1.5 gives 1500.
        _healthHandler.setMaxHealth((int)(_health * GameData.Instance.getHealthDifficultyMultiplier()));

        _initialDeathEffect = _healthHandler.deathEffect;
        _initialDeathEffectScale = _healthHandler.deathEffectScale;

        // Only an enemy with no death effect gets the scaled explosion and an added ShakeCameraFX.
        // Otherwise _shakeComponent stays null, which OnDisable checks before destroying it.
        if(_healthHandler.deathEffect == PoolIds.NONE) {
            _healthHandler.deathEffect = PoolIds.POOLED_SCALEABLE_EXPLOSION;
            _healthHandler.deathEffectScale *= _aiHandler.BossModeScaler;
            _shakeComponent = gameObject.AddComponent<ShakeCameraFX>();
            _shakeComponent.shakeOnDisable = true;
            _shakeComponent.shakeAmount = 4f;
            _shakeComponent.shakeTime = 0.67f;
        }

        _initialMaterial = GetComponentInChildren<Renderer>().material;
        GetComponentInChildren<Renderer>().material = Resources.Load("Materials/Enemieselite_2") as Material;

        _bossAuraEfect = Instantiate(Resources.Load("Effects/Particles/VFX_Boss_MagicAura_A", typeof(GameObject))) as GameObject;
        _bossAuraEfect.transform.position = transform.position;
        _bossAuraEfect.transform.parent = transform;

        _ticketSource = GetComponent<TicketSource>();
        // Records whether the TicketSource is added here. OnDisable then destroys an added one,
        // but only restores chance and amount on one the prefab already had.
        _addedTicketSource = _ticketSource == null;
        if(_ticketSource == null) {
            _ticketSource = gameObject.AddComponent<TicketSource>();
        }
        _initialTicketChance = _ticketSource.chance;
        _initialTicketAmount = _ticketSource.amount;
        if(_ticketSource) {
            _ticketSource.chance = 1f;
            // A level already completed (highest completed at or above the session level) drops 1
            // ticket; a level not yet completed drops 6.
            if(GameData.Instance.getHighestCompletedLevel() >= GameData.Instance.getSessionLevel())
            {
                _ticketSource.amount = 1;
            } else {
                _ticketSource.amount = 6;
            }
        }
        _collectibleSource = gameObject.AddComponent<CollectibleSource>();
        _collectibleSource.minSpawnCount = 20;
        _collectibleSource.maxSpawnCount = 20;
        _collectibleSource.dropChance = 1f;
        _collectibleSource.collectablePrefab = (GameObject)Resources.Load("Prefabs/coin_3d");
    }

    protected virtual void OnDisable() {
        gameObject.transform.localScale /= _aiHandler.BossModeScaler;
        _healthHandler.maxHealth = (int)_initialHealth;
        _healthHandler.setHealth(_initialHealth);
        _healthHandler.healthBarRoot.SetActive(false);
        _healthHandler.deathEffect = _initialDeathEffect;
        _healthHandler.deathEffectScale = _initialDeathEffectScale;
        // The includeInactive lookup lets the material be restored even if the renderer's object
        // has been deactivated.
        GetComponentInChildren<Renderer>(true).material = _initialMaterial;
        Destroy(_bossAuraEfect);
        Destroy(_collectibleSource);
        if(_addedTicketSource) {
            Destroy(_ticketSource);
        } else {
            _ticketSource.chance = _initialTicketChance;
            _ticketSource.amount = _initialTicketAmount;
        }
        if(_shakeComponent) {
            Destroy(_shakeComponent);
        }
        Destroy(this);
    }
}
