/*
 * Shows the hologram child only while the planet progress indicator points at a boss planet and
 * the galaxy is in system view. The latest awakened instance is exposed through a static, so the
 * system-view camera token can place the hologram each frame.
 */
using UnityEngine;

public class BossHologram : MonoBehaviour
{
    public Camera MainCamera;
    public GameObject HologramSubObject;

    public static BossHologram Active { get; private set; }

    void Awake()
    {
        Active = this;
        if(MainCamera == null)
        {
            MainCamera = Camera.main;
            Camera cam = Camera.main.gameObject.GetComponentInChildren<Camera>();
            if(cam != null)
            {
                MainCamera = cam;
            }
        }
    }

    void LateUpdate()
    {
        // If either singleton is missing, the hologram keeps whatever active state it last had.
        if(PlanetProgressIndicator.Active != null && GalaxyManager.Instance != null)
        {
            if(PlanetProgressIndicator.Active.IsIndicatingBossPlanet && GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
            {
                HologramSubObject.SetActive(true);
            }
            else
            {
                HologramSubObject.SetActive(false);
            }
        }
    }

}
