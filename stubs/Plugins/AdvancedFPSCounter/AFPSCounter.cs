// Stand-in for Code Stage's Advanced FPS Counter (not the asset): AFPSCounter counts the frames of each second of real
// game time while its OperationMode is not Disabled; its labels are child Texts (FPS, device), shown while it counts.
using CodeStage.AdvancedFPSCounter.CountersData;
using UnityEngine;
using UnityEngine.UI;

namespace CodeStage.AdvancedFPSCounter
{
    /// <summary>
    /// The asset's OperationMode also has Background, which counts without drawing anything; this
    /// stub knows only Disabled and Normal.
    /// </summary>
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
        private Text _fpsLabel;
        private Text _deviceLabel;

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
            _fpsLabel = label("FPS");
            _deviceLabel = label("DeviceInfo");
        }

        void Update()
        {
            bool counting = OperationMode != OperationMode.Disabled;
            if (counting)
            {
                _frames++;
                _elapsed += Time.unscaledDeltaTime;
                if (_elapsed >= 1f)
                {
                    fpsCounter.LastValue = (int)System.MathF.Round(_frames / _elapsed);
                    _frames = 0;
                    _elapsed = 0f;
                }
            }
            _fpsLabel.gameObject.SetActive(counting && fpsCounter.Render);
            _fpsLabel.text = "FPS: " + fpsCounter.LastValue;
            _deviceLabel.gameObject.SetActive(counting && deviceInfoCounter.Enabled);
            _deviceLabel.text = "GPU: " + SystemInfo.graphicsDeviceName;
        }

        private Text label(string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(Text));
            go.transform.SetParent(transform, false);
            go.SetActive(false);
            return go.GetComponent<Text>();
        }
    }
}

namespace CodeStage.AdvancedFPSCounter.CountersData
{
    public class FPSCounterData
    {
        public bool Render { get; set; } = true;

        /// <summary>The frames counted in the last whole second.</summary>
        public int LastValue { get; internal set; }
    }

    public class DeviceInfoCounterData
    {
        public bool Enabled { get; set; } = true;
    }
}
