// Stand-in for Unity's Canvas, CanvasGroup and RectTransformUtility (not Unity): canvases draw nothing; scaleFactor is 1.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private float _scaleFactor = 1f;

        public float scaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; } }
    }

    public sealed class CanvasGroup : Component
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _ignoreParentGroups;

        /// <summary>Opacity, kept within 0..1.</summary>
        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }

        public bool interactable { get { return _interactable; } set { _interactable = value; } }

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
            // Only a ray parallel to the plane gives false here; Unity's Plane.Raycast also gives
            // false when the plane lies behind the ray's origin, where this stub still returns a
            // point at negative t.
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
    }
}
