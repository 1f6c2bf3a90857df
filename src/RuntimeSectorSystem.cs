/*
 * Builds and runs the 3D view of one star system on the sector map. Start creates a pivot
 * transform, a collapsed ring disc, and an expanded disc with a corona. It adds one RuntimePlanet
 * per configured planet, each holding a low-poly and a high-poly model with ScreenPin components,
 * plus the star. It then moves the children under the pivot and adds a dotted link toward the next
 * system. Update applies ExpandedState changes only while the system is unlocked, slides the pivot
 * toward the camera while this is the current system, and shows or hides the corona and link by
 * view type. Info and ParentSector must be set before Start runs.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;

/// <summary>
/// Component of a 3D view representing one system
/// </summary>
public class RuntimeSectorSystem : MonoBehaviour, IGalaxyObject, IHideable, IZoomable
{
    [Tooltip("System configuration (assigned automatically in runtime by generator)")]
    public SectorSystemInfo Info;

    [Tooltip("Parent sector (assigned automatically in runtime by generator)")]
    public RuntimeSector ParentSector;

    [Tooltip("Expands or collapses the view of system")]
    public bool ExpandedState;

    [Tooltip("Scale multiplier of the system rings and planets")]
    public float Scale = 1;

    [Tooltip("Thickness multiplier of the rings")]
    public float ThicknessMultiplier = 1;

    /// <summary>
    /// Last ExpandedState value actually applied to the objects. Update compares it with
    /// ExpandedState to detect a change, and TriggerExpandOrCollapse brings it back in step.
    /// </summary>
    private bool prevExpanded;

    [Tooltip("Collapsed object reference (assigned automatically in runtime by generator)")]
    public GameObject CollapsedStateObject;

    [Tooltip("Expanded object reference (assigned automatically in runtime by generator)")]
    public GameObject ExpandedStateObject;

    private GameObject bossIndicator;
    public GameObject BossIndicator
    {
        get { return bossIndicator; }
        // Any previous indicator is destroyed before the new one is stored, so assigning null
        // removes it. A new indicator is placed under ZoomPivot at the current target vertical
        // offset with the base scale, and Update then eases it toward the zoom targets.
        set
        {
            if (bossIndicator != null)
            {
                Destroy(bossIndicator);
            }
            bossIndicator = value;
            if (bossIndicator != null)
            {
                bossIndicator.transform.SetParent(ZoomPivot);
                bossIndicator.transform.localPosition = new Vector3(0, bossTargetVerticalOffset);
                bossIndicator.transform.localScale = Vector3.one * baseBossIndicatorScale;
            }
        }
    }

    // Zooming fields
    public Transform ZoomPivot;
    /// <summary>
    /// Targets that Update eases the boss indicator toward. They hold the base values (scale 6,
    /// offset 8) normally, and 5.4 and 9.6 while this system is the current one.
    /// </summary>
    private float zoomInViewBossIndicatorScale = baseBossIndicatorScale;
    private float bossTargetVerticalOffset = baseBossVerticalOffset;
    private const float baseBossIndicatorScale = 6;
    private const float baseBossVerticalOffset = 8;
    private bool zoomedInView = false;
    /// <summary>
    /// World position that ZoomPivot eases toward in sector view. It is either the system's own
    /// position or a point 80 units toward the camera.
    /// </summary>
    private Vector3 zoomPivotTarget;
    /// <summary>
    /// Shared by every system instance and loaded from Resources by the first system whose Start
    /// runs.
    /// </summary>
    private static Mesh coronaMesh;

    // List of planet gameobjects and generated planets
    public System.Collections.Generic.List<GameObject> LowPolyPlanets = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<GameObject> HighPolyPlanets = new System.Collections.Generic.List<GameObject>();
    public System.Collections.Generic.List<RuntimePlanet> RuntimePlanets = new System.Collections.Generic.List<RuntimePlanet>();


	void Start()
    {
        if (coronaMesh == null)
        {
            coronaMesh = Resources.Load<Mesh>("Models/taper");
        }
        // The pivot must exist before the state objects are built, because both parent themselves
        // to it.
        CreateZoomPivot();

        // Create collapsed and expanded state objects
        CollapsedStateObject = CreateCollapsedStateObject();
        ExpandedStateObject = CreateExpandedStateObject();
        // With no planets the collapsed ring stays hidden, and DelayedCollapse applies the same
        // planet-count test later.
        if (Info.Planets.Count == 0)
        {
            CollapsedStateObject.SetActive(false);
        }

        // Create star object
        var starObject = Instantiate(Info.SystemStarPrefab, transform);
        starObject.transform.localPosition = Vector3.zero;

        // Applies the initial ExpandedState and records it in prevExpanded, so the first Update
        // does not apply it again.
        TriggerExpandOrCollapse();

        // Reparent all child objects to zoomPivot so it can scale them
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).SetParent(ZoomPivot);
        }
        // The pivot becomes a child only after the loop, so it is not moved under itself.
        // SetParent keeps its world position, which equals the system's position.
        ZoomPivot.SetParent(transform);

        // Create "lock" line
        link = new GameObject("SystemLink").AddComponent<DottedLink>();
        link.transform.SetParent(transform);
        link.transform.localPosition = Vector3.zero;
        // The link runs from this system's configured position to the position computed for the
        // next system index, using seed 0.
        link.Begin = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, SectorIndex, SystemIndex);
        link.End = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, SectorIndex, SystemIndex + 1);
        // Stored so that Update can re-show the link each frame in sector view; only a completed
        // system gets a visible link.
        linkShouldBeVisible = GalaxyManager.Instance.IsSystemCompleted(SystemIndex, SectorIndex);
        link.gameObject.SetActive(linkShouldBeVisible);
        UpdateProgressView();
    }

    /// <summary>
    /// The pivot starts at the scene root at the system's world position, and its target is set to
    /// the same point so there is no initial slide.
    /// </summary>
    private void CreateZoomPivot()
    {
        ZoomPivot = new GameObject("System Pivot").transform;
        ZoomPivot.transform.position = transform.position;
        zoomPivotTarget = transform.position;
    }

    /// <summary>
    /// AddComponent runs OnEnable at once, before the generator sets ParentSector, so this only
    /// acts on later re-enables. It then recomputes the position from configuration, drops the
    /// zoomed state, and stores the position in the ScreenPin so the pin returns here.
    /// </summary>
    private void OnEnable()
    {
        if (ParentSector != null)
        {
            zoomedInView = false;
            this.transform.position = GameData.Instance.GalaxyConfigPrefab.GetSystemPositionWorldSpace(0, SectorIndex, SystemIndex);
            GetComponent<ScreenPin>().PositionToRestore = this.transform.position;
            zoomPivotTarget = transform.position;
        }
    }

    /// <summary>
    /// Returns null without Info. Otherwise it builds a cylinder scaled to 34 and turned 90 degrees
    /// on X, whose shader draws one ring per planet. It adds a corona child, and for each planet a
    /// rotating RuntimePlanet container holding a low-poly and a high-poly model. A genre with a
    /// matching PlanetType must exist in PlanetGenres for each planet.
    /// </summary>
    private GameObject CreateExpandedStateObject()
    {
        if (Info == null)
        {
            return null;
        }
        GameObject geometryRoot = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        geometryRoot.name = "Expanded";
        geometryRoot.transform.SetParent(ZoomPivot);
        geometryRoot.transform.localPosition = Vector3.zero;
        geometryRoot.transform.localScale = Vector3.one * 34;
        geometryRoot.transform.rotation = Quaternion.Euler(90, 0, 0);
        Material effectMaterial = new Material(Shader.Find("Unlit/OrbitalEffect"));
        effectMaterial.SetInt("_RingCount", Info.Planets.Count);
        geometryRoot.GetComponent<MeshRenderer>().material = effectMaterial;
        corona = new GameObject("Corona");
        corona.transform.SetParent(geometryRoot.transform);
        corona.transform.localScale = new Vector3(7, 32, 7) * 0.01f;
        corona.transform.localPosition = Vector3.zero;
        Mesh coronaMesh = RuntimeSectorSystem.coronaMesh;
        corona.AddComponent<MeshFilter>().mesh = coronaMesh;
        Material coronaMaterial = new Material(Shader.Find("Unlit/SystemCorona"));
        var coronaRenderer = corona.AddComponent<MeshRenderer>().material = coronaMaterial;
        for (int i = 0; i < Info.Planets.Count; i++)
        {
            var planet = new GameObject("Planet").AddComponent<RuntimePlanet>();
            planet.transform.SetParent(ZoomPivot.transform, false);
            planet.ParentGalaxyObject = this;
            planet.gameObject.AddComponent<CFX_AutoRotate>().rotation = new Vector3(0, 10, 0);
            RuntimePlanets.Add(planet);

            // LO - POLY Prefabs
            var loPolyPlanet = Instantiate(GameData.Instance.GalaxyConfigPrefab.PlanetGenres.FirstOrDefault(x => x.PlanetType == Info.Planets[i].PlanetType).PlanetPrefab);
            loPolyPlanet.transform.SetParent(planet.transform, false);
            Vector2 dir = UnityEngine.Random.insideUnitCircle.normalized;
            // Each planet gets a random direction, and its radius comes from Utils.ScaleValue over
            // the planet index with bounds 7 and 12.3.
            loPolyPlanet.transform.localPosition = new Vector3(dir.x, 0, dir.y) * Utils.ScaleValue(i, 0, Info.Planets.Count - 1, 7f, 12.3f);
            // The scale shrinks as the planet count grows. Example: 4 planets, Scale 1, random
            // 0.75 gives 0.25 × 0.8 × 0.75 = 0.15.
            loPolyPlanet.transform.localScale = (Vector3.one / Info.Planets.Count) * 0.2f * 4 * Scale * GalaxyManager.Random.Range(0.5f, 1f);
            this.LowPolyPlanets.Add(loPolyPlanet);
            var pinComponent = loPolyPlanet.AddComponent<ScreenPin>();
            pinComponent.PlanetIndex = i;
            pinComponent.SectorIndex = SectorIndex;
            pinComponent.SystemIndex = SystemIndex;

            // HI - POLY Prefabs
            var hiPolyPlanet = Instantiate(GameData.Instance.GalaxyConfigPrefab.PlanetGenres.FirstOrDefault(x => x.PlanetType == Info.Planets[i].PlanetType).HighPolyPrefab);
            hiPolyPlanet.transform.SetParent(planet.transform, false);
            // Uses the same direction as the low-poly model, at radius index + 4, and twice its
            // scale (0.3 in the example above).
            hiPolyPlanet.transform.localPosition = new Vector3(dir.x, 0, dir.y) * (i + 4);
            hiPolyPlanet.transform.localScale = loPolyPlanet.transform.localScale * 2;
            this.HighPolyPlanets.Add(hiPolyPlanet);
            var hiPolyPin = hiPolyPlanet.gameObject.AddComponent<ScreenPin>();
            hiPolyPin.SectorIndex = SectorIndex;
            hiPolyPin.SystemIndex = SystemIndex;
            hiPolyPin.PlanetIndex = i;
            
            // Other fields
            planet.ZoomDistance = 50 * hiPolyPlanet.transform.localScale.x;
            planet.PlanetIndex = i;
            planet.SystemIndex = SystemIndex;
        }
        // Starts inactive; Expand or DelayedCollapse decide its visibility.
        geometryRoot.SetActive(false);
        return geometryRoot;
    }

    /// <summary>
    /// A single-ring disc scaled to 30. Its color is set once at creation: LockedSystemColor if the
    /// system is locked, otherwise CompletedSystemColor for any unlocked system.
    /// </summary>
    private GameObject CreateCollapsedStateObject()
    {
        GameObject geometryRoot = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        geometryRoot.name = "Collapsed";
        geometryRoot.transform.SetParent(ZoomPivot);
        geometryRoot.transform.localPosition = Vector3.zero;
        geometryRoot.transform.localScale = Vector3.one * 30;
        geometryRoot.transform.rotation = Quaternion.Euler(90, 0, 0);
        Material effectMaterial = new Material(Shader.Find("Unlit/OrbitalEffect"));
        effectMaterial.SetInt("_RingCount", 1);
        bool lockedState = !GalaxyManager.Instance.IsSystemUnlocked(SystemIndex, SectorIndex);
        effectMaterial.SetColor("_Color", lockedState ? GameData.Instance.GalaxyConfigPrefab.LockedSystemColor : GameData.Instance.GalaxyConfigPrefab.CompletedSystemColor);
        geometryRoot.GetComponent<MeshRenderer>().material = effectMaterial;
        return geometryRoot;
    }

    void Update()
    {
        // Using delayed expansion, so even if the flag is changed, update real objects on expansion only
        if (ExpandedState != prevExpanded)
        {
            // A locked system rejects expansion by resetting the flag, so the flag again equals
            // prevExpanded and nothing is rebuilt.
            if (GalaxyManager.Instance.IsSystemUnlocked(SystemIndex, SectorIndex))
            {
                TriggerExpandOrCollapse();
            }
            else
            {
                ExpandedState = false;
            }
        }

        // This system counts as zoomed in while it is both the current sector's and the current
        // system's entry.
        if (GalaxyManager.Instance.GetCurrentSectorIndex() == SectorIndex
            && GalaxyManager.Instance.GetCurrentSystemIndex() == SystemIndex
            && !zoomedInView)
        {
            zoomedInView = true;
        }
        else if (GalaxyManager.Instance.GetCurrentSectorIndex() != SectorIndex
            || GalaxyManager.Instance.GetCurrentSystemIndex() != SystemIndex)
        {
            // When it stops being current, the pivot and indicator targets go back to their base
            // values.
            if (zoomedInView)
            {
                zoomedInView = false;
                zoomPivotTarget = transform.position;
                zoomInViewBossIndicatorScale = baseBossIndicatorScale;
                bossTargetVerticalOffset = baseBossVerticalOffset;
            }
        }
        // Recomputed every frame so the offset follows camera movement.
        if (zoomedInView)
        {
            // Move the system pivot slightly towards the camera
            var direction = (GalaxyManager.Instance.Sector3DHandler.MainCamera.transform.position - transform.position).normalized;
            zoomPivotTarget = transform.position + direction * 80;
            zoomInViewBossIndicatorScale = baseBossIndicatorScale * 0.9f;
            bossTargetVerticalOffset = baseBossVerticalOffset * 1.2f;
        }

        // In sector view the pivot and indicator ease toward their targets. In any other view the
        // pivot snaps back onto the system, and the corona and link are hidden.
        if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SectorView)
        {
            ZoomPivot.transform.position = Vector3.Lerp(ZoomPivot.transform.position, zoomPivotTarget, Utils.UnscaledDeltaLerp * 0.3f);
            if (BossIndicator != null)
            {
                BossIndicator.transform.localScale = Vector3.Lerp(BossIndicator.transform.localScale, zoomInViewBossIndicatorScale * Vector3.one, Utils.UnscaledDeltaLerp * 0.3f);
                var currentIndicatorPos = BossIndicator.transform.localPosition;
                currentIndicatorPos.y = Mathf.Lerp(currentIndicatorPos.y, bossTargetVerticalOffset, Utils.UnscaledDeltaLerp * 0.3f);
                BossIndicator.transform.localPosition = currentIndicatorPos;
            }
            corona.SetActive(true);
            link.gameObject.SetActive(linkShouldBeVisible);
        }
        else
        {
            ZoomPivot.transform.localPosition = Vector3.zero;
            corona.SetActive(false);
            link.gameObject.SetActive(false);
        }
    }

    public void UpdateProgressView()
    {
        var allLevelsForSystem = Info.Planets.SelectMany(x => x.Levels);
        var oldStatus = allLevelsForSystem.All(o => GameData.Instance.isLevelCompleted(o));

        if (oldStatus && ExpandedStateObject != null && CollapsedStateObject != null)
        {
        }
    }

    /// <summary>
    /// Records the applied state first, then switches the objects.
    /// </summary>
    private void TriggerExpandOrCollapse()
    {
        prevExpanded = ExpandedState;
        if (ExpandedState)
        {
            Expand();
        }
        else
        {
            DelayedCollapse();
        }
    }

    private void Expand()
    {
        ExpandedStateObject.SetActive(true);
        CollapsedStateObject.SetActive(false);
        RuntimePlanets.ForEach(x => x.gameObject.SetActive(true));
    }

    private void DelayedCollapse()
    {
        // Acts only when the flag is false. The collapsed ring reappears only if the system has
        // planets.
        if(!ExpandedState)
        {
            ExpandedStateObject.SetActive(false);
            CollapsedStateObject.SetActive(Info.Planets.Count > 0);
            RuntimePlanets.ForEach(x => x.gameObject.SetActive(false));
        }
    }

    public Vector3 ZoomCenter
    {
        get
        {
            return this.transform.position;
        }
    }

    /// <summary>
    /// Always 0 for a system.
    /// </summary>
    public float ZoomDistance
    {
        get
        {
            return 0;
        }
    }

    public IGalaxyObject ParentGalaxyObject
    {
        get
        {
            return ParentSector;
        }
    }

    public int SectorIndex { get; set; }
    /// <summary>
    /// Position of this component in the parent sector's Systems list, with event places included.
    /// It is -1 while the component is not in that list.
    /// </summary>
    public int SystemIndex { get { return ParentSector.Systems.IndexOf(this); } }
    /// <summary>
    /// -1 marks this object as a system rather than a planet.
    /// </summary>
    public int PlanetIndex { get { return -1; } }
    private bool hiddenState;
    private GameObject corona;
    private DottedLink link;
    private bool linkShouldBeVisible = false;

    /// <summary>
    /// Only records the flag and toggles the boss indicator; the system's own geometry is
    /// unaffected.
    /// </summary>
    public void SetHidden(bool hide)
    {
        hiddenState = hide;
        if (bossIndicator != null)
        {
            bossIndicator.SetActive(!hide);
        }
    }

    public bool IsHidden
    {
        get { return hiddenState; }
    }
}
