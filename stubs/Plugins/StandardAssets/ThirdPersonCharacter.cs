// Stand-in for the game's changed copy of Unity Standard Assets' ThirdPersonCharacter (not Unity's): Move moves and turns its
// transform by the move vector at its speed on the ground plane; the game's additions (Stop, setLookTarget, GetSpeed,
// GetForwardAmount, getMovementVector, a public m_Animator) as their callers use them.
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonCharacter : MonoBehaviour
    {
        [Tooltip("Units a second for a move vector of length 1 and a speed modifier of 1, sprinting (walking is half).")]
        public float m_MoveSpeed = 4f;
        [Tooltip("Degrees a second that the character turns toward where it moves or looks.")]
        public float m_TurnSpeed = 720f;
        public Animator m_Animator;

        private Vector3 _move;
        private float _speed;
        private float _forwardAmount;
        private GameObject _lookTarget;

        void Awake()
        {
            if (m_Animator == null)
            {
                m_Animator = GetComponent<Animator>();
            }
        }

        /// <summary>Moves this frame along move (y dropped), speedModifier times its speed, facing the look target if any, else the move.</summary>
        public void Move(Vector3 move, bool crouch, bool jump, bool sprint, float speedModifier)
        {
            _move = new Vector3(move.x, 0f, move.z);
            float speed = m_MoveSpeed * speedModifier * (sprint ? 1f : 0.5f);
            _speed = _move.magnitude * speed;
            transform.position = transform.position + _move * speed * Time.deltaTime;
            float turn = TurnTowards(_lookTarget != null ? _lookTarget.transform.position - transform.position : _move);
            _forwardAmount = _move.sqrMagnitude > 0f ? Vector3.Dot(_move.normalized, transform.forward) : 0f;
            Animate(_forwardAmount * Mathf.Min(_move.magnitude, 1f), turn);
        }

        /// <summary>Stands still.</summary>
        public void Stop()
        {
            _move = Vector3.zero;
            _speed = 0f;
            _forwardAmount = 0f;
            Animate(0f, 0f);
        }

        /// <summary>The object to face while moving or standing; null faces the way it moves.</summary>
        public void setLookTarget(GameObject target)
        {
            _lookTarget = target;
        }

        /// <summary>Units a second of the last move.</summary>
        public float GetSpeed()
        {
            return _speed;
        }

        /// <summary>How much the last move went the way the character faces, -1 (backwards) to 1.</summary>
        public float GetForwardAmount()
        {
            return _forwardAmount;
        }

        /// <summary>The last move vector (zero after Stop).</summary>
        public Vector3 getMovementVector()
        {
            return _move;
        }

        void Update()
        {
            // Standing, the character keeps turning toward its look target.
            if (_lookTarget != null && _move == Vector3.zero)
            {
                TurnTowards(_lookTarget.transform.position - transform.position);
            }
        }

        // Turns about y toward the direction at the turn speed; returns the share of a half turn still to go (-1..1).
        private float TurnTowards(Vector3 direction)
        {
            if (direction.x * direction.x + direction.z * direction.z < 1e-8f)
            {
                return 0f;
            }
            float yaw = transform.eulerAngles.y;
            float target = System.MathF.Atan2(direction.x, direction.z) * 180f / System.MathF.PI;
            float delta = ((target - yaw) % 360f + 540f) % 360f - 180f;
            float step = m_TurnSpeed * Time.deltaTime;
            float turned = delta > step ? step : (delta < -step ? -step : delta);
            transform.eulerAngles = new Vector3(0f, yaw + turned, 0f);
            return (delta - turned) / 180f;
        }

        private void Animate(float forward, float turn)
        {
            if (m_Animator != null)
            {
                m_Animator.SetFloat("Forward", forward);
                m_Animator.SetFloat("Turn", turn);
            }
        }
    }
}
