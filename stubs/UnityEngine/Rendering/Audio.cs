// Stand-in for Unity's AudioSource, AudioClip, AudioListener and UnityEngine.Audio's AudioMixerGroup (not Unity): nothing is heard; Play sets isPlaying until the clip ends.
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { name = ""; }
    }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private int _samples = 44100;
        [SerializeField] private int _frequency = 44100;

        private AudioClip() { name = ""; }

        /// <summary>A clip of lengthSamples at frequency (blank: nothing is heard).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The channels and stream arguments are ignored here, unlike Unity, which builds the
            // clip with them; only the name, sample count and frequency are kept, so length is
            // lengthSamples / frequency, e.g. 22050 samples at 44100 give 0.5 s.
            return new AudioClip { name = name, _samples = lengthSamples, _frequency = frequency };
        }

        public float length { get { return (float)_samples / _frequency; } }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private float _pitch = 1f;
        [SerializeField] private bool _loop;
        [SerializeField] private bool _mute;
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

        public void Play()
        {
            if (_clip == null) return;
            _playing = true;
            _paused = false;
            _startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }
    }
}
