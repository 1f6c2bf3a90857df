// Stand-in for Unity's Mesh, MeshFilter and CombineInstance (not Unity): geometry kept as arrays; bounds, normals and combining are computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }

        /// <summary>The submesh to combine; the stand-in's meshes have one.</summary>
        public int subMeshIndex { get; set; }
    }

    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] _vertices = new Vector3[0];
        [SerializeField] private int[] _triangles = new int[0];
        [SerializeField] private Vector3[] _normals = new Vector3[0];
        [SerializeField] private Vector4[] _tangents = new Vector4[0];
        [SerializeField] private Vector2[] _uv = new Vector2[0];
        [SerializeField] private Vector2[] _uv2 = new Vector2[0];
        [SerializeField] private Color[] _colors = new Color[0];
        [SerializeField] private Bounds _bounds;

        public Mesh() { name = ""; }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        /// <summary>Setting the triangles recalculates the bounds, as Unity does.</summary>
        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set
            {
                int[] tris = value != null ? (int[])value.Clone() : new int[0];
                // Only the index range is checked; Unity also rejects an index count that is not a
                // multiple of 3, which this stub stores as given.
                foreach (int index in tris)
                {
                    if (index < 0 || index >= _vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                _triangles = tris;
                RecalculateBounds();
            }
        }

        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }

        public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = value != null ? (Vector4[])value.Clone() : new Vector4[0]; } }

        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }

        public Vector2[] uv2 { get { return (Vector2[])_uv2.Clone(); } set { _uv2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }

        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = value != null ? (Color[])value.Clone() : new Color[0]; } }

        public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

        /// <summary>The stand-in keeps one triangle list: one submesh.</summary>
        public int subMeshCount { get { return 1; } }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            _normals = new Vector3[0];
            _tangents = new Vector4[0];
            _uv = new Vector2[0];
            _uv2 = new Vector2[0];
            _colors = new Color[0];
            _bounds = default(Bounds);
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                _bounds = default(Bounds);
                return;
            }
            var b = new Bounds(_vertices[0], Vector3.zero);
            for (int i = 1; i < _vertices.Length; i++) b.Encapsulate(_vertices[i]);
            _bounds = b;
        }

        /// <summary>Vertex normals: the normalised sum of the face normals around each vertex.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int t = 0; t + 2 < _triangles.Length; t += 3)
            {
                int a = _triangles[t], b = _triangles[t + 1], c = _triangles[t + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }

        /// <summary>Replaces this mesh with the given meshes, each moved by its matrix when useMatrices.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var tris = new List<int>();
            bool allNormals = true, allUvs = true;
            // mergeSubMeshes and each subMeshIndex are ignored, so all triangles go into one list;
            // with mergeSubMeshes false, Unity gives each instance its own submesh.
            if (combine != null)
            {
                foreach (CombineInstance ci in combine)
                {
                    Mesh m = ci.mesh;
                    if (m == null) continue;
                    int offset = verts.Count;
                    Matrix4x4 matrix = ci.transform;
                    foreach (Vector3 v in m._vertices) verts.Add(useMatrices ? matrix.MultiplyPoint3x4(v) : v);
                    if (m._normals.Length == m._vertices.Length)
                    {
                        foreach (Vector3 v in m._normals) norms.Add(useMatrices ? matrix.MultiplyVector(v).normalized : v);
                    }
                    else
                    {
                        allNormals = false;
                    }
                    if (m._uv.Length == m._vertices.Length) uvs.AddRange(m._uv);
                    else allUvs = false;
                    foreach (int t in m._triangles) tris.Add(t + offset);
                }
            }
            // Colours, tangents and uv2 are not combined and stay empty after Clear, and normals
            // or UVs are dropped for all inputs if any one mesh lacks them; Unity keeps these
            // channels.
            Clear();
            _vertices = verts.ToArray();
            if (allNormals) _normals = norms.ToArray();
            if (allUvs) _uv = uvs.ToArray();
            _triangles = tris.ToArray();
            RecalculateBounds();
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;
        private bool _ownsMesh;

        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; _ownsMesh = false; } }

        /// <summary>This filter's own mesh: the shared one is copied on first use (an empty mesh if none), as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (_sharedMesh == null)
                {
                    _sharedMesh = new Mesh();
                    _ownsMesh = true;
                }
                else if (!_ownsMesh)
                {
                    Mesh copy = new Mesh();
                    copy.CombineMeshes(new[] { new CombineInstance { mesh = _sharedMesh, transform = Matrix4x4.identity } }, true, false);
                    copy.colors = _sharedMesh.colors;
                    copy.uv2 = _sharedMesh.uv2;
                    copy.tangents = _sharedMesh.tangents;
                    copy.bounds = _sharedMesh.bounds;
                    copy.name = _sharedMesh.name + " Instance";
                    _sharedMesh = copy;
                    _ownsMesh = true;
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
                _ownsMesh = true;
            }
        }
    }
}
