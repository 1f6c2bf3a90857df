using UnityEngine;
public class AnimationRotator : MonoBehaviour
{
	Animation _animation;
	AttackHandler _attackHandler;
	AIHandler _aiHandler;
	float _stamp;
	int _animState = 0;


	void Start()
	{
		_animation = GetComponent<Animation>();
		_attackHandler = GetComponent<AttackHandler>();
		_aiHandler = GetComponent<AIHandler>();
		_animation.Play(_animation.clip.name);
		_stamp = Time.time;
		_animState = 0;
	}
	void Update()
	{
		switch (_animState)
		{
			// Cycles idle, run after 5 s, attack after 3 s, and idle again once the attack clip
			// ends; a missing clip skips ahead, and the time check is skipped that frame.
			case 0:
                if (_aiHandler.run == null)
                {
                    _animState = 1;
                }

				else if (Time.time - _stamp > 5)
				{
					_stamp = Time.time;
					_animation.Play(_aiHandler.run.name);
					_animState = 1;
				}
				break;
			case 1:
                if (_attackHandler.attackAnimation==null)
                {
                    _animState = 2;

                }
				else if (Time.time - _stamp > 3)
				{
					_stamp = Time.time;
					_animation.Play(_attackHandler.attackAnimation.name);
					_animState = 2;
				}
				break;
			case 2:
                if (_aiHandler.idle == null)
                {
                    _animState = 0;
                }
				else if (_animation.isPlaying == false)
				{
					_stamp = Time.time;
					_animation.Play(_aiHandler.idle.name);
					_animState = 0;
				}
				break;
		}
	}
}
