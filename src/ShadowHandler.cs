/*
 * Tints the player's body and gun darker while something lies along RayDir. Each frame a ray is
 * cast from the player collider's centre for up to 20 units, skipping the InvisibleCollider layer.
 * Both materials fade toward a shadow tint on a hit, or toward White otherwise.
 */
using UnityEngine;

public class ShadowHandler : MonoBehaviour {

    public Color White;
    public GameObject Player;
	public GameObject playerGun;
    public Vector3 RayDir;
    public Color ShadowColor;

    private Color TempColor = new Color(1f, 1f, 1f, 1f);
    private SkinnedMeshRenderer _playerMeshRenderer;
	private MeshRenderer _playerGunRenderer;
    private Collider _playerCollider;
    private int _layerMask;

	void Start () {
        _playerMeshRenderer = Player.GetComponent<SkinnedMeshRenderer>();
        _playerGunRenderer = playerGun.GetComponent<MeshRenderer>();


        _playerCollider = GetComponent<Collider>();
        _layerMask = (1 << LayerMask.NameToLayer("InvisibleCollider"));
        // Inverting the single-layer bit gives a mask of every layer except InvisibleCollider.
        _layerMask = ~_layerMask;
	}

    void Update()
    {
        Vector3 EndRay = _playerCollider.bounds.center + RayDir * 20f;

        RaycastHit HitStuff;

        Vector3 dy = new Vector3(0f, 0.5f, 0f);
        // The direction works out to RayDir * 20 tilted upward by 0.5.
        if (Physics.Raycast(_playerCollider.bounds.center, (EndRay + dy - _playerCollider.bounds.center), out HitStuff, 20f, _layerMask))
        {
            float Dist = Vector3.Distance(_playerCollider.bounds.center, HitStuff.point);
            Dist = Dist / 15f;
            Dist = 0.4f;
            // The target is ShadowColor lifted by Dist on r, g and b with full alpha, so
            // ShadowColor (0.2, 0.2, 0.2) gives (0.6, 0.6, 0.6, 1).
            TempColor = new Color(ShadowColor.r + Dist, ShadowColor.g + Dist, ShadowColor.b + Dist, 1f);
            // A blend factor of deltaTime * 10 moves about a sixth of the way per frame at 60 fps.
            _playerMeshRenderer.material.color = (Color)Vector4.Lerp(_playerMeshRenderer.material.color, TempColor, Time.deltaTime * 10f);
            _playerGunRenderer.material.color = (Color)Vector4.Lerp(_playerGunRenderer.material.color, TempColor, Time.deltaTime * 10f);

            Debug.DrawLine(_playerCollider.bounds.center, HitStuff.point, Color.green, 0.1f);
        }
        else
        {
            _playerMeshRenderer.material.color = (Color)Vector4.Lerp(_playerMeshRenderer.material.color, White, Time.deltaTime * 10f);
            _playerGunRenderer.material.color = (Color)Vector4.Lerp(_playerGunRenderer.material.color, White, Time.deltaTime * 10f);
        }
    }
}
