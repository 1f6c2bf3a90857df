// Stand-in for Unity's AudioSource, AudioClip, AudioListener and UnityEngine.Audio's AudioMixer/AudioMixerGroup (not Unity): nothing is heard; Play sets isPlaying until the clip ends.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private Dictionary<string, float> _params;

        public AudioMixer() { name = ""; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool SetFloat(string name, float value)
        {
            (_params ?? (_params = new Dictionary<string, float>()))[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return _params != null && _params.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name) { return _params != null && _params.Remove(name); }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new AudioMixerGroup[0]; }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { name = ""; }

        public AudioMixer audioMixer { get; set; }
    }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private int _samples = 44100;
        [SerializeField] private int _channels = 1;
        [SerializeField] private int _frequency = 44100;

        private AudioClip() { name = ""; }

        /// <summary>A silent clip; its length is lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = Mathf.Max(1, frequency) };
        }

        public float length { get { return (float)_samples / _frequency; } }

        public int samples { get { return _samples; } }

        public int channels { get { return _channels; } }

        public int frequency { get { return _frequency; } }

        public bool LoadAudioData() { return true; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _mute;
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private float _spatialBlend;
        [SerializeField] private int _priority = 128;
        [SerializeField] private float _minDistance = 1f;
        [SerializeField] private float _maxDistance = 500f;
        [SerializeField] private bool _ignoreListenerPause;
        [SerializeField] private AudioMixerGroup _outputAudioMixerGroup;
        private bool _playing;
        private bool _paused;
        private float _startTime;
        private float _pausedAt;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }

        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

        public float pitch { get { return _pitch; } set { _pitch = value; } }

        public bool loop { get { return _loop; } set { _loop = value; } }

        public bool mute { get { return _mute; } set { _mute = value; } }

        public bool playOnAwake { get { return _playOnAwake; } set { _playOnAwake = value; } }

        public float spatialBlend { get { return _spatialBlend; } set { _spatialBlend = Mathf.Clamp01(value); } }

        public int priority { get { return _priority; } set { _priority = value; } }

        public float minDistance { get { return _minDistance; } set { _minDistance = value; } }

        public float maxDistance { get { return _maxDistance; } set { _maxDistance = value; } }

        public bool ignoreListenerPause { get { return _ignoreListenerPause; } set { _ignoreListenerPause = value; } }

        public AudioMixerGroup outputAudioMixerGroup { get { return _outputAudioMixerGroup; } set { _outputAudioMixerGroup = value; } }

        private float Elapsed { get { return (_paused ? _pausedAt : Time.unscaledTime) - _startTime; } }

        private float Duration { get { return _clip != null ? _clip.length / Mathf.Max(Mathf.Abs(_pitch), 1e-4f) : 0f; } }

        /// <summary>Playing from Play until Stop, or until a non-looping clip has run its length (real time, pitch applied).</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused || _clip == null || gameObject == null || !gameObject.activeInHierarchy || !enabled) return false;
                return _loop || Elapsed < Duration;
            }
        }

        public float time
        {
            get
            {
                if (!_playing || _clip == null) return 0f;
                float t = Elapsed * Mathf.Abs(_pitch);
                return _loop && _clip.length > 0f ? t % _clip.length : Mathf.Min(t, _clip.length);
            }
            set { _startTime = (_paused ? _pausedAt : Time.unscaledTime) - value / Mathf.Max(Mathf.Abs(_pitch), 1e-4f); }
        }

        public void Play()
        {
            if (_clip == null) return;
            _playing = true;
            _paused = false;
            _startTime = Time.unscaledTime;
        }

        public void Play(ulong delay) { Play(); }

        public void PlayDelayed(float delay)
        {
            Play();
            _startTime += delay;
        }

        public void PlayOneShot(AudioClip clip) { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (!_playing || _paused) return;
            _paused = true;
            _pausedAt = Time.unscaledTime;
        }

        public void UnPause()
        {
            if (!_paused) return;
            _startTime += Time.unscaledTime - _pausedAt;
            _paused = false;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
