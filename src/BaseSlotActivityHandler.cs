using UnityEngine;
using System.Collections.Generic;

public class BaseSlotActivityHandler : MonoBehaviour {

    [HideInInspector]
    public int Id;
    public GameObject PlayerObject;
    private Material InactiveMaterial;
    public Material ActiveMaterial;


    [Header("Debug Elements")]
    public TextMesh TextId;
    public TextMesh TextTier;
    public TextMesh TextType;
    public TextMesh TextLevel;
    public TextMesh TextState;
    public TextMesh TextInfo;
    public TextMesh TextName;
    public TextMesh TextBuildingTime;

    private GameObject BaseControllerObject;
    private BaseController BaseController;
    [HideInInspector]
    public bool IsPlayerInProximityRange;
    private bool IsSelected;
    public float ProximityValue = 1.0f;
    private Vector3 lastPlayerPosition = new Vector3(-1000, -1000, -1000);

    private bool isActivated = false;
    public bool IsActivated
    {
        get
        {
            return this.isActivated;
        }
    }

    // Building Configuration
    private BuildingConfig BuildingCfg;
    private int CurrentCfgGrindLevelFound = -100;
    private int CurrentCfgHealthLevelFound = -100;

    // Special Variables
    private Material CurrenltyBuildStandardMaterial;
    private double BuildJustHaveCompletedAtTime = -1.0f;
    
    public void Activate()
    {
        this.PlayerObject = GameObject.FindGameObjectWithTag("Player");
        this.BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();

        // Store the current material
        InactiveMaterial = GetComponent<MeshRenderer>().material;
        
        // Read the configuration
        ReadBuildingConfiguration();

        // Activate
        this.isActivated = true;

        SetBuildingPrefab(this.Id, false);
        Refresh();
    }

    public void Reset()
    {
        // Re-read the configuration, this is used when the whole base is reset
        this.CurrentCfgGrindLevelFound = -100;
        this.CurrentCfgHealthLevelFound = -100;
        SetBuildingPrefab(this.Id, true);
        ReadBuildingConfiguration();
        Refresh();
    }

    private void ReadBuildingConfiguration(BaseBuildingType TargetBuildingType = BaseBuildingType.BUILDING_NONE)
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];
        bool ConfigFoundForCurrentBuilding = false;

        foreach (BuildingConfig cfg in this.BaseController.BuildingsConfiguration)
        {
            if (cfg.Enabled)
            {
                // Look the cfg by buildingtype
                if (CurrentSlot.BuildingType == cfg.Type)
                {
                    this.BuildingCfg = cfg;
                    ConfigFoundForCurrentBuilding = true;
                    break;
                }
            }
        }

        if (!ConfigFoundForCurrentBuilding)
        {
            if (TargetBuildingType == BaseBuildingType.BUILDING_NONE) 
            { 
                foreach (BuildingConfig cfg in this.BaseController.BuildingsConfiguration)
                {
                    if (CurrentSlot.Level == 0 && CurrentSlot.Type == cfg.SlotType)
                    {
                        this.BuildingCfg = cfg;
                        return;
                    }
                }
            } else
            {
                // if requiered specified building type but the building type differs from the slot object type, considering this a move target
                foreach (BuildingConfig cfg in this.BaseController.BuildingsConfiguration)
                {
                    if (CurrentSlot.Level == 0 && CurrentSlot.Type == cfg.SlotType && TargetBuildingType == cfg.Type)
                    {
                        this.BuildingCfg = cfg;
                        return;
                    }
                }
            }
        }
    }

    public void Refresh()
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        double SystemTimestamp = -1;

        if (this.BaseController.ShowBaseDebugInfo)
        {
            this.TextId.text = "Id: " + this.Id;

            if (CurrentSlot.State == BaseSlotState.STATE_BUILDING || CurrentSlot.State == BaseSlotState.STATE_COMPLETE || CurrentSlot.State == BaseSlotState.STATE_DESTROYED)
            {
                if (CurrentSlot.State == BaseSlotState.STATE_BUILDING)
                {
                    this.TextId.text += " HP:[" + CurrentSlot.MaxHealth + "/" + CurrentSlot.MaxHealth + "]";
                }
                else
                {
                    this.TextId.text += " HP:[" + CurrentSlot.CurrentHealth + "/" + CurrentSlot.MaxHealth + "]";
                }
            }
            this.TextTier.text = "Tier: " + CurrentSlot.Tier;
            this.TextType.text = "Type: " + CurrentSlot.Type.ToString();
            this.TextLevel.text = "Level: " + CurrentSlot.Level;
            this.TextState.text = "State: " + CurrentSlot.State.ToString();

            if (CurrentSlot.State == BaseSlotState.STATE_BUILDING)
            {
                SystemTimestamp = Utils.getSystemTimestamp();
                double TimeDiff = CurrentSlot.BuildTimeEnd - SystemTimestamp;

                if (this.BaseController.PauseStart != -1)
                {
                    double PauseTime = SystemTimestamp - this.BaseController.PauseStart;
                    TimeDiff += PauseTime;
                }

                this.TextInfo.text = "Time Left: " + TimeDiff.ToString("F2") + " sec";
            } else
            {
                this.TextInfo.text = string.Empty;
            }

            this.TextInfo.text += "Player in Range: " + this.IsPlayerInProximityRange.ToString();
            this.TextName.text = "BuildingType: " + CurrentSlot.BuildingType.ToString();
        }
        else
        {
            this.TextId.text = string.Empty;
            this.TextTier.text = string.Empty;
            this.TextType.text = string.Empty;
            this.TextLevel.text = string.Empty;
            this.TextState.text = string.Empty;
            this.TextInfo.text = string.Empty;
            this.TextName.text = string.Empty;
        }

        if (CurrentSlot.State == BaseSlotState.STATE_BUILDING)
        {
            if (SystemTimestamp < 0)
            {
                SystemTimestamp = Utils.getSystemTimestamp();
            }
            double TimeDiff = CurrentSlot.BuildTimeEnd - SystemTimestamp;

            if (this.BaseController.PauseStart != -1)
            {
                double PauseTime = SystemTimestamp - this.BaseController.PauseStart;
                TimeDiff += PauseTime;
            }

            this.TextBuildingTime.text = "T: " + TimeDiff.ToString("F2") + " sec";
        } else
        {
            this.TextBuildingTime.text = string.Empty;
        }

        SystemTimestamp = -1;
    }

    public float GetBuildSecondsRemaining()
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        if (CurrentSlot.State == BaseSlotState.STATE_BUILDING)
        {
            // Calculate the time left
            double timestamp = Utils.getSystemTimestamp();
            double secsleft = CurrentSlot.BuildTimeEnd - timestamp;
            return (float)secsleft;
        }
        else
        {
            // Not in building state, returning -1
            return -1;
        }
    }


    public void CancelBuilding()
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        // Read the cfg for that slot
        ReadBuildingConfiguration();

        CurrentSlot.State = CurrentSlot.LastState;
        if (CurrentSlot.State == BaseSlotState.STATE_EMPTY)
        {
            this.BaseController.RemoveFromAlreadyBuilt(CurrentSlot.BuildingType);
            CurrentSlot.BuildingType = BaseBuildingType.BUILDING_NONE;
        }
        foreach (BuildingPriceConfig val in this.BuildingCfg.BuildPrices)
        {
            if (CurrentSlot.Level + 1 == val.Level)
            {
                if (val.CoinAmount > 0)
                {
                    GameData.Instance.addCoins(val.CoinAmount);
                    this.BaseController.CoinAmountTextUpdate();
                }
                if (val.CrystalAmount > 0)
                {
                    GameData.Instance.addCrystals(val.CrystalAmount);
                    this.BaseController.ResourceAmountTextUpdate();
                }
            }
        }

        CurrentCfgHealthLevelFound = -100;
        SetBuildingPrefab(this.Id, false);
        this.BaseController.SlotBeingBuiltIndex = -1;
        CurrentSlot.BuildTimeEnd = -1;
        this.TextBuildingTime.gameObject.SetActive(false);
        Refresh();
        this.BaseController.SaveBaseData();
    }


    public void CompleteBuilding(bool Forced = false)
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];
        CurrentSlot.State = BaseSlotState.STATE_COMPLETE;
        this.BaseController.SlotBeingBuiltIndex = -1;
        if (Forced)
        {
            this.BuildJustHaveCompletedAtTime = Utils.getSystemTimestamp();
            CurrentSlot.LastBuildTimeEnd = this.BuildJustHaveCompletedAtTime;
        } else
        {
            this.BuildJustHaveCompletedAtTime = CurrentSlot.BuildTimeEnd;
            CurrentSlot.LastBuildTimeEnd = CurrentSlot.BuildTimeEnd;
        }

        if (CurrentSlot.Level == 0)
        {
            // First time built
            this.BuildJustHaveCompletedAtTime = -1;
            CurrentSlot.LastBuildTimeEnd = -1;
        }
        
        
        CurrentSlot.BuildTimeEnd = -1;
        CurrentSlot.Level += 1;
        CurrentSlot.CurrentHealth = -1;
        this.CurrentCfgGrindLevelFound = -100;
        this.CurrentCfgHealthLevelFound = -100;
        SetBuildingPrefab(this.Id, false);

        // Re-read the configuration
        ReadBuildingConfiguration();
        
        this.TextBuildingTime.gameObject.SetActive(false);
        Refresh();

        // Save
        this.BaseController.SaveBaseData();

    }

    private void SetBuildingPrefab(int Level, bool DeleteOnly = false)
    {
        // Before setting up the new one, we remove the old one if any
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        foreach (Transform child in CurrentSlot.Object.transform)
        {
            if (child.gameObject.tag.Equals("BaseBuilding"))
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        // If Delete only, we do nothing else
        if (DeleteOnly)
        {
            return;
        }

        // Then we proceed to instantiate the new one
        GameObject Target = null;

        if (CurrentSlot.State == BaseSlotState.STATE_BUILDING)
        {
            /* If we are in multisession process the building, 
             * for the rest of the sessions (Only makes sense in MODE_MENU), we are going to set the 
             * BuildingInProgress prefab, else we set the Level + 1
             */
            if (this.BaseController.ControllerMode == BaseControllerMode.MODE_BUILDING)
            {
                if (BuildingCfg.BuildingPrefabs[CurrentSlot.Level] != null)
                {
                    Target = Instantiate(BuildingCfg.BuildingPrefabs[CurrentSlot.Level], CurrentSlot.Object.transform);
                }
            } else
            {
                // As the level is BuildingInProgress, we display level -1, 
                // which has already been defined when the first build has started
                if (CurrentSlot.Level > 0)
                {
                    int TargetLevel = CurrentSlot.Level - 1;
                    if (BuildingCfg.BuildingPrefabs[TargetLevel] != null)
                    {
                        Target = Instantiate(BuildingCfg.BuildingPrefabs[TargetLevel], CurrentSlot.Object.transform);
                    }
                }
            }

            
        } else if (CurrentSlot.State == BaseSlotState.STATE_COMPLETE)
        {
            int TargetLevel = CurrentSlot.Level - 1;
            if (BuildingCfg.BuildingPrefabs[TargetLevel] != null)
            {
                Target = Instantiate(BuildingCfg.BuildingPrefabs[TargetLevel], CurrentSlot.Object.transform);
            }
        } else if (CurrentSlot.State == BaseSlotState.STATE_DESTROYED)
        {
            if (BuildingCfg.BuildingDestroyedPrefab != null)
            {
                Target = Instantiate(BuildingCfg.BuildingDestroyedPrefab, CurrentSlot.Object.transform);
            }
        }

        // Set the new go as a child of this one
        if (Target != null)
        {
            Target.transform.SetParent(CurrentSlot.Object.transform);
            Target.transform.position = CurrentSlot.Object.transform.position;
            Vector3 newPosition = Target.transform.position;
            newPosition.y = 1.0f;
            Target.transform.position = newPosition;
            this.CurrenltyBuildStandardMaterial = Target.GetComponent<MeshRenderer>().material;

            // Set material to In progress if needed
            if (CurrentSlot.State == BaseSlotState.STATE_BUILDING && 
                this.BaseController.ControllerMode == BaseControllerMode.MODE_BUILDING)
            {
                Target.GetComponent<MeshRenderer>().material = this.BuildingCfg.BuildingInProgressMaterial;
            }
        }
    }

    public bool StartBuilding(BaseBuildingType BuildingType = BaseBuildingType.BUILDING_NONE)
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        // Read the cfg for that slot
        ReadBuildingConfiguration(BuildingType);

        // Level constraint
        if (CurrentSlot.Level < this.BuildingCfg.MaximumBuildLevel && CurrentSlot.State != BaseSlotState.STATE_BUILDING)
        {
            // Default building time, 3600 Seconds (1 hour)
            int SecondsForCompletion = 3600;

            // If this building type implies construction time ...
            if (this.BuildingCfg.Enabled && this.BuildingCfg.BuildTimes != null)
            {
                if (this.BuildingCfg.Type == CurrentSlot.BuildingType || this.BuildingCfg.SlotType == CurrentSlot.Type)
                {
                    // How much time does it takes?
                    int CurrentCfgbuildTimeLevelFound = 0;
                    FindBuildTimeCfgLevel(out CurrentCfgbuildTimeLevelFound, CurrentSlot.Level);

                    if (CurrentCfgbuildTimeLevelFound == -1)
                    {
                        // At least we need the Building time needed for the first level of a BuildingType (If 2, it means the first level 1 has not been configured). 
                        // This building is not BuildingTypeNone, so we will set a minimum time here.
                        SecondsForCompletion = 3600;
                    }

                    if (CurrentCfgbuildTimeLevelFound >= 0)
                    {
                        foreach (BuildingTimeConfig val in this.BuildingCfg.BuildTimes)
                        {
                            if (val.Level == CurrentCfgbuildTimeLevelFound)
                            {
                                SecondsForCompletion = this.BaseController.TimeUnitToSeconds(val.TimeUnit, val.TimeUnitsAmount);


                            }
                        }
                    }
                }
            }

            // Set Data
            CurrentSlot.BuildingType = this.BuildingCfg.Type;
            CurrentSlot.MaxLevel = this.BuildingCfg.MaximumBuildLevel;
            // Time
            CurrentSlot.BuildTimeEnd = Utils.getSystemTimestamp() + SecondsForCompletion;
            // State
            CurrentSlot.LastState = CurrentSlot.State;
            CurrentSlot.State = BaseSlotState.STATE_BUILDING;
            CurrentSlot.Name = this.BuildingCfg.Type.ToString();

            this.CurrentCfgHealthLevelFound = -100;

            SetBuildingPrefab(this.Id, false);
            this.BaseController.SaveBaseData();
            SetIsSelected(false);
            return true;
        }
        else
        {
            Debug.Log("Can't build - Maximum level reached (" + CurrentSlot.Level + ")");
        }

        return false;
    }

    public void ApplyDamage(float Damage)
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        if (CurrentSlot.Type == BaseSlotType.TYPE_DEFENSE)
        {
            if (CurrentSlot.State == BaseSlotState.STATE_COMPLETE && CurrentSlot.MaxHealth > 0)
            {
                CurrentSlot.CurrentHealth -= Damage;

                if (CurrentSlot.CurrentHealth <= 0)
                {
                    CurrentSlot.CurrentHealth = 0;
                    CurrentSlot.LastState = CurrentSlot.State;
                    CurrentSlot.State = BaseSlotState.STATE_DESTROYED;
                    // Level 0 for this place
                    CurrentSlot.Level = 0;
                    this.BaseController.RemoveFromAlreadyBuilt(CurrentSlot.BuildingType);
                    SetBuildingPrefab(this.Id, false);
                }

                // Save
                this.BaseController.SaveBaseData();
            }
        }
    }

    public void PostPauseUpdate()
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        double PauseTotaltime = this.BaseController.PauseEnd - this.BaseController.PauseStart;

        if (PauseTotaltime > 0)
        {
            if (CurrentSlot.BuildTimeEnd != -1)
            {
                // Update times for building
                CurrentSlot.BuildTimeEnd = CurrentSlot.BuildTimeEnd + PauseTotaltime;
                Debug.Log("Slot " + Id + " BuildTimeEnd modified with " + PauseTotaltime + " seconds");
            }

            if (CurrentSlot.IsGrinding)
            {
                // Update time for grind
                CurrentSlot.GrindPauseTotal += PauseTotaltime;
                CurrentSlot.GrindTimeEnd = CurrentSlot.GrindTimeEnd + PauseTotaltime;
                Debug.Log("Slot " + Id + " GrindTimeEnd Moved by the " + PauseTotaltime + " seconds. Current PauseTotal = " + CurrentSlot.GrindPauseTotal);
            }

        }

    }

    public void BuildingUpdate()
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        if (CurrentSlot.State == BaseSlotState.STATE_BUILDING && this.BaseController.PauseStart == -1)
        {
            // Compare time
            if (CurrentSlot.BuildTimeEnd > Utils.getSystemTimestamp())
            {
                Refresh();

                if (this.TextBuildingTime != null && 
                    this.BaseController.ControllerMode == BaseControllerMode.MODE_BUILDING)
                {
                    if (!this.TextBuildingTime.gameObject.activeInHierarchy)
                    {
                        this.TextBuildingTime.gameObject.SetActive(true);
                    }
                } else
                {
                    if (this.TextBuildingTime.gameObject.activeInHierarchy)
                    {
                        this.TextBuildingTime.gameObject.SetActive(false);
                    }
                }

            }
            else
            {
                // Build finished
                this.BaseController.CompleteBuilding();
            }
        }
    }

    private void UnitsGrinded(BuildingResourceType GrindType, int Amount, int SlotId)
    {
        Debug.Log("Grinded " + Amount + " of " + GrindType.ToString() + " In Slot ID = " + SlotId);
        if (this.BaseController.ProcessOfflineResources)
        {
            this.BaseController.AddCurrentResourceForProcessing(GrindType, Amount, SlotId);
        } else
        {
            this.BaseController.AddAmountOfResourceToPlayer(GrindType, Amount);
        }
    }

    public void MaxHealthRecalculation()
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        if (CurrentSlot.Type == BaseSlotType.TYPE_DEFENSE)
        {
            if (this.BuildingCfg.Enabled && this.BuildingCfg.HealthLevels != null && this.BuildingCfg.Type == CurrentSlot.BuildingType)
            {

                if (this.CurrentCfgHealthLevelFound == -100)
                {
                    this.CurrentCfgHealthLevelFound = 0;
                    FindMaxHealthCfgLevel(out this.CurrentCfgHealthLevelFound);
                    if (CurrentCfgHealthLevelFound == -1)
                    {
                        // Defaulting
                        CurrentSlot.MaxHealth = 500;

                        if (CurrentSlot.CurrentHealth == -1)
                        {
                            CurrentSlot.CurrentHealth = CurrentSlot.MaxHealth;
                        }
                        Debug.Log("At Least one Health Level must be set for this BuildingType = " + CurrentSlot.BuildingType.ToString() + ", MaxHealth set to 500 ");
                    }
                    else
                    {

                        foreach (BuildingHealthConfig val in this.BuildingCfg.HealthLevels)
                        {
                            if (val.Level == this.CurrentCfgHealthLevelFound)
                            {
                                CurrentSlot.MaxHealth = val.MaxHealth;

                                if (CurrentSlot.CurrentHealth == -1)
                                {
                                    CurrentSlot.CurrentHealth = val.MaxHealth;
                                }
                            }
                        }
                    }
                }
            }
            else
            if (CurrentSlot.BuildingType != BaseBuildingType.BUILDING_NONE)
            {
                if (CurrentSlot.MaxHealth == -1)
                {
                    CurrentSlot.MaxHealth = 500;
                    if (CurrentSlot.CurrentHealth == -1)
                    {
                        CurrentSlot.CurrentHealth = CurrentSlot.MaxHealth;
                    }
                    Debug.Log("Health Levels not enabled for this BuildingType = " + CurrentSlot.BuildingType.ToString() + ", MaxHealth set to 500 ");
                }
            }

            Refresh();

        }
        else
        {
            CurrentSlot.MaxHealth = -1;
            CurrentSlot.CurrentHealth = -1;
        }

    }

    public void SimpleGrindingUpdate()
    {
        // ONLY WORKS FOR THE BUILDING CONTROLLER IN MODE MENU
        if (this.BaseController.ControllerMode == BaseControllerMode.MODE_MENU)
        {
            BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];
            if (this.BuildingCfg.Enabled && this.BuildingCfg.GrindLevels != null && this.BuildingCfg.Type == CurrentSlot.BuildingType)
            {
                if (BuildingCfg.GrindType != BuildingResourceType.GRIND_NONE)
                {
                    if (this.BaseController.PauseStart == -1)
                    {

                        double SystemTimestamp = Utils.getSystemTimestamp();


                        if (CurrentCfgGrindLevelFound == -100)
                        {
                            CurrentCfgGrindLevelFound = 0;
                            FindGrindCfgLevel(out CurrentCfgGrindLevelFound);

                            if (CurrentSlot.LastBuildTimeEnd > 0 && SystemTimestamp >= CurrentSlot.GrindTimeEnd)
                            {
                                CurrentCfgGrindLevelFound -= 1;
                            }

                            if (CurrentCfgGrindLevelFound <= -1)
                            {
                                return;
                            }
                        }

                        foreach (BuildingGrindConfig val in this.BuildingCfg.GrindLevels)
                        {
                            if (val.Level == CurrentCfgGrindLevelFound)
                            {
                                if (!CurrentSlot.IsGrinding && CurrentSlot.Level >= 1 && CurrentSlot.LastBuildTimeEnd == -1)
                                {
                                    CurrentSlot.IsGrinding = true;
                                    CurrentSlot.GrindTimeStart = SystemTimestamp;
                                    if (CurrentSlot.GrindStartOverride != -1)
                                    {
                                        CurrentSlot.GrindTimeStart = CurrentSlot.GrindStartOverride;
                                        CurrentSlot.GrindStartOverride = -1;
                                    }
                                    CurrentSlot.GrindTimeEnd = CurrentSlot.GrindTimeStart +
                                        this.BaseController.TimeUnitToSeconds(val.TimeUnit, val.TimeUnitsAmount);
                                    if (CurrentSlot.GrindEndOverride != -1)
                                    {
                                        CurrentSlot.GrindTimeEnd = CurrentSlot.GrindEndOverride;
                                        CurrentSlot.GrindEndOverride = -1;
                                    }
                                    this.BaseController.SaveBaseData();
                                }
                            }
                        }

                    }
                }
            }
        }
    }

    public void GrindingUpdate(bool ProcessOfflineResources = false)
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];
        if (this.BuildingCfg.Enabled && this.BuildingCfg.GrindLevels != null && this.BuildingCfg.Type == CurrentSlot.BuildingType)
        {
            if (BuildingCfg.GrindType != BuildingResourceType.GRIND_NONE)
            {
                /* Every time I need to check that is not PAUSED */
                if (this.BaseController.PauseStart == -1)
                {

                    this.BuildJustHaveCompletedAtTime = CurrentSlot.LastBuildTimeEnd;

                    // This is mandatory to check when reading cfg from file, and the pause TIME IS CHECKED
                    if (CurrentSlot.GrindTimeStart >= this.BuildJustHaveCompletedAtTime)
                    {
                        this.BuildJustHaveCompletedAtTime = -1;
                    }

                    double SystemTimestamp = Utils.getSystemTimestamp();

                    if (CurrentCfgGrindLevelFound == -100)
                    {
                        CurrentCfgGrindLevelFound = 0;
                        FindGrindCfgLevel(out CurrentCfgGrindLevelFound);

                        if (this.BuildJustHaveCompletedAtTime > 0 && SystemTimestamp >= CurrentSlot.GrindTimeEnd)
                        {
                            CurrentCfgGrindLevelFound -= 1;
                        }

                        if (CurrentCfgGrindLevelFound <= -1)
                        {
                            return;
                        }
                    }

                    foreach (BuildingGrindConfig val in this.BuildingCfg.GrindLevels)
                    {
                        if (val.Level == CurrentCfgGrindLevelFound)
                        {
                            // Forced grind, this is the first time resources are grinded
                            if (!CurrentSlot.IsGrinding && CurrentSlot.Level >= 1 && this.BuildJustHaveCompletedAtTime == -1)
                            {
                                CurrentSlot.IsGrinding = true;
                                CurrentSlot.GrindTimeStart = SystemTimestamp;
                                if (CurrentSlot.GrindStartOverride != -1)
                                {
                                    CurrentSlot.GrindTimeStart = CurrentSlot.GrindStartOverride;
                                    CurrentSlot.GrindStartOverride = -1;
                                }
                                CurrentSlot.GrindTimeEnd = CurrentSlot.GrindTimeStart +
                                    this.BaseController.TimeUnitToSeconds(val.TimeUnit, val.TimeUnitsAmount);
                                if (CurrentSlot.GrindEndOverride != -1)
                                {
                                    CurrentSlot.GrindTimeEnd = CurrentSlot.GrindEndOverride;
                                    CurrentSlot.GrindEndOverride = -1;
                                }
                                this.BaseController.SaveBaseData();

                            }

                            if (SystemTimestamp >= CurrentSlot.GrindTimeEnd)
                            {

                                // Do not just buildcompleted
                                if (this.BuildJustHaveCompletedAtTime == -1)
                                {
                                    int TotalGrind = 0;

                                    int GrindAmount = 0;
                                    int Loops = 0;
                                    if (CurrentSlot.GrindTimeStart > 0)
                                    {
                                        double Grindtime = SystemTimestamp - CurrentSlot.GrindTimeStart;

                                        // Pause Detected.
                                        if (CurrentSlot.GrindPauseTotal > 0)
                                        {
                                            // The pause time must be subtracted from the total resulting time since start
                                            Grindtime = Grindtime - CurrentSlot.GrindPauseTotal;
                                            CurrentSlot.GrindPauseTotal = 0;
                                        }

                                        // determine how much has passed from the time that just have passed, ex. 5.5 seconds
                                        int TimeTotalInSeconds = this.BaseController.TimeUnitToSeconds(val.TimeUnit, val.TimeUnitsAmount);
                                        double TimesFound = Grindtime / TimeTotalInSeconds;
                                        Loops = Mathf.FloorToInt((float)TimesFound);

                                        // Determining the amount of seconds remaining between 
                                        double SecondsRemaining = Grindtime - (TimeTotalInSeconds * Loops);

                                        // Grind override , so next time, 0.5 is not going to be used for grinding, 
                                        // EX. CurrentSlot.GrindTimeStart + GrindAmount ; 0.5 seconds is not used for grinding
                                        if (SecondsRemaining > 1)
                                        {
                                            CurrentSlot.GrindStartOverride = SystemTimestamp - SecondsRemaining;
                                            Debug.Log("Grind override with " + SecondsRemaining + " seconds");
                                        }

                                        GrindAmount = Mathf.FloorToInt(val.AmountPerTime * Loops);

                                    }
                                    else
                                    {
                                        GrindAmount = (int)val.AmountPerTime;
                                    }

                                    TotalGrind = GrindAmount;
                                    CurrentSlot.IsGrinding = false;
                                    CurrentSlot.GrindTimeStart = -1;

                                    this.BaseController.SaveBaseData();

                                    UnitsGrinded(BuildingCfg.GrindType, TotalGrind, this.Id);
                                }
                                else
                                {
                                    int TotalGrind = 0;
                                    double CurrentGrindTime = this.BuildJustHaveCompletedAtTime - CurrentSlot.GrindTimeStart;

                                    TotalGrind = (int)(this.BaseController.GrindAmountPerSecond(val.TimeUnit,
                                            val.TimeUnitsAmount, val.AmountPerTime) * CurrentGrindTime);

                                    // Obtain the level of this building BEFORE IT WAS COMPLETED
                                    // Now How much time the building was left alive ?
                                    // Determine the remaining time, how much time has passed, and all this time was not part of GRIND!
                                    CurrentCfgGrindLevelFound = 0;
                                    FindGrindCfgLevel(out CurrentCfgGrindLevelFound);

                                    int RemainingGrind = 0;
                                    foreach (BuildingGrindConfig val2 in this.BuildingCfg.GrindLevels)
                                    {
                                        if (val2.Level == CurrentCfgGrindLevelFound)
                                        {
                                            double RemainingTime = SystemTimestamp - this.BuildJustHaveCompletedAtTime;
                                            // Determine the amount of unit grinded in that time
                                            RemainingGrind = (int)(this.BaseController.GrindAmountPerSecond(val2.TimeUnit,
                                            val2.TimeUnitsAmount, val2.AmountPerTime) * RemainingTime);

                                            // Determine the amount of seconds remaining between 
                                            CurrentSlot.IsGrinding = false;
                                            int TimeTotalInSeconds = this.BaseController.TimeUnitToSeconds(val2.TimeUnit, val2.TimeUnitsAmount);
                                            CurrentSlot.GrindStartOverride = SystemTimestamp;
                                            CurrentSlot.GrindEndOverride = SystemTimestamp + TimeTotalInSeconds;

                                            this.BuildJustHaveCompletedAtTime = -1;
                                            CurrentSlot.LastBuildTimeEnd = -1;
                                            int LongToReport = TotalGrind + RemainingGrind;

                                            UnitsGrinded(BuildingCfg.GrindType, LongToReport, this.Id);
                                            this.BaseController.SaveBaseData();

                                        }
                                    }
                                }




                            }
                            else if (SystemTimestamp > CurrentSlot.GrindTimeStart &&
                                    SystemTimestamp < CurrentSlot.GrindTimeEnd &&
                                    CurrentSlot.State == BaseSlotState.STATE_COMPLETE &&
                                    this.BuildJustHaveCompletedAtTime > 0)
                            {
                                int TotalGrind = 0;
                                double CurrentGrindTime = this.BuildJustHaveCompletedAtTime - CurrentSlot.GrindTimeStart;


                                TotalGrind = (int)(this.BaseController.GrindAmountPerSecond(val.TimeUnit,
                                        val.TimeUnitsAmount, val.AmountPerTime) * CurrentGrindTime);

                                UnitsGrinded(BuildingCfg.GrindType, TotalGrind, this.Id);
                                CurrentSlot.IsGrinding = false;
                                CurrentSlot.GrindTimeStart = -1;
                                this.BuildJustHaveCompletedAtTime = -1;
                                CurrentSlot.LastBuildTimeEnd = -1;
                                this.BaseController.SaveBaseData();
                            }
                            else
                            {
                                // Just for graphic debug
                                this.BaseController.DebugStrings[this.Id] = "Grinding in progress (Id:" + this.Id + " - " + CurrentSlot.BuildingType.ToString() + "): "
                                + (CurrentSlot.GrindTimeEnd - SystemTimestamp).ToString("F2") + " / " +
                                this.BaseController.TimeUnitToSeconds(val.TimeUnit, val.TimeUnitsAmount)
                                + " For " + val.AmountPerTime + " " + BuildingCfg.GrindType.ToString() + " At level " + CurrentSlot.Level;
                            }
                        }
                    }
                }
            }
        }
    }

    public void SetIsSelected(bool aIsSelected)
    {
        this.IsSelected = aIsSelected;
        MeshRenderer cubeRenderer = this.gameObject.GetComponent<MeshRenderer>();
        if (IsSelected)
        {
            cubeRenderer.material = this.ActiveMaterial;
        }
        else
        {
            cubeRenderer.material = this.InactiveMaterial;
        }
    }

    public bool GetIsSelected()
    {
        return this.IsSelected;
    }

    void ProximityCheck(Vector3 PlayerPosition)
    {
        if (this.BaseController.ControllerMode == BaseControllerMode.MODE_BUILDING)
        {
            if (Vector3.Distance(PlayerPosition, this.gameObject.transform.position) < this.ProximityValue)
            {
                // Enable
                if (!this.IsPlayerInProximityRange)
                {
                    this.IsPlayerInProximityRange = true;
                    Refresh();
                }
            }
            else
            {
                if (this.IsPlayerInProximityRange)
                {
                    this.IsPlayerInProximityRange = false;
                    SetIsSelected(false);
                    Refresh();
                }

            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (this.PlayerObject != null && this.isActivated)
        {
            if (this.lastPlayerPosition != this.PlayerObject.transform.position)
            {
                this.lastPlayerPosition = this.PlayerObject.transform.position;
                ProximityCheck(this.lastPlayerPosition);
            }
        }
    }

    public void FindBuildPriceCfgLevel(out int CurrentCfgBuildPriceLevelFound, int CurrentBuildingLevel)
    {
        CurrentCfgBuildPriceLevelFound = 0;
        int CurrentLevelTested = CurrentBuildingLevel + 1;

        List<int> CfgLevels = new List<int>();

        // Build a list of the levels to simplify

        foreach (BuildingPriceConfig Val in this.BuildingCfg.BuildPrices)

        {
            CfgLevels.Add(Val.Level);
        }

        while (CurrentCfgBuildPriceLevelFound == 0)
        {
            if (CfgLevels.Contains(CurrentLevelTested))
            {
                CurrentCfgBuildPriceLevelFound = CurrentLevelTested;

            }
            else
            {
                CurrentLevelTested--;
                if (CurrentLevelTested <= 0)
                {
                    CurrentCfgBuildPriceLevelFound = -1;
                }
            }
        }

    }

    public void FindBuildTimeCfgLevel(out int CurrentCfgBuildTimeLevelFound, int CurrentBuildingLevel)
    {
        CurrentCfgBuildTimeLevelFound = 0;
        int CurrentLevelTested = CurrentBuildingLevel + 1;

        List<int> CfgLevels = new List<int>();

        // Build a list of the levels to simplify

        foreach (BuildingTimeConfig Val in this.BuildingCfg.BuildTimes)

        {
            CfgLevels.Add(Val.Level);
        }

        while (CurrentCfgBuildTimeLevelFound == 0)
        {
            if (CfgLevels.Contains(CurrentLevelTested))
            {
                CurrentCfgBuildTimeLevelFound = CurrentLevelTested;

            }
            else
            {
                CurrentLevelTested--;
                if (CurrentLevelTested <= 0)
                {
                    CurrentCfgBuildTimeLevelFound = -1;
                }
            }
        }

    }

    public void FindGrindCfgLevel(out int CurrentCfgGrindLevelFound)
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];
        CurrentCfgGrindLevelFound = 0;
        int CurrentLevelTested = CurrentSlot.Level;

        List<int> CfgLevels = new List<int>();

        // Build a list of the levels to simplify

        foreach (BuildingGrindConfig Val in this.BuildingCfg.GrindLevels)
        {
            CfgLevels.Add(Val.Level);
        }

        while (CurrentCfgGrindLevelFound == 0)
        {
            if (CfgLevels.Contains(CurrentLevelTested))
            {
                CurrentCfgGrindLevelFound = CurrentLevelTested;

            }
            else
            {
                CurrentLevelTested--;
                if (CurrentLevelTested <= 0)
                {
                    CurrentCfgGrindLevelFound = -1;
                }
            }
        }
    }

    private void FindMaxHealthCfgLevel(out int CurrentCfgHealthLevelFound)
    {
        BaseController.BaseSlot CurrentSlot = this.BaseController.SlotList[this.Id];

        CurrentCfgHealthLevelFound = 0;
        int CurrentLevelTested = CurrentSlot.Level;


        // if building select its the last one 
        if (CurrentSlot.State == BaseSlotState.STATE_BUILDING)
        {
            CurrentLevelTested = CurrentSlot.Level + 1;
        }

        List<int> CfgLevels = new List<int>();

        // Build a list of the levels to simplify

        foreach (BuildingHealthConfig Val in this.BuildingCfg.HealthLevels)
        {
            CfgLevels.Add(Val.Level);
        }

        while (CurrentCfgHealthLevelFound == 0)
        {
            if (CfgLevels.Contains(CurrentLevelTested))
            {
                CurrentCfgHealthLevelFound = CurrentLevelTested;

            }
            else
            {
                CurrentLevelTested--;
                if (CurrentLevelTested <= 0)
                {
                    CurrentCfgHealthLevelFound = -1;
                }
            }
        }
    }


}
