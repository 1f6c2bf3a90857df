// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and TerrainCollider (not Unity): a collider is its world bounds; a sphere and a capsule are also their true shape.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _isTrigger;

        public Collider() { Physics.Track(this); }

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }

        /// <summary>The Rigidbody on this object or its nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody { get { return gameObject != null ? GetComponentInParent<Rigidbody>() : null; } }

        /// <summary>World axis-aligned bounds; empty (zero centre and size) when disabled or inactive, as Unity.</summary>
        public Bounds bounds
        {
            get
            {
                if (!_enabled || gameObject == null || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                return CachedWorldBounds();
            }
        }

        internal virtual Bounds WorldBounds() { return BoxBounds(Vector3.zero, Vector3.one); }

        /// <summary>True world sphere (centre, radius) when the collider is a sphere.</summary>
        internal virtual bool IsSphere(out Vector3 center, out float radius)
        {
            center = Vector3.zero;
            radius = 0f;
            return false;
        }

        /// <summary>True world capsule (the segment between its end-sphere centres, and its radius) when the collider is a capsule.</summary>
        internal virtual bool IsCapsule(out Vector3 a, out Vector3 b, out float radius)
        {
            a = b = Vector3.zero;
            radius = 0f;
            return false;
        }

        // The world bounds, kept while neither the transforms above nor the collider's shape change.
        private Bounds m_bounds;
        private int m_boundsVersion;

        internal void ShapeChanged() { m_boundsVersion = 0; }

        internal Bounds CachedWorldBounds()
        {
            if (m_boundsVersion == 0 || !transform.UnchangedSince(m_boundsVersion))
            {
                m_bounds = WorldBounds();
                m_boundsVersion = ++Transform.Version;
            }
            return m_bounds;
        }

        // World AABB of a local box (centre, size) through the transform, rotation and scale included:
        // the centre and the box's three half-axes in the world, their absolute sums the extents.
        internal Bounds BoxBounds(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            Vector3 e = localSize * 0.5f;
            Vector3 c = t.TransformPoint(localCenter);
            Vector3 x = t.TransformPoint(localCenter + new Vector3(e.x, 0f, 0f)) - c;
            Vector3 y = t.TransformPoint(localCenter + new Vector3(0f, e.y, 0f)) - c;
            Vector3 z = t.TransformPoint(localCenter + new Vector3(0f, 0f, e.z)) - c;
            Vector3 extents = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(c, extents * 2f);
        }

        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _center = Vector3.zero;
        [SerializeField] private Vector3 _size = Vector3.one;

        public Vector3 center { get { return _center; } set { _center = value; ShapeChanged(); } }

        public Vector3 size { get { return _size; } set { _size = value; ShapeChanged(); } }

        internal override Bounds WorldBounds() { return BoxBounds(_center, _size); }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 _center = Vector3.zero;
        [SerializeField] private float _radius = 0.5f;

        public float radius { get { return _radius; } set { _radius = value; ShapeChanged(); } }

        internal override Bounds WorldBounds()
        {
            Vector3 c;
            float r;
            IsSphere(out c, out r);
            return new Bounds(c, Vector3.one * (2f * r));
        }

        internal override bool IsSphere(out Vector3 center, out float radius)
        {
            center = transform.TransformPoint(_center);
            radius = Mathf.Abs(_radius) * MaxScale();
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 _center = Vector3.zero;
        [SerializeField] private float _radius = 0.5f;
        [SerializeField] private float _height = 2f;
        [SerializeField] private int _direction = 1;

        public Vector3 center { get { return _center; } set { _center = value; ShapeChanged(); } }

        public float radius { get { return _radius; } set { _radius = value; ShapeChanged(); } }

        public float height { get { return _height; } set { _height = value; ShapeChanged(); } }

        /// <summary>The segment's ends and the radius bound it exactly, however the capsule is turned.</summary>
        internal override Bounds WorldBounds()
        {
            Vector3 a, b;
            float r;
            IsCapsule(out a, out b, out r);
            Bounds bounds = new Bounds(a, Vector3.zero);
            bounds.Encapsulate(b);
            bounds.Expand(2f * r);
            return bounds;
        }

        // As Unity: the height scales with the axis' scale, the radius with the larger of the other two.
        internal override bool IsCapsule(out Vector3 a, out Vector3 b, out float radius)
        {
            Vector3 s = transform.lossyScale;
            s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            Vector3 axis = _direction == 0 ? Vector3.right : _direction == 2 ? Vector3.forward : Vector3.up;
            float axisScale = _direction == 0 ? s.x : _direction == 2 ? s.z : s.y;
            float sideScale = _direction == 0 ? Mathf.Max(s.y, s.z) : _direction == 2 ? Mathf.Max(s.x, s.y) : Mathf.Max(s.x, s.z);
            radius = Mathf.Abs(_radius) * sideScale;
            float half = Mathf.Max(0f, Mathf.Abs(_height) * 0.5f * axisScale - radius);
            Vector3 c = transform.TransformPoint(_center);
            Vector3 dir = transform.rotation * axis;
            a = c - dir * half;
            b = c + dir * half;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh _sharedMesh;

        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; ShapeChanged(); } }

        internal override Bounds WorldBounds()
        {
            Mesh mesh = _sharedMesh;
            if (mesh == null)
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null) mesh = filter.sharedMesh;
            }
            if (mesh != null) return BoxBounds(mesh.bounds.center, mesh.bounds.size);
            Renderer renderer = GetComponent<Renderer>();
            if (renderer != null) return renderer.bounds;
            return BoxBounds(Vector3.zero, Vector3.one);
        }
    }

    public class TerrainCollider : Collider
    {
        [SerializeField] private TerrainData _terrainData;

        public TerrainData terrainData { get { return _terrainData; } set { _terrainData = value; } }

        internal override Bounds WorldBounds()
        {
            if (_terrainData == null) return new Bounds(transform.position, Vector3.zero);
            Vector3 size = _terrainData.size;
            return new Bounds(transform.position + size * 0.5f, size);
        }
    }
}
