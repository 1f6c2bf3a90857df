/*
 * Runs a base-building screen in Unity: it turns SlotsConfiguration into BaseSlot records, merges
 * in saved slot data from GameData, spawns one prefab per slot and drives each slot's
 * BaseSlotActivityHandler from Update. ControllerMode picks the behaviour. Slot mode handles
 * selection by proximity, the build and upgrade panels, the buttons, pause catch-up and a one-time
 * payout of produced resources. Menu mode updates about once per second with simple grinding, and
 * spectator mode runs building updates only on its first processed frame. SlotList positions are
 * shared with the handlers through SlotHandler.Id, and SlotIndexSelectedByPlayer and
 * SlotBeingBuiltIndex both hold these positions. ActivateBaseSlots must load saved data before
 * spawning prefabs, and SaveBaseData writes the state back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// BaseController is using BaseSlots Attached as Children
/// </summary>
public class BaseController : MonoBehaviour
{
    /// <summary>
    /// Inspector description of one possible slot. ActivateBaseSlots turns each enabled entry whose
    /// Tier does not exceed CurrentTier into a BaseSlot and keeps the array index as that slot's
    /// Id.
    /// </summary>
    [System.Serializable]
    public class SlotConfig
    {
        public bool Enabled = false;
        /// <summary>
        /// The Range attribute only limits the Inspector field, so ActivateBaseSlots still corrects
        /// a Tier of 0 to 1 at runtime.
        /// </summary>
        [Range(1, 3)] public int Tier;
        // If Absolute Position is(-1000, -1000, -1000) Center is added to position
        public Vector3 BaseCenterOffset;
        /// <summary>
        /// When AbsolutePosition holds the sentinel, this is added together with BaseCenter and
        /// BaseCenterOffset. For example, BaseCenter (50,0,75) plus (10,0,0) plus (0,0,5) gives
        /// (60,0,80).
        /// </summary>
        public Vector3 PositionOffset;
        [Tooltip("Vector3(-1000,-1000,-1000) Means that Absolute Position is not used")]
        public Vector3 AbsolutePosition = new Vector3(-1000, -1000, -1000);
        
        /// <summary>
        /// Euler angles that are copied into BaseSlot.Rotation and applied with Quaternion.Euler
        /// when the prefab is spawned.
        /// </summary>
        public Vector3 Rotation = new Vector3();
        /// <summary>
        /// Builder slots spawn StandardSlotPrefab and any other type spawns DefenceSlotPrefab. Only
        /// TYPE_DEFENSE slots take damage in AttackBuildingIdWithDamageAmount.
        /// </summary>
        public BaseSlotType Type = BaseSlotType.TYPE_BUILDER;
    }

    /// <summary>
    /// Runtime state of one spawned slot. Most fields round-trip through BaseBuilderSlotData in
    /// SaveBaseData and OverwriteSlotData. Object, Name, Position, Rotation, MaxLevel and MaxHealth
    /// are not saved; they are rebuilt or looked up on each activation.
    /// </summary>
    [System.Serializable]
    public class BaseSlot
    {
        /// <summary>
        /// Instantiated slot prefab, parented to this controller. Every call site looks up the
        /// BaseSlotActivityHandler among its children.
        /// </summary>
        public GameObject Object;

        /// <summary>
        /// Index into SlotsConfiguration, not into SlotList. The two differ once a disabled or
        /// higher-tier config is skipped: with config 0 disabled, config 1 gets Id 1 but sits at
        /// list index 0.
        /// </summary>
        public int Id;
        public int Tier;
        /// <summary>
        /// 0 means the slot is empty. StartBuilding only acts on Level 0 slots, and the upgrade
        /// paths require Level &gt;= 1.
        /// </summary>
        public int Level;
        /// <summary>
        /// Stays -1 unless a saved slot with Level &gt;= 1 is loaded; in that case it takes the
        /// matching building's MaximumBuildLevel. The Upgrade button needs Level &lt; MaxLevel.
        /// </summary>
        public int MaxLevel = -1;
        public BaseBuildingType BuildingType = BaseBuildingType.BUILDING_NONE;

        public BaseSlotState State;
        public BaseSlotState LastState;
        public string Name;
        public BaseSlotType Type;

        /// <summary>
        /// The timestamps here use -1 for "not set". GetBuildingBeingBuilt subtracts the current
        /// system timestamp from BuildTimeEnd to get the time left.
        /// </summary>
        public double BuildTimeEnd = -1;
        public double GrindTimeStart = -1;
        public bool IsGrinding = false;
        /// <summary>
        /// When positive, GetGrindedOffline subtracts this many seconds from the elapsed grind
        /// time.
        /// </summary>
        public double GrindPauseTotal = 0;

        /// <summary>
        /// GetGrindedOffline compares this with GrindTimeStart. If grinding began before this
        /// moment, offline output is split into a part before it and a part after it.
        /// </summary>
        public double LastBuildTimeEnd = -1;

        public double GrindTimeEnd = -1;
        public double GrindStartOverride = -1;
        public double GrindEndOverride = -1;

        public float MaxHealth = -1;
        public float CurrentHealth = -1;

        public Vector3 Position;
        public Vector3 Rotation;
    }

    /// <summary>
    /// World position that slot offsets are added to when a config does not use AbsolutePosition.
    /// </summary>
    public Vector3 BaseCenter = new Vector3(50.0f, 0.0f, 75.0f);
    public BaseControllerMode ControllerMode;
    /// <summary>
    /// Selection and build tracking index this list by position. ActivateBaseSlots clears and
    /// refills it, and Update returns at once while it is empty.
    /// </summary>
    [HideInInspector] public List<BaseSlot> SlotList = new List<BaseSlot>();
    /// <summary>
    /// Holds one entry per placed building and allows duplicates, so GetAlreadyBuiltNumber can
    /// compare counts with MaximumNumberOfInstances. RemoveFromAlreadyBuilt drops a single entry.
    /// </summary>
    [HideInInspector] public List<BaseBuildingType> AlreadyBuilt = new List<BaseBuildingType>();

    public GameObject StandardSlotPrefab;
    public GameObject DefenceSlotPrefab;

    /// <summary>
    /// Start copies these into DefaultMaximumResourceCapacityDict. A GrindType listed twice makes
    /// Dictionary.Add throw there.
    /// </summary>
    public ResourceAmountConfig[] MaximumResourceCapacity;
    private Dictionary<BuildingResourceType, int> DefaultMaximumResourceCapacityDict = new Dictionary<BuildingResourceType, int>();
    /// <summary>
    /// AddCurrentResourceForProcessing sums amounts here per resource type. The payout block in
    /// Update credits them and clears the dictionary while processOfflineResources is true.
    /// </summary>
    private Dictionary<BuildingResourceType, int> CurrentResourceProduced = new Dictionary<BuildingResourceType, int>();

    [Header("Slots")]
    public SlotConfig[] SlotsConfiguration;

    // Keeps track on when server was paused
    [HideInInspector] public double PauseStart = -1;
    // Keeps track on when server continued
    [HideInInspector] public double PauseEnd = -1;

    [Header("Buildings")]
    public BuildingConfig[] BuildingsConfiguration;

    [Header("Gui Elements")]
    public Canvas BaseCanvas;
    [Tooltip ("Build Button")]
    public GameObject BButton;
    [Tooltip("Upgrade Button")]
    public GameObject UButton;
    [Tooltip("Complete Now for HC Button")]
    public GameObject CNButton;
    [Tooltip("Cancel Building Button")]
    public GameObject CButton;
    public GameObject UpgradeBuildingPanel;
    public GameObject UpgradeInProgressPanel;
    public Text ResourceAmountText;
    public Text CoinAmountText;
    public Text PlayerLevelText;
    /// <summary>
    /// These flags record which panel is open. UpdateBuildingOrUpgradePanels checks the list flag
    /// before the upgrade flag, so each call refreshes at most one of them.
    /// </summary>
    private bool UpgradeInProgressPanelIsActive = false;
    private bool BuildingListPanelIsActive = false;
    private bool UpgradePanelIsActive = false;
    public GameObject BuildingsScroll;
    public GameObject BuildingsContainer;
    public Text BuildingsContainerNoElementsText;
    public GameObject BuildingsContainerElementPrefab;

    [Header("Debug Options")]
    public bool DoNotLoadSavedData;
    public bool ShowBaseDebugInfo;
    /// <summary>
    /// Thirty lines shown by DebugTextRefresh, which skips entries that are null or only one
    /// character long. ResetBase replaces the array with a fresh empty one.
    /// </summary>
    [HideInInspector] public string[] DebugStrings = new string[30];
    private Text DebugTextComponent;

    /// <summary>
    /// Set after the first processed spectator-mode Update, so BuildingUpdate and
    /// MaxHealthRecalculation run only once in that mode.
    /// </summary>
    private bool BuildingsUpdatedInSpectatorMode = false;
    /// <summary>
    /// When true, produced resources are credited in full. When false, each type is capped at
    /// GetMaximumStorageCapacity.
    /// </summary>
    private bool AutoResourcePickup = false;
    /// <summary>
    /// Slots whose config Tier is above this value are not created.
    /// </summary>
    private int CurrentTier = 1;
    /// <summary>
    /// SlotList index of the slot the player stands near, or -1 for none. Update sets and clears it
    /// from handler proximity.
    /// </summary>
    private int SlotIndexSelectedByPlayer = -1;
    /// <summary>
    /// SlotList index of the slot under construction or upgrade, or -1. Only one such slot is
    /// tracked, so opening panels for any other slot shows the in-progress panel instead.
    /// </summary>
    private int slotBeingBuiltIndex = -1;
    /// <summary>
    /// GrindingUpdate receives this value on every slot-mode frame before the payout block clears
    /// it. It therefore sees true only on the first such frame.
    /// </summary>
    private bool processOfflineResources = true;
    /// <summary>
    /// Seconds between processed Updates in menu mode. The accumulator keeps the remainder, so
    /// after frames of 0.6 s the total of 1.2 s triggers a run and 0.2 s is carried over.
    /// </summary>
    private double MenuModeMaxUpdateTime = 1.0;
    private double MenuModeCurrentDeltaTime = 0.0;

    public bool ProcessOfflineResources
    {
        get { return processOfflineResources; }
    }

    public int SlotBeingBuiltIndex
    {
        get { return slotBeingBuiltIndex; }
        set { slotBeingBuiltIndex = value; }
    }

    /// <summary>
    /// Adds to the running total for the type or creates it. For example, adding 5 and then 7
    /// crystals leaves 12 queued. The TryGetValue result is only used to test whether the key
    /// exists.
    /// </summary>
    public void AddCurrentResourceForProcessing(BuildingResourceType GrindType, int Amount, int SlotId)
    {
        int SpacesLeft = 0;

        if (CurrentResourceProduced.TryGetValue(GrindType, out SpacesLeft))
        {
            CurrentResourceProduced[GrindType] += Amount;
        }
        else
        {
            CurrentResourceProduced.Add(GrindType, Amount);
        }
    }

    /// <summary>
    /// Only crystals are credited; other types and amounts of zero or less are ignored. After a
    /// credit, the crystal label and any open build or upgrade panel are refreshed so affordability
    /// reflects the new balance.
    /// </summary>
    public void AddAmountOfResourceToPlayer(BuildingResourceType GrindType, int Amount)
    {
        if (GrindType == BuildingResourceType.RESOURCE_CRYSTAL)
        {
            if (Amount > 0)
            {
                GameData.Instance.addCrystals(Amount);
                ResourceAmountTextUpdate();
                UpdateBuildingOrUpgradePanels();
            }
        }
    }

    /// <summary>
    /// Re-checks coin and resource affordability on the existing entries without rebuilding the
    /// list. Children that lack a BaseBuildingPanel are skipped.
    /// </summary>
    private void RefreshBuildingsList()
    {
        if (BuildingListPanelIsActive)
        {
            // Go through the children of the BuildingsContainer (Content of scroll)
            foreach (Transform child in BuildingsContainer.transform)
            {
                // Get the BaseBuildingPanel component from child
                BaseBuildingPanel BBPanel = child.gameObject.GetComponent<BaseBuildingPanel>();

                if (BBPanel != null)
                {
                    BBPanel.RefreshCoinAndResourceBuildingAvailability();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the build list for the selected slot. The flag is cleared first and set again only
    /// if at least one entry is created. If another slot is under construction, the in-progress
    /// panel is shown instead, because only one build is tracked at a time.
    /// </summary>
    private void ShowBuildingsList()
    {
        BuildingListPanelIsActive = false;
        if (SlotIndexSelectedByPlayer == -1)
        {
            return;
        }

        BaseSlotActivityHandler SlotHandler = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
        SlotHandler.SetIsSelected(true);

        if (SlotIndexSelectedByPlayer != SlotBeingBuiltIndex && SlotBeingBuiltIndex != -1)
        {
            ShowUpgradeInProgressPanel();
            return;
        }
        
        BuildingsContainerNoElementsText.gameObject.SetActive(false);
        BuildingsScroll.SetActive(true);

        // Remove Existing
        foreach (Transform child in BuildingsContainer.transform)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old entries stay
            // children of the container until then.
            Destroy(child.gameObject);
        }

        // Default Building Pos
        Vector3 BasePos = BuildingsContainer.transform.position;
        // The first entry sits 2.5 units right of the container and each later one 5 units
        // further, giving x offsets of 2.5, 7.5 and 12.5 for three entries.
        BasePos.x += 2.5f;
        int NumberOfInstances = 0;
        int Padding = 5;
        
        foreach (BuildingConfig CurrentBuilding in BuildingsConfiguration)
        {
            // Configs whose BuildLevels count differs from MaximumBuildLevel are skipped. So are
            // disabled configs and those meant for another slot type.
            if (CurrentBuilding.Enabled == false ||
                CurrentBuilding.MaximumBuildLevel != CurrentBuilding.BuildLevels.Count ||
                CurrentBuilding.SlotType != SlotList[SlotIndexSelectedByPlayer].Type)
            {
                continue;
            }
            
            // A MaximumNumberOfInstances below 1 means no limit. Otherwise the AlreadyBuilt count
            // is compared: a limit of 2 with two already built hides the entry.
            if (CurrentBuilding.MaximumNumberOfInstances >= 1)
            {
                int BuildingsAlreadyBuilt = GetAlreadyBuiltNumber(CurrentBuilding.Type);
                if (BuildingsAlreadyBuilt >= CurrentBuilding.MaximumNumberOfInstances)
                {
                    // Player already built maximum number of buildings
                    continue;
                }
            }

            // Defaults of one hour apply when the config has no BuildTimes entry for level 1. If
            // several level-1 entries exist, the last one wins.
            int BuildTime = 3600;
            TimeUnit BuildTimeTimeUnit = TimeUnit.TIMEUNIT_HOUR;
            int BuildTimeTimeUnitAmount = 1;

            foreach (BuildingTimeConfig CurrentBuildTime in CurrentBuilding.BuildTimes)
            {
                if (CurrentBuildTime.Level == 1)
                {
                    BuildTime = TimeUnitToSeconds(CurrentBuildTime.TimeUnit, CurrentBuildTime.TimeUnitsAmount);
                    BuildTimeTimeUnit = CurrentBuildTime.TimeUnit;
                    BuildTimeTimeUnitAmount = CurrentBuildTime.TimeUnitsAmount;
                }
            }

            // Prices stay 0 when no level-1 price entry exists, and the last matching entry wins.
            int CrystalsPrice = 0;
            int CoinsPrice = 0;

            foreach (BuildingPriceConfig CurrentBuildPrice in CurrentBuilding.BuildPrices)
            {
                if (CurrentBuildPrice.Level == 1)
                {
                    CrystalsPrice = CurrentBuildPrice.CrystalAmount;
                    CoinsPrice = CurrentBuildPrice.CoinAmount;
                }
            }

            GameObject CurrentEntry = Instantiate(BuildingsContainerElementPrefab);
            CurrentEntry.transform.SetParent(BuildingsContainer.transform, false);

            Vector3 NewPos;
            NewPos = BasePos + new Vector3((float)(NumberOfInstances * Padding), 0.0f, 0.0f);
            CurrentEntry.transform.position = NewPos;
            NumberOfInstances = NumberOfInstances + 1;
            BaseBuildingPanel BBPanel = CurrentEntry.GetComponent<BaseBuildingPanel>();
            BBPanel.SetName(CurrentBuilding.Type.ToString());
            // NumberOfInstances has already been incremented, so descriptions are numbered from 1.
            BBPanel.SetDescription("Element " + NumberOfInstances);
            BBPanel.SetBuildTime(BuildTimeTimeUnit, BuildTimeTimeUnitAmount);
            BBPanel.SetCrystalsAmount(CrystalsPrice);
            BBPanel.SetCoinsAmount(CoinsPrice);
            BBPanel.SetBuildingType(CurrentBuilding.Type);
            BBPanel.SetFirstBuild(true);

            // The player-level check targets the level being built, Level + 1, which is 1 for an
            // empty slot. 0 means allowed, a positive value is the player level required, and -1
            // means no matching level row; both branches pass the value to the panel unchanged.
            int BuildingAvailability = CheckBuildingUpgradeByPlayerLevelAvailability(CurrentBuilding, SlotList[SlotIndexSelectedByPlayer].Level + 1);
            if (BuildingAvailability == 0)
            {
                BBPanel.SetBuildingAvailability(0);
            }
            else
            {
                BBPanel.SetBuildingAvailability(BuildingAvailability);
            }

            if (BuildingAvailability == 0)
            {
                // Player Meets Level requirement for this building
                // Check if player has enough Coins or Resources for the upgrade
                bool IsBuildingUpgradeByCoinsAndResourcesAvailable = CheckBuildingUpgradeByCoinsAndResourcesAvailability(CurrentBuilding, SlotList[SlotIndexSelectedByPlayer].Level);
                // The price check receives the current Level rather than Level + 1 and resolves
                // the price row through the handler's FindBuildPriceCfgLevel. If the player cannot
                // afford it, availability is overridden with -1.
                if (IsBuildingUpgradeByCoinsAndResourcesAvailable == false)
                {
                    // Player doesn't meet materials requirement
                    BBPanel.SetBuildingAvailability(-1);
                }
            }
        }

        // With no entries, the "no elements" text is shown and the list flag stays false, so
        // RefreshBuildingsList has nothing to refresh.
        if (NumberOfInstances == 0)
        {
            BuildingsContainerNoElementsText.gameObject.SetActive(true);
        }
        else
        {
            BuildingListPanelIsActive = true;
        }
    }

    /// <summary>
    /// These panels exist only in slot mode. When both flags are set, the build list takes
    /// precedence over the upgrade panel.
    /// </summary>
    private void UpdateBuildingOrUpgradePanels()
    {
        if (ControllerMode != BaseControllerMode.MODE_SLOT)
        {
            return;
        }

        if (BuildingListPanelIsActive)
        {
            RefreshBuildingsList();
        }
        else if (UpgradePanelIsActive)
        {
            RefreshUpgradePanel();
        }
    }

    /// <summary>
    /// Destroys every entry and hides the scroll. Update calls it when selection is lost or the
    /// base is paused, and StartBuilding calls it after a successful start.
    /// </summary>
    private void HideBuildingsList()
    {
        foreach (Transform child in BuildingsContainer.transform)
        {
            Destroy(child.gameObject);
        }

        BuildingsScroll.SetActive(false);
        BuildingListPanelIsActive = false;
    }

    private void ShowUpgradeInProgressPanel()
    {
        UpgradeInProgressPanel.gameObject.SetActive(true);
        UpgradeInProgressPanelIsActive = true;
    }

    private void HideUpgradeInProgressPanel()
    {
        UpgradeInProgressPanel.gameObject.SetActive(false);
        UpgradeInProgressPanelIsActive = false;
    }

    /// <summary>
    /// In slot mode, while the in-progress panel is flagged open, this shows one of two messages.
    /// When paused, the button is disabled with a paused message; otherwise it shows the
    /// hard-currency price and the remaining seconds. Once remaining time rounds to 0 and no pause
    /// is active, only the panel object is hidden.
    /// </summary>
    private void UpdateUpgradeInProgressPanel()
    {
        if (ControllerMode != BaseControllerMode.MODE_SLOT)
        {
            return;
        }

        if (UpgradeInProgressPanelIsActive && slotBeingBuiltIndex > -1)
        {
            BaseSlotActivityHandler SlotHandler = SlotList[slotBeingBuiltIndex].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            if (SlotHandler != null)
            {
                // Rounded to whole seconds for pricing, while the message text shows two decimals.
                int SecondsRemaining = Mathf.RoundToInt(SlotHandler.GetBuildSecondsRemaining());
                
                BaseBuildingCompleteNowPanel BCNowPanel = UpgradeInProgressPanel.gameObject.GetComponent<BaseBuildingCompleteNowPanel>();

                if (SecondsRemaining > 0 || PauseStart != -1)
                {
                    if (PauseStart != -1)
                    {
                        BCNowPanel.SetButtonState(false);
                        BCNowPanel.SetButtonText("N/A");
                        BCNowPanel.SetMainText("Base Building is Paused");
                    }
                    else
                    {
                        BCNowPanel.SetButtonState(true);
                        BCNowPanel.SetButtonText("Complete for " + GetHCAmountFromSeconds(SecondsRemaining) + " HC");
                        BCNowPanel.SetMainText("Building of " + SlotList[slotBeingBuiltIndex].BuildingType + " is in progress for another " + SlotHandler.GetBuildSecondsRemaining().ToString("F2") + " sec.\nDo You want to Complete it and start building in this slot?");
                    }
                }
                else
                {
                    UpgradeInProgressPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Opens the upgrade panel for a selected, built slot that is not currently building; if
    /// another slot is under construction, the in-progress panel is shown instead. Each enabled,
    /// consistent config that matches the slot's building type and allows the next level fills the
    /// panel. The refresh at the end then re-checks affordability.
    /// </summary>
    public void ShowUpgradePanel()
    {
        UpgradePanelIsActive = false;

        if (SlotIndexSelectedByPlayer <= -1)
        {
            return;
        }

        if (SlotList[SlotIndexSelectedByPlayer].Level < 1)
        {
            return;
        }

        if (SlotList[SlotIndexSelectedByPlayer].State == BaseSlotState.STATE_BUILDING)
        {
            return;
        }

        if (SlotIndexSelectedByPlayer != SlotBeingBuiltIndex && SlotBeingBuiltIndex != -1)
        {
            // Only show one panel at a time
            ShowUpgradeInProgressPanel();
            UpgradePanelIsActive = false;
        }
        else if (UpgradeBuildingPanel != null)
        {
            // A slot at level 2 gives NextBuildLevel 3, so a config with MaximumBuildLevel 2 is
            // skipped by the check below.
            Int32 NextBuildLevel = SlotList[SlotIndexSelectedByPlayer].Level + 1;
            BaseSlotActivityHandler BaseSlotHandler = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            BaseSlotHandler.SetIsSelected(true);

            foreach (BuildingConfig CurrentBuilding in BuildingsConfiguration)
            {
                if (CurrentBuilding.Enabled == false ||
                    CurrentBuilding.MaximumBuildLevel != CurrentBuilding.BuildLevels.Count)
                {
                    continue;
                }

                if (CurrentBuilding.MaximumBuildLevel < NextBuildLevel)
                {
                    // Continue Loop - Doesn't meet requirements
                    continue;
                }

                if (CurrentBuilding.Type != SlotList[SlotIndexSelectedByPlayer].BuildingType)
                {
                    // Continue Loop - Doesn't match building that exists in this slot
                    continue;
                }

                UpgradeBuildingPanel.SetActive(true);

                // Find Difference Between Building/Upgrade Times
                int BuildTime = 3600;
                TimeUnit BuildTimeTimeUnit = TimeUnit.TIMEUNIT_HOUR;
                int BuildTimeTimeUnitAmount = 1;

                int FindBuildTimeLevel = 0;
                // Time and price rows are chosen by the handler's config-level lookups for the
                // current level, not by NextBuildLevel directly. When no time level is found, the
                // one-hour default stays.
                BaseSlotHandler.FindBuildTimeCfgLevel(out FindBuildTimeLevel, SlotList[SlotIndexSelectedByPlayer].Level);
                if (FindBuildTimeLevel == -1)
                {
                    BuildTime = 3600;
                    BuildTimeTimeUnit = TimeUnit.TIMEUNIT_HOUR;
                    BuildTimeTimeUnitAmount = 1;
                }

                foreach (BuildingTimeConfig CurrentBuildTime in CurrentBuilding.BuildTimes)
                {
                    if (CurrentBuildTime.Level == FindBuildTimeLevel)
                    {
                        BuildTime = TimeUnitToSeconds(CurrentBuildTime.TimeUnit, CurrentBuildTime.TimeUnitsAmount);
                        BuildTimeTimeUnit = CurrentBuildTime.TimeUnit;
                        BuildTimeTimeUnitAmount = CurrentBuildTime.TimeUnitsAmount;
                    }
                }

                int CrystalsPrice = 0;
                int CoinsPrice = 0;

                int FindBuildPriceLevel = 0;
                BaseSlotHandler.FindBuildPriceCfgLevel(out FindBuildPriceLevel, SlotList[SlotIndexSelectedByPlayer].Level);

                // Find Difference Between Building/Upgrade Prices
                foreach (BuildingPriceConfig CurrentBuildPrice in CurrentBuilding.BuildPrices)
                {
                    if (CurrentBuildPrice.Level == FindBuildPriceLevel)
                    {
                        CrystalsPrice = CurrentBuildPrice.CrystalAmount;
                        CoinsPrice = CurrentBuildPrice.CoinAmount;
                    }
                }

                BaseBuildingPanel BBPanel = UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>();
                BBPanel.SetName(CurrentBuilding.Type.ToString());
                BBPanel.SetDescription("Upgrade From Level " + (NextBuildLevel - 1) + " to " + NextBuildLevel);
                BBPanel.SetBuildTime(BuildTimeTimeUnit, BuildTimeTimeUnitAmount);
                BBPanel.SetCrystalsAmount(CrystalsPrice);
                BBPanel.SetCoinsAmount(CoinsPrice);
                BBPanel.SetBuildingType(CurrentBuilding.Type);
                BBPanel.SetFirstBuild(false);

                // Same rules as the build list: 0 means allowed, a positive value is the player
                // level required, and -1 covers a missing level row or an unaffordable price.
                int BuildingAvailability = CheckBuildingUpgradeByPlayerLevelAvailability(CurrentBuilding, SlotList[SlotIndexSelectedByPlayer].Level + 1);
                if (BuildingAvailability == 0)
                {
                    BBPanel.SetBuildingAvailability(0);
                }
                else
                {
                    BBPanel.SetBuildingAvailability(BuildingAvailability);
                }

                if (BuildingAvailability == 0)
                {
                    // Player Meets Level requirement for this building
                    // Check if player has enough Coins or Resources for the upgrade
                    bool IsBuildingUpgradeByCoinsAndResourcesAvailable = CheckBuildingUpgradeByCoinsAndResourcesAvailability(CurrentBuilding, SlotList[SlotIndexSelectedByPlayer].Level);
                    if (IsBuildingUpgradeByCoinsAndResourcesAvailable == false)
                    {
                        // Player doesn't meet materials requirement
                        BBPanel.SetBuildingAvailability(-1);
                    }
                }

                // Set inside the loop, so it ends up true only if at least one config matched the
                // slot.
                UpgradePanelIsActive = true;
            }
        }
        else
        {
            Debug.LogError("UpgradeBuildingPanel not set in inspector");
            return;
        }

        UpdateBuildingOrUpgradePanels();
    }

    /// <summary>
    /// Re-checks affordability on the already filled upgrade panel without rebuilding it.
    /// </summary>
    private void RefreshUpgradePanel()
    {
        if (UpgradePanelIsActive)
        {
            BaseBuildingPanel BBPanel = UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>();
            if (BBPanel != null)
            {
                BBPanel.RefreshCoinAndResourceBuildingAvailability();
            }
        }
    }

    /// <summary>
    /// Needs a GameObject named DEBUGTXT in the scene, because GameObject.Find returns null
    /// otherwise and GetComponent on null throws. Then registers the console commands, fills the
    /// default capacities and sets label visibility by mode.
    /// </summary>
    private void Start()
    {
        DebugTextComponent = GameObject.Find("DEBUGTXT").GetComponent<Text>();

        ConsoleCommandManager.RegisterConsoleCommand("resetbase", ResetBase, "Reset whole base to start state");
        ConsoleCommandManager.RegisterConsoleCommand("resetbaseslot", ResetSlot, "Reset slot given by [SlotId]");
        ConsoleCommandManager.RegisterConsoleCommand("attackbaseslot", AttackSlot, "Attack slot given by [SlotId] with [Amount] - Works only for player base!");
        ConsoleCommandManager.RegisterConsoleCommand("showbasedebug", ShowBaseDebug, "Show debug information on the slots [true/false]");
        ConsoleCommandManager.RegisterConsoleCommand("resetbasecrystals", ResetCrystals, "Resets number of Crystal Resources");
        ConsoleCommandManager.RegisterConsoleCommand("setbasecrystals", SetCrystals, "Sets number of Crystal Resources");
        ConsoleCommandManager.RegisterConsoleCommand("pausebase", PauseBase, "Pause Building and Grinding");
        ConsoleCommandManager.RegisterConsoleCommand("resumebase", ResumeBase, "Resume Building and Grinding");

        foreach (var CurrentResource in MaximumResourceCapacity)
        {
            DefaultMaximumResourceCapacityDict.Add(CurrentResource.GrindType, CurrentResource.Amount);
        }

        // In slot mode both texts must be assigned, since they are used without null checks. Other
        // modes hide them only when assigned.
        if (ControllerMode == BaseControllerMode.MODE_SLOT)
        {
            ResourceAmountText.gameObject.SetActive(true);
            CoinAmountText.gameObject.SetActive(true);
        }
        else
        {
            if (ResourceAmountText != null)
            {
                ResourceAmountText.gameObject.SetActive(false);
            }

            if (CoinAmountText != null)
            {
                CoinAmountText.gameObject.SetActive(false);
            }
        }

        if (PlayerLevelText != null)
        {
            PlayerLevelText.gameObject.SetActive(true);
        }

        // The resource and coin updates only write in slot mode, and the player level update
        // writes in every mode but menu.
        ResourceAmountTextUpdate();
        CoinAmountTextUpdate();
        PlayerLevelTextUpdate();
    }

    public void ResourceAmountTextUpdate()
    {
        if (ControllerMode == BaseControllerMode.MODE_SLOT)
        {
            ResourceAmountText.text = "Crystals: " + GameData.Instance.getCrystals();
        }
    }

    public void CoinAmountTextUpdate()
    {
        if (ControllerMode == BaseControllerMode.MODE_SLOT)
        {
            CoinAmountText.text = "Coins: " + GameData.Instance.getCoins();
        }
    }

    /// <summary>
    /// PlayerLevelText is used without a null check in slot and spectator modes. Spectator mode
    /// appends a marker to the label.
    /// </summary>
    private void PlayerLevelTextUpdate()
    {
        if (ControllerMode != BaseControllerMode.MODE_MENU)
        {
            PlayerLevelText.text = "Player Level: " + GameData.Instance.getPlayerLevel();
            if (ControllerMode == BaseControllerMode.MODE_SPECTATOR)
            {
                PlayerLevelText.text += " [SPECTATOR MODE IS ON]";
            }
        }
    }

    /// <summary>
    /// Applies a fixed 100 damage to the selected slot, if there is one.
    /// </summary>
    public void AttackBuilding()
    {
        if (SlotIndexSelectedByPlayer > -1)
        {
            AttackBuildingIdWithDamageAmount(SlotIndexSelectedByPlayer, 100);
        }
    }

    /// <summary>
    /// SlotId is a SlotList index. Only slot mode and only defense slots take damage; other slot
    /// types ignore the call.
    /// </summary>
    public void AttackBuildingIdWithDamageAmount(int SlotId, int DamageAmount)
    {
        if (this.ControllerMode != BaseControllerMode.MODE_SLOT)
        {
            return;
        }

        if (SlotList[SlotId].Type == BaseSlotType.TYPE_DEFENSE)
        {
            BaseSlotActivityHandler SlotHandler = SlotList[SlotId].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            if (SlotHandler != null)
            {
                SlotHandler.ApplyDamage(DamageAmount);
            }
        }
    }

    /// <summary>
    /// A slot must be selected, because SlotIndexSelectedByPlayer is used as an index without a
    /// check. Only empty (Level 0) slots start a build. On success, the type is recorded in
    /// AlreadyBuilt so instance limits count it, the list closes, and this slot becomes the one
    /// being built.
    /// </summary>
    public void StartBuilding(BaseBuildingType BuildingType)
    {
        if (ControllerMode != BaseControllerMode.MODE_SLOT)
        {
            return;
        }

        // Is slot empty?
        if (SlotList[SlotIndexSelectedByPlayer].Level == 0)
        {
            BaseSlotActivityHandler SlotHandler = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            if (SlotHandler.StartBuilding(BuildingType) == true)
            {
                AlreadyBuilt.Add(BuildingType);
                HideBuildingsList();
                slotBeingBuiltIndex = SlotIndexSelectedByPlayer;
            }
        }
    }

    /// <summary>
    /// Acts only when the selected slot is the one under construction. slotBeingBuiltIndex is not
    /// reset here.
    /// </summary>
    public void CancelBuilding()
    {
        if (this.ControllerMode != BaseControllerMode.MODE_SLOT)
        {
            return;
        }

        if (SlotIndexSelectedByPlayer > -1 && slotBeingBuiltIndex == SlotIndexSelectedByPlayer)
        {
            BaseSlotActivityHandler SlotHandler = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            SlotHandler.CancelBuilding();
        }
    }

    /// <summary>
    /// An upgrade starts only when no slot is under construction. The handler is called with
    /// BUILDING_NONE instead of a type; on success the upgrade panel closes and this slot becomes
    /// the one being built.
    /// </summary>
    public void UpgradeBuilding()
    {
        if (ControllerMode != BaseControllerMode.MODE_SLOT)
        {
            return;
        }

        if (SlotIndexSelectedByPlayer > -1 && SlotList[SlotIndexSelectedByPlayer].Level >= 1)
        {
            BaseSlotActivityHandler SlotHandler = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();

            if (slotBeingBuiltIndex == -1)
            {
                if (SlotHandler.StartBuilding(BaseBuildingType.BUILDING_NONE))
                {
                    slotBeingBuiltIndex = SlotIndexSelectedByPlayer;

                    UpgradeBuildingPanel.SetActive(false);
                    UpgradePanelIsActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Completes whichever slot is being built, not necessarily the selected one. With
    /// ItWasOtherBuilding, the selected slot's own panel reopens afterwards: the build list for an
    /// empty slot, otherwise the upgrade panel, because the in-progress panel had blocked them.
    /// </summary>
    public void CompleteBuildingNow(bool ItWasOtherBuilding = false)
    {
        if (ControllerMode != BaseControllerMode.MODE_SLOT)
        {
            return;
        }

        CompleteBuilding();

        if (ItWasOtherBuilding)
        {
            if (SlotList[SlotIndexSelectedByPlayer].Level == 0)
            {
                ShowBuildingsList();
            }
            else
            {
                ShowUpgradePanel();
            }
        }
    }

    /// <summary>
    /// Does nothing when no slot is being built. Forced is passed straight to the handler.
    /// </summary>
    public void CompleteBuilding(bool Forced = true)
    {
        if (SlotBeingBuiltIndex > -1)
        {
            BaseSlotActivityHandler SlotHandler = SlotList[SlotBeingBuiltIndex].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            SlotHandler.CompleteBuilding(Forced);
        }
    }

    /// <summary>
    /// Call order matters. Slots are built from config, then LoadBaseData overwrites them by Id
    /// from saved data, and only then are prefabs spawned. That way the saved Type, State and Level
    /// decide the prefab and the build tracking.
    /// </summary>
    public void ActivateBaseSlots()
    {
        SlotList.Clear();

        for (int i = 0; i < SlotsConfiguration.Length; i++)
        {
            SlotConfig CurrentSlot = SlotsConfiguration[i];
            if (CurrentSlot.Enabled == false || CurrentSlot.Tier > CurrentTier)
            {
                continue;
            }

            BaseSlot Slot = new BaseSlot();

            Slot.Id = i;
            Slot.Tier = CurrentSlot.Tier;

            // A Tier of 0 passes the Tier filter above, so it is corrected here.
            if (Slot.Tier == 0)
            {
                Debug.LogError("BaseSlot " + i + " Tier can't be 0 - Changed to 1");
                Slot.Tier = 1;
            }

            Slot.Name = "Slot" + i;
            Slot.Type = CurrentSlot.Type;
            Slot.Level = 0;
            // Vector3 equality in Unity is approximate, so a value within a tiny distance of the
            // sentinel also counts as "absolute position unused".
            if (CurrentSlot.AbsolutePosition == new Vector3(-1000.0f, -1000.0f, -1000.0f))
            {
                Slot.Position = BaseCenter + CurrentSlot.BaseCenterOffset + CurrentSlot.PositionOffset;
            }
            else
            {
                Slot.Position = CurrentSlot.AbsolutePosition;
            }
            Slot.Rotation = CurrentSlot.Rotation;
            SlotList.Add(Slot);
        }

        LoadBaseData();

        foreach (BaseSlot CurrentSlot in SlotList)
        {
            if (CurrentSlot.Type == BaseSlotType.TYPE_BUILDER)
            {
                CurrentSlot.Object = Instantiate(StandardSlotPrefab) as GameObject;
            }
            else
            {
                CurrentSlot.Object = Instantiate(DefenceSlotPrefab) as GameObject;
            }

            CurrentSlot.Object.transform.position = CurrentSlot.Position;
            CurrentSlot.Object.transform.rotation = Quaternion.Euler(CurrentSlot.Rotation);

            // Children named "Debugs" have their world rotation reset, so debug content stays
            // unrotated whatever the slot's Rotation is.
            foreach (Transform child in CurrentSlot.Object.transform)
            {
                if (child.gameObject.name.Equals("Debugs"))
                {
                    child.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                }
            }

            // Set Base as Parent for all Slots
            CurrentSlot.Object.transform.SetParent(this.gameObject.transform, true);

            BaseSlotActivityHandler SlotHandler = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();

            // IndexOf compares references, so this gives the slot's own list position. Update
            // later copies it into SlotIndexSelectedByPlayer when the player comes near.
            SlotHandler.Id = SlotList.IndexOf(CurrentSlot);

            // If more than one loaded slot is in STATE_BUILDING, the last one in list order
            // becomes SlotBeingBuiltIndex.
            if (CurrentSlot.State == BaseSlotState.STATE_BUILDING)
            {
                // The handler's Id is the slot's position in SlotList, since slot Ids can differ
                // from list positions.
                SlotBeingBuiltIndex = SlotHandler.Id;
            }

            // Menu mode hides the handler's mesh while still activating and updating it.
            if (ControllerMode == BaseControllerMode.MODE_MENU)
            {
                MeshRenderer ChildRenderer = SlotHandler.gameObject.GetComponent<MeshRenderer>();
                if (ChildRenderer != null)
                {
                    ChildRenderer.enabled = false;
                }
            }

            // Activate runs only after position, parent and Id have been set.
            SlotHandler.Activate();
        }
    }

    /// <summary>
    /// Spectator mode never writes. The saved slot list is cleared and rebuilt from SlotList, the
    /// pause timestamps are copied, and then GameData persists everything.
    /// </summary>
    public void SaveBaseData()
    {
        if (ControllerMode == BaseControllerMode.MODE_SPECTATOR)
        {
            return;
        }

        GameData.Instance.GetBaseBuilderData().Slots.Clear();

        foreach (BaseSlot CurrentSlot in SlotList)
        {
            BaseBuilderSlotData TempSlotAddedToSave = new BaseBuilderSlotData();

            TempSlotAddedToSave.Id = CurrentSlot.Id;
            TempSlotAddedToSave.Tier = CurrentSlot.Tier;
            TempSlotAddedToSave.Level = CurrentSlot.Level;
            TempSlotAddedToSave.Type = CurrentSlot.Type;
            TempSlotAddedToSave.BuildingType = CurrentSlot.BuildingType;
            TempSlotAddedToSave.State = CurrentSlot.State;
            TempSlotAddedToSave.LastState = CurrentSlot.LastState;
            TempSlotAddedToSave.BuildTimeEnd = CurrentSlot.BuildTimeEnd;
            TempSlotAddedToSave.LastBuildTimeEnd = CurrentSlot.LastBuildTimeEnd;
            TempSlotAddedToSave.GrindTimeStart = CurrentSlot.GrindTimeStart;
            TempSlotAddedToSave.IsGrinding = CurrentSlot.IsGrinding;
            TempSlotAddedToSave.GrindTimeEnd = CurrentSlot.GrindTimeEnd;
            TempSlotAddedToSave.GrindPauseTotal = CurrentSlot.GrindPauseTotal;
            TempSlotAddedToSave.GrindStartOverride = CurrentSlot.GrindStartOverride;
            TempSlotAddedToSave.GrindEndOverride = CurrentSlot.GrindEndOverride;
            TempSlotAddedToSave.CurrentHealth = CurrentSlot.CurrentHealth;
            GameData.Instance.GetBaseBuilderData().Slots.Add(TempSlotAddedToSave);
        }

        GameData.Instance.GetBaseBuilderData().PauseStart = PauseStart;
        GameData.Instance.GetBaseBuilderData().PauseEnd = PauseEnd;

        GameData.Instance.savePlayerData();
    }

    /// <summary>
    /// Matches saved data to a slot by Id, which is the config index. Built, non-destroyed
    /// buildings are added to AlreadyBuilt, so loading is what restores instance counts. MaxLevel
    /// comes from the first enabled config of the same building type.
    /// </summary>
    private void OverwriteSlotData(BaseBuilderSlotData SavedSlot)
    {
        foreach (BaseSlot CurrentSlot in SlotList)
        {
            if (CurrentSlot.Id == SavedSlot.Id)
            {
                CurrentSlot.Tier = SavedSlot.Tier;
                CurrentSlot.BuildingType = SavedSlot.BuildingType;
                CurrentSlot.State = SavedSlot.State;
                CurrentSlot.LastState = SavedSlot.LastState;
                CurrentSlot.Type = SavedSlot.Type;
                CurrentSlot.Level = SavedSlot.Level;
                CurrentSlot.BuildTimeEnd = SavedSlot.BuildTimeEnd;
                CurrentSlot.LastBuildTimeEnd = SavedSlot.LastBuildTimeEnd;
                CurrentSlot.GrindTimeStart = SavedSlot.GrindTimeStart;
                CurrentSlot.IsGrinding = SavedSlot.IsGrinding;
                CurrentSlot.GrindTimeEnd = SavedSlot.GrindTimeEnd;
                CurrentSlot.GrindPauseTotal = SavedSlot.GrindPauseTotal;
                CurrentSlot.GrindStartOverride = SavedSlot.GrindStartOverride;
                CurrentSlot.GrindEndOverride = SavedSlot.GrindEndOverride;
                CurrentSlot.CurrentHealth = SavedSlot.CurrentHealth;

                // Mark as already built
                if (CurrentSlot.BuildingType != BaseBuildingType.BUILDING_NONE && CurrentSlot.State != BaseSlotState.STATE_DESTROYED)
                {
                    AlreadyBuilt.Add(CurrentSlot.BuildingType);
                }

                // Slots with Level 0 keep MaxLevel at -1.
                if (CurrentSlot.Level >= 1)
                {
                    foreach (BuildingConfig CurrentBuilding in BuildingsConfiguration)
                    {
                        if (CurrentBuilding.Enabled == false)
                        {
                            continue;
                        }

                        // Find Building
                        if (CurrentSlot.BuildingType == CurrentBuilding.Type)
                        {
                            // Set Max Build Level for this Building
                            CurrentSlot.MaxLevel = CurrentBuilding.MaximumBuildLevel;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With DoNotLoadSavedData, the fresh config state is saved over the stored data and nothing is
    /// read. Otherwise saved slots overwrite their matching entries, and the pause timestamps are
    /// always taken from the saved data.
    /// </summary>
    private void LoadBaseData()
    {
        if (DoNotLoadSavedData)
        {
            SaveBaseData();
            return;
        }

        // Load Base Data
        if (GameData.Instance.GetBaseBuilderData().Slots.Count > 0)
        {
            foreach (BaseBuilderSlotData CurrentSlot in GameData.Instance.GetBaseBuilderData().Slots)
            {
                OverwriteSlotData(CurrentSlot);
            }
        }

        PauseStart = GameData.Instance.GetBaseBuilderData().PauseStart;
        PauseEnd = GameData.Instance.GetBaseBuilderData().PauseEnd;
    }

    /// <summary>
    /// Rebuilds the debug text from non-trivial DebugStrings. In menu mode it also shows build
    /// progress and offline crystals capped by storage; for example, 950 ground with a capacity of
    /// 700 shows [700 / 700].
    /// </summary>
    void DebugTextRefresh()
    {
        if (ShowBaseDebugInfo && DebugTextComponent != null)
        {
            DebugTextComponent.text = string.Empty;

            for (int i = 0; i < DebugStrings.Length; i++)
            {
                if (DebugStrings[i] != null)
                {
                    if (DebugStrings[i].Length > 1)
                    {
                        DebugTextComponent.text += DebugStrings[i] + "\n";
                    }
                }
            }

            if (ControllerMode == BaseControllerMode.MODE_MENU)
            {
                BuildingBeingBuilt BBBuilt = GetBuildingBeingBuilt();
                if (BBBuilt.BuildingType != BaseBuildingType.BUILDING_NONE)
                {
                    DebugTextComponent.text += BBBuilt.BuildingType.ToString() + ", Being Upgraded From Level " + BBBuilt.Level + " to " + (BBBuilt.Level + 1) + ", Time Left: " + BBBuilt.TimeLeft.ToString("F2");
                }

                int MaximumStorageCapacity = GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL);
                DebugTextComponent.text += "\n" + BuildingResourceType.RESOURCE_CRYSTAL.ToString() + " [" + Mathf.Min(GetGrindedOffline(BuildingResourceType.RESOURCE_CRYSTAL), MaximumStorageCapacity) + " / " + MaximumStorageCapacity + "]";
            }
        }
    }
    
    /// <summary>
    /// Step order per processed frame: menu throttle, proximity selection, post-pause catch-up,
    /// per-slot updates, one-time resource payout, selection and pause cleanup, button states, then
    /// the in-progress panel and debug text.
    /// </summary>
    void Update()
    {
        if (SlotList.Count == 0)
        {
            return;
        }

        if (ControllerMode == BaseControllerMode.MODE_MENU)
        {
            MenuModeCurrentDeltaTime += Time.deltaTime;

            if (MenuModeCurrentDeltaTime >= MenuModeMaxUpdateTime)
            {
                MenuModeCurrentDeltaTime = MenuModeCurrentDeltaTime - MenuModeMaxUpdateTime;
            }
            else
            {
                // Do not call Updates
                return;
            }
        }

        bool PlayerInProximityOfSlot = false;

        if (ControllerMode == BaseControllerMode.MODE_SLOT)
        {
            // The first slot in list order with the player in range becomes selected. If none is
            // in range, PlayerInProximityOfSlot stays false and the selection is cleared further
            // down.
            foreach (BaseSlot CurrentSlot in SlotList)
            {
                BaseSlotActivityHandler SlotHandler = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();

                if (SlotHandler.IsPlayerInProximityRange)
                {
                    if (SlotIndexSelectedByPlayer == SlotHandler.Id)
                    {
                        PlayerInProximityOfSlot = true;
                        break;
                    }
                    else
                    {
                        PlayerInProximityOfSlot = true;
                        SlotIndexSelectedByPlayer = SlotHandler.Id;
                        break;
                    }
                }
            }
        }

        if (ControllerMode != BaseControllerMode.MODE_SPECTATOR)
        {
            bool HasPauseEndReached = false;

            foreach (BaseSlot CurrentSlot in SlotList)
            {
                BaseSlotActivityHandler SlotHandler = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();

                // Runs only in slot mode once both PauseStart and PauseEnd are set, as after
                // pausebase followed by resumebase. Each activated handler catches up on the
                // pause, then both timestamps are cleared and saved, so the catch-up happens once.
                if (SlotHandler.IsActivated && ControllerMode == BaseControllerMode.MODE_SLOT && PauseStart != -1 && PauseEnd != -1)
                {
                    HasPauseEndReached = true;
                    SlotHandler.PostPauseUpdate();
                }
            }

            if (HasPauseEndReached)
            {
                PauseStart = -1;
                PauseEnd = -1;
                SaveBaseData();
            }
        }

        foreach (BaseSlot CurrentSlot in SlotList)
        {
            BaseSlotActivityHandler SlotHandler = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();

            if (SlotHandler.IsActivated == true)
            {
                // Spectator mode runs BuildingUpdate only until the first-pass flag is set; the
                // other modes run it on every processed frame.
                if (ControllerMode == BaseControllerMode.MODE_SPECTATOR && BuildingsUpdatedInSpectatorMode == false
                    ||
                    ControllerMode != BaseControllerMode.MODE_SPECTATOR)
                {
                    SlotHandler.BuildingUpdate();
                }

                // Menu mode uses the simple grinding update and slot mode the full one; spectator
                // mode runs neither.
                if (ControllerMode == BaseControllerMode.MODE_MENU)
                {
                    SlotHandler.SimpleGrindingUpdate();
                }

                if (ControllerMode == BaseControllerMode.MODE_SLOT)
                {
                    SlotHandler.GrindingUpdate(processOfflineResources);
                }

                if (ControllerMode == BaseControllerMode.MODE_SPECTATOR && BuildingsUpdatedInSpectatorMode == false
                    ||
                    ControllerMode == BaseControllerMode.MODE_SLOT)
                {
                    SlotHandler.MaxHealthRecalculation();
                }
                
            }
        }

        if (ControllerMode == BaseControllerMode.MODE_SPECTATOR)
        {
            if (BuildingsUpdatedInSpectatorMode == false)
            {
                BuildingsUpdatedInSpectatorMode = true;
            }
        }

        // Each positive amount is capped by storage unless auto pickup is on. For example, 900
        // queued with a capacity of 700 credits 700, and Clear discards the rest. The flag turns
        // false even when nothing was queued.
        if (ControllerMode == BaseControllerMode.MODE_SLOT && processOfflineResources == true)
        {
            if (CurrentResourceProduced.Count > 0)
            {
                foreach (KeyValuePair<BuildingResourceType, int> BuildingResourceAmountPair in CurrentResourceProduced)
                {
                    BuildingResourceType GrindType = BuildingResourceAmountPair.Key;
                    int Amount = BuildingResourceAmountPair.Value;

                    if (Amount > 0)
                    {

                        if (AutoResourcePickup)
                        {
                            AddAmountOfResourceToPlayer(GrindType, Amount);
                        }
                        else
                        {
                            int MaximumStorageCapacity = GetMaximumStorageCapacity(GrindType);
                            AddAmountOfResourceToPlayer(GrindType, Mathf.Min(Amount, MaximumStorageCapacity));
                        }
                    }
                }

                CurrentResourceProduced.Clear();
            }

            processOfflineResources = false;
        }

        // Leaving proximity deselects the slot and closes the build list and the in-progress
        // panel. The upgrade panel closes in the no-selection branch below.
        if (SlotIndexSelectedByPlayer != -1 && PlayerInProximityOfSlot == false)
        {
            SlotIndexSelectedByPlayer = -1;
            HideBuildingsList();
            HideUpgradeInProgressPanel();
        }

        // While PauseStart is set, the list and the in-progress panel are closed on every
        // processed frame.
        if (PauseStart != -1)
        {
            HideBuildingsList();
            HideUpgradeInProgressPanel();
        }

        if (SlotIndexSelectedByPlayer > -1)
        {
            // All four buttons are switched off and then re-enabled by state: Build for an empty
            // slot that is not building, Upgrade for a built slot below MaxLevel, and Complete Now
            // plus Cancel while building. None of them show while paused.
            BaseCanvasSetActive(true);

            ButtonSetActive(BButton, false);
            ButtonSetActive(UButton, false);
            ButtonSetActive(CButton, false);
            ButtonSetActive(CNButton, false);
            
            if (SlotList[SlotIndexSelectedByPlayer].Level == 0 && SlotList[SlotIndexSelectedByPlayer].State != BaseSlotState.STATE_BUILDING && PauseStart == -1)
            {
                ButtonSetActive(BButton, true);
            }

            if (SlotList[SlotIndexSelectedByPlayer].Level >= 1 && SlotList[SlotIndexSelectedByPlayer].Level < SlotList[SlotIndexSelectedByPlayer].MaxLevel && PauseStart == -1 && SlotList[SlotIndexSelectedByPlayer].State != BaseSlotState.STATE_BUILDING)
            {
                ButtonSetActive(UButton, true);
            }

            if (SlotList[SlotIndexSelectedByPlayer].State == BaseSlotState.STATE_BUILDING && PauseStart == -1)
            {
                ButtonSetActive(CNButton, true);
                ButtonSetActive(CButton, true);

                if (CNButton != null)
                {
                    // The label is the button's first child. Its price comes from
                    // GetHCAmountFromSeconds on the rounded remaining seconds.
                    Text CNText = CNButton.transform.GetChild(0).GetComponent<Text>();
                    if (CNText != null)
                    {
                        BaseSlotActivityHandler SlotHandler = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
                        if (SlotHandler != null)
                        {
                            int SecondsRemaining = Mathf.RoundToInt(SlotHandler.GetBuildSecondsRemaining());
                            CNText.text = "Complete for " + GetHCAmountFromSeconds(SecondsRemaining) + " HC";
                        }
                        else
                        {
                            CNText.text = "Complete Now ";
                        }
                    }
                }
            }
        }
        else
        {
            BaseCanvasSetActive(false);

            if (UpgradeBuildingPanel != null)
            {
                UpgradeBuildingPanel.SetActive(false);
            }
        }

        // Runs on every processed frame whatever the selection state; both methods return early
        // when their panels or debug output are off.
        UpdateUpgradeInProgressPanel();
        DebugTextRefresh();
    }

    /// <summary>
    /// Returns 0 when the player may build LevelToCheck and the required player level when the
    /// player is too low. Returns -1 when the config is disabled, inconsistent or has no row for
    /// that level. A MinimumPlayerLevel of 0 means no requirement; a requirement of 5 at player
    /// level 3 returns 5.
    /// </summary>
    public int CheckBuildingUpgradeByPlayerLevelAvailability(BuildingConfig BuildingCfg, int LevelToCheck)
    {
        if (BuildingCfg.Enabled && BuildingCfg.MaximumBuildLevel == BuildingCfg.BuildLevels.Count)
        {
            foreach (BuildingLevelConfig CurrentBuildingLevel in BuildingCfg.BuildLevels)
            {
                if (CurrentBuildingLevel.Level == LevelToCheck)
                {
                    if (CurrentBuildingLevel.MinimumPlayerLevel == 0 || CurrentBuildingLevel.MinimumPlayerLevel <= GameData.Instance.getPlayerLevel())
                    {
                        return 0;
                    }
                    else
                    {
                        return CurrentBuildingLevel.MinimumPlayerLevel;
                    }
                }
            }

            return -1;
        }

        return -1;
    }

    /// <summary>
    /// Needs a selected slot, because the handler used for the price lookup comes from
    /// SlotIndexSelectedByPlayer. The first price row at the level found decides, and the result is
    /// true only if both coins and crystals suffice: 100 coins and 20 crystals against a price of
    /// 100 and 25 gives false. Disabled configs, empty price lists, a missing handler and no
    /// matching row all give false.
    /// </summary>
    public bool CheckBuildingUpgradeByCoinsAndResourcesAvailability(BuildingConfig BuildingCfg, int LevelToCheck)
    {
        Int32 PlayerCrystals = GameData.Instance.getCrystals();
        Int32 PlayerCoins = GameData.Instance.getCoins();

        if (BuildingCfg.Enabled && BuildingCfg.BuildPrices.Count > 0)
        {

            BaseSlotActivityHandler BaseSlotHandler = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            if (BaseSlotHandler == null)
            {
                return false;
            }

            int FindBuildPriceLevel = 0;
            BaseSlotHandler.FindBuildPriceCfgLevel(out FindBuildPriceLevel, LevelToCheck);

            // Find Difference Between Building/Upgrade Prices
            foreach (BuildingPriceConfig CurrentBuildPrice in BuildingCfg.BuildPrices)
            {
                if (CurrentBuildPrice.Level == FindBuildPriceLevel)
                {
                    if (PlayerCoins >= CurrentBuildPrice.CoinAmount && PlayerCrystals >= CurrentBuildPrice.CrystalAmount)
                    {
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Counts duplicates, since AlreadyBuilt holds one entry per placed building.
    /// </summary>
    public int GetAlreadyBuiltNumber(BaseBuildingType TypeToCount)
    {
        int NumberOfBuildingsFound = 0;
        foreach (BaseBuildingType CurrentBuilding in AlreadyBuilt)
        {
            if (CurrentBuilding == TypeToCount)
            {
                NumberOfBuildingsFound++;
            }
        }

        return NumberOfBuildingsFound;
    }

    /// <summary>
    /// Removes only the first matching entry. Returning right after RemoveAt stops the foreach
    /// before its enumerator would see the changed list, which List&lt;T&gt; rejects with an
    /// exception.
    /// </summary>
    public void RemoveFromAlreadyBuilt(BaseBuildingType TypeToRemove)
    {
        int indexer = -1;
        foreach (BaseBuildingType CurrentBuilding in AlreadyBuilt)
        {
            indexer++;
            if (CurrentBuilding == TypeToRemove)
            {
                AlreadyBuilt.RemoveAt(indexer);
                return;
            }
        }
    }

    /// <summary>
    /// Console command that clears build tracking, returns every slot to empty defaults, resets
    /// each handler, empties AlreadyBuilt, saves, and clears the debug lines.
    /// </summary>
    private void ResetBase()
    {
        this.slotBeingBuiltIndex = -1;

        foreach (BaseSlot CurrentSlot in SlotList)
        {
            CurrentSlot.BuildingType = BaseBuildingType.BUILDING_NONE;
            CurrentSlot.State = BaseSlotState.STATE_EMPTY;
            CurrentSlot.LastState = BaseSlotState.STATE_EMPTY;
            CurrentSlot.Level = 0;
            CurrentSlot.MaxLevel = 0;
            CurrentSlot.BuildTimeEnd = -1;
            CurrentSlot.GrindTimeStart = -1;
            CurrentSlot.IsGrinding = false;
            CurrentSlot.GrindTimeEnd = -1;
            CurrentSlot.GrindStartOverride = -1;
            CurrentSlot.GrindEndOverride = -1;
            CurrentSlot.MaxHealth = -1;
            CurrentSlot.CurrentHealth = -1;

            BaseSlotActivityHandler BSActivity = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            BSActivity.Reset();
        }

        AlreadyBuilt.Clear();
        SaveBaseData();
        DebugStrings = new string[30];
    }

    /// <summary>
    /// The argument is taken as the slot's config Id, not its list index, and negative values do
    /// nothing. The matching slot is emptied and its handler reset. Build tracking is cleared if it
    /// was the slot being built, one AlreadyBuilt entry for its old type is removed, and the state
    /// is saved.
    /// </summary>
    private void ResetSlot(string SlotId)
    {
        if (SlotId.Length == 0)
        {
            return;
        }

        int IntVal = ConsoleManager.getIntFromArgs(SlotId);

        BaseBuildingType OldBuildType = BaseBuildingType.BUILDING_NONE;
        BaseSlotState OldBuildState = BaseSlotState.STATE_EMPTY;
        if (IntVal >= 0)
        {
            foreach (BaseSlot CurrentSlot in SlotList)
            {
                if (CurrentSlot.Id == IntVal)
                {
                    OldBuildType = CurrentSlot.BuildingType;
                    OldBuildState = CurrentSlot.State;

                    CurrentSlot.BuildingType = BaseBuildingType.BUILDING_NONE;
                    CurrentSlot.State = BaseSlotState.STATE_EMPTY;
                    CurrentSlot.LastState = BaseSlotState.STATE_EMPTY;
                    CurrentSlot.Level = 0;
                    CurrentSlot.MaxLevel = 0;
                    CurrentSlot.BuildTimeEnd = -1;
                    CurrentSlot.GrindTimeStart = -1;
                    CurrentSlot.IsGrinding = false;
                    CurrentSlot.GrindTimeEnd = -1;
                    CurrentSlot.GrindPauseTotal = 0;
                    CurrentSlot.GrindStartOverride = -1;
                    CurrentSlot.GrindEndOverride = -1;
                    CurrentSlot.MaxHealth = -1;
                    CurrentSlot.CurrentHealth = -1;

                    BaseSlotActivityHandler BSActivity = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
                    BSActivity.Reset();

                    if (slotBeingBuiltIndex == SlotList.IndexOf(CurrentSlot))
                    {
                        slotBeingBuiltIndex = -1;
                    }

                    if (OldBuildType != BaseBuildingType.BUILDING_NONE)
                    {
                        RemoveFromAlreadyBuilt(OldBuildType);
                    }

                    SaveBaseData();
                }
            }
        }
    }

    /// <summary>
    /// Expects exactly two space-separated integers, a list index and then a damage amount, such as
    /// "2 150". Any other input is ignored.
    /// </summary>
    private void AttackSlot(string SlotIdAndAttackAmount)
    {
        string[] values = SlotIdAndAttackAmount.Split(' ');
        int SlotId;
        int DamageAmount;

        if (values.Length == 2)
        {
            if (int.TryParse(values[0], out SlotId))
            {
                if (int.TryParse(values[1], out DamageAmount))
                {
                    AttackBuildingIdWithDamageAmount(SlotId, DamageAmount);
                }
            }
        }
    }

    /// <summary>
    /// The console helper updates ShowBaseDebugInfo through the ref argument, then Refresh is
    /// called on every slot's handler.
    /// </summary>
    private void ShowBaseDebug(string args)
    {
        ConsoleManager.getBoolFromArgs(args, ref ShowBaseDebugInfo);

        foreach (BaseSlot CurrentSlot in SlotList)
        {
            BaseSlotActivityHandler BSActivity = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            BSActivity.Refresh();
        }
    }

    private void ResetCrystals()
    {
        GameData.Instance.resetCrystals();
        ResourceAmountTextUpdate();
        UpdateBuildingOrUpgradePanels();
    }
    
    /// <summary>
    /// Resets and then adds, so the balance becomes exactly the given value; negative values are
    /// ignored.
    /// </summary>
    private void SetCrystals(string Crystals)
    {
        int IntVal = ConsoleManager.getIntFromArgs(Crystals);
        if (IntVal >= 0)
        {
            GameData.Instance.resetCrystals();
            GameData.Instance.addCrystals(IntVal);
            ResourceAmountTextUpdate();
            UpdateBuildingOrUpgradePanels();
        }
    }

    /// <summary>
    /// Records the pause start and saves. While PauseStart is set, Update hides the action buttons
    /// and closes the panels.
    /// </summary>
    private void PauseBase()
    {
        if (ControllerMode == BaseControllerMode.MODE_SLOT)
        {
            PauseStart = Utils.getSystemTimestamp();
            SaveBaseData();
        }
    }

    /// <summary>
    /// Records the pause end and saves. The next slot-mode Update runs PostPauseUpdate on each
    /// activated handler and then clears both timestamps.
    /// </summary>
    private void ResumeBase()
    {
        if (ControllerMode == BaseControllerMode.MODE_SLOT)
        {
            PauseEnd = Utils.getSystemTimestamp();
            SaveBaseData();
        }
    }

    /// <summary>
    /// Piecewise-linear price: 0 seconds costs 0 and 1 to 60 seconds cost 1, after which linear
    /// pieces join near 20 at 3600 seconds and near 260 at 86400 seconds. For example, 120 seconds
    /// gives about 1.32, which rounds to 1; 7200 seconds gives about 30.4, which rounds to 30.
    /// Negative input leaves A at -1.
    /// </summary>
    public Int32 GetHCAmountFromSeconds(Int32 Seconds)
    {
        float A = -1;

        if (Seconds == 0)
        {
            A = 0;
        }
        else if (Seconds > 0 && Seconds <= 60)
        {
            A = 1;
        }
        else if (60 < Seconds && Seconds <= 3600)
        {
            A = 0.0053672316f * (Seconds - 60) + 1;
        }
        else if (3600 < Seconds && Seconds <= 86400)
        {
            A = 0.0028985508f * (Seconds - 3600) + 20;
        }
        else if (86400 < Seconds)
        {
            A = 0.0014274692f * (Seconds - 86400) + 260;
        }

        return Mathf.RoundToInt(A);
    }
    
    /// <summary>
    /// For example, TIMEUNIT_MINUTE with amount 5 gives 300. A unit not covered by the switch gives
    /// 0.
    /// </summary>
    public Int32 TimeUnitToSeconds(TimeUnit TimeUnit, Int32 TimeUnitsAmount)
    {
        int Temp = 0;

        switch (TimeUnit)
        {
            case TimeUnit.TIMEUNIT_SECOND:
                Temp = TimeUnitsAmount;
                break;
            case TimeUnit.TIMEUNIT_MINUTE:
                Temp = 60 * TimeUnitsAmount;
                break;
            case TimeUnit.TIMEUNIT_HOUR:
                Temp = 3600 * TimeUnitsAmount;
                break;
        }

        return Temp;
    }

    /// <summary>
    /// Divides the amount by the period length in seconds: 10 per 2 hours gives 10 / 7200, about
    /// 0.00139 per second. With a unit not covered, Temp stays 0 and the float division yields
    /// infinity or NaN instead of throwing.
    /// </summary>
    public float GrindAmountPerSecond(TimeUnit TimeUnit, Int32 TimeUnitsAmount, float AmountPerTimeUnit)
    {
        int Temp = 0;

        switch (TimeUnit)
        {
            case TimeUnit.TIMEUNIT_SECOND:
                Temp = TimeUnitsAmount;
                break;
            case TimeUnit.TIMEUNIT_MINUTE:
                Temp = 60 * TimeUnitsAmount;
                break;
            case TimeUnit.TIMEUNIT_HOUR:
                Temp = 3600 * TimeUnitsAmount;
                break;
        }

        return AmountPerTimeUnit / Temp;
    }
    
    /// <summary>
    /// Null-safe toggle, so a canvas or button left unassigned is simply skipped.
    /// </summary>
    private void BaseCanvasSetActive(bool Active)
    {
        if (BaseCanvas != null)
        {
            BaseCanvas.gameObject.SetActive(Active);
        }
    }

    private void ButtonSetActive(GameObject Button, bool Active)
    {
        if (Button != null)
        {
            Button.SetActive(Active);
        }
    }
    
    /// <summary>
    /// Returns level -1, BUILDING_NONE and time -1 when nothing is being built. TimeLeft turns
    /// negative once the end timestamp has passed.
    /// </summary>
    public BuildingBeingBuilt GetBuildingBeingBuilt()
    {
        BuildingBeingBuilt ReturnVar;
        ReturnVar.Level = -1;
        ReturnVar.BuildingType = BaseBuildingType.BUILDING_NONE;
        ReturnVar.TimeLeft = -1;

        if (slotBeingBuiltIndex > -1)
        {
            BaseSlot Slot = SlotList[slotBeingBuiltIndex];
            ReturnVar.Level = Slot.Level;
            ReturnVar.BuildingType = Slot.BuildingType;
            ReturnVar.TimeLeft = Slot.BuildTimeEnd - Utils.getSystemTimestamp();
        }

        return ReturnVar;
    }

    /// <summary>
    /// Starts from the configured default, or 100 when none is set, and adds the storage row for
    /// each built, non-destroyed slot's building, level and resource type. For example, a default
    /// of 500 plus one level-2 storage row of 200 gives 700. Configs whose StorageLevels count
    /// differs from MaximumBuildLevel add nothing.
    /// </summary>
    public int GetMaximumStorageCapacity(BuildingResourceType GrindType)
    {
        int MaximumStorageCapacity = 0;

        if (DefaultMaximumResourceCapacityDict.TryGetValue(GrindType, out MaximumStorageCapacity) == false)
        {
            MaximumStorageCapacity = 100;
            Debug.Log("Maximum resource capacity for " + GrindType + " not set in BaseController");
        }

        foreach (BaseSlot CurrentSlot in SlotList)
        {
            if (CurrentSlot.BuildingType == BaseBuildingType.BUILDING_NONE || CurrentSlot.State == BaseSlotState.STATE_DESTROYED)
            {
                continue;
            }

            foreach (BuildingConfig CurrentBuilding in BuildingsConfiguration)
            {
                if (CurrentBuilding.Enabled == false ||
                    CurrentSlot.BuildingType != CurrentBuilding.Type ||
                    CurrentBuilding.MaximumBuildLevel != CurrentBuilding.StorageLevels.Count)
                {
                    continue;
                }

                foreach (BuildingStorageConfig CurrentStorage in CurrentBuilding.StorageLevels)
                {
                    if (CurrentStorage.Level != CurrentSlot.Level ||
                        CurrentStorage.GrindType != GrindType)
                    {
                        continue;
                    }

                    MaximumStorageCapacity += CurrentStorage.GrindStorageCapacity;
                    break;
                }
            }
        }

        return MaximumStorageCapacity;
    }

    /// <summary>
    /// Estimates output ground since each grinding slot's GrindTimeStart, using the slot's building
    /// config and the handler's grind level. Slots that are not grinding, or whose building has no
    /// enabled config, add nothing.
    /// </summary>
    public int GetGrindedOffline(BuildingResourceType GrindType)
    {
        int GrindedInOffline = 0;

        double EndTimestamp = Utils.getSystemTimestamp();

        // Placeholder; it is replaced whenever a matching config is found, and otherwise the slot
        // is skipped.
        BuildingConfig CurrentBuildingCfg = new BuildingConfig();

        foreach (BaseSlot CurrentSlot in SlotList)
        {
            bool IsGrinding = CurrentSlot.IsGrinding;

            if (IsGrinding == false)
            {
                continue;
            }

            bool FoundBuilding = false;

            foreach (BuildingConfig CurrentBuilding in BuildingsConfiguration)
            {
                if (CurrentBuilding.Enabled == false)
                {
                    continue;
                }

                if (CurrentSlot.BuildingType == CurrentBuilding.Type)
                {
                    CurrentBuildingCfg = CurrentBuilding;
                    FoundBuilding = true;
                    break;
                }
            }

            if (FoundBuilding == false)
            {
                continue;
            }

            BaseSlotActivityHandler BaseSlotHandler = CurrentSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();

            // If grinding started at or after the last build end, no level-up falls inside the
            // grind window and a single-rate calculation is used (-1). Otherwise the window is
            // split at LastBuildTimeEnd.
            double BuildingTimestamp = CurrentSlot.LastBuildTimeEnd;
            if (CurrentSlot.GrindTimeStart >= BuildingTimestamp)
            {
                BuildingTimestamp = -1;
            }

            // The level comes from the handler. When a level-up lies inside the window and now has
            // reached GrindTimeEnd, one level is subtracted; a negative result adds nothing.
            int GrindLevel = -100;
            if (GrindLevel == -100)
            {
                GrindLevel = 0;
                BaseSlotHandler.FindGrindCfgLevel(out GrindLevel);

                if (BuildingTimestamp > 0)
                {
                    // If current time has already passed the level up building grind time when we loaded the stuff
                    // we need to subtract 1 level from grind because we have already calculated until building goes level up
                    if (EndTimestamp >= CurrentSlot.GrindTimeEnd)
                    {
                        GrindLevel = GrindLevel - 1;
                    }
                }

                if (GrindLevel >= 0)
                {
                    if (BuildingTimestamp == -1)
                    {
                        foreach (BuildingGrindConfig CurrentGrindCfg in CurrentBuildingCfg.GrindLevels)
                        {
                            if (CurrentGrindCfg.Level == GrindLevel)
                            {
                                int Grinded = 0;
                                int PeriodsCrossed = 0;
                                // Only whole periods count. With start 1000, now 4700 and 100 s of
                                // pause, 3600 s remain; a config of 10 per hour gives 1 period and
                                // 10, and at now 7100 the result is still 10.
                                double TotalGrindTimeSeconds = EndTimestamp - CurrentSlot.GrindTimeStart;
                                if (CurrentSlot.GrindPauseTotal > 0)
                                {
                                    TotalGrindTimeSeconds -= CurrentSlot.GrindPauseTotal;
                                }
                                int TimeUnitToSecondsResult = TimeUnitToSeconds(CurrentGrindCfg.TimeUnit, CurrentGrindCfg.TimeUnitsAmount);
                                double PeriodsCrossedFloat = TotalGrindTimeSeconds / TimeUnitToSecondsResult;
                                PeriodsCrossed = Mathf.FloorToInt((float)PeriodsCrossedFloat);
                                GrindedInOffline += Mathf.FloorToInt(CurrentGrindCfg.AmountPerTime * PeriodsCrossed);
                            }
                        }
                    }
                    else
                    {
                        // Uses a prorated per-second rate with truncation. At 10 per hour, 1800 s
                        // from GrindTimeStart to the build end give 5; at 20 per hour, 3600 s
                        // after the build end give 20, for 25 in total.
                        int FirstPartInt = 0;
                        // Grind from start to building end
                        foreach (BuildingGrindConfig CurrentGrindCfg in CurrentBuildingCfg.GrindLevels)
                        {
                            if (CurrentGrindCfg.Level == GrindLevel)
                            {
                                double TotalGrindTimeSeconds = BuildingTimestamp - CurrentSlot.GrindTimeStart;

                                FirstPartInt = (int)(GrindAmountPerSecond(CurrentGrindCfg.TimeUnit, CurrentGrindCfg.TimeUnitsAmount, CurrentGrindCfg.AmountPerTime) * TotalGrindTimeSeconds);
                            }
                        }

                        int SecondPartInt = 0;
                        // Re-reads the level from the handler, so the one-level reduction applies
                        // only to the first part.
                        BaseSlotHandler.FindGrindCfgLevel(out GrindLevel);
                        // Grind from building end to now
                        foreach (BuildingGrindConfig CurrentGrindCfg in CurrentBuildingCfg.GrindLevels)
                        {
                            if (CurrentGrindCfg.Level == GrindLevel)
                            {
                                double TotalGrindTimeSeconds = EndTimestamp - BuildingTimestamp;

                                SecondPartInt = (int)(GrindAmountPerSecond(CurrentGrindCfg.TimeUnit, CurrentGrindCfg.TimeUnitsAmount, CurrentGrindCfg.AmountPerTime) * TotalGrindTimeSeconds);
                            }
                        }

                        GrindedInOffline += FirstPartInt + SecondPartInt;
                    }
                }
            }
        }

        return GrindedInOffline;
    }
}
