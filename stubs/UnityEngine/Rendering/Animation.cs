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

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float _length = 1f;
        [SerializeField] private float _frameRate = 60f;
        [SerializeField] private WrapMode _wrapMode = WrapMode.Default;
        [SerializeField] private bool _legacy = true;

        public AnimationClip() { name = ""; }

        /// <summary>Length in seconds (a blank clip lasts 1 s; the setter is the stand-in's, for the host).</summary>
        public float length { get { return _length; } set { _length = Mathf.Max(0f, value); } }

        public float frameRate { get { return _frameRate; } set { _frameRate = value; } }

        public WrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }

        public bool legacy { get { return _legacy; } set { _legacy = value; } }

        public void SampleAnimation(GameObject go, float time) { }

        public void AddEvent(AnimationEvent evt) { }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }

        public float weight { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _normalizedTime;
        internal float _length;
        internal bool _loop;

        public bool IsName(string name) { return name == _name || (_name != null && _name.EndsWith("." + name)); }

        public int fullPathHash { get { return Animator.StringToHash(_name ?? ""); } }

        public int shortNameHash { get { return Animator.StringToHash(_name ?? ""); } }

        public int nameHash { get { return fullPathHash; } }

        public float normalizedTime { get { return _normalizedTime; } }

        public float length { get { return _length; } }

        public bool loop { get { return _loop; } }

        public float speed { get { return 1f; } }

        public bool IsTag(string tag) { return false; }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";

        public string stringParameter { get; set; } = "";

        public float floatParameter { get; set; }

        public int intParameter { get; set; }

        public Object objectReferenceParameter { get; set; }

        public float time { get; set; }

        public AnimatorClipInfo animatorClipInfo { get; set; }

        public AnimationState animationState { get; set; }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, object> _params;
        private HashSet<string> _triggers;
        private string _state = "";
        private float _stateStart;
        [SerializeField] private float _speed = 1f;
        [SerializeField] private bool _applyRootMotion;
        [SerializeField] private RuntimeAnimatorController _runtimeAnimatorController;
        [SerializeField] private AnimatorUpdateMode _updateMode;
        [SerializeField] private AnimatorCullingMode _cullingMode;

        private Dictionary<string, object> Params { get { return _params ?? (_params = new Dictionary<string, object>()); } }

        private HashSet<string> Triggers { get { return _triggers ?? (_triggers = new HashSet<string>()); } }

        private static readonly Dictionary<int, string> s_hashNames = new Dictionary<int, string>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                s_hashNames[h] = name;
                return h;
            }
        }

        private static string NameOf(int id)
        {
            string name;
            return s_hashNames.TryGetValue(id, out name) ? name : "#" + id;
        }

        public float speed { get { return _speed; } set { _speed = value; } }

        public bool applyRootMotion { get { return _applyRootMotion; } set { _applyRootMotion = value; } }

        public RuntimeAnimatorController runtimeAnimatorController { get { return _runtimeAnimatorController; } set { _runtimeAnimatorController = value; } }

        public AnimatorUpdateMode updateMode { get { return _updateMode; } set { _updateMode = value; } }

        public AnimatorCullingMode cullingMode { get { return _cullingMode; } set { _cullingMode = value; } }

        public bool isInitialized { get { return true; } }

        public Vector3 deltaPosition { get { return Vector3.zero; } }

        public Quaternion deltaRotation { get { return Quaternion.identity; } }

        public Vector3 velocity { get { return Vector3.zero; } }

        public bool isHuman { get { return false; } }

        public int layerCount { get { return 1; } }

        public void SetBool(string name, bool value) { Params[name] = value; }

        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }

        public bool GetBool(string name) { object v; return Params.TryGetValue(name, out v) && v is bool b && b; }

        public bool GetBool(int id) { return GetBool(NameOf(id)); }

        public void SetFloat(string name, float value) { Params[name] = value; }

        public void SetFloat(string name, float value, float dampTime, float deltaTime) { Params[name] = value; }

        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }

        public float GetFloat(string name) { object v; return Params.TryGetValue(name, out v) && v is float f ? f : 0f; }

        public float GetFloat(int id) { return GetFloat(NameOf(id)); }

        public void SetInteger(string name, int value) { Params[name] = value; }

        public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }

        public int GetInteger(string name) { object v; return Params.TryGetValue(name, out v) && v is int i ? i : 0; }

        public int GetInteger(int id) { return GetInteger(NameOf(id)); }

        public void SetTrigger(string name) { Triggers.Add(name); }

        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }

        public void ResetTrigger(string name) { Triggers.Remove(name); }

        public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }

        /// <summary>Whether a trigger is set and not yet reset (the stand-in's; no state machine consumes it).</summary>
        internal bool IsTriggerSet(string name) { return Triggers.Contains(name); }

        /// <summary>The state last played (the stand-in has no state machine).</summary>
        internal string currentState { get { return _state; } }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _state = stateName ?? "";
            _stateStart = Time.time;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(NameOf(stateNameHash), layer, normalizedTime); }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }

        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f) { Play(stateName, layer); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { _name = _state, _length = 1f, _normalizedTime = (Time.time - _stateStart) * _speed };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }

        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        public void Rebind() { Params.Clear(); Triggers.Clear(); _state = ""; }

        public void Update(float deltaTime) { }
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

        public float weight { get; set; } = 1f;

        public bool enabled { get { return _playing; } set { if (value && !_playing) Start(0f); else if (!value) _playing = false; } }

        public int layer { get; set; }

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

        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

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

        public bool animatePhysics { get; set; }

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

        public void RemoveClip(string clipName)
        {
            AnimationState s = State(clipName, false);
            if (s != null) States.Remove(s);
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = State(name, false);
            return s != null ? s.clip : null;
        }

        public int GetClipCount() { return States.Count; }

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

        public bool Play(PlayMode mode) { return Play(); }

        /// <summary>Plays the named state from the start, stopping the others; playing the state that is running keeps its time.</summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState target = State(animation, true);
            foreach (AnimationState s in States) if (s != target) s._playing = false;
            if (!target.Running) target.Start(target._playing ? 0f : target._timeAtStart >= target.length ? 0f : target._timeAtStart);
            return true;
        }

        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(animation, mode);
            return State(animation, false);
        }

        public void Stop()
        {
            foreach (AnimationState s in States)
            {
                s._playing = false;
                s._timeAtStart = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = State(name, false);
            if (s == null) return;
            s._playing = false;
            s._timeAtStart = 0f;
        }

        public void Rewind()
        {
            foreach (AnimationState s in States) s.time = 0f;
        }

        public void Rewind(string name)
        {
            AnimationState s = State(name, false);
            if (s != null) s.time = 0f;
        }

        public void Sample() { }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }
}
