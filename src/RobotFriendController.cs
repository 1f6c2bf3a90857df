using UnityEngine;

/**
 * \brief AI for "robot" monster.
 * \details Friendly robot that follows the player, attacks hostile targets and shows random comments.
 * */

public class RobotFriendController : AIHandler
{
	/**< Interval between random comments appearance */
	[Tooltip("If < 0 random comments are disabled")]
	//! Interval between random comments appearance. If < 0 random comments are disabled.
	public float randomCommentDelay;
	//! Last comment timestamp.
	private float _lastRandomComment;
	//! Player's attack handler.
	private AttackHandler _playerAttackHandler;
	//! Is retargeting allowed?
	private bool _allowRetargeting;
	//! Comments strings.
	private string[] _randomComments;
	//! Enemy's base movement speed.
	private float _baseSpeed;
	//! Ingame text with comments displayed.
	private IngameTextHandler _ingameText;
	//! Player.
	private GameObject _player;

	/**< Number of a last comment id */
	[Tooltip("Type here last ID's number, e.g.: 29")]
	//! Number of a last comment id. Type here last ID's number, e.g.: 29
	public int LastIdNumber = 29;

	//! ID prefix of all comment ids.
	private string IdPrefix = "ROBO_COMMENTS_";

	protected override void Start()
	{
		base.Start();

		_allowRetargeting = false;

		// Loads ids ROBO_COMMENTS_0 through LastIdNumber, so the array has LastIdNumber+1 entries.
		_randomComments = new string[LastIdNumber + 1];
		for(int i = 0; i <= LastIdNumber; i++)
		{
			_randomComments[i] = Localizer.text(IdPrefix + i);
		}
		_ingameText = GetComponent<IngameTextHandler>();

		_baseSpeed = _movementHandler.speed;
	}

	protected override void Update()
	{
		base.Update();

		if(_player == null)
		{
			// Looked up each frame until found, because the player may appear after the robot.
			_player = GameObject.FindWithTag("Player");
		}

		if(_attackHandler)
		{
			// Drops targets that left range, so the robot falls back to following.
			if(!_attackHandler.isInAttackRange())
			{
				_attackHandler.setTarget(null);
			}
		}

		if(!_movementHandler.hasTarget())
		{
			if(_player != null)
			{
				_movementHandler.setTarget(_player);
				_playerAttackHandler = _player.GetComponent<AttackHandler>();
			}
		}

		if(_allowRetargeting)
		{
			// Retargeting runs at most every 0.5 s.
			if(Time.time - _lastTargetCheckStamp > 0.5f)
			{
				findTarget();
			}
		}

		if(_attackHandler)
		{
			if(_attackHandler.getTarget() == null)
			{
				// Takes the player's target; needs _playerAttackHandler, which is set only once
				// the player was found.
				if(_playerAttackHandler)
				{
					_attackHandler.setTarget(_playerAttackHandler.getTarget());
				}
				_allowRetargeting = true;
			}
		}

		if(_ingameText && randomCommentDelay > 0f)
		{
			if(Time.time - _lastRandomComment > randomCommentDelay)
			{
				_lastRandomComment = Time.time;
				_ingameText.showText(Utils.randomFromArray(_randomComments));
			}
		}

		if(_player)
		{
			float dist = Vector3.Distance(transform.position, _player.transform.position);
			// Beyond 20 units it stops fighting and moves at triple speed to catch up.
			if(dist > 20)
			{
				if(_attackHandler) // stop attacking, to hurry up to player
				{
					_attackHandler.setTarget(null);
				}
				_movementHandler.speed = _baseSpeed * 3;
			}
			else
			{
				_movementHandler.speed = _baseSpeed;
			}
		}
	}

	protected override void findTarget()
	{
		_lastTargetCheckStamp = Time.time;

		if(!_attackHandler)
		{
			return;
		}

		// Allowed retargeting forces a new search even when the current target is valid.
		if(_attackHandler.getTarget() == null || !_attackHandler.isInAttackRange() || _allowRetargeting)
		{
			_attackHandler.setTarget(LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, HealthType.TYPE_HOSTILE, _attackHandler.getRange()));
			_allowRetargeting = false;
		}
	}

	/// <summary>
	/// Left empty so being hit does not make the robot switch targets.
	/// </summary>
	protected override void attackedBy(GameObject attacker)
	{
	}

	public override void reset()
	{
		base.reset();

		// Delays the first comment by a full interval after reset.
		_lastRandomComment = Time.time;

		IngameTextHandler ingameText = GetComponent<IngameTextHandler>();
		if(ingameText)
		{
			ingameText.hideText();
		}
	}
}
