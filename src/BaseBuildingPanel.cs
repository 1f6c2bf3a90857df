/*
 * Drives a UI panel that shows a base building's name, description, build time and crystal/coin
 * cost, and controls whether its build/upgrade button can be pressed. Callers fill the panel
 * through the setters, then call SetBuildingAvailability to set the button from a required player
 * level. RefreshCoinAndResourceBuildingAvailability re-checks affordability against GameData only
 * while no level requirement is pending. Pressing build or upgrade deducts the stored costs from
 * GameData, asks the BaseController found in Start to refresh its counters, then starts or
 * upgrades the building. SetFirstBuild should be called before availability is set, because it
 * chooses the "Build" or "Upgrade" label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingPanel : MonoBehaviour {
    public GameObject MainPanel;
    public Image BuildingIcon;
    public Text BuildingTime;
    public Text BuildingName;
    public Text BuildingDescription;

    public Image Resource1Image;
    public Text Resource1Amount;

    public Image Resource2Image;
    public Text Resource2Amount;

    public Button BuildUpgradeButton;

    private BaseController BaseController;
    private bool FirstBuild;
    private int TargetPlayerLevel;
    private BaseBuildingType AssignedBuildingType;

    private int PlayerExpectedLevel = -1;
    private int PlayerExpectedCoins = -1;
    private int PlayerExpectedCrystals = -1;

    /// <summary>
    /// Costs stay -1 until their setters run; a cost of zero or less hides its icon and amount and
    /// is never spent.
    /// </summary>
    private int CrystalsAmount = -1;
    private int CoinsAmount = -1;

    // Use this for initialization
    void Start () {
        // Looks up the scene object named "BaseController"; the spend and press methods use it, so
        // they depend on Start having run first.
        BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
    }

    public void SetName(string Name)
    {
        BuildingName.text = Name;
    }

    public void SetDescription(string Desc)
    {
        BuildingDescription.text = Desc;
    }

    public void SetCrystalsAmount(int Amount)
    {
        CrystalsAmount = Amount;

        // A cost of zero or less hides the crystal row: 0 hides it, while 50 shows the icon with
        // the text "50".
        if (CrystalsAmount > 0)
        {
            Resource1Image.gameObject.SetActive(true);
            Resource1Amount.gameObject.SetActive(true);
            Resource1Amount.text = CrystalsAmount.ToString();
        }
        else
        {
            Resource1Image.gameObject.SetActive(false);
            Resource1Amount.gameObject.SetActive(false);
        }
    }

    public void SetCoinsAmount(int Amount)
    {
        CoinsAmount = Amount;

        if (CoinsAmount > 0)
        {
            Resource2Image.gameObject.SetActive(true);
            Resource2Amount.gameObject.SetActive(true);
            Resource2Amount.text = CoinsAmount.ToString();
        }
        else
        {
            Resource2Image.gameObject.SetActive(false);
            Resource2Amount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A unit outside the three handled cases leaves the previous text in place; for example,
    /// (TIMEUNIT_MINUTE, 5) shows "5m".
    /// </summary>
    public void SetBuildTime(TimeUnit TimeUnit, int TimeUnitAmount)
    {
        switch (TimeUnit)
        {
            case TimeUnit.TIMEUNIT_SECOND:
                {
                    BuildingTime.text = TimeUnitAmount.ToString() + "s";
                    break;
                }
            case TimeUnit.TIMEUNIT_MINUTE:
                {
                    BuildingTime.text = TimeUnitAmount.ToString() + "m";
                    break;
                }
            case TimeUnit.TIMEUNIT_HOUR:
                {
                    BuildingTime.text = TimeUnitAmount.ToString() + "h";
                    break;
                }
        }
    }

    public void SetBuildingType(BaseBuildingType BuildingType)
    {
        AssignedBuildingType = BuildingType;
    }



    /// <summary>
    /// Sets whether it's a new building being built
    /// </summary>
    /// <param name="InFirstBuild">If true = new building, if not = building already built</param>
    public void SetFirstBuild(bool InFirstBuild)
    {
        FirstBuild = InFirstBuild;
    }

    /// <summary>
    /// Updates built building's Coin/Resource availability
    /// </summary>
    public void RefreshCoinAndResourceBuildingAvailability()
    {
        // Only re-checks when no level requirement is pending (a target of 0 or below); a positive
        // target keeps the "Reach Level" state. For example, with 100 coins and a cost of 150, the
        // button is disabled.
        if (TargetPlayerLevel <= 0)
        {
            //Player doesn't have enough resources or coins
            if (GameData.Instance.getCoins() < CoinsAmount || GameData.Instance.getCrystals() < CrystalsAmount)
            {
                // The label is rewritten only when the interactable state flips, so repeated calls
                // leave the text alone while the state holds.
                if (BuildUpgradeButton.interactable == true)
                {
                    BuildUpgradeButton.interactable = false;
                    BuildUpgradeButton.GetComponentInChildren<Text>().text = "Not Enough Resources/Coins";
                }
            }
            else
            {
                //Player has enough coins and resource
                if (BuildUpgradeButton.interactable == false)
                {
                    BuildUpgradeButton.interactable = true;
                    if (FirstBuild)
                    {
                        BuildUpgradeButton.GetComponentInChildren<Text>().text = "Build";
                    }
                    else
                    {
                        BuildUpgradeButton.GetComponentInChildren<Text>().text = "Upgrade";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Set condition for the building to be able to built/upgraded
    /// </summary>
    /// <param name="InTargetPlayerLevel">Target level the player is required to reach this level to built</param>
    public void SetBuildingAvailability(int InTargetPlayerLevel)
    {
        TargetPlayerLevel = InTargetPlayerLevel;

        // A positive value means a level is needed (5 shows "Reach Level 5"), -1 means
        // unaffordable, and 0 or any other negative value enables the button.
        if (TargetPlayerLevel > 0)
        {
            BuildUpgradeButton.interactable = false;
            BuildUpgradeButton.GetComponentInChildren<Text>().text = "Reach Level " + TargetPlayerLevel.ToString();
        }
        else if (TargetPlayerLevel == -1)
        {
            //Player doesn't have enough resources or coins
            BuildUpgradeButton.interactable = false;
            BuildUpgradeButton.GetComponentInChildren<Text>().text = "Not Enough Resources/Coins";
        }
        else
        {
            BuildUpgradeButton.interactable = true;
            if (FirstBuild)
            {
                BuildUpgradeButton.GetComponentInChildren<Text>().text = "Build";
            }
            else
            {
                BuildUpgradeButton.GetComponentInChildren<Text>().text = "Upgrade";
            }
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Only positive amounts are spent, and each one triggers its own counter refresh on
    /// BaseController, so an unset -1 cost spends nothing.
    /// </summary>
    private void SpendCoinsAndCrystals(int Coins = 0, int Crystals = 0)
    {
        if (Coins > 0)
        {
            GameData.Instance.spendCoins(Coins);
            BaseController.CoinAmountTextUpdate();
        }
        if (Crystals > 0)
        {
            GameData.Instance.spendCrystals(Crystals);
            BaseController.ResourceAmountTextUpdate();
        }
    }

    public void BuildPressed()
    {
        // Costs are spent before the building starts, with no affordability check here; this
        // relies on the button having been enabled only when the player could afford it.
        SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);
        BaseController.StartBuilding(AssignedBuildingType);
    }

    public void UpgradePressed()
    {
        SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);
        // UpgradeBuilding takes no building type, so AssignedBuildingType matters only for new
        // builds.
        BaseController.UpgradeBuilding();
    }
}
