// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and LineRenderer (not Unity): data holders; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _sharedMaterials = new Material[0];
        private bool[] _owned;
        private MaterialPropertyBlock _block;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Material sharedMaterial
        {
            get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
            set
            {
                if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1];
                _sharedMaterials[0] = value;
                Owned()[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set
            {
                _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                _owned = new bool[_sharedMaterials.Length];
            }
        }

        /// <summary>This renderer's own material: the shared one is copied on first use, as Unity does; a set material is used as it is.</summary>
        public Material material
        {
            get
            {
                if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1];
                return Instance(0);
            }
            set
            {
                if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1];
                _sharedMaterials[0] = value;
                Owned()[0] = true;
            }
        }

        private bool[] Owned()
        {
            if (_owned == null || _owned.Length != _sharedMaterials.Length)
            {
                var owned = new bool[_sharedMaterials.Length];
                if (_owned != null) System.Array.Copy(_owned, owned, System.Math.Min(_owned.Length, owned.Length));
                _owned = owned;
            }
            return _owned;
        }

        private Material Instance(int i)
        {
            bool[] owned = Owned();
            if (!owned[i] || _sharedMaterials[i] == null)
            {
                Material source = _sharedMaterials[i];
                Material copy = source != null ? new Material(source) : new Material(Shader.Find("Standard")) { name = "Default-Material" };
                copy.name = copy.name + " (Instance)";
                _sharedMaterials[i] = copy;
                owned[i] = true;
            }
            return _sharedMaterials[i];
        }

        /// <summary>World bounds: the mesh's bounds through the transform, else a unit box scaled at the object's position.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = LocalMesh();
                Vector3 center = mesh != null ? mesh.bounds.center : Vector3.zero;
                // A mesh whose bounds have zero size gets a unit box here; Unity would give
                // zero-size bounds at the mesh's transformed centre.
                Vector3 size = mesh != null && mesh.bounds.size != Vector3.zero ? mesh.bounds.size : Vector3.one;
                Transform t = transform;
                Vector3 e = size * 0.5f;
                var b = new Bounds(t.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                }
                return b;
            }
        }

        internal virtual Mesh LocalMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                _block = null;
                return;
            }
            if (_block == null) _block = new MaterialPropertyBlock();
            _block.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh _sharedMesh;

        internal override Mesh LocalMesh() { return _sharedMesh; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] private float _startWidth = 1f;
        [SerializeField] private float _endWidth = 1f;
        [SerializeField] private float _widthMultiplier = 1f;
        [SerializeField] private Color _startColor = Color.white;
        [SerializeField] private Color _endColor = Color.white;
        [SerializeField] private bool _useWorldSpace = true;

        /// <summary>Unity 5.5's count of positions; growing keeps the existing ones.</summary>
        public int numPositions
        {
            get { return _positions.Length; }
            set
            {
                int count = Mathf.Max(0, value);
                if (count == _positions.Length) return;
                var positions = new Vector3[count];
                System.Array.Copy(_positions, positions, Mathf.Min(count, _positions.Length));
                _positions = positions;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return _positions[index];
        }

        /// <summary>Sets the first numPositions positions (the count is not changed).</summary>
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            System.Array.Copy(positions, _positions, Mathf.Min(positions.Length, _positions.Length));
        }

        public void SetWidth(float start, float end)
        {
            _startWidth = start;
            _endWidth = end;
        }

        public float startWidth { get { return _startWidth; } set { _startWidth = value; } }

        public float endWidth { get { return _endWidth; } set { _endWidth = value; } }

        public float widthMultiplier { get { return _widthMultiplier; } set { _widthMultiplier = value; } }

        public Color startColor { get { return _startColor; } set { _startColor = value; } }

        public Color endColor { get { return _endColor; } set { _endColor = value; } }

        public bool useWorldSpace { get { return _useWorldSpace; } set { _useWorldSpace = value; } }
    }
}
