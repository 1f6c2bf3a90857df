using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class StatsInfo
{
	public float angle;
	public GameObject info;	// UI element representing stat on map (raycasting with messagew)
	public RectTransform trans;	// rect transform of UI element
	public float startWidth;
}

public class PlayerPanelHandler:MonoBehaviour
{
	public StatsInfo[] infos;	// player stats raycasting messages

	public Text levelsCompletedText;
	public Text randomQuoteText;
	public Text itemsUsedText;
	public Text totalKillsText;
	public Text totalDeathsText;
	public Text totalCoinsText;

	public Text levelText;
	public Text nextLevelText;
	public Image levelProgressFill;
	public Text xpText;

	public GameObject target;// GameObject containing renderer to cast
	public GameObject creditsPanel;	// GameObject containing credits panel

	[Tooltip("Type here last number of ID's for random PLAYER_STATS_QUOTE")]
	public int LastIdNumber = 2 ;//last active ID number

	string IdPrefix = "PLAYER_STATS_QUOTE_";

	bool isDragging = false;// boolean to check if drag is active
	Vector3 center;	// position of target GameObject's center point

	/// <summary>
	/// Fills the statistics and level texts once, when the panel starts.
	/// </summary>
	void Start()
	{
		center = target.transform.position;	// this will be the default center point if the target GameObject doesn't contain a renderer

        // if the target GameObject contains a renderer, we will use its center point instead
        if (target.GetComponent<Renderer>())
		{
			center = target.GetComponent<Renderer>().bounds.center;
		}

        // load player statistics from GameData
        string[] quotes = new string[LastIdNumber + 1];
		for(int i = 0; i <= LastIdNumber; i++)
			quotes[i] = Localizer.Instance.getLocalizedText(IdPrefix + i);
		for (int i = 0; i < quotes.Length; i++)
						Debug.Log (quotes [i]);
			
		// Highest completed level is zero based, -1 when none, so 1 is added for display.
		levelsCompletedText.text = Localizer.Instance.getLocalizedText("PLAYER_STATS_COMPLETED") + " " + (GameData.Instance.getHighestCompletedLevel() + 1);
        randomQuoteText.text = quotes[UnityEngine.Random.Range(0, quotes.Length)];
        itemsUsedText.text = Localizer.Instance.getLocalizedText("PLAYER_STATS_ITEMS_USED") + " " + GameData.Instance.getUsedItemsCount();
        totalKillsText.text = Localizer.Instance.getLocalizedText("PLAYER_STATS_TOTAL_KILLS") + " " + GameData.Instance.getTotalKillCount();
        totalDeathsText.text = Localizer.Instance.getLocalizedText("PLAYER_STATS_TOTAL_DEATHS") + " " + GameData.Instance.getTotalDeaths();
        totalCoinsText.text = Localizer.Instance.getLocalizedText("PLAYER_STATS_TOTAL_COINS") + " " + GameData.Instance.getTotalCollectedCoins();

		// update player level info
		int cL = GameData.Instance.getPlayerLevel();
		levelText.text = "" + cL;
		nextLevelText.text = "" + (cL + 1);
		levelProgressFill.fillAmount = GameData.Instance.getPlayerLevelProgress(GameData.Instance.getPlayerXp());
		// XP is shown relative to the current level: with 1000 needed for this level, 1500 for the
		// next and 1200 held, it reads 200 / 500.
		int rL = GameData.Instance.getRequiredXpToLevel(cL);
		xpText.text = Utils.formatThousands(GameData.Instance.getPlayerXp() - rL) + " / " + Utils.formatThousands(GameData.Instance.getRequiredXpToLevel(cL + 1) - rL);

	}

	void Update()
	{
		for (int i = 0; i < infos.Length; i++)
		{
			// set member variables for raycasting message (height, width)
			// and the angle of view in which message is displayed
			if (infos[i].trans == null)							
			{
				// Size is cached on the first frame, and startWidth is the largest width it grows
				// back to.
				infos[i].trans = infos[i].info.GetComponent<RectTransform>();
				infos[i].startWidth = infos[i].trans.rect.width;
			}

            // calculate current viewing angle
            float angle = target.transform.rotation.eulerAngles.y;
			if (angle < 0)
			{
				angle += 180 - angle;
			}
				
			// calculate shift which will add or subtract to raycasting message width
			float shift = Time.deltaTime * 1000;
			Rect rect = infos[i].trans.rect;

			// A label opens while its angle is within 45 degrees of the target's Y rotation and
			// shrinks otherwise.
			if (Mathf.Abs(Mathf.DeltaAngle(infos[i].angle, angle)) < 45)	// show raycasting messages only if in angles 45 and -45
			{
                // adds width to increase width of the raycasting container
                float width;
				if ((width = rect.width + shift) < infos[i].startWidth)
				{
					var localPos = infos[i].info.transform.localPosition;
					localPos.x += shift/2.0f;
					infos[i].info.transform.localPosition = localPos;
					infos[i].trans.sizeDelta = new Vector2(width, rect.height);
				}
			}
			else if (rect.width > 10)
			{
                // subtracts width of the raycasting container
                var localPos = infos[i].info.transform.localPosition;

				localPos.x -= shift/2.0f;
				infos[i].info.transform.localPosition = localPos;
				infos[i].trans.sizeDelta = new Vector2(rect.width - shift, rect.height);
			}

			// if there is no space for message hide it
			if (infos[i].trans.rect.width < 10)
			{
				infos[i].info.SetActive(false);
			}
			else
			{
				infos[i].info.SetActive(true);
			}
		}
	}

	void OnEnable()
	{
		SWRVE.SendEvent("menu.enterOptions");
	}

	public void creditsPressed()
	{
		creditsPanel.SetActive(true);
	}

	public void termsOfServicePressed()
	{
		Application.OpenURL("http://support.example/policies#privacy");
	}
}
