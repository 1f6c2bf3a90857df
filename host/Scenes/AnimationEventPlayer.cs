// The host's stand-in for an animation clip's event: the clips are art that isn't here, so the host sends the event's message itself.
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays the part of an AnimationEvent on a clip that the object's Animator plays from its start:
    /// once `time` seconds (game time) have passed while the object is active, it sends
    /// `functionName` to the object, as Unity calls an animation event's function.
    /// </summary>
    public class AnimationEventPlayer : MonoBehaviour
    {
        public string functionName;
        public float time;

        private float _elapsed;
        private bool _sent;

        void Update()
        {
            if (_sent)
            {
                return;
            }
            Animator animator = GetComponent<Animator>();
            if (animator != null && !animator.enabled)
            {
                return;
            }
            _elapsed += Time.deltaTime;
            if (_elapsed >= time)
            {
                _sent = true;
                SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
