/*
 * Each time it is enabled, this panel fills itself from three sources: ranking rows from the
 * LeaderboardsManager scores, reward bands for the player's current league from GameData's
 * leaderboards config, and a row of league badges. Awake stores the child Text and Image
 * components of every row, reward container and league container in private structs, so the update
 * methods only set values on them. While enabled, Update refreshes the countdown text every frame
 * and checks for the end of the season; when it is over, this panel closes and endOfSeasonPanel
 * opens. Enabling and disabling also push and pop the panel on GameData's window stack and set or
 * clear the Android back button action.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LeaderboardsMainPanel : MonoBehaviour {

	//Leagues
	public Color playerHighlightColor;

	//Ranking rows
	public GameObject[] rankingRows;

	/// <summary>
	/// Stored parts of one ranking row; baseBGColor is the row's own Image colour, read in Awake
	/// and put back on any row that is not highlighted.
	/// </summary>
	private struct RankingRow{
		public GameObject gameObject;
		public Color baseBGColor;
		public Text rank;
		public Text name;
		public Text score;
		public Image rowBgEnd;
		public Image rowBgHighlight;
		public Image rankArrow;
	};
	private RankingRow[] _rankingRows;

	//reward containers
	public GameObject[] rewardContainers;
	/// <summary>
	/// One container per league badge; containers beyond the configured league count are hidden.
	/// </summary>
	public GameObject[] leagueContainers;

	/// <summary>
	/// Icons for coin rewards in bands of three or more places, picked by the band's index in
	/// updateRewardList.
	/// </summary>
	public CoinsIconInfo[] coinsIconInfo;

	[System.Serializable]
	public struct CoinsIconInfo{
		public Sprite icon;
		public int coinsThreshold;
	};


	/// <summary>
	/// Stored parts of one reward band; its three chest slots come from children named Chests (1)
	/// to Chests (3).
	/// </summary>
	private struct RewardContainer{
		public GameObject gameObject;

		public GameObject coinsGroup;
		public Text coinsValue;

		public GameObject coinsIconGroup;
		public Text coinsIconValue;
		public Image coinsIcon;

		public GameObject promoteGroup;
		public GameObject chestsGroup;
		public GameObject[] chests;
		public Text[] chestsCount;
		public Image[] chestsIcon;
	}
	private RewardContainer[] _rewardContainers;

	private struct LeagueContainer{
		public GameObject gameObject;
		public Text name;
		public Image icon;
		public GameObject equippedCircle;
		public GameObject backgroundCircle;
	};
	private LeagueContainer[] _leagueContainers;
	private LeaderboardsConfig _config;

	/// <summary>
	/// Index into _config.leagues for the player's league, read again on every OnEnable.
	/// </summary>
	private int _leagueId;

	//Other
	public Text endInfo;
	public Text leagueInfo;

	public GameObject endOfSeasonPanel;

	/// <summary>
	/// Height of one ranking row, used to size each reward band to the number of places it covers.
	/// </summary>
	private float _rankingRowHeight;


	void Awake ()
	{
		// Each lookup below uses a fixed child path; if a prefab lacks one, Find returns null and
		// the GetComponent call throws, so renaming children needs the same change here.
		_rankingRows = new RankingRow[rankingRows.Length];
		for(int i = 0; i < _rankingRows.Length ; ++i){
			_rankingRows[i].gameObject = rankingRows[i];
			_rankingRows[i].rank = rankingRows[i].transform.Find("Rank").GetComponent<Text>();
			_rankingRows[i].name = rankingRows[i].transform.Find("Name").GetComponent<Text>();
			_rankingRows[i].score = rankingRows[i].transform.Find("Score").GetComponent<Text>();
			_rankingRows[i].rowBgEnd = rankingRows[i].transform.Find("end").GetComponent<Image>();
			_rankingRows[i].rowBgHighlight = rankingRows[i].transform.Find("higihlight").GetComponent<Image>();
			_rankingRows[i].rankArrow = rankingRows[i].transform.Find("Name/rankArrow").GetComponent<Image>();
			// The row's starting colour is saved before any update recolours it, so rows for other
			// players can be reset on later refreshes.
			_rankingRows[i].baseBGColor = rankingRows[i].GetComponent<Image>().color;
			// A row is a quarter of the first reward container's height as authored; this runs in
			// Awake, before updateRewardList resizes that container. Example: a design height of
			// 160 gives rows of 40.
			_rankingRowHeight = rewardContainers[0].GetComponent<RectTransform>().sizeDelta.y / 4f;
		}

		_rewardContainers = new RewardContainer[rewardContainers.Length];
		for(int i = 0; i < _rewardContainers.Length ; ++i){
			_rewardContainers[i].gameObject = rewardContainers[i];
			
			Transform rightContainer = rewardContainers[i].transform.Find("RightContainer");
			_rewardContainers[i].coinsGroup = rightContainer.Find("CoinsGroup").gameObject;
			_rewardContainers[i].coinsValue = _rewardContainers[i].coinsGroup.transform.Find("Coins").GetComponent<Text>();
			
			_rewardContainers[i].coinsIconGroup = rightContainer.Find("CoinsIconGroup").gameObject;
			_rewardContainers[i].coinsIcon = _rewardContainers[i].coinsIconGroup.transform.Find("Offset/CoinsGroupIcon/Image").GetComponent<Image>();
			_rewardContainers[i].coinsIconValue = _rewardContainers[i].coinsIconGroup.transform.Find("Offset/CoinsGroupIcon/Coins").GetComponent<Text>();
		
			_rewardContainers[i].promoteGroup = rightContainer.Find("PromoteGroup").gameObject;

			_rewardContainers[i].chestsGroup = rightContainer.Find("ChestsGroup").gameObject;
			// Every band has exactly three chest slots, whatever its reward holds.
			_rewardContainers[i].chests = new GameObject[3];
			_rewardContainers[i].chestsCount = new Text[3];
			_rewardContainers[i].chestsIcon = new Image[3];

			for(int j = 0; j < _rewardContainers[i].chests.Length ; ++j){
				_rewardContainers[i].chests[j] = _rewardContainers[i].chestsGroup.transform.Find("Chests ("+(j+1)+")").gameObject;
				_rewardContainers[i].chestsCount[j] = _rewardContainers[i].chests[j].transform.Find("ChestCount").GetComponent<Text>();
				_rewardContainers[i].chestsIcon[j] = _rewardContainers[i].chests[j].transform.Find("ChestIcon").GetComponent<Image>();
			}
			
		}

		_leagueContainers = new LeagueContainer[leagueContainers.Length];
		for(int i = 0; i < _leagueContainers.Length ; ++i){
			_leagueContainers[i].gameObject = leagueContainers[i];
			_leagueContainers[i].name = leagueContainers[i].transform.Find("LeagueName").GetComponent<Text>();

			Transform leagueButton = leagueContainers[i].transform.Find("LeagueButton");
			_leagueContainers[i].icon = leagueButton.Find("LeagueIcon").GetComponent<Image>();
			_leagueContainers[i].equippedCircle = leagueButton.Find("EquippedCircle").gameObject;
			_leagueContainers[i].backgroundCircle = leagueButton.Find("BackgroundCircle").gameObject;

		}
	}

	void Start ()
	{
		
	}

	void OnEnable ()
	{
		// Registering with the window stack and the back button lets the Android back key
		// deactivate this panel, which then runs OnDisable.
		GameData.Instance.pushWindowOnStack(gameObject);
		GameData.Instance.setAndroidBackButtonAction(()=>{gameObject.SetActive(false);});

		// Config and league index must be loaded before the three update calls, which all index
		// _config.leagues with _leagueId.
		_config = GameData.Instance.leaderboardsConfig;
		_leagueId = LeaderboardsManager.Instance.getPlayerLeague();
		updateRankingList();
		updateRewardList();
		updateLeagueList();

		checkEndOfSeason();

		scaleUpPanel();

		SWRVE.SendEvent("menu.enterTournament");
		SWRVE.SendUserAttributes();
	}

	void OnDisable ()
	{
		// Undoes the push and back action set in OnEnable; this also runs when checkEndOfSeason
		// deactivates the panel.
		GameData.Instance.popLastWindowFromStack();
		GameData.Instance.setAndroidBackButtonAction(null);
	}

	void Update ()
	{
		checkEndOfSeason();
		updateTimer();
	}

	void scaleUpPanel ()
	{
		// Resetting to unit scale first makes ScaleFrom animate from 2.5 back to 1, even if an
		// earlier tween left the panel partly scaled.
		transform.localScale = Vector3.one;
		iTween.ScaleFrom(gameObject, iTween.Hash("easeType", iTween.EaseType.easeInOutExpo,
	                                             "scale", new Vector3(2.5f, 2.5f, 2.5f),
	                                             "time", 0.25f,
	                                             "islocal", true,
	                                             "movetopath", false));
	}

	private void updateRankingList ()
	{
		List<LeaderboardsScore> scores = LeaderboardsManager.Instance.getScores();

		// Loops over every row, not just the scores, so rows left over from a longer earlier list
		// are hidden by the SetActive at the end.
		for (int i = 0; i < rankingRows.Length; i++) {
			if(i < (int)scores.Count){
				//show
				_rankingRows[i].rank.text = (i+1).ToString();
				_rankingRows[i].name.text = scores[i].name;
				_rankingRows[i].score.text = scores[i].score.ToString() + " " + Localizer.text("POINTS_SUFFIX");
				
				// A score with playerId 0 gets playerHighlightColor; the edge and highlight images
				// are then tinted from whichever colour was chosen.
				Color bgColor = scores[i].playerId == 0 ? playerHighlightColor : _rankingRows[i].baseBGColor;
				_rankingRows[i].gameObject.GetComponent<Image>().color = bgColor;
				// The edge strip is about 63% of the base colour and the highlight about 110%; a
				// base of (0.5, 0.5, 0.5) gives roughly (0.32, 0.32, 0.31) and (0.56, 0.55, 0.51).
				_rankingRows[i].rowBgEnd.color = new Color(bgColor.r*0.6344f, bgColor.g*0.63f, bgColor.b*0.6131f , 1f);
				_rankingRows[i].rowBgHighlight.color = new Color(bgColor.r*1.1182f, bgColor.g*1.1f, bgColor.b*1.0153f, 1f);

				// The arrow shows only when the rank changed. If lastRank >= rank (for example 5
				// to 3), it stays unrotated and green; otherwise (3 to 5), it is turned 180
				// degrees and red.
				_rankingRows[i].rankArrow.gameObject.SetActive(scores[i].lastRank != scores[i].rank);
				_rankingRows[i].rankArrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, scores[i].lastRank >= scores[i].rank ? 0 : 180));
				_rankingRows[i].rankArrow.color = scores[i].lastRank >= scores[i].rank ? new Color(0, 1f, 0) : new Color(1f, 0f, 0);
			}
			_rankingRows[i].gameObject.SetActive(i < (int)scores.Count);
		}
	}

	private void updateRewardList ()
	{
		// offset tracks the bottom edge of the bands laid out so far, starting at the top of the
		// parent and moving down.
		float offset = 0f;
		for(int i = 0; i < _rewardContainers.Length ; ++i){
			_rewardContainers[i].gameObject.SetActive(i < (int)_config.leagues[_leagueId].rewards.Length);

			if( i < (int)_config.leagues[_leagueId].rewards.Length){
				LeagueReward reward = _config.leagues[_leagueId].rewards[i];

				// Each band is as tall as the rows it rewards. Example: with rows of 40 and bands
				// covering 1 and 3 places, the first is 40 high centred at -20 and the second is
				// 120 high centred at -100, matching row 1 and rows 2 to 4.
				float containerHeight = _rankingRowHeight * reward.placesAwarded;

				_rewardContainers[i].gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0,offset-(containerHeight*0.5f));
				_rewardContainers[i].gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(0,containerHeight);

				offset -= containerHeight;
				
				// Bands of at least three places that give coins use the icon layout; other bands
				// show the plain coins text, which is hidden when coins is 0.
				if(reward.placesAwarded >= 3 && reward.coins > 0){
					_rewardContainers[i].coinsGroup.SetActive(false);
					_rewardContainers[i].coinsIconGroup.SetActive(true);
					_rewardContainers[i].coinsIconValue.text = reward.coins.ToString();
					// Earlier bands get later icons: with 4 icons, band 0 uses icon 3 and band 1
					// uses icon 2. Once i reaches the icon count the first icon is reused.
					int iconId = Mathf.Max(0, Mathf.Min(coinsIconInfo.Length - i - 1, coinsIconInfo.Length-1));
					_rewardContainers[i].coinsIcon.sprite = coinsIconInfo[iconId].icon;
				}
				else{
					_rewardContainers[i].coinsIconGroup.SetActive(false);
					_rewardContainers[i].coinsGroup.SetActive(reward.coins > 0);
					_rewardContainers[i].coinsValue.text = reward.coins.ToString();
				}

				// Only as many chest slots are shown as the reward has chests, capped at three;
				// chests past the third are not displayed.
				_rewardContainers[i].chestsGroup.SetActive(reward.chests.Length > 0);
				for(int j = 0; j < _rewardContainers[i].chests.Length ; ++j){
					_rewardContainers[i].chests[j].SetActive(j < (int)reward.chests.Length);
					if(j < (int)reward.chests.Length){
						_rewardContainers[i].chestsCount[j].text = reward.chests[j].count.ToString();
						_rewardContainers[i].chestsIcon[j].sprite = reward.chests[j].chest.Icon;
					}
				}
				
				if(reward.promoteToNextLeague){
					_rewardContainers[i].promoteGroup.SetActive(true);
				}else{
					_rewardContainers[i].promoteGroup.SetActive(false);
				}
			}
		}
	}

	private void updateLeagueList ()
	{
		// The title names the player's league, not the league of each badge.
		leagueInfo.text = Localizer.Instance.getLocalizedText(_config.leagues[_leagueId].name) + " " + Localizer.Instance.getLocalizedText("LEADERBOARDS_TOURNAMENT");
		for(int i = 0; i < _leagueContainers.Length ; ++i){
			// Badge i shows config league i, so badge order follows the config's league order.
			_leagueContainers[i].gameObject.SetActive(i < (int)_config.leagues.Length);

			if( i < (int)_config.leagues.Length){
				_leagueContainers[i].name.text = Localizer.Instance.getLocalizedText(_config.leagues[i].name);
				_leagueContainers[i].icon.sprite = _config.leagues[i].icon;

				
			}
		}

		// Only the badge whose index equals _leagueId gets both circles; every other badge has
		// them turned off.
		for(int i = 0; i < _leagueContainers.Length ; ++i){
			_leagueContainers[i].backgroundCircle.SetActive(i == _leagueId);
			_leagueContainers[i].equippedCircle.SetActive(i == _leagueId);
		}
	}

	private void updateTimer(){
		// Time left is taken as seconds. Example: 3725 gives hours 1, minutes 62 % 60 = 2 and
		// seconds 5, shown as 1:02:05. Hours do not wrap, so 90000 seconds shows 25:00:00.
		float time = (float)LeaderboardsManager.Instance.getLeagueTimeLeft();
		int hours = Mathf.FloorToInt(time/3600f);
		int minutes = Mathf.FloorToInt(time/60f) % 60;
		int seconds = Mathf.FloorToInt(time%60f);

		endInfo.text = string.Format(Localizer.Instance.getLocalizedText("LEADERBOARDS_ENDS_IN"), hours.ToString() + ":" + minutes.ToString("00") + ":" + seconds.ToString("00"));
	}

	void checkEndOfSeason ()
	{
		// All three must hold: no time left, the end panel not already open, and GameData allowing
		// it. The activeSelf test keeps it from firing again if this panel is re-enabled while the
		// end panel is still open.
		if(LeaderboardsManager.Instance.getLeagueTimeLeft() == 0 && !endOfSeasonPanel.activeSelf && GameData.Instance.isEndOfTournamentAvaible()){
			// Deactivating this panel runs OnDisable, which pops it from the window stack before
			// the end panel opens.
			gameObject.SetActive(false);
			endOfSeasonPanel.SetActive(true);
		}
	}
}
