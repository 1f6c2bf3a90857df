using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UI of the Play panel over the galaxy map. It follows the sector, system and planet that
/// GalaxyManager zooms to (names, view panels, zoom button, planet progress indicator), turns
/// swipes into moves between systems or planets, and its Play button starts the chosen level.
/// The Play, Back and zoom buttons are wired here in Start.
/// </summary>
public class GalaxyUIHandler : MonoBehaviour, IDragHandler, IEndDragHandler
{
    [Header("References")]
    public LeaderboardsMiniPanel leaderboardsPanel;
    public PlanetProgressIndicator PlanetProgressIndicator;
    [Tooltip("Object with the ZoomButton component; its button zooms into the shown system")]
    public GameObject ZoomButton;
    [Tooltip("Starts the level of the shown planet")]
    public Button PlayButton;
    [Tooltip("Zooms out of the system view")]
    public Button BackButton;
    [Tooltip("Optional objects shown only in the sector view")]
    public GameObject SectorViewPanel;
    [Tooltip("Optional objects shown only in the system (planet) view")]
    public GameObject SystemViewPanel;
    public Text SectorNameText;
    public Text SystemNameText;
    public Text LevelNameText;

    [Tooltip("Horizontal drag distance (pixels) that counts as a swipe")]
    public float SwipeThreshold = 50f;

    private IZoomable[] _snapHints = new IZoomable[0];
    private float _dragDistance;
    private bool _playRequested;

    void Start()
    {
        if (PlayButton != null)
        {
            PlayButton.onClick.AddListener(Play);
        }
        if (BackButton != null)
        {
            BackButton.onClick.AddListener(ZoomOutOfSystem);
        }
        ZoomButton zoomButton = ZoomButton != null ? ZoomButton.GetComponent<ZoomButton>() : null;
        if (zoomButton != null && zoomButton.ButtonObject != null)
        {
            zoomButton.ButtonObject.onClick.AddListener(ZoomIntoPlanet);
        }
    }

    /// <summary>
    /// Systems the sector view can snap to with a swipe (empty in the system view).
    /// </summary>
    public void SetSnapHints(IZoomable[] hints)
    {
        _snapHints = hints ?? new IZoomable[0];
    }

    /// <summary>
    /// Called by GalaxyManager when the map switches to the sector view.
    /// </summary>
    public void SetSectorView()
    {
        setViewPanels(false);
        UpdateUIState();
    }

    /// <summary>
    /// Called by GalaxyManager when the map switches to the system view: shows the planet panel
    /// and the progress of the current system.
    /// </summary>
    public void ZoomIntoPlanet(int planetIndex)
    {
        setViewPanels(true);
        GalaxyManager gm = GalaxyManager.Instance;
        if (PlanetProgressIndicator != null && gm != null)
        {
            RuntimeSectorSystem system = GalaxyManager.GetObjectParentSystem(gm.GetCurrentGalaxyObject());
            if (system != null && system.Info != null)
            {
                PlanetProgressIndicator.SetIndicatorForSystem(system);
            }
        }
        UpdateUIState();
    }

    /// <summary>
    /// Zooms from the sector view into the current system, on the planet to play next there
    /// (the first planet of an already completed system). A system without planets is a passage
    /// and plays the warp. Locked systems stay closed.
    /// </summary>
    public void ZoomIntoPlanet()
    {
        GalaxyManager gm = GalaxyManager.Instance;
        if (gm == null)
        {
            return;
        }
        int sector = gm.GetCurrentSectorIndex();
        int system = gm.GetCurrentSystemIndex();
        if (!gm.IsSystemUnlocked(system, sector))
        {
            return;
        }
        if (gm.HowManyPlanetsIsInSystem(system, sector) <= 0)
        {
            gm.ZoomToPlanet(0, GalaxyManager.AnimationType.Immediately);
            return;
        }

        int nextSector, nextSystem, nextPlanet, nextLevel;
        gm.GetNextObjectIndicesToPlay(out nextSector, out nextSystem, out nextPlanet, out nextLevel);
        int planet = nextSector == sector && nextSystem == system ? nextPlanet : 0;
        gm.ZoomToLevel(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sector, system, planet), GalaxyManager.AnimationType.Immediately);
    }

    /// <summary>
    /// Back from the system view to the sector view of the same system.
    /// </summary>
    public void ZoomOutOfSystem()
    {
        GalaxyManager gm = GalaxyManager.Instance;
        if (gm != null)
        {
            gm.ZoomToSystem(gm.GetCurrentSystemIndex(), GalaxyManager.AnimationType.Immediately);
        }
    }

    /// <summary>
    /// Moves the map back to the next planet to play.
    /// </summary>
    public void SetActualPlanet()
    {
        if (GalaxyManager.Instance != null)
        {
            GalaxyManager.Instance.InvokeMoveOn();
        }
    }

    /// <summary>
    /// Refreshes names, the zoom button lock and whether Play is possible.
    /// </summary>
    public void UpdateUIState()
    {
        GalaxyManager gm = GalaxyManager.Instance;
        if (gm == null || GameData.Instance == null || GameData.Instance.GalaxyConfigPrefab == null)
        {
            return;
        }
        int sector = gm.GetCurrentSectorIndex();
        int system = gm.GetCurrentSystemIndex();
        bool systemView = gm.GetCurrentViewType() == GalaxyManager.ViewType.SystemView;

        GalaxyConfig config = GameData.Instance.GalaxyConfigPrefab;
        if (SectorNameText != null && config.SectorNames.Count > 0)
        {
            SectorNameText.text = config.GetSectorInfo(sector).GetName(sector);
        }
        if (SystemNameText != null)
        {
            SectorSystemInfo systemInfo = gm.GetCurrentSystemInfo();
            // Unnamed systems need the name generator.
            bool hasName = systemInfo != null && (!string.IsNullOrEmpty(systemInfo.Name) || config.GalaxyNameGenerator != null);
            SystemNameText.text = hasName ? systemInfo.GetName(sector, system) : string.Empty;
        }
        if (LevelNameText != null)
        {
            LevelNameText.text = systemView && gm.GetCurrentPlanetIndex() >= 0 ? (gm.GetCurrentLevelToPlay() + 1).ToString() : string.Empty;
        }

        ZoomButton zoomButton = ZoomButton != null ? ZoomButton.GetComponent<ZoomButton>() : null;
        if (zoomButton != null)
        {
            // A disabled ZoomButton shows its lock instead of the button.
            zoomButton.enabled = gm.IsSystemUnlocked(system, sector);
        }
        if (PlayButton != null)
        {
            PlayButton.interactable = systemView && !_playRequested && isCurrentPlanetPlayable();
        }
    }

    /// <summary>
    /// Starts the level of the shown planet: session data for it, then the Game scene.
    /// </summary>
    public void Play()
    {
        GalaxyManager gm = GalaxyManager.Instance;
        if (_playRequested || gm == null || gm.GetCurrentViewType() != GalaxyManager.ViewType.SystemView || !isCurrentPlanetPlayable())
        {
            return;
        }
        _playRequested = true;
        if (PlayButton != null)
        {
            PlayButton.interactable = false;
        }
        int level = gm.GetCurrentLevelToPlay();
        GameData.Instance.setSessionDataForLevel(level, gm.GetPlanetIdForLevel(level));
        TransitionManager.Instance.transitionTo("Game");
    }

    public void OnDrag(PointerEventData eventData)
    {
        _dragDistance += eventData.delta.x;
    }

    /// <summary>
    /// A swipe left moves to the next system (sector view) or planet (system view), a swipe
    /// right to the previous one.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        float distance = _dragDistance;
        _dragDistance = 0f;
        GalaxyManager gm = GalaxyManager.Instance;
        if (gm == null || Mathf.Abs(distance) < SwipeThreshold)
        {
            return;
        }
        int direction = distance < 0f ? 1 : -1;

        if (gm.GetCurrentViewType() == GalaxyManager.ViewType.SystemView)
        {
            int sector = gm.GetCurrentSectorIndex();
            int system = gm.GetCurrentSystemIndex();
            int planet = gm.GetCurrentPlanetIndex() + direction;
            if (planet >= 0 && planet < gm.HowManyPlanetsIsInSystem(system, sector))
            {
                gm.ZoomToLevel(GameData.Instance.GalaxyConfigPrefab.GetLevelNumber(sector, system, planet), GalaxyManager.AnimationType.Immediately);
            }
        }
        else if (hasSnapHintTowards(gm, direction))
        {
            gm.ZoomToSystem(gm.GetCurrentSystemIndex() + direction, GalaxyManager.AnimationType.Immediately);
        }
    }

    private bool hasSnapHintTowards(GalaxyManager gm, int direction)
    {
        IZoomable current = gm.GetCurrentZoomedObject() as IZoomable;
        if (current == null)
        {
            return false;
        }
        // Systems are laid out along x, so a hint further along x in the swipe direction exists
        // exactly when there is a neighbour to snap to.
        float currentX = current.ZoomCenter.x;
        for (int i = 0; i < _snapHints.Length; i++)
        {
            if (_snapHints[i] != null && (_snapHints[i].ZoomCenter.x - currentX) * direction > 1f)
            {
                return true;
            }
        }
        return false;
    }

    private bool isCurrentPlanetPlayable()
    {
        GalaxyManager gm = GalaxyManager.Instance;
        int sector = gm.GetCurrentSectorIndex();
        int system = gm.GetCurrentSystemIndex();
        int planet = gm.GetCurrentPlanetIndex();
        if (planet < 0 || planet >= gm.HowManyPlanetsIsInSystem(system, sector) || !gm.IsSystemUnlocked(system, sector))
        {
            return false;
        }
        return planet == 0 || gm.IsPlanetCompleted(planet - 1, system, sector);
    }

    private void setViewPanels(bool systemView)
    {
        if (SectorViewPanel != null)
        {
            SectorViewPanel.SetActive(!systemView);
        }
        if (SystemViewPanel != null)
        {
            SystemViewPanel.SetActive(systemView);
        }
        if (ZoomButton != null)
        {
            ZoomButton.SetActive(!systemView);
        }
    }
}
