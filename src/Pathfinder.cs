/*
 * Builds a grid of walkable nodes over the terrain and runs A* searches across it. Awake keeps a
 * single instance and sizes the grid from the session map size. init must run next: it
 * sphere-casts down at every cell to create nodes where terrain is hit, links each node to its
 * adjacent nodes, and then merges 2×2 interior blocks into shared nodes. findPath maps world
 * positions to cells, searches with the shared open and closed lists, and returns node positions,
 * which optimizePath can thin by line of sight. Further helpers paint a minimap texture from the
 * same grid, one mapPixelSize block per cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Pathfinder : MonoBehaviour
{
    [Tooltip("Piece size must be divisible by node size")]
    public float nodeSize; //Size of a floor tile.
    [Tooltip("This must be the same value as the one we provide to LevelGenerator")]
    public float pieceSize; //Size of a level tile.
    [Tooltip("Limit the iterations, we'll return an incomplete path when we run out of iterations")]
    public int maxIterations; //Maximum number of iterations that the pathfinder should use before giving up and returning the best path so far.
    public bool DEBUG_DrawNodes; //Draws the nodes as lines to their neighbours in the editor/game.

    [Tooltip("How many pixels are we drawing per tile for the minimap.")]
    public int mapPixelSize; //How much bigger should the texture be than the nodes? This is used to make the minimap look "nicer"
    private Texture2D _mapTexture;
    public Image mapImage; //GameObject which has an Image component that we're going to paint our minimap to.

    /// <summary>
    /// Holds the GameObject of the first Pathfinder to wake; any later one destroys itself in
    /// Awake.
    /// </summary>
    private static GameObject _instance = null;

    /// <summary>
    /// Indexed [x, z] in cell units, where cell (x, z) sits at world (x * nodeSize, z * nodeSize).
    /// A cell is null where no terrain was found, and after optimizeNodes four cells can share one
    /// combined node.
    /// </summary>
    private PathNode[,] _nodes; //The matrix that represents our path nodes 
    private int _terrainLayer;//Represents the terrain layer.

    private List<PathNode> _openNodes;// Our open list, nodes that have been found but not opened
    private List<PathNode> _closedNodes;// Our closed list, nodes that have been visited

    private Color _inColor = new Color(0.7f, 0.7f, 0.7f, 0.7f);
    private Color _edgeColor = new Color(0.6f, 0.6f, 0.6f, 0.7f);

    //Acessor so we can get this instance from other objects easilly
    public static Pathfinder Instance
    {
        get
        {
            if (_instance) return _instance.GetComponent<Pathfinder>(); else return null;
        }
    }

    void Awake()
    {
        // Only logs the problem and carries on. For example, pieceSize 4 with nodeSize 0.5 passes,
        // while nodeSize 1.5 leaves a remainder of 1 and logs the error.
        if (pieceSize % nodeSize != 0)//Check to make sure we can fit the nodes in there.
            Debug.LogError("Invalid Pathfinder node size!");

        if (!_instance)
        {
            _instance = gameObject;

            _terrainLayer = LayerMask.NameToLayer("TerrainPlane");
            Vector2 mapSize = GameData.Instance.getSessionMapSize();
            // Cells per axis are map pieces times nodes per piece; for example, a 10×8 map with
            // pieceSize 4 and nodeSize 0.5 gives an 80×64 grid.
            _nodes = new PathNode[(int)(mapSize.x * (pieceSize / nodeSize)), (int)(mapSize.y * (int)(pieceSize / nodeSize))];

            _openNodes = new List<PathNode>();
            _closedNodes = new List<PathNode>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void paintMap()
    {
        for (int y = 0; y < _nodes.GetLength(1); y++)
        {
            for (int x = 0; x < _nodes.GetLength(0); x++)
            {
                if (_nodes[x, y] == null)
                    continue;

                // The 3×3 square includes this non-null cell, so a count of 0 means all eight
                // surrounding cells hold nodes and the cell is painted as interior. Anything else
                // is painted as an edge.
                if (getAdjacentFreeCount(x, y, 1) == 0)
                    setMapPixel(x, y, _inColor);
                else setMapPixel(x, y, _edgeColor);
            }
        }
    }

    /// <summary>
    /// Counts the cells in the (2 * dist + 1)² square, centre included, that are either off the
    /// grid or empty. Off-grid cells count as free, so cells on the grid border never return 0.
    /// </summary>
    public int getAdjacentFreeCount(int x, int y, int dist = 1)
    {
        int freeCount = 0;
        for (int xx = x - dist; xx <= x + dist; xx++)
        {
            for (int yy = y - dist; yy <= y + dist; yy++)
            {
                if (xx < 0 || yy < 0 || xx >= _nodes.GetLength(0) || yy >= _nodes.GetLength(1))
                    freeCount++;
                else if (_nodes[xx, yy] == null)
                    freeCount++;
            }
        }
        return freeCount;
    }

    /// <summary>
    /// Counts how many of the eight surrounding texture pixels have alpha above 0.9; pixels off the
    /// texture are not counted.
    /// </summary>
    public int getAdjacentPixelCount(int x, int y)
    {
        int pixelCount = 0;
        for (int xx = x - 1; xx <= x + 1; xx++)
        {
            for (int yy = y - 1; yy <= y + 1; yy++)
            {
                if (xx == x && yy == y) continue;

                if (xx >= 0 && yy >= 0 && xx < _mapTexture.width && yy < _mapTexture.height)
                {
                    Color col = _mapTexture.GetPixel(xx, yy);
                    if (col.a > 0.9f)
                        pixelCount++;
                }
            }
        }
        return pixelCount;
    }

    void setMapPixel(int x, int y, Color color)
    {
        // Fills the square block of pixels for one cell; with mapPixelSize 4, cell (2, 1) covers
        // pixels x 8..11 and y 4..7.
        for (int xx = (x * mapPixelSize); xx < (x * mapPixelSize) + mapPixelSize; xx++)
            for (int yy = (y * mapPixelSize); yy < (y * mapPixelSize) + mapPixelSize; yy++)
                _mapTexture.SetPixel(xx, yy, color);
    }

    /// <summary>
    /// Recolours a pixel with _inColor when its alpha is above 0.8 and at most 3 of its neighbours
    /// count. It sets a pixel with alpha under 0.1 to _edgeColor when at least 5 neighbours count.
    /// Changes are written in place, so pixels changed earlier in the scan affect the counts for
    /// later ones.
    /// </summary>
    void roundMap()
    {
        for (int x = 0; x < _mapTexture.width; x++)
        {
            for (int y = 0; y < _mapTexture.height; y++)
            {
                Color col = _mapTexture.GetPixel(x, y);
                if (col.a > 0.8f && getAdjacentPixelCount(x, y) <= 3) _mapTexture.SetPixel(x, y, _inColor);
                if (_mapTexture.GetPixel(x, y).a < 0.1f && getAdjacentPixelCount(x, y) >= 5) _mapTexture.SetPixel(x, y, _edgeColor);
            }
        }
    }

    //Initialize is our scene setup, find the nodes and attach node connections.
    public void init()
    {
        int ignoreLayer = 1 << LayerMask.NameToLayer("PathfinderIgnore");
        // Inverting the single-layer mask lets the cast hit every layer except PathfinderIgnore.
        ignoreLayer = ~ignoreLayer;

        //Find the nodes..
        for (int x = 0; x < _nodes.GetLength(0); x++)
        {
            for (int z = 0; z < _nodes.GetLength(1); z++)
            {
                // The ray starts 10 units above the cell's world point and casts a sphere of
                // radius nodeSize / 2 up to 100 units down. A node is created only when the first
                // hit lies on the TerrainPlane layer, so any other collider above the terrain
                // leaves the cell empty.
                Ray ray = new Ray(new Vector3(x * nodeSize, 10f, z * nodeSize), Vector3.down);

                RaycastHit info;
                if (Physics.SphereCast(ray, nodeSize / 2f, out info, 100f, ignoreLayer))
                {
                    if (info.collider.gameObject.layer == _terrainLayer)
                    {
                        _nodes[x, z] = new PathNode();
                        _nodes[x, z].position = new Vector3(x * nodeSize, 0f, z * nodeSize);
                    }
                }
            }
        }

        //Set the neighbours
        for (int x = 0; x < _nodes.GetLength(0); x++)
        {
            for (int z = 0; z < _nodes.GetLength(1); z++)
            {
                if (_nodes[x, z] != null)
                {
                    // Linking runs as a second pass because setNeighbours reads adjacent cells,
                    // which must all exist first.
                    setNeighbours(x, z);
                }
            }
        }
        // Merging runs after linking because combineNodes rewires the neighbour arrays built
        // above.
        optimizeNodes();
    }

    void optimizeNodes()
    {
        int combines = 0;
        for (int x = 0; x < _nodes.GetLength(0); x++)
        {
            for (int z = 0; z < _nodes.GetLength(1); z++)
            {
                // The first call already fails for cells on the grid's last row or column, so the
                // x + 1 and z + 1 calls never index past the array. Cells already merged are
                // rejected, so blocks never overlap.
                if (isCombinable(x, z) &&
                    isCombinable(x + 1, z) &&
                    isCombinable(x, z + 1) &&
                    isCombinable(x + 1, z + 1))
                {
                    List<PathNode> nodes = new List<PathNode>();
                    nodes.Add(_nodes[x, z]);
                    nodes.Add(_nodes[x + 1, z]);
                    nodes.Add(_nodes[x, z + 1]);
                    nodes.Add(_nodes[x + 1, z + 1]);

                    PathNode combinedNode = combineNodes(nodes);

                    // All four cells reference the same merged node, so cell lookups such as
                    // getNodeAt still resolve inside the block.
                    _nodes[x, z] = combinedNode;
                    _nodes[x + 1, z] = combinedNode;
                    _nodes[x, z + 1] = combinedNode;
                    _nodes[x + 1, z + 1] = combinedNode;
                    combines++;
                }
            }
        }
        Debug.Log("Optimized " + combines + " nodes");
    }

    /// <summary>
    /// The merged position is the average of the four nodes; for example, (0,0,0), (0.5,0,0),
    /// (0,0,0.5) and (0.5,0,0.5) give (0.25,0,0.25).
    /// </summary>
    PathNode combineNodes(List<PathNode> nodes)
    {
        List<PathNode> neighbours = new List<PathNode>();

        Vector3 position = Vector3.zero;
        for (int i = 0; i < nodes.Count; i++)
        {
            position += nodes[i].position;
            for (int t = 0; t < nodes[i].neighbours.Length; t++)
            {
                // Keeps neighbours outside the block and drops duplicates. Outside nodes are
                // relinked to the merged node once it is built.
                if (nodes.IndexOf(nodes[i].neighbours[t]) < 0 && neighbours.IndexOf(nodes[i].neighbours[t]) < 0)
                {
                    neighbours.Add(nodes[i].neighbours[t]);
                }
            }
        }
        position /= nodes.Count;

        PathNode node = new PathNode()
        { neighbours = neighbours.ToArray(), position = position, isCombined = true };
        for (int i = 0; i < neighbours.Count; i++)
        {
            List<PathNode> links = new List<PathNode>();
            foreach (PathNode link in neighbours[i].neighbours)
            {
                // In each outside neighbour's list, links into the block are replaced by the
                // merged node, and duplicates are dropped. A neighbour touching several block
                // cells therefore keeps one link to it.
                PathNode target = nodes.IndexOf(link) >= 0 ? node : link;
                if (links.IndexOf(target) < 0) links.Add(target);
            }
            neighbours[i].neighbours = links.ToArray();
        }
        return node;
    }

    /// <summary>
    /// Returns true only when the cell holds an uncombined node and all nine cells of its 3×3
    /// square are on the grid and hold nodes.
    /// </summary>
    bool isCombinable(int x, int y)
    {
        if (_nodes[x, y] == null || _nodes[x, y].isCombined)
            return false;

        for (int xx = x - 1; xx <= x + 1; xx++)
        {
            for (int yy = y - 1; yy <= y + 1; yy++)
            {
                if (xx < 0 || yy < 0 || xx >= _nodes.GetLength(0) || yy >= _nodes.GetLength(1))
                    return false;

                if (_nodes[xx, yy] == null)
                    return false;
            }
        }
        return true;
    }

    //Sets the neighbours based on an x and y coordinate to the nearest neighbors.
    // Checks bounds to make sure that we don't try to go over indexes.
    void setNeighbours(int x, int y)
    {
        List<PathNode> neighbours = new List<PathNode>();
        for (int xx = x - 1; xx <= x + 1; xx++)
        {
            for (int yy = y - 1; yy <= y + 1; yy++)
            {
                // Diagonals are included, so a node gets up to eight neighbours; off-grid cells
                // and the cell itself are skipped.
                if (xx < 0 || yy < 0 || xx >= _nodes.GetLength(0) || yy >= _nodes.GetLength(1) || (xx == x && yy == y))
                    continue;

                if (_nodes[xx, yy] != null)
                {
                    neighbours.Add(_nodes[xx, yy]);
                }
            }
        }
        _nodes[x, y].neighbours = neighbours.ToArray();
    }

    PathNode getNodeAt(Vector3 position)
    {
        // The cast truncates toward zero, so a coordinate slightly below 0 still maps to cell 0
        // rather than being rejected.
        int x = (int)(position.x / nodeSize);
        int y = (int)(position.z / nodeSize);

        if (x < 0 || y < 0 || x >= _nodes.GetLength(0) || y >= _nodes.GetLength(1))
            return null;

        PathNode node = _nodes[x, y];
        int searchRadius = 0;

        // When the cell is empty, the search widens ring by ring up to radius 5, scanning x - r to
        // x + r - 1 on each axis. It keeps the node with the smallest squared distance and stops
        // at the first radius that finds any node. If none is found, it returns null.
        while (node == null && searchRadius < 5)
        {
            searchRadius++;
            float dist = float.MaxValue;
            for (int xx = x - searchRadius; xx < x + searchRadius; xx++)
            {
                for (int yy = y - searchRadius; yy < y + searchRadius; yy++)
                {
                    if (xx < 0 || yy < 0 || xx >= _nodes.GetLength(0) || yy >= _nodes.GetLength(1))
                        continue;

                    if (_nodes[xx, yy] != null)
                        if ((position - _nodes[xx, yy].position).sqrMagnitude < dist)
                        {
                            dist = (position - _nodes[xx, yy].position).sqrMagnitude;
                            node = _nodes[xx, yy];
                        }
                }
            }
        }
        return node;
    }

    public void drawPath(List<Vector3> path)
    {
        if (path != null && path.Count > 1)
        {
            for (int i = 1; i < path.Count; i++)
            {
                Debug.DrawLine(path[i - 1], path[i], Color.white, 1f);
            }
        }
    }


    //method that begins the search between two Vector3 members
    // pretty conventional and based on pseudocode.
    public List<Vector3> findPath(Vector3 start, Vector3 end)
    {
        // Search state lives in these shared lists and in the nodes' own pathCost, estimatedCost
        // and previousNode fields, so each call overwrites what the previous call left behind.
        _openNodes.Clear();
        _closedNodes.Clear();

        PathNode startNode = getNodeAt(start);
        if (startNode == null)
        {
            Debug.Log("Failed to get startnode for position " + start);
            return null;
        }

        startNode.previousNode = null;
        startNode.pathCost = 0;
        _openNodes.Add(startNode);

        // If end is off the grid, endNode is null, and the search only stops on maxIterations or
        // when the open list runs out.
        PathNode endNode = getNodeAt(end);

        int iterations = 0;
        while (_openNodes.Count > 0)
        {
            iterations++;
            PathNode test = getCheapest();
            // Reaching the iteration limit returns the path to the current cheapest node rather
            // than to the goal. With maxIterations of 1, the first pick is the start node, and its
            // path is empty.
            if (test == endNode || iterations >= maxIterations)
            {
                return getPathFrom(test);
            }

            _openNodes.Remove(test);
            _closedNodes.Add(test);

            for (int t = 0; t < test.neighbours.Length; t++)
            {
                PathNode neighbour = test.neighbours[t];
                // The cost so far grows by the straight-line step length; a diagonal step with
                // nodeSize 0.5 adds about 0.707.
                float pathCost = test.pathCost + (test.position - neighbour.position).magnitude;

                // Removing an open node that now has a cheaper route lets the next check re-add it
                // with the new cost and parent. Closed nodes are never reopened.
                if (_openNodes.IndexOf(neighbour) >= 0 && pathCost < neighbour.pathCost)
                {
                    _openNodes.Remove(neighbour);
                }

                if (_openNodes.IndexOf(neighbour) < 0 && _closedNodes.IndexOf(neighbour) < 0)
                {
                    neighbour.pathCost = pathCost;
                    // The heuristic measures to the raw end position, not to endNode's position.
                    neighbour.estimatedCost = pathCost + (neighbour.position - end).magnitude;
                    neighbour.previousNode = test;

                    _openNodes.Add(neighbour);
                }
            }
        }
        Debug.Log("No path found");
        return null;
    }

    //Crawls our nodes to find the cheapest by estimated cost.
    PathNode getCheapest()
    {
        float cost = float.MaxValue;
        PathNode cheapest = null;
        for (int i = 0; i < _openNodes.Count; i++)
        {
            if (_openNodes[i].estimatedCost < cost)
            {
                cost = _openNodes[i].estimatedCost;
                cheapest = _openNodes[i];
            }
        }
        return cheapest;
    }

    //Constructs the path
    List<Vector3> getPathFrom(PathNode node)
    {
        List<Vector3> path = new List<Vector3>();
        PathNode test = node;
        while (test.previousNode != null)
        {
            path.Add(test.position);
            test = test.previousNode;

            if (path.Count > 100)
            {
                Debug.Log("Something went wrong, loop when creating path");
                break;
            }
        }
        path.Reverse();
        return path;
    }

    //Optimizes the path so that we can get a more direct route to our destination.
    public List<Vector3> optimizePath(List<Vector3> path)
    {
        List<Vector3> optimized = new List<Vector3>();

        int a = 0, iterations = 0;
        for (int b = path.Count - 1; b > 0 && (a < b && iterations < 1000); iterations++, a++)
        {
            // Both the origin and the direction are lifted by 0.5 units, and the cast length
            // equals the straight distance between the two points.
            Ray ray = new Ray(path[b] + Vector3.up * 0.5f, path[a] - path[b] + Vector3.up * 0.5f);
            Debug.DrawRay(ray.origin, ray.direction * (path[a] - path[b]).magnitude, Color.cyan, 1f);
            if (!Physics.Raycast(ray, (path[a] - path[b]).magnitude))
            {
                optimized.Add(path[b]);
                b = a;
                a = 0;
            }
        }
        optimized.Add(path[0]);
        optimized.Reverse();
        return optimized;
    }

    //Draws all nodes if turned on.
    void Update()
    {
        if (DEBUG_DrawNodes)
        {
            foreach (PathNode node in _nodes)
            {
                if (node != null)
                {
                    foreach (PathNode neighbour in node.neighbours)
                    {
                        // Each link is drawn only halfway, so two nodes that link each other show
                        // one full line. The 0.05 s duration keeps the lines visible for about one
                        // frame.
                        Debug.DrawLine(node.position, node.position + (neighbour.position - node.position) * 0.5f, Color.magenta, 0.05f);
                    }
                }
            }
        }
    }

    //Prints nodes to console. 
    void printNodes()
    {
        string output = string.Empty;
        // Prints one row per z index, using "x" for a node and "o" for an empty cell.
        for (int y = 0; y < _nodes.GetLength(1); y++)
        {
            for (int x = 0; x < _nodes.GetLength(0); x++)
            {
                if (_nodes[x, y] != null) output += "x";
                else output += "o";
            }
            output += "\n";
        }
        Debug.Log(output);
    }
}
