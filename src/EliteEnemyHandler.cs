/*
 * Turns an enemy into an elite while enabled. It applies half-way boss scaling, ten times its
 * initial health with a visible health bar and three times its damage modifier. It also adds an
 * elite material, an aura, a skull sprite and a 6 to 10 coin drop. OnDisable divides the same
 * factors back out, destroys the added objects and then destroys the component itself.
 */
using UnityEngine;

public class EliteEnemyHandler : MonoBehaviour {

    private float _damageMultiplier = 3f;
    private float _healthMultiplier = 10f;
    private float sizeGrowth;
    
    private HealthHandler _healthHandler;
    private AttackHandler _attackHandler;
    private Material _initialMaterial;
    private GameObject _skullSprite;
    private CollectibleSource _collectibleSource;
    private GameObject _eliteEfect;
    private AIHandler _aiHandler;

    protected virtual void OnEnable() {
        _aiHandler = GetComponent<AIHandler>();
        // Lerp at 0.5 takes the midpoint between 1 and BossModeScaler, so a scaler of 2 gives 1.5.
        // OnDisable divides by the same value.
        gameObject.transform.localScale *= Mathf.Lerp(1f, _aiHandler.BossModeScaler, 0.5f);

        LevelInfo.Instance.register(gameObject);

        _healthHandler = GetComponent<HealthHandler>();
        // Health is based on getInitialHealth rather than the current maximum, so an initial 55
        // becomes 550.
        _healthHandler.setMaxHealth((int)(_healthHandler.getInitialHealth() * _healthMultiplier));
        _healthHandler.healthBarRoot.SetActive(true);

        _attackHandler = GetComponent<AttackHandler>();
        _attackHandler.dmgModifier *= _damageMultiplier;

        _initialMaterial = GetComponentInChildren<Renderer>().material;
        GetComponentInChildren<Renderer>().material = Resources.Load("Materials/Enemieselite_1") as Material;

        _eliteEfect = Instantiate(Resources.Load("Effects/Particles/VFX_Elite_MagicAura_A", typeof(GameObject))) as GameObject;
        _eliteEfect.transform.position = transform.position;
        _eliteEfect.transform.parent = transform;

        _skullSprite = Instantiate(Resources.Load("Prefabs/LevelPieces/Objectives/EliteSkullSprite"), transform) as GameObject;

        _collectibleSource = gameObject.AddComponent<CollectibleSource>();
        _collectibleSource.minSpawnCount = 6;
        _collectibleSource.maxSpawnCount = 10;
        _collectibleSource.dropChance = 1f;
        _collectibleSource.collectablePrefab = (GameObject)Resources.Load("Prefabs/coin_3d");
    }

    protected virtual void OnDisable() {
        gameObject.transform.localScale /= Mathf.Lerp(1f, _aiHandler.BossModeScaler, 0.5f);
        // Reverses the health change by dividing the current maximum and truncating to an int, so
        // 550 / 10 gives 55. Health is then refilled to that value.
        _healthHandler.maxHealth = (int)(_healthHandler.maxHealth / _healthMultiplier);
        _healthHandler.setHealth(_healthHandler.maxHealth);
        _healthHandler.healthBarRoot.SetActive(false);
        // Divides out only the factor applied at enable, so other changes made to dmgModifier in
        // the meantime are kept.
        _attackHandler.dmgModifier /= _damageMultiplier;
        GetComponentInChildren<Renderer>(true).material = _initialMaterial;
        Destroy(_eliteEfect);
        Destroy(_skullSprite);
        Destroy(_collectibleSource);
        Destroy(this);
    }
}
