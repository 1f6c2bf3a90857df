// Stand-in for Unity's Terrain, TerrainData, SplatPrototype, DetailPrototype and DetailRenderMode (not Unity): data holders that keep heights and alphamaps.
namespace UnityEngine
{
    public enum DetailRenderMode
    {
        GrassBillboard = 0,
        VertexLit = 1,
        Grass = 2
    }

    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }
    }

    public sealed class DetailPrototype
    {
        public Texture2D prototypeTexture { get; set; }

        public DetailRenderMode renderMode { get; set; } = DetailRenderMode.Grass;
    }

    public sealed class TerrainData : Object
    {
        private int _heightmapResolution = 33;
        private float[,] _heights = new float[33, 33];
        private Vector3 _size = new Vector3(1000f, 600f, 1000f);
        private int _alphamapResolution = 16;
        private float[,,] _alphamaps;
        private SplatPrototype[] _splatPrototypes = new SplatPrototype[0];
        private DetailPrototype[] _detailPrototypes = new DetailPrototype[0];

        public TerrainData() { name = ""; }

        public Vector3 size { get { return _size; } set { _size = value; } }

        /// <summary>Heightmap samples a side; changing it clears the heights.</summary>
        public int heightmapResolution
        {
            get { return _heightmapResolution; }
            set
            {
                // Any value from 1 to 4097 is kept here; Unity rounds it to a power of two plus
                // one, no less than 33.
                _heightmapResolution = Mathf.Clamp(value, 1, 4097);
                _heights = new float[_heightmapResolution, _heightmapResolution];
            }
        }

        public int heightmapWidth { get { return _heightmapResolution; } }

        public int heightmapHeight { get { return _heightmapResolution; } }

        public int alphamapWidth { get { return _alphamapResolution; } }

        public int alphamapHeight { get { return _alphamapResolution; } }

        public int alphamapLayers { get { return _splatPrototypes.Length; } }

        public SplatPrototype[] splatPrototypes { get { return _splatPrototypes; } set { _splatPrototypes = value ?? new SplatPrototype[0]; _alphamaps = null; } }

        public DetailPrototype[] detailPrototypes { get { return _detailPrototypes; } set { _detailPrototypes = value ?? new DetailPrototype[0]; } }

        /// <summary>
        /// Does nothing here, unlike Unity's, which reloads the prototypes.
        /// </summary>
        public void RefreshPrototypes() { }

        /// <summary>Sets heights (0..1, indexed [y, x]) from the base sample; samples past the edge are dropped.</summary>
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            if (heights == null) return;
            int h = heights.GetLength(0), w = heights.GetLength(1);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int ty = yBase + y, tx = xBase + x;
                    // Samples outside the heightmap are dropped here; Unity throws an
                    // ArgumentException when the block does not fit.
                    if (ty >= 0 && tx >= 0 && ty < _heightmapResolution && tx < _heightmapResolution) _heights[ty, tx] = Mathf.Clamp01(heights[y, x]);
                }
            }
        }

        /// <summary>World height of the sample (x, y), clamped to the heightmap.</summary>
        public float GetHeight(int x, int y)
        {
            return _heights[Mathf.Clamp(y, 0, _heightmapResolution - 1), Mathf.Clamp(x, 0, _heightmapResolution - 1)] * _size.y;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            if (map == null) return;
            if (_alphamaps == null) _alphamaps = new float[_alphamapResolution, _alphamapResolution, alphamapLayers];
            // Surplus layers and out-of-range samples are skipped here; Unity throws when the
            // block does not fit or the layer count differs from alphamapLayers.
            int h = map.GetLength(0), w = map.GetLength(1), layers = Mathf.Min(map.GetLength(2), _alphamaps.GetLength(2));
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int ty = y + j, tx = x + i;
                    if (ty < 0 || tx < 0 || ty >= _alphamapResolution || tx >= _alphamapResolution) continue;
                    for (int l = 0; l < layers; l++) _alphamaps[ty, tx, l] = map[j, i, l];
                }
            }
        }
    }

    public sealed class Terrain : Behaviour
    {
        [SerializeField] private TerrainData _terrainData;

        public TerrainData terrainData { get { return _terrainData; } set { _terrainData = value; } }

        /// <summary>A new "Terrain" object with a Terrain and a TerrainCollider over the data.</summary>
        public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
        {
            var go = new GameObject("Terrain");
            go.AddComponent<Terrain>().terrainData = assignTerrain;
            go.AddComponent<TerrainCollider>().terrainData = assignTerrain;
            return go;
        }
    }
}
