// Stand-in for Unity's Canvas, CanvasGroup, RenderMode and RectTransformUtility (not Unity): canvases draw nothing; scaleFactor is 1.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private float _scaleFactor = 1f;
        [SerializeField] private Camera _worldCamera;
        [SerializeField] private float _planeDistance = 100f;
        [SerializeField] private int _sortingOrder;
        [SerializeField] private bool _overrideSorting;
        [SerializeField] private bool _pixelPerfect;
        [SerializeField] private float _referencePixelsPerUnit = 100f;

        public RenderMode renderMode { get { return _renderMode; } set { _renderMode = value; } }

        public float scaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; } }

        public Camera worldCamera { get { return _worldCamera; } set { _worldCamera = value; } }

        public float planeDistance { get { return _planeDistance; } set { _planeDistance = value; } }

        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

        public bool overrideSorting { get { return _overrideSorting; } set { _overrideSorting = value; } }

        public bool pixelPerfect { get { return _pixelPerfect; } set { _pixelPerfect = value; } }

        public float referencePixelsPerUnit { get { return _referencePixelsPerUnit; } set { _referencePixelsPerUnit = value; } }

        public bool isRootCanvas
        {
            get
            {
                Transform p = transform.parent;
                return p == null || p.GetComponentInParent<Canvas>() == null;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Component
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;
        [SerializeField] private bool _ignoreParentGroups;

        /// <summary>Opacity, kept within 0..1.</summary>
        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }

        public bool interactable { get { return _interactable; } set { _interactable = value; } }

        public bool blocksRaycasts { get { return _blocksRaycasts; } set { _blocksRaycasts = value; } }

        public bool ignoreParentGroups { get { return _ignoreParentGroups; } set { _ignoreParentGroups = value; } }
    }

    public sealed class RectTransformUtility
    {
        /// <summary>The ray through a screen point: from the camera, or straight into the screen for an overlay canvas (no camera).</summary>
        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null) return cam.ScreenPointToRay(screenPos);
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(denom) < 1e-7f) return false;
            float t = Vector3.Dot(normal, rect.position - ray.origin) / denom;
            worldPoint = ray.origin + ray.direction * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }
    }
}
