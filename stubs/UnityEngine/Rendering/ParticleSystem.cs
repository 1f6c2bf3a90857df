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

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Circle = 10,
        Edge = 12
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;
        [SerializeField] private bool _loop = true;
        [SerializeField] private bool _playOnAwake = true;
        [SerializeField] private MinMaxCurve _startLifetime = 5f;
        [SerializeField] private MinMaxCurve _startSpeed = 5f;
        [SerializeField] private MinMaxCurve _startSize = 1f;
        [SerializeField] private MinMaxCurve _startRotation = 0f;
        [SerializeField] private MinMaxCurve _startDelay = 0f;
        [SerializeField] private MinMaxCurve _gravityModifier = 0f;
        [SerializeField] private MinMaxGradient _startColor = Color.white;
        [SerializeField] private ParticleSystemSimulationSpace _simulationSpace;
        [SerializeField] private float _simulationSpeed = 1f;
        [SerializeField] private int _maxParticles = 1000;
        [SerializeField] private bool _emissionEnabled = true;
        [SerializeField] private MinMaxCurve _rateOverTime = 10f;
        [SerializeField] private Burst[] _bursts = new Burst[0];
        [SerializeField] private bool _shapeEnabled = true;
        [SerializeField] private ParticleSystemShapeType _shapeType = ParticleSystemShapeType.Cone;
        [SerializeField] private float _shapeRadius = 1f;
        [SerializeField] private float _shapeAngle = 25f;
        [SerializeField] private float _shapeLength = 5f;
        [SerializeField] private float _shapeArc = 360f;
        [SerializeField] private bool _colorOverLifetimeEnabled;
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

            public MinMaxCurve(float min, float max)
            {
                _mode = ParticleSystemCurveMode.TwoConstants;
                _min = min;
                _max = max;
                _curve = null;
            }

            public ParticleSystemCurveMode mode { get { return _mode; } set { _mode = value; } }

            public float constant { get { return _max; } set { _max = value; _min = value; } }

            public float constantMin { get { return _min; } set { _min = value; } }

            public float constantMax { get { return _max; } set { _max = value; } }

            public AnimationCurve curve { get { return _curve; } set { _curve = value; } }

            public float curveMultiplier { get { return _max; } set { _max = value; } }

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

            public MinMaxGradient(Color min, Color max)
            {
                _mode = ParticleSystemGradientMode.TwoColors;
                _colorMin = min;
                _colorMax = max;
                _gradient = null;
            }

            public ParticleSystemGradientMode mode { get { return _mode; } set { _mode = value; } }

            public Color color { get { return _colorMax; } set { _colorMax = value; _colorMin = value; } }

            public Color colorMin { get { return _colorMin; } set { _colorMin = value; } }

            public Color colorMax { get { return _colorMax; } set { _colorMax = value; } }

            public Gradient gradient { get { return _gradient; } set { _gradient = value; } }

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

            public float duration { get { return _ps._duration; } set { _ps._duration = value; } }

            public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }

            public bool playOnAwake { get { return _ps._playOnAwake; } set { _ps._playOnAwake = value; } }

            public MinMaxCurve startLifetime { get { return _ps._startLifetime; } set { _ps._startLifetime = value; } }

            public float startLifetimeMultiplier { get { return _ps._startLifetime.constantMax; } set { _ps._startLifetime.constantMax = value; } }

            public MinMaxCurve startSpeed { get { return _ps._startSpeed; } set { _ps._startSpeed = value; } }

            public float startSpeedMultiplier { get { return _ps._startSpeed.constantMax; } set { _ps._startSpeed.constantMax = value; } }

            public MinMaxCurve startSize { get { return _ps._startSize; } set { _ps._startSize = value; } }

            public float startSizeMultiplier { get { return _ps._startSize.constantMax; } set { _ps._startSize.constantMax = value; } }

            public MinMaxCurve startRotation { get { return _ps._startRotation; } set { _ps._startRotation = value; } }

            public MinMaxCurve startDelay { get { return _ps._startDelay; } set { _ps._startDelay = value; } }

            public MinMaxCurve gravityModifier { get { return _ps._gravityModifier; } set { _ps._gravityModifier = value; } }

            public MinMaxGradient startColor { get { return _ps._startColor; } set { _ps._startColor = value; } }

            public ParticleSystemSimulationSpace simulationSpace { get { return _ps._simulationSpace; } set { _ps._simulationSpace = value; } }

            public float simulationSpeed { get { return _ps._simulationSpeed; } set { _ps._simulationSpeed = value; } }

            public int maxParticles { get { return _ps._maxParticles; } set { _ps._maxParticles = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;

            internal EmissionModule(ParticleSystem ps) { _ps = ps; }

            public bool enabled { get { return _ps._emissionEnabled; } set { _ps._emissionEnabled = value; } }

            public MinMaxCurve rateOverTime { get { return _ps._rateOverTime; } set { _ps._rateOverTime = value; } }

            public float rateOverTimeMultiplier { get { return _ps._rateOverTime.constantMax; } set { _ps._rateOverTime.constantMax = value; } }

            public MinMaxCurve rate { get { return _ps._rateOverTime; } set { _ps._rateOverTime = value; } }

            public int burstCount { get { return _ps._bursts.Length; } }

            public void SetBursts(Burst[] bursts) { _ps._bursts = bursts != null ? (Burst[])bursts.Clone() : new Burst[0]; }

            public void SetBursts(Burst[] bursts, int size)
            {
                var copy = new Burst[bursts != null ? Mathf.Min(size, bursts.Length) : 0];
                if (bursts != null) System.Array.Copy(bursts, copy, copy.Length);
                _ps._bursts = copy;
            }

            public int GetBursts(Burst[] bursts)
            {
                if (bursts == null) return 0;
                int n = Mathf.Min(bursts.Length, _ps._bursts.Length);
                System.Array.Copy(_ps._bursts, bursts, n);
                return n;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _ps;

            internal ShapeModule(ParticleSystem ps) { _ps = ps; }

            public bool enabled { get { return _ps._shapeEnabled; } set { _ps._shapeEnabled = value; } }

            public ParticleSystemShapeType shapeType { get { return _ps._shapeType; } set { _ps._shapeType = value; } }

            public float radius { get { return _ps._shapeRadius; } set { _ps._shapeRadius = value; } }

            public float angle { get { return _ps._shapeAngle; } set { _ps._shapeAngle = value; } }

            public float length { get { return _ps._shapeLength; } set { _ps._shapeLength = value; } }

            public float arc { get { return _ps._shapeArc; } set { _ps._shapeArc = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem _ps;

            internal ColorOverLifetimeModule(ParticleSystem ps) { _ps = ps; }

            public bool enabled { get { return _ps._colorOverLifetimeEnabled; } set { _ps._colorOverLifetimeEnabled = value; } }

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

            public Burst(float _time, short _minCount, short _maxCount)
            {
                this._time = _time;
                this._minCount = _minCount;
                this._maxCount = _maxCount;
            }

            public float time { get { return _time; } set { _time = value; } }

            public short minCount { get { return _minCount; } set { _minCount = value; } }

            public short maxCount { get { return _maxCount; } set { _maxCount = value; } }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }

            public Vector3 velocity { get; set; }

            public float remainingLifetime { get; set; }

            public float startLifetime { get; set; }

            public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }

            public float startSize { get; set; }

            public Color32 startColor { get; set; }

            public float rotation { get; set; }

            public Vector3 angularVelocity3D { get; set; }

            public uint randomSeed { get; set; }
        }

        // ---- Playback (data only) ----

        /// <summary>Playing unless stopped or paused (a system plays on awake by default) while its object is active.</summary>
        public bool isPlaying { get { return !_stopped && !_paused && (_playOnAwake || _everPlayed) && gameObject != null && gameObject.activeInHierarchy; } }

        public bool isStopped { get { return !isPlaying && !_paused; } }

        public bool isPaused { get { return _paused; } }

        public bool isEmitting { get { return isPlaying && _emissionEnabled; } }

        private bool _everPlayed;

        public int particleCount { get { return Particles.Count; } }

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

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            _paused = true;
            if (withChildren) ForChildren(ps => ps.Pause(false));
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            Particles.Clear();
            if (withChildren) ForChildren(ps => ps.Clear(false));
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            _time = restart ? t : _time + t;
        }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren) { return isPlaying || Particles.Count > 0; }

        /// <summary>Adds count particles at the system's position with its start lifetime, size and colour.</summary>
        public void Emit(int count)
        {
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

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
        {
            if (Particles.Count >= _maxParticles) return;
            Particles.Add(new Particle { position = position, velocity = velocity, startSize = size, remainingLifetime = lifetime, startLifetime = lifetime, startColor = color });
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
