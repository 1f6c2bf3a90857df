/*
 * Tracks how much of the level's explorable grid the player has passed near. Start copies the
 * generator's map into a grid where -1 marks unexplorable cells and 0 marks unvisited ones. Each
 * frame, the player's cell and its neighbours that are still 0 become 1, and the explored fraction
 * is recounted only when something changed. Progress and completion compare that fraction with
 * areaRequirement.
 */
using UnityEngine;

public class ObjectiveExploreArea : MonoBehaviour
{
    [Range(0f, 1f)]
    public float areaRequirement;
    public bool drawDebug;
    
    private GameObject _player;
    private bool[,] _area;
    private int[,] _exploredArea;
    private int _pieceSize;
    private float _progress;

    // Use this for initialization
    private void Start()
    {
        var levelGenerator = GameObject.Find("LevelController").GetComponent<LevelGenerator>();
        _area = levelGenerator.getExplorableMap();
        _exploredArea = new int[_area.GetLength(0), _area.GetLength(1)];
        int exploredPieces = 0;
        int notExploredPieces = 0;
        for (int i = 0; i < _area.GetLength(0); i++)
        {
            for (int j = 0; j < _area.GetLength(1); j++)
            {
                if (_area[i, j])
                {
                    _exploredArea[i, j] = 0;
                    exploredPieces++;
                }
                else
                {
                    _exploredArea[i, j] = -1;
                    notExploredPieces++;
                }
            }
        }
        _pieceSize = levelGenerator.getMapPieceSize();
    }

    // Update is called once per frame
    private void Update()
    {
        if (_player == null)
        {
            // The player is looked up by tag until found, so tracking starts on the following
            // frame.
            _player = GameObject.FindWithTag("Player");
        }
        else
        {
            // World x and z divided by the piece size give cell indices; for example, x 37 with
            // size 10 gives cell 3. The cast truncates toward zero, so x values from -9.9 to 9.9
            // all map to cell 0.
            int x = (int) (_player.transform.position.x/_pieceSize);
            int y = (int) (_player.transform.position.z/_pieceSize);
            areaExplored(x, y);
        }

        if (drawDebug)
        {
            for (int i = 0; i < _exploredArea.GetLength(0); i++)
            {
                for (int j = 0; j < _exploredArea.GetLength(1); j++)
                {
                    if (_exploredArea[i, j] >= 0)
                    {
                        Debug.DrawLine(new Vector3(i*_pieceSize, 1, j*_pieceSize), new Vector3(i*_pieceSize, 3, j*_pieceSize), Color.cyan, 0.25f);
                    }

                    if (_exploredArea[i, j] == 1)
                    {
                        Debug.DrawLine(new Vector3(i*_pieceSize, 1, j*_pieceSize), new Vector3(i*_pieceSize, 3, j*_pieceSize), Color.green, 0.25f);
                    }
                }
            }
        }
    }

    private void areaExplored(int x, int y)
    {
        bool newAreaExplored = false;
        for (int i = x - 1; i <= x + 1; i++)
        {
            for (int j = y - 1; j <= y + 1; j++)
            {
                // Neighbours outside the grid are skipped.
                if (i < 0 || j < 0 || i >= _exploredArea.GetLength(0) || j >= _exploredArea.GetLength(1))
                {
                    continue;
                }
                if (_exploredArea[i, j] == 0)
                {
                    _exploredArea[i, j] = 1;
                    newAreaExplored = true;
                }
            }
        }

        if (newAreaExplored)
        {
            int explorablePieces = 0;
            int exploredPieces = 0;

            for (int i = 0; i < _exploredArea.GetLength(0); i++)
            {
                for (int j = 0; j < _exploredArea.GetLength(1); j++)
                {
                    if (_exploredArea[i, j] >= 0)
                    {
                        explorablePieces++;
                    }

                    if (_exploredArea[i, j] == 1)
                    {
                        exploredPieces++;
                    }
                }
            }
            // Example: 12 of 40 explorable cells gives 0.3.
            _progress = (float) exploredPieces/explorablePieces;
        }
    }

    public void complete()
    {
        _progress = 1f;
    }

    public GameObject getGameObject()
    {
        return gameObject;
    }

    public float getProgress()
    {
        // Example: 0.3 explored with an areaRequirement of 0.6 gives 0.5.
        return _progress / areaRequirement;
    }

    public bool isFailed()
    {
        return false;
    }

    public bool isFinished()
    {
        // The comparison is strict, so exactly meeting the requirement does not finish the
        // objective.
        return _progress > areaRequirement;
    }

    public bool shouldTarget()
    {
        return false;
    }

    public void adjustDifficulty(int level)
    {
    }
}
