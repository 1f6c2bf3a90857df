/*
 * Builds a row of progress elements, one per level across all planets of a sector system, with
 * connectors between them. The browsable elements go to a HorizontalBrowser, and activating one
 * zooms the galaxy to that level and records whether it is a boss. Each frame, Update compares
 * element positions with a boss reminder line. Elements that reach the line are hidden, and the
 * reminder, tinted with the last boss element's color, shows while that boss has not scrolled past
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HorizontalBrowser))]
public class PlanetProgressIndicator : ProgressIndicator, IInitializable
{
    [Tooltip("Element representing typical mission")]
    public ProgressIndicatorElement StandardElementPrefab;

    [Tooltip("Element representing mission with boss")]
    public ProgressIndicatorElement BossElementPrefab;

    [Tooltip("Element representing connection between other types of elements")]
    public ProgressIndicatorElement ConnectorPrefab;

    [Tooltip("Drop here boss indicator line reference")]
    public Transform BossReminder;

    [Tooltip("Set here color for completed levels")]
    public Color CompletedColor;



    /// <summary>
    /// Set to whichever instance ran Init most recently.
    /// </summary>
    static public PlanetProgressIndicator Active { get; private set; }

    public bool IsIndicatingBossPlanet { get; private set; }



    private RuntimeSectorSystem indicatedSystem;

    /// <summary>
    /// The last boss level in build order. Null when the system has none, which turns the reminder
    /// off in Update.
    /// </summary>
    private IBrowsableElement lastBossElement;

    /// <summary>
    /// The same array handed to the browser, kept for the per-frame visibility check.
    /// </summary>
    private IBrowsableElement[] elements;



    public void Init()
    {
        Active = this;

        Browser = GetComponent<HorizontalBrowser>();
        Browser.OnActivateElement = OnActivateElement;

        Active = this;
    }

    void Awake()
    {
        Init();
    }



    /// <summary>
    /// levelIndex is a position in the flattened level list, not a level number. With planets
    /// holding levels {4,5} and {6}, index 2 zooms to level 6. Out-of-range indices skip the zoom
    /// but still update the boss flag.
    /// </summary>
    protected override void OnActivateElement(int levelIndex, string customTag)
    {
        if(levelIndex >= 0)
        {
            var gm = GalaxyManager.Instance;

            if(gm.GetCurrentSystemInfo() != null)
            {
                var indices = gm.GetCurrentSystemInfo().Planets.SelectMany(x => x.Levels).ToArray();
                if(levelIndex < indices.Length)
                    gm.ZoomToLevel(indices[levelIndex], GalaxyManager.AnimationType.Immediately);
            }
        }

        IsIndicatingBossPlanet = (customTag == "boss");
    }

    void Update()
    {
        bool showBossReminder = lastBossElement != null;

        if(showBossReminder)
        {
            // Shows while the boss element lies right of a point 0.8 units left of the reminder.
            showBossReminder = ((lastBossElement as MonoBehaviour).GetComponent<RectTransform>().position.x + 0.8f) > BossReminder.position.x;

            for(int i = 0; i < elements.Length; i++)
            {
                var mb = elements[i] as MonoBehaviour;
                // An element stays visible only while its x plus 0.8 is left of the reminder's x.
                // This check runs only when a boss exists.
                mb.gameObject.SetActive(mb.transform.position.x + 0.8f < BossReminder.position.x);
            }
        }

        // With an AlphaAnimator the reminder fades in and out; otherwise it is toggled.
        var ga = BossReminder.GetComponent<AlphaAnimator>();
        if(ga != null)
        {
            ga.TargetAlphaMultiplier = showBossReminder ? 1f : 0f;
            if(showBossReminder)
                BossReminder.GetComponent<Image>().color = ((ProgressIndicatorElement)lastBossElement).Color;
        }
        else
        {
            BossReminder.gameObject.SetActive(showBossReminder);
        }
    }



    public override void Clear()
    {
        base.Clear();

        indicatedSystem = null;

        lastBossElement = null;
        elements = new IBrowsableElement[0];

        BossReminder.gameObject.SetActive(false);
    }

    public void SetIndicatorForSystem(RuntimeSectorSystem system)
    {
        // Clear resets the children, browser and boss state, so each call rebuilds from scratch.
        Clear();

        indicatedSystem = system;

        var browsableElements = new List<IBrowsableElement>();

        IBrowsableElement activeElement = null;
        // The first level is browsable, and each later one only if the level before it is
        // completed. For example, done, done, open, open gives browsable, browsable, browsable
        // (blinking), not browsable.
        bool nextElementBrowsable = true;

        var levels = system.Info.Planets.SelectMany(x => x.Levels).ToArray();
        for(int i = 0; i < levels.Length; i++)
        {
            int levelIndex = levels[i];
            bool isElementBoss = GameData.Instance.isBossLevel(levelIndex);
            bool isLevelCompleted = GameData.Instance.isLevelCompleted(levelIndex);

            ProgressIndicatorElement newElement;

            if(isElementBoss)
            {
                newElement = Instantiate(BossElementPrefab);
                newElement.CustomTag = "boss";
                // For a completed boss, this color is replaced by CompletedColor below.
                newElement.EnabledColor = isLevelCompleted ? GalaxyManager.BossGreenColor : GalaxyManager.BossRedColor;

                lastBossElement = newElement;
            }
            else
            {
                newElement = Instantiate(StandardElementPrefab);
            }

            if(isLevelCompleted)
            {
                newElement.EnabledColor = CompletedColor;
            }

            if(nextElementBrowsable)
            {
                newElement.SetBrowsable(true);
                if(!isLevelCompleted)
                    newElement.Blink();
            }
            else
            {
                newElement.SetBrowsable(false);
            }

            // i is compared with the current planet index. If no browsable element sits at that
            // position, activeElement stays null.
            if(newElement.IsBrowsable() && i == GalaxyManager.Instance.GetCurrentPlanetIndex())
                activeElement = newElement;

            newElement.SetLabel((levelIndex + 1).ToString());
            nextElementBrowsable = isLevelCompleted;

            newElement.ParentIndicator = this;
            newElement.transform.SetParent(ContentPanel, false);

            CurrentElements.Add(newElement);
            browsableElements.Add(newElement);

            // n levels give n-1 connectors. Connectors are not added to CurrentElements or the
            // browser.
            if(i < levels.Length-1)
            {
                var newConnector = Instantiate(ConnectorPrefab);
                newConnector.ParentIndicator = this;
                newConnector.transform.SetParent(ContentPanel, false);
            }
        }

        Browser.SetBrowsableElements(browsableElements.ToArray());
        Browser.ActivateElement(activeElement);

        elements = browsableElements.ToArray();
    }
}
