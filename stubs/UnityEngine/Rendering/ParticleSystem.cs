// Stand-in for Unity 5.5's ParticleSystem with its modules, Particle, Burst, MinMaxCurve and MinMaxGradient (not Unity): settings and emitted particles are kept; nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private MinMaxCurve _startLifetime = 5f;
        [SerializeField] private MinMaxCurve _startSize = 1f;
        [SerializeField] private MinMaxGradient _startColor = Color.white;
        [SerializeField] private ParticleSystemSimulationSpace _simulationSpace;
        [SerializeField] private int _maxParticles = 1000;
        [SerializeField] private bool _emissionEnabled = true;
        [SerializeField] private Burst[] _bursts = new Burst[0];
        [SerializeField] private float _shapeAngle = 25f;
        [SerializeField] private float _shapeLength = 5f;
        [SerializeField] private MinMaxGradient _colorOverLifetime = Color.white;
        [SerializeField] private uint _randomSeed;
        [SerializeField] private bool _useAutoRandomSeed = true;
        private List<Particle> _particles;
        private bool _stopped;
        private bool _paused;
        private float _time;

        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode _mode;
            private float _min;
            private float _max;
            private AnimationCurve _curve;

            public MinMaxCurve(float constant)
            {
                _mode = ParticleSystemCurveMode.Constant;
                _min = constant;
                _max = constant;
                _curve = null;
            }

            public float constantMax { get { return _max; } set { _max = value; } }

            public float Evaluate(float time) { return _mode == ParticleSystemCurveMode.TwoConstants ? (_min + _max) * 0.5f : _max; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode _mode;
            private Color _colorMin;
            private Color _colorMax;
            private Gradient _gradient;

            public MinMaxGradient(Color color)
            {
                _mode = ParticleSystemGradientMode.Color;
                _colorMin = color;
                _colorMax = color;
                _gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                _mode = ParticleSystemGradientMode.Gradient;
                _colorMin = Color.white;
                _colorMax = Color.white;
                _gradient = gradient;
            }

            public Color color { get { return _colorMax; } set { _colorMax = value; _colorMin = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }

            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        private List<Particle> Particles { get { return _particles ?? (_particles = new List<Particle>()); } }

        // ---- Modules: views on the system, as in Unity (setting through a copy changes the system) ----

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct MainModule
        {
            private readonly ParticleSystem _ps;

            internal MainModule(ParticleSystem ps) { _ps = ps; }

            public MinMaxCurve startSize { get { return _ps._startSize; } set { _ps._startSize = value; } }

            public float startSizeMultiplier { get { return _ps._startSize.constantMax; } set { _ps._startSize.constantMax = value; } }

            public MinMaxGradient startColor { get { return _ps._startColor; } set { _ps._startColor = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;

            internal EmissionModule(ParticleSystem ps) { _ps = ps; }

            public bool enabled { get { return _ps._emissionEnabled; } set { _ps._emissionEnabled = value; } }

            public void SetBursts(Burst[] bursts) { _ps._bursts = bursts != null ? (Burst[])bursts.Clone() : new Burst[0]; }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _ps;

            internal ShapeModule(ParticleSystem ps) { _ps = ps; }

            public float angle { get { return _ps._shapeAngle; } set { _ps._shapeAngle = value; } }

            public float length { get { return _ps._shapeLength; } set { _ps._shapeLength = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem _ps;

            internal ColorOverLifetimeModule(ParticleSystem ps) { _ps = ps; }

            public MinMaxGradient color { get { return _ps._colorOverLifetime; } set { _ps._colorOverLifetime = value; } }
        }

        public struct Burst
        {
            private float _time;
            private short _minCount;
            private short _maxCount;

            public Burst(float _time, short _count)
            {
                this._time = _time;
                _minCount = _count;
                _maxCount = _count;
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }

            public float remainingLifetime { get; set; }

            public float startLifetime { get; set; }

            public float startSize { get; set; }

            public Color32 startColor { get; set; }

            public uint randomSeed { get; set; }
        }

        // ---- Playback (data only) ----

        /// <summary>Playing unless stopped or paused (a system plays on awake by default) while its object is active.</summary>
        public bool isPlaying { get { return !_stopped && !_paused && (_playOnAwake || _everPlayed) && gameObject != null && gameObject.activeInHierarchy; } }

        private bool _everPlayed;

        public float time { get { return _time; } set { _time = Mathf.Max(0f, value); } }

        public uint randomSeed { get { return _randomSeed; } set { _randomSeed = value; } }

        public bool useAutoRandomSeed { get { return _useAutoRandomSeed; } set { _useAutoRandomSeed = value; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            _stopped = false;
            _paused = false;
            _everPlayed = true;
            if (withChildren) ForChildren(ps => ps.Play(false));
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            _stopped = true;
            _paused = false;
            _time = 0f;
            if (withChildren) ForChildren(ps => ps.Stop(false));
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            Particles.Clear();
            if (withChildren) ForChildren(ps => ps.Clear(false));
        }

        /// <summary>Adds count particles at the system's position with its start lifetime, size and colour.</summary>
        public void Emit(int count)
        {
            // Every particle starts at one point, and neither the shape module nor a start speed
            // is applied; Unity's Emit places particles by the shape module and gives them a start
            // velocity.
            for (int i = 0; i < count && Particles.Count < _maxParticles; i++)
            {
                float life = _startLifetime.Evaluate(0f);
                Particles.Add(new Particle
                {
                    position = _simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero,
                    remainingLifetime = life,
                    startLifetime = life,
                    startSize = _startSize.Evaluate(0f),
                    startColor = _startColor.color,
                    randomSeed = (uint)Random.Range(0, int.MaxValue)
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            if (particles == null) return 0;
            int n = Mathf.Min(particles.Length, Particles.Count);
            Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Particles.Clear();
            if (particles == null) return;
            for (int i = 0; i < size && i < particles.Length; i++) Particles.Add(particles[i]);
        }

        private void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) if (ps != this) action(ps);
        }
    }
}
