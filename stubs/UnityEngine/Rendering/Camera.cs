// Stand-in for Unity's UnityEngine.Camera (not Unity): a perspective or orthographic projection from the camera transform over the screen; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_cameras = new List<Camera>();

        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private bool _orthographic;
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private float _nearClipPlane = 0.3f;
        [SerializeField] private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private RenderTexture _targetTexture;

        public Camera() { s_cameras.Add(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Live())
                {
                    if (c.enabled && c._gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        private static List<Camera> Live()
        {
            var live = new List<Camera>();
            int write = 0;
            for (int i = 0; i < s_cameras.Count; i++)
            {
                Camera c = s_cameras[i];
                GameObject go = c._destroyed ? null : c._gameObject;
                if (go == null || go._destroyed) continue;
                s_cameras[write++] = c;
                if (go.activeInHierarchy && !go.IsAsset) live.Add(c);
            }
            s_cameras.RemoveRange(write, s_cameras.Count - write);
            return live;
        }

        public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }

        public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }

        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }

        public RenderTexture targetTexture { get { return _targetTexture; } set { _targetTexture = value; } }

        public int pixelWidth { get { return Mathf.Max(1, Mathf.RoundToInt((_targetTexture != null ? _targetTexture.width : Screen.width) * _rect.width)); } }

        public int pixelHeight { get { return Mathf.Max(1, Mathf.RoundToInt((_targetTexture != null ? _targetTexture.height : Screen.height) * _rect.height)); } }

        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // Camera space: x right, y up, z forward (distance in front of the camera).
        private Vector3 ToCamera(Vector3 world)
        {
            Transform t = transform;
            Vector3 d = world - t.position;
            return new Vector3(Vector3.Dot(d, t.right), Vector3.Dot(d, t.up), Vector3.Dot(d, t.forward));
        }

        private Vector3 FromCamera(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.right * local.x + t.up * local.y + t.forward * local.z;
        }

        // Half extents of the view at distance z.
        private Vector2 HalfView(float z)
        {
            float halfH = _orthographic ? _orthographicSize : z * Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfH * aspect, halfH);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCamera(position);
            Vector2 half = HalfView(c.z);
            if (!_orthographic && Mathf.Abs(c.z) < 1e-6f) half = HalfView(1e-6f);
            return new Vector3(0.5f + 0.5f * c.x / half.x, 0.5f + 0.5f * c.y / half.y, c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            return FromCamera(new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        /// <summary>
        /// Unlike Unity, whose screen points include the camera rect's pixel offset, this stub only
        /// scales by pixelWidth and pixelHeight; with the default rect at 0,0 the two agree, e.g.
        /// viewport x 0.5 on a 1920-pixel-wide screen gives 960.
        /// </summary>
        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z); }

        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, _nearClipPlane));
            Vector3 direction = _orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
