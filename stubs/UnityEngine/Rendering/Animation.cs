// Stand-in for Unity's Animator, Animation, AnimationState, AnimationClip, AnimationEvent and related types (not Unity): they keep parameters, states and play times; nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float _length = 1f;
        [SerializeField] private WrapMode _wrapMode = WrapMode.Default;

        public AnimationClip() { name = ""; }

        /// <summary>Length in seconds (a blank clip lasts 1 s; the setter is the stand-in's, for the host).</summary>
        public float length { get { return _length; } set { _length = Mathf.Max(0f, value); } }

        public WrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }

        /// <summary>
        /// The body is empty in this stub, so the object is left as it is; Unity samples the clip
        /// at that time and applies the pose to the object.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public struct AnimatorClipInfo
    {
        public float weight { get; set; }
    }

    public sealed class AnimationEvent
    {
        public AnimatorClipInfo animatorClipInfo { get; set; }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, object> _params;
        private string _state = "";
        private float _stateStart;

        private Dictionary<string, object> Params { get { return _params ?? (_params = new Dictionary<string, object>()); } }

        /// <summary>
        /// Parameters are only stored in this stub and no state machine reads them, so changing one
        /// triggers no transition, unlike Unity's Animator.
        /// </summary>
        public void SetBool(string name, bool value) { Params[name] = value; }

        public void SetFloat(string name, float value) { Params[name] = value; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // This stub ignores layer and normalizedTime and accepts any name, recording only the
            // state name and the start time; Unity starts the state at the given normalized time
            // on the given layer.
            _state = stateName ?? "";
            _stateStart = Time.time;
        }
    }

    public sealed class AnimationState
    {
        internal Animation _owner;
        internal bool _playing;
        internal float _timeAtStart;
        internal float _startedAt;

        public string name { get; set; }

        public AnimationClip clip { get; internal set; }

        public float speed { get; set; } = 1f;

        public WrapMode wrapMode { get; set; }

        /// <summary>The clip's length (1 s for a state without a clip).</summary>
        public float length { get { return clip != null ? clip.length : 1f; } }

        public float time
        {
            get { return _playing ? _timeAtStart + (Time.time - _startedAt) * speed : _timeAtStart; }
            set
            {
                _timeAtStart = value;
                _startedAt = Time.time;
            }
        }

        internal void Start(float at)
        {
            _playing = true;
            _timeAtStart = at;
            _startedAt = Time.time;
        }

        internal WrapMode EffectiveWrap
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
                return _owner != null ? _owner.wrapMode : WrapMode.Once;
            }
        }

        // A state plays until a clamped (Once/Default) clip reaches its end.
        internal bool Running
        {
            get
            {
                if (!_playing) return false;
                WrapMode w = EffectiveWrap;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
                float t = time;
                return speed >= 0f ? t < length : t > 0f;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private AnimationClip _clip;
        [SerializeField] private bool _playAutomatically = true;
        [SerializeField] private WrapMode _wrapMode = WrapMode.Default;
        [SerializeField] private AnimationClip[] _clips = new AnimationClip[0];
        private List<AnimationState> _states;

        private List<AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    if (_clip != null) State(_clip.name, true);
                    if (_clips != null) foreach (AnimationClip c in _clips) if (c != null) State(c.name, true);
                }
                return _states;
            }
        }

        public AnimationClip clip { get { return _clip; } set { _clip = value; if (value != null) State(value.name, true); } }

        public bool playAutomatically { get { return _playAutomatically; } set { _playAutomatically = value; } }

        public WrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }

        /// <summary>The state of that name; the stand-in makes one on first use (its clip is the component's clip of that name, if any).</summary>
        public AnimationState this[string name] { get { return State(name, true); } }

        private AnimationState State(string name, bool create)
        {
            if (name == null) return null;
            foreach (AnimationState s in States) if (s.name == name) return s;
            if (!create) return null;
            AnimationClip found = null;
            if (_clip != null && _clip.name == name) found = _clip;
            if (found == null && _clips != null) foreach (AnimationClip c in _clips) if (c != null && c.name == name) found = c;
            var state = new AnimationState { name = name, clip = found, _owner = this };
            _states.Add(state);
            return state;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = State(newName, true);
            s.clip = clip;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = State(name, false);
            return s != null ? s.clip : null;
        }

        public bool isPlaying
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                foreach (AnimationState s in States) if (s.Running) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = State(name, false);
            return s != null && enabled && gameObject != null && gameObject.activeInHierarchy && s.Running;
        }

        public bool Play() { return _clip != null && Play(_clip.name); }

        /// <summary>Plays the named state from the start, stopping the others; playing the state that is running keeps its time.</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            // Unlike Unity, which returns false when there is no clip of that name, this stub
            // makes a clipless state on demand and always returns true; the mode argument is
            // ignored, so every other state stops whatever mode is passed.
            AnimationState target = State(animation, true);
            foreach (AnimationState s in States) if (s != target) s._playing = false;
            if (!target.Running) target.Start(target._playing ? 0f : target._timeAtStart >= target.length ? 0f : target._timeAtStart);
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States)
            {
                s._playing = false;
                s._timeAtStart = 0f;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in States) s.time = 0f;
        }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
    }
}
