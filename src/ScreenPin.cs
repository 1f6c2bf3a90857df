/*
 * Pins an object to camera-facing layout spots in system view and returns it to a stored position
 * otherwise. Start captures the starting scale and position. Each Update restores that scale, then
 * asks GetPinnedPosition for a target; if one is found, it applies a pinned scale and eases the
 * position toward it. Planet pins (PlanetIndex ≥ 0) are laid out on a circle, with the selected
 * planet moved to the front. System pins go to a fixed upper-left spot, and outside system view
 * only system pins snap back to PositionToRestore.
 */
using UnityEngine;

public class ScreenPin : MonoBehaviour, IGalaxyObject, IZoomable
{
    public Vector3 ZoomCenter { get; private set; }
    public float ZoomDistance { get; private set; }
    public IGalaxyObject ParentGalaxyObject { get; private set; }
    public int SectorIndex { get; set; }
    public int SystemIndex { get; set; }
    public int PlanetIndex { get; set; }
    public Vector3 PositionToRestore;
    public Vector3 ScaleToRestore;

    private Vector3 transformedPosition;

    void Start()
    {
        ScaleToRestore = transform.localScale;
        transformedPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        transform.localScale = ScaleToRestore;
        if (GetPinnedPosition(out var position))
        {
            transform.localScale = PlanetIndex >= 0 ? Vector3.one * 0.7f : Vector3.one;
            // For the first 0.2 of TimeFromViewSwitch the factor is 1, so the pin jumps straight
            // to its target; after that it eases.
            transformedPosition = Vector3.Lerp(transformedPosition, position, GalaxyManager.Instance.TimeFromViewSwitch < 0.2f ? 1 : Utils.UnscaledDeltaLerp * 0.2f);
            transform.position = transformedPosition;
        }
    }

    private bool GetPinnedPosition(out Vector3 position)
    {
        if (GalaxyManager.Instance != null)
        {
            if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
            {
                var planetCount = GameData.Instance.GalaxyConfigPrefab.GetPlanetCount(SectorIndex, SystemIndex);
                if (PlanetIndex >= 0)
                {
                    if (GalaxyManager.Instance.GetCurrentSectorIndex() == SectorIndex && GalaxyManager.Instance.GetCurrentSystemIndex() == SystemIndex && GalaxyManager.Instance.GetCurrentPlanetIndex() == PlanetIndex)
                    {
                        position = Vector3.forward * 14;
                        return true;
                    }
                    // Example with 4 planets: index 0 gives angle 0, so (14, 0, 120) after
                    // doubling, and x becomes about 21.2 at a 16:9 aspect.
                    var angle = (float)PlanetIndex / planetCount * Mathf.PI * 2;
                    var value = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)).normalized;
                    position = value * 7 + Vector3.forward * 60;
                    position = position * 2f;
                    position.x *= 1.7f * Screen.width / Screen.height / (2);
                    return true;
                }
                else
                {
                    // At a 16:9 aspect this gives about (-18.1, 9, 80), left of and above the view
                    // center.
                    position = new Vector3(-1.8f * Screen.width / Screen.height / 1.77f, 0.9f, 8) * 10;
                    return true;
                }
            }
            else if (PlanetIndex < 0)
            {
                // Writes the transform directly and resets the eased position, so a system pin
                // returns without easing.
                transform.position = PositionToRestore;
                transformedPosition = PositionToRestore;
                position = PositionToRestore;
                return true;
            }
        }

        // No target when there is no GalaxyManager, or for a planet pin outside system view.
        // Update then leaves the position alone but still restores the scale.
        position = Vector3.zero;
        return false;
    }
}
