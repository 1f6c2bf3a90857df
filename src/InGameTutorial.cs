/*
 * Runs a scripted first-play tutorial as a numbered state machine: Start picks an entry state, and
 * each LateUpdate sends the current state to one step method. Most steps either advance
 * _tutorialState at once or poll a condition (player moved, button clicked, slot in cooldown,
 * distance to the nest or objective) and advance when it holds. Blocking steps disable the player
 * and, after a one-second realtime delay, set Time.timeScale to 0; the next prompt step focuses
 * one button, and its follow-up restores everything through startGame. A separate medkit path
 * starts at 100 and ends after one medkit use.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;


public class InGameTutorial : MonoBehaviour {
	
	public CameraFollow cameraScript;
	public GameObject handIndicator;
	public GameObject joystick;
	public GameObject joystickTutorialArrow;
	public GameObject attackButton;
	public IngameTextHandler tutorialText;
	public GameObject tutorialTopStripe;
	public GameObject tutorialBottomStripe;
	public DelayedButton pauseButton;
	public RectTransform objectivesTracker;
	
	/// <summary>
	/// Step number for the LateUpdate switch; 0 and any value with no case (such as 25 or 103) do
	/// nothing, which ends the tutorial. Empty cases 5, 9, 16, 19 and 101 are waits that only a
	/// coroutine moves past.
	/// </summary>
	private int _tutorialState;
	private LevelController _levelController;
	private GameObject _robotFriend;
	private IngameTextHandler _robotFriendText;
	private GameObject _player;
	private PlayerHealthHandler _playerHealth;
	private Vector3 _playerInitialPosition;
	private Vector3 _joystickTutorialArrowPosition;
	private Vector3 _joystickPosition;
	/// <summary>
	/// Attack button click count taken when the tap prompt appears; tapToShot advances once the
	/// live count exceeds it.
	/// </summary>
	private int _attackButtonUseCount;
	/// <summary>
	/// Medkit use count recorded when Start chooses state 100; otherwise it stays 0.
	/// </summary>
	private int _medkitUseCount;
	/// <summary>
	/// Index of the health pack in the active skill list, also used as its LevelController slot
	/// index; -1 when it is not equipped.
	/// </summary>
	private int _medkitSkillIndex;
	private const float NEST_ACTIVATION_RADIUS = 5f;
	private GameObject _nest;
	/// <summary>
	/// Whether the player was inside the nest circle at the previous check, so plantBomb only
	/// changes text when the player crosses the edge.
	/// </summary>
	private bool _inTheCircle;

	// Use this for initialization
	void Start () 
	{
		_levelController = GameObject.Find("LevelController").GetComponent<LevelController>();
		_medkitSkillIndex = -1;

        // The search stops at the first health pack found.
        SkillIds[] skills = GameData.Instance.getActiveSkills();
        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i] == SkillIds.PLAYER_SKILL_HEALTH_PACK)
            {
                _medkitSkillIndex = i;
                break;
            }
        }

        // The first tutorial runs only on session level 0 with its flag unset; skill slots 0 and 1
        // stay hidden until showUseGrenade and showTurretButton reactivate them.
        if (!GameData.Instance.tutorialFirstGameplayCompleted &&
        	GameData.Instance.getSessionLevel() == 0)
        {
        	// Hide first two buttons until character moves
        	_tutorialState = 1;
        	_levelController.getSlot(0).gameObject.SetActive(false);
        	_levelController.getSlot(1).gameObject.SetActive(false);
        	_levelController.getSlot(1).setSkillDelay(2.5f);
        	// Hide the objectives tracker
        	objectivesTracker.anchoredPosition = new Vector2(500, 0);
        }
        else if (!GameData.Instance.tutorialMedkitGameplayCompleted && _medkitSkillIndex >= 0)
        {
			// The medkit path keeps a baseline count so later checks can detect the first new use.
			_tutorialState = 100;
			_medkitUseCount = GameData.Instance.getItemUsed(_medkitSkillIndex);
		}
		else
		{
			// Otherwise _tutorialState stays 0, which matches no case; the object is deactivated
			// only when the whole tutorial is completed, and the lines below still run after
			// SetActive(false).
			if (GameData.Instance.isTutorialCompleted())
			{
				this.gameObject.SetActive(false);
			}
		}

		// Base positions for the arrow animation; moveStickToRun moves the base onto the joystick
		// when the joystick moves.
		_joystickTutorialArrowPosition = joystickTutorialArrow.transform.position;
		_joystickPosition = joystick.transform.position;

		// t = 0 hides both stripes and places them 90 units off their anchors.
		tutorialBarTween(0);
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		// Scene objects are looked up by name each frame until found; state 1 waits until both the
		// robot friend and the player exist before later steps use them.
		if (_nest == null)
		{
			_nest = GameObject.Find("OBJECTIVE_DESTROY_NEST");
		}

		if (_robotFriend == null)
		{
			_robotFriend = GameObject.Find("RobotFriend1(Clone)");
			if (_robotFriend)
			{
				_robotFriendText = _robotFriend.GetComponent<IngameTextHandler>();
				_robotFriend.GetComponent<RobotFriendController>().randomCommentDelay = -1;
			}
		}

		if (_player == null)
		{
			_player = GameObject.Find("Player");
			if (_player)
			{
				_playerInitialPosition = _player.transform.position;
				_playerHealth = _player.GetComponent<PlayerHealthHandler>();
                // Sets a health floor at 25% of max while the tutorial is unfinished and the
                // highest completed level is below 2; for example, highest completed 1 gives 1 + 1
                // = 2 < 3, so the floor applies.
                if (!GameData.Instance.isTutorialCompleted() && GameData.Instance.getHighestCompletedLevel()+1 < 3)
                {
                    _playerHealth.setMinHealth(_playerHealth.getMaxHealth() * 0.25f);
                }
                if (GameData.Instance.getHighestCompletedLevel() == 0)
				{
					// Clear existing text
					_player.GetComponent<IngameTextHandler>().showText(String.Empty);
				}
			}
		}

		// Completes the medkit tutorial on any rise in the use count over the baseline, in any
		// state, and saves at once.
		if (!GameData.Instance.tutorialMedkitGameplayCompleted && _medkitSkillIndex >= 0 &&
        	GameData.Instance.getItemUsed(_medkitSkillIndex) > _medkitUseCount)
        {
			GameData.Instance.tutorialMedkitGameplayCompleted = true;
			GameData.Instance.savePlayerData();
		}
		
		// Step order: 1-4 move and reach the first ambush, 6-7 shoot, 8-10 turret near the nest,
		// 11-14 clear the hive and plant a bomb, 15-16 a 3-second pause, 17-19 the second ambush,
		// 20-21 grenade, 22-23 elite, 24 warp hint.
		switch (_tutorialState)
		{
		case 1: // Move stick to run towards character
			initMoveStickToRun();
			break;
		case 2:
			moveStickToRun();
			break;
		case 3:
			followTheArrowIndicator();
			break;
		case 4:
			// Triggers within 20 units of the current objective and spawns 3 enemies starting at
			// radius 2.
			ambush(20, 8, 2, 3);
			break;
		case 5:
			break;
		case 6:
			showTapToShot();
			break;
		case 7:
			tapToShot();
			break;
		case 8:
			showTurretButton();
			break;
		case 9:
			break;
		case 10:
			placeTurret();
			break;
		case 11:
			enterTheCircle();
			break;
		case 12:
			initEliminateEnemiesFromTheHive();
			break;
		case 13:
			eliminateEnemiesFromTheHive();
			break;
		case 14:
			plantBomb();
			break;
		case 15:
			// The increment comes before the coroutine starts so this case runs only once;
			// delayStep then moves 16 to 17 after 3 realtime seconds.
			_tutorialState++;
			StartCoroutine(delayStep(3f));
			break;
		case 16:
			break;
		case 17:
			followTheArrowIndicator();
			break;
		case 18:
			ambush(28, 6, 1.5f, 5);
			break;
		case 19:
			break;
		case 20:
			showUseGrenade();
			break;
		case 21:
			useGrenade();
			break;
		case 22:
			showKillElite();
			break;
		case 23:
			killElite();
			break;
		case 24:
			showLocateTheWarp();
			break;
		case 100: // Show early medkit use hand indicator
        	showMedkitButton();
			break;
		case 101:
			break;
		case 102:
			useMedkit();
			break;
		}
	}

	/// <summary>
	/// Does nothing when handIndicator is unassigned.
	/// </summary>
	void setHandIndicatorUIPosition(GameObject uiItem, bool hideHand = false)
	{
		if (handIndicator)
		{
			handIndicator.SetActive(true);
			handIndicator.GetComponent<TutorialHandHandler>().setUIPosition(uiItem, hideHand);
		}
	}

	/// <summary>
	/// Assumes slots 0, 1 and 2 exist on the LevelController.
	/// </summary>
	void lockActionButtons()
	{
		attackButton.GetComponent<Button>().interactable = false;
		for (int i = 0; i < 3; i++)
		{
			_levelController.getSlot(i).setButtonInteractable(false);
		} 
	}

	void unlockActionButtons()
	{
		attackButton.GetComponent<Button>().interactable = true;
		for (int i = 0; i < 3; i++)
		{
			_levelController.getSlot(i).setButtonInteractable(true);
		} 
	}

	/// <summary>
	/// Leaves only the attack button usable.
	/// </summary>
	void focusAttackButton()
	{
		lockActionButtons();
		attackButton.GetComponent<Button>().interactable = true;
	}

	void focusSkillButton(int skillIndex)
	{
		lockActionButtons();
		_levelController.getSlot(skillIndex).setButtonInteractable(true);
	}

	void initMoveStickToRun()
	{
		if (_robotFriend && _player)
		{
			_tutorialState ++;
			showTutorialBar(false);
			tutorialText.showText(Localizer.text("TUTORIAL_MOVE_STICK"));
			joystickTutorialArrow.SetActive(true);
			SWRVE.SendEvent("tutorial.walkingInfo");
			SWRVE.SendUserAttributes();
		}
	}

	void moveStickToRun()
	{
		float posModifier = 1f;

		// When the joystick has moved, the arrow animation is based on its new position.
		if (_joystickPosition != joystick.transform.position)
        {
            _joystickPosition = joystick.transform.position;
            _joystickTutorialArrowPosition = _joystickPosition;
            
        }
        
        // Time.time * 0.5 % 0.5 repeats every second over [0, 0.5), so the sine rises from 0
        // toward 1 and snaps back, giving a one-second pulse; at Time.time = 2.5 the phase is 0.25
        // and the offset is sin(PI/4) ≈ 0.71.
        float cycleOffset = posModifier * Mathf.Sin(Mathf.PI * (Time.time * 0.5f % 0.5f));
		// The offset runs along the arrow's local up direction: at z rotation 0 it moves toward
		// +y, and at 90 degrees toward -x.
		float arrowAngle = joystickTutorialArrow.transform.eulerAngles.z * Mathf.PI/180f;
		float x = _joystickTutorialArrowPosition.x - cycleOffset * Mathf.Sin(arrowAngle);
		float y = _joystickTutorialArrowPosition.y + cycleOffset * Mathf.Cos(arrowAngle);

		joystickTutorialArrow.transform.position = new Vector3(x, y, _joystickTutorialArrowPosition.z);

		// Squared distance, so the player must move more than about 1.41 units (the square root of
		// 2).
		float moveDist = (_player.transform.position - _playerInitialPosition).sqrMagnitude; 
		if (moveDist > 2)
		{
			_tutorialState ++;
			_robotFriendText.hideText();
			joystickTutorialArrow.SetActive(false);
			hideTutorialBar(false);
			// Slides the objectives tracker back from x = 500, where Start placed it, to 0 over
			// one second.
			iTween.MoveTo(objectivesTracker.gameObject, iTween.Hash("easeType", iTween.EaseType.easeInSine, 
																	"x", 0f, 
																	"time", 1f, 
																	"isrect", true));
			SWRVE.SendEvent("tutorial.walkingStick");
			SWRVE.SendUserAttributes();
		}
	}

	void followTheArrowIndicator()
	{
		_tutorialState ++;
		_robotFriendText.showText(Localizer.text("TUTORIAL_FOLLOW_ARROW"), 0f);
	}

	/// <summary>
	/// Places numEnemies pooled desert infantry on terrain around the player, sweeping angles in
	/// 10-degree steps from the player's forward direction.
	/// </summary>
	void spawnEnemies(int numEnemies, float spawnRadius, float distaneToPlayer)
	{
		int currentAngle = 0;
		float enemySize = 0;
		int groundLayer = LayerMask.NameToLayer("TerrainPlane");
		for (int i = 0; i < numEnemies; i++)
		{
			GameObject obj = ListConfig<EnemySpecs, EnemyIds>.getFromPool(EnemyIds.ENEMY_DESERT_INFANTRY);
			// The footprint is measured once, from the first enemy's collider, as the larger of
			// its x and z bounds.
			if (enemySize == 0)
			{
				Collider col = obj.GetComponent<Collider>();
				if (col)
				{
					enemySize = col.bounds.size.x;
					if (col.bounds.size.z > enemySize) 
					{
						enemySize = col.bounds.size.z;
					}
				}
			}
			Vector3 position = Vector3.zero;
			// Each candidate point lies at spawnRadius and 10 units up; a downward sphere cast
			// with radius 1 + enemySize must land on the TerrainPlane layer. currentAngle grows by
			// 10 per placed enemy, so the next search starts 10 degrees later, not at the angle
			// that succeeded.
			for (int angle = currentAngle; angle <= 360; angle += 10)
			{
				position = _player.transform.position + Quaternion.AngleAxis(angle, Vector3.up) * _player.transform.forward * spawnRadius + Vector3.up * 10f;
				RaycastHit hit;
				if (Physics.SphereCast(position, 1 + enemySize, Vector3.down, out hit))
				{
					if (hit.collider.gameObject.layer == groundLayer)
					{
						position = hit.point;
						currentAngle += 10;
						break;
					}
				}
				// After a full sweep with no ground hit, the radius grows by one and the sweep
				// restarts just past currentAngle.
				if (angle == 360)
				{
					//enemy can't be spawned here, repeat with bigger spawnRadius
					spawnRadius += 1;
					angle = currentAngle;
				}
			}
			// A null pool result is neither counted nor placed.
			if (obj)
			{
				GameData.Instance.IncreaseEnemySpawnCount();
				obj.transform.position = position;
			}
		}
	}

	/// <summary>
	/// t runs from 0 to 1: the stripes slide in from 90 units outside and fade from transparent to
	/// black; t = 0.5 puts the top stripe at y = 45 with alpha 0.5.
	/// </summary>
	void tutorialBarTween(float t)
	{
		tutorialTopStripe.SetActive(t > 0.0f);
		tutorialTopStripe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (1 - t) * 90);
		tutorialTopStripe.GetComponent<Image>().color = new Color(0, 0, 0, t);
		tutorialBottomStripe.SetActive(t > 0.0f);
		tutorialBottomStripe.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (1 - t) * -90);
		tutorialBottomStripe.GetComponent<Image>().color = new Color(0, 0, 0, t);
	}

	void cameraTween(float t)
	{
		// Eases with 1 - cos(t * PI/2): t = 0 gives offsets x -12.5 and y 17.5, t = 1 gives -8.5
		// and 12.5.
		cameraScript.yOffset = 17.5f - (1 - Mathf.Cos(t*Mathf.PI*0.5f)) * 5;
		cameraScript.xOffset = -12.5f + (1 - Mathf.Cos(t*Mathf.PI*0.5f)) * 4;
	}

	void showTutorialBar(bool cameraZoom = true)
	{
		_robotFriendText.showText(String.Empty);
		tutorialText.showText(String.Empty);
		// Running tweens on this object are stopped first so an earlier show or hide cannot keep
		// writing values; iTween calls the onupdate methods by name, so tutorialBarTween and
		// cameraTween must keep these names.
		iTween.Stop(this.gameObject);
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.33f, "onupdate", "tutorialBarTween"));
		if (cameraZoom)
		{
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.66f, "onupdate", "cameraTween"));
		}
	}
	
	void hideTutorialBar(bool cameraZoom = true)
	{
		// Unlike showTutorialBar, this leaves the robot friend's text untouched.
		tutorialText.showText(String.Empty);
		iTween.Stop(this.gameObject);
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.33f, "onupdate", "tutorialBarTween"));
		if (cameraZoom)
		{
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.66f, "onupdate", "cameraTween"));
		}
	}

	IEnumerator stopGameCoroutine(float delay)
	{
		// A realtime wait counts regardless of timeScale; afterwards the world freezes and the
		// state leaves its wait case.
		yield return new WaitForSecondsRealtime(delay);
		Time.timeScale = 0;
		_tutorialState ++;
	}

	void stopGame(float delay)
	{
		// The pause button stays disabled until startGame turns it back on.
		pauseButton.interactable = false;
		StartCoroutine(stopGameCoroutine(delay));
	}

	void startGame()
	{
		// Undoes a blocking step: enables the player, hides the hand, resumes time.
		_player.GetComponent<PlayerController>().enablePlayer();
		handIndicator.SetActive(false);
		Time.timeScale = 1;
		pauseButton.interactable = true;
	}

	/// <summary>
	/// Returns a squared distance; 99999 when there is no nest keeps the small range checks false.
	/// "Within 5 units" is written as &lt; 25.
	/// </summary>
	float distanceToNest()
	{
		if (_nest)
		{
			return (_player.transform.position - _nest.transform.position).sqrMagnitude;
		}
		return 99999;
	}

	/// <summary>
	/// Same squared-distance result for the current mission objective.
	/// </summary>
	float distanceToCurrentObjective()
	{
		GameObject goal = MissionController.Instance.getCurrentObjectiveGameObject();
		if (goal)
		{
			return (_player.transform.position - goal.transform.position).sqrMagnitude;
		}
		return 99999;
	}

	void ambush(float distanceToObjective, float distanceToPlayer, float spawnRadius, int numEnemies)
	{
		// A negative distance skips the range check; otherwise the value is squared, so 20 becomes
		// 400.
		if (distanceToObjective < 0 || distanceToCurrentObjective() < distanceToObjective*distanceToObjective)
		{
			_tutorialState ++;
			showTutorialBar();
			spawnEnemies(numEnemies, spawnRadius, distanceToPlayer);
			// Movement is turned off but attacks are allowed, so the focused button can still
			// fire.
			_player.GetComponent<PlayerController>().disablePlayer();
			_player.GetComponent<AttackHandler>().preventAttacks = false;
			// The state was just incremented, so 5 marks the first ambush (called from 4) and not
			// the second.
			if (_tutorialState == 5)
			{
				SWRVE.SendEvent("tutorial.shot");
				SWRVE.SendUserAttributes();
			}
			stopGame(1);
		}
	}

	void showTapToShot()
	{
		_tutorialState ++;
		tutorialText.showText(Localizer.text("TUTORIAL_TAP_TO_SHOT"));
		_attackButtonUseCount = attackButton.GetComponent<AttackButton>().getClickCount();
		setHandIndicatorUIPosition(attackButton);
		focusAttackButton();
	}

	void tapToShot()
	{
		if (attackButton.GetComponent<AttackButton>().getClickCount() > _attackButtonUseCount)
		{
			_tutorialState ++;
			startGame();
			hideTutorialBar();
			_robotFriendText.showText(Localizer.text("TUTORIAL_FOLLOW_ARROW"), 0f);
			unlockActionButtons();
			SWRVE.SendEvent("tutorial.enemies1");
			SWRVE.SendUserAttributes();
		}
	}

	void showUseGrenade()
	{
		_tutorialState ++;
		tutorialText.showText(Localizer.text("TUTORIAL_USE_GRENADE"));
		_levelController.getSlot(0).gameObject.SetActive(true);
		setHandIndicatorUIPosition(_levelController.getSlot(0).gameObject);
		focusSkillButton(0);
		SWRVE.SendEvent("tutorial.enemies2");
		SWRVE.SendUserAttributes();
		SWRVE.SendEvent("tutorial.granadeInfo");
		SWRVE.SendUserAttributes();
	}

	void useGrenade()
	{
		// Grenade use is detected by slot 0 entering cooldown.
		if (_levelController.getSlot(0).isInCooldown())
		{
			_tutorialState ++;
			startGame();
			hideTutorialBar();
			unlockActionButtons();
			SWRVE.SendEvent("tutorial.granadeTap");
			SWRVE.SendUserAttributes();
		}
	}

	void enterTheCircle()
	{
		_tutorialState ++;
		_robotFriendText.showText(Localizer.text("TUTORIAL_ENTER_THE_CIRCLE"), 0f);
		SWRVE.SendEvent("tutorial.objectiveInfo");
		SWRVE.SendUserAttributes();
	}

	void initEliminateEnemiesFromTheHive()
	{
		// Within 5 units of the nest (25 squared).
		if (distanceToNest() < 25 * 1f)
		{
			_tutorialState ++;
			_robotFriendText.showText(String.Empty, 0f);
			SWRVE.SendEvent("tutorial.objectiveCircle");
			SWRVE.SendUserAttributes();
		}
	}

	void eliminateEnemiesFromTheHive()
	{
		if (MissionController.Instance.getCurrentObjectiveProgress() >= 1)
		{
			_tutorialState ++;
			_robotFriendText.showText(String.Empty);
			// Stored as the opposite of the real position so that plantBomb's first call always
			// shows a message: STAY_IN if inside, PLANT_BOMB if outside.
			_inTheCircle = distanceToNest() >= 25;
			SWRVE.SendEvent("tutorial.enemyHiveKilled");
			SWRVE.SendUserAttributes();
			SWRVE.SendEvent("tutorial.objective1Done");
			SWRVE.SendUserAttributes();

		}
	}

	void plantBomb()
	{
		// Advances once an object named bomb(Clone) exists; the circle check below still runs in
		// the same call.
		if (GameObject.Find("bomb(Clone)"))
		{
			_tutorialState ++;
			_robotFriendText.showText(String.Empty);
		}

		if (distanceToNest() < 25 * 1f)
		{
			if (!_inTheCircle)
			{
				_robotFriendText.showText(Localizer.text("TUTORIAL_STAY_IN"), 0f);	
			}
			_inTheCircle = true;
		}
		else
		{
			if (_inTheCircle)
			{
				_robotFriendText.showText(Localizer.text("TUTORIAL_PLANT_BOMB"), 0f);
			}
			_inTheCircle = false;
		}
	}

	void showTurretButton()
	{
		float turretDoorRange = 7f;
		// Triggers within 7 units of the nest (49 squared).
		if (distanceToNest() < turretDoorRange * turretDoorRange)
		{
			_tutorialState ++;
			showTutorialBar();
			tutorialText.showText(Localizer.text("TUTORIAL_TAP_TO_DEPLOY_TURRET"));
			_levelController.getSlot(1).gameObject.SetActive(true);
			setHandIndicatorUIPosition(_levelController.getSlot(1).gameObject);
			focusSkillButton(1);
			_player.GetComponent<PlayerController>().disablePlayer();
			_player.GetComponent<AttackHandler>().preventAttacks = false;
			SWRVE.SendEvent("tutorial.turretInfo");
			SWRVE.SendUserAttributes();
			stopGame(1);
		}
	}

	void placeTurret()
	{
		// Exactly one deployed turret instance ends the step.
		if (_levelController.getSlot(1).getInstanceCount() == 1)
		{
			_tutorialState ++;
			startGame();
			hideTutorialBar();
			unlockActionButtons();
			SWRVE.SendEvent("tutorial.turretTap");
			SWRVE.SendUserAttributes();
		}
	}

	IEnumerator delayStep(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		_tutorialState ++;
	}
	
	void showKillElite()
	{
		_tutorialState ++;
		_robotFriendText.showText(Localizer.text("TUTORIAL_KILL_THE_ELITE"), 0f);
		SWRVE.SendEvent("tutorial.elite_info");
		SWRVE.SendUserAttributes();
	}
	
	void killElite()
	{
		// The step ends as soon as the current objective is any other.
		if (MissionController.Instance.getCurrentObjectiveName() != "OBJECTIVE_KILL_ELITE")
		{
			_tutorialState ++;
			_robotFriendText.showText(String.Empty);
			SWRVE.SendEvent("tutorial.objective2Done");
			SWRVE.SendUserAttributes();
		}
	}
	
	void showLocateTheWarp()
	{
		_tutorialState ++;
		_robotFriendText.showText(Localizer.text("TUTORIAL_LOCATE_WARP"), 0f);
	}

	void showMedkitButton()
	{
		// Returns without advancing when no medkit is equipped or it has already been used.
		if (_medkitSkillIndex < 0 || GameData.Instance.getItemUsed(_medkitSkillIndex) > _medkitUseCount)
		{
			return;
		}
		// Requires the player alive and below 80% health; 70 of 100 gives 0.7.
		if (_playerHealth &&
			_playerHealth.getHealth() > 0 &&
			_playerHealth.getHealth() / _playerHealth.getMaxHealth() < 0.8f)
		{
			_tutorialState ++;
			showTutorialBar(true);
			tutorialText.showText(Localizer.text("TUTORIAL_USE_MEDKIT"));
			_levelController.getSlot(_medkitSkillIndex).gameObject.SetActive(true);
			setHandIndicatorUIPosition(_levelController.getSlot(_medkitSkillIndex).gameObject);
			focusSkillButton(_medkitSkillIndex);
			_player.GetComponent<PlayerController>().disablePlayer();
			_player.GetComponent<AttackHandler>().preventAttacks = false;

			_playerHealth.setHitEffectIntensity(0.5f);
			stopGame(1);
		}
	}

	void useMedkit()
	{
		// Detects medkit use by its slot entering cooldown, and clears the hit effect set in
		// showMedkitButton.
		if (_levelController.getSlot(_medkitSkillIndex).isInCooldown())
		{
			_tutorialState ++;
			_playerHealth.setHitEffectIntensity(0);
			startGame();
			hideTutorialBar();
			unlockActionButtons();
		}
	}
}
