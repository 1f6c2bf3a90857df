// Stand-in for Code Stage's Advanced FPS Counter (not the asset): AFPSCounter counts the frames of each second of real
// game time while its OperationMode is not Disabled; nothing is drawn.
using CodeStage.AdvancedFPSCounter.CountersData;
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode
    {
        Disabled,
        Normal
    }

    public class AFPSCounter : MonoBehaviour
    {
        private static AFPSCounter _instance;
        private int _frames;
        private float _elapsed;
        private int _fps;

        public static AFPSCounter Instance
        {
            get { return _instance; }
        }

        public OperationMode OperationMode { get; set; } = OperationMode.Normal;

        public bool AutoScale { get; set; }

        public FPSCounterData fpsCounter { get; } = new FPSCounterData();

        public DeviceInfoCounterData deviceInfoCounter { get; } = new DeviceInfoCounterData();

        /// <summary>Creates the counter object "AFPSCounter" once, kept across scenes if asked.</summary>
        public static AFPSCounter AddToScene(bool keepAlive)
        {
            if (_instance == null)
            {
                GameObject counter = new GameObject("AFPSCounter");
                _instance = counter.AddComponent<AFPSCounter>();
                if (keepAlive)
                {
                    DontDestroyOnLoad(counter);
                }
            }
            return _instance;
        }

        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        void Update()
        {
            if (OperationMode == OperationMode.Disabled)
            {
                return;
            }
            _frames++;
            _elapsed += Time.unscaledDeltaTime;
            if (_elapsed >= 1f)
            {
                _fps = (int)System.MathF.Round(_frames / _elapsed);
                _frames = 0;
                _elapsed = 0f;
            }
        }
    }
}

namespace CodeStage.AdvancedFPSCounter.CountersData
{
    public class FPSCounterData
    {
        public bool Render { get; set; } = true;
    }

    public class DeviceInfoCounterData
    {
        public bool Enabled { get; set; } = true;
    }
}
