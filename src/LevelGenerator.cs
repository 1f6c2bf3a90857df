using System.Collections.Generic;
using UnityEngine;

/**
 * This script will take a number of small chunks and link them together to create 
 * procedural worlds.  
 */

public class LevelGenerator : MonoBehaviour {
	
	public GameObject container;
	public GameObject LevelContainer;
	public GameObject DecoContainer;
	public GameObject spawnContainer;
	
	public AudioSource ambientAudio;
	
	// Offset of the camera limits from the edge path, in map tiles.
	public float cameraLimitsRadius;
	
	private int _ContainerMaxItems = 0;
	public int MaxItemsPerContainer = 50;
	
	private int _maxWidth;
	private int _maxHeight;

	//Open size is the distance in tiles around the map center lines that will be empty of obstacles
	public int openWidth;
	public int openHeight;

	//Obstacle percentage (0.0 - 1.0f)
	[Range(0f, 1f)]
	public float wallPercentage;

	// Item replacement percentage
	[Range(0f, 1f)]
	public float replacementPercentage;

	// Decorations percentage
	[Range(0f, 1f)]
	public float decoPercentage;

	// Collectibles percentage
	[Range(0f, 1f)]
	public float collectiblePercentage;
	
	public int iterations;
	public int pieceSize;

	public List<SpawnPosition> _spawns { get; private set; }
	
	/* 
	 ** Tracker variables.
	 */
	private bool[,] _map;
	private bool[,] _openMap;
	private bool[,] _edgeMap;
	
	private LevelPiece[,] _pieces;
	private List<LevelPiece> _openPieces;
	
	private List<Vector2> _cameraLimits;

	void Start() {

		LevelContainer =  Instantiate(container);
		
		_maxWidth = (int)GameData.Instance.getSessionMapSize().x;
		_maxHeight = (int)GameData.Instance.getSessionMapSize().y;

		Random.InitState(GameData.Instance.getSessionLevel());
		
		// Create components.
		_pieces = new LevelPiece[_maxWidth, _maxHeight];
		_openPieces = new List<LevelPiece>();
		_spawns = new List<SpawnPosition>();

		// Create the map.
		randomFillMap();

		// Clean and reorder the map.
		for(int i = 0; i < iterations; i++) {
	        reduceNoise();
	    }
	    
		// Create minimap edges defines the map layout. 
	    createMinimapEdges();
	    
		// Create the level.
	    constructMap();
	    
	    // Create the path.
	    while(_openPieces.Count > 0) {
	    	createPieceNeighbours(_openPieces[0]);
	    	_openPieces.RemoveAt(0);
	    }
		
		// Add supplemental scenarios and challenges.
	    cleanMap();
	    replaceOpenPieces();
	    generateSpawns();
	    cullSpawns();
		createDecos();
		
		// Create camera limits
		generateCameraLimits();
	}
	
	public List<Vector2> getCameraLimits() {
		return _cameraLimits;
	}

	private void initPathFinder() {
		Pathfinder.Instance.init();
	}

	private bool hasAdjacentEdge(int i, int j) {
		for (int x = i-1; x <= i+1; x++) {
			for (int y = j-1; y <= j+1; y++) {
				
				// Skip checking out of bounds tiles.
				if((x < 0 || y < 0 || x >= _edgeMap.GetLength(0) || y >= _edgeMap.GetLength(1))) {
					continue;
				}
				
				// Try and find a filled tile adjacent to this unfilled one.
				if(!_edgeMap[x, y]) {
					// Only the four orthogonal neighbours count; a diagonal gap alone does not
					// make a tile part of the outline. The tile itself is also checked, so an
					// unset centre tile returns true.
					if (i == x || j == y) {
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	
	private void generateCameraLimits() {
		
		// Define possible movements.
		List<Vector2> compass = new List<Vector2>() {
			new Vector2(1, 1),
			new Vector2(0, 1),
			new Vector2(-1, 1),
			new Vector2(-1, 0),
			new Vector2(-1, -1),
			new Vector2(0, -1),
			new Vector2(1, -1),
			new Vector2(1, 0)
		};
		
		// Collect the edge tiles; the first one is the starting point.
		List<Vector2> pathList = new List<Vector2>();
		bool[,] pathMap = new bool[_edgeMap.GetLength(0), _edgeMap.GetLength(1)];
		
		for(int i = 0; i < _edgeMap.GetLength(0); i++) {
			for(int j = 0; j < _edgeMap.GetLength(1); j++) {
				if(_edgeMap[i, j] && hasAdjacentEdge(i, j)) {
					
					// Mark this point as part of the path.
					pathList.Add(new Vector2(i, j));
					pathMap[i, j] = true;
				}
			}
		}
		
		List<Vector2> onRecord = new List<Vector2>();
		onRecord.Add(pathList[0]);
		
		// Walk the edge tiles to find the path linking them.
		int currentElement = 0;
		
		// pathList[0] is never cleared in pathMap, so a neighbouring tile can add the start point
		// to onRecord a second time. There is no bounds check, so the edge tiles must never sit on
		// the outer row or column of the map.
		while(currentElement >= 0) {
			bool completeSearch = false;
			
			for(int i = 0; i < compass.Count; i++) {
				Vector2 target = onRecord[currentElement] + compass[i];
				
				// Verify if there's an edge tile on the current direction.
				if(pathMap[(int)target.x, (int)target.y]) {
					// Growing the list moves currentElement to the newest tile, so the walk always
					// continues from the tile just added; clearing pathMap stops any tile from
					// being visited twice.
					currentElement = onRecord.Count;
					
					onRecord.Add(target);
					pathMap[(int)target.x, (int)target.y] = false;
					
					// Seach complete.
					completeSearch = true;
					break;
				}
			}
			
			// Fallback to the previous step.
			if(!completeSearch) {
				// With no unvisited neighbour the walk steps back one entry in onRecord; when it
				// steps back past index 0 the loop ends and onRecord holds every edge tile
				// reachable from the start.
				currentElement--;
			}
		}
		
		// Debug the path
		_cameraLimits = new List<Vector2>();
		
		LineRenderer line = GetComponent<LineRenderer>();
		if(line) {
			line.numPositions = onRecord.Count;
		}
		
		// Bubble the path by the desired amount.
		for(int i = 0; i < onRecord.Count; i++) {
			// The path is treated as closed, so the first and last points count as neighbours when
			// the offset direction is worked out.
			int iPrevious = i > 0 ? i - 1 : onRecord.Count-1;
			int iNext = i < onRecord.Count-1 ? i + 1 : 0;
			
			Vector2 pDirNeg = onRecord[iPrevious] - onRecord[i];
			Vector2 pDirPos = onRecord[i] - onRecord[iNext];
			
			
			// Each point is pushed along the sum of the two segment normals, so corners move along
			// their bisector. For segments (1,0) and then (0,1) the normals are (0,-1) and (-1,0),
			// giving the direction (-0.71,-0.71); the point moves back along it by
			// cameraLimitsRadius tiles and is then scaled to world units.
			_cameraLimits.Add((onRecord[i] - (new Vector2(pDirNeg.y, -pDirNeg.x) + new Vector2(pDirPos.y, -pDirPos.x)).normalized * cameraLimitsRadius) * pieceSize);
			
			if(line) {
				line.SetPosition(i, new Vector3(_cameraLimits[i].x, 2, _cameraLimits[i].y));
			}
		}
	}
	
	private void createMinimapEdges() {
		for (int y = 0; y < _maxHeight; y++) {
			for (int x = 0; x < _maxWidth; x++) {
				int value = getAdjacentFilledCount(x, y, _map);
				
				// Skipping partially filled tiles.
				if (value < 8 && value > 4) {
					continue;
				}
				
				// Skipping totally filled tiles.
				if (value >= 8) {
					continue;
				}

				// Add this one as an edge.
				_edgeMap[x, y] = true;
			}
		}
	}

	public bool hasSpace(int x, int y, int width, int height) {
		
		for(int i = x; i < x + width; i++) {
			for(int j = y; j < y + height; j++) {
				if(!_openMap[i, j]) {
					return false;
				}
			}
		}
		
		return true;
	}

	public int getMapPieceSize() {
		return pieceSize;
	}

	public void generateCollectibles() {
		CollectibleSpawn[] spawns = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).getCollectibles(GameData.Instance.getSessionLevel());

		for(int i = 0; i < _maxWidth; i++) {
			for(int j = 0; j < _maxHeight; j++) {
				// A count of 9 means the whole 3x3 block is open. Tiles outside the map count as
				// filled, so border tiles never qualify.
				if(getAdjacentFilledCount(i, j, _openMap) < 9) {
					continue;
				}
				
				CollectibleSpawn spawn = null;
				
				if(spawns.Length > 0 && Random.value < collectiblePercentage) {
					// The 0.99 factor keeps the index below Length even when Random.value returns
					// exactly 1. With 3 entries, a value of 1 gives (int)2.97 = 2.
					spawn = spawns[(int)(Random.value * 0.99f * spawns.Length)];
				}

				if(spawn) {
					spawn.spawnCollectibles(DecoContainer.transform, new Vector3(i * pieceSize, 0, j * pieceSize));
				}
			}
		}
	}
	
	public void replaceOpenPieces() {

		// Create the list of available replacement pieces.
		List<LevelPiece> possiblePieces = new List<LevelPiece>();
		LevelPiece[] specPieces = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).getReplacements(GameData.Instance.getSessionLevel());
		
		// Can't do empty replacements right now, so return.
		if(specPieces.Length == 0) {
			return;
		}
		
		for(int i = 0; i < specPieces.Length; i++) {
			possiblePieces.Add(specPieces[i]);
		}
		
		for(int i = 0; i < _maxWidth; i++) {
			for(int j = 0; j < _maxHeight; j++) {

				// Skip checking further for spaces that don't meet the replacement requirements.		
				if(Random.value > replacementPercentage) {
					continue;
				}
				
				// Select a piece from the possible replacements list.
				int pieceIndex = (int)(Random.value * 0.99f * possiblePieces.Count);
				LevelPiece replacement = possiblePieces[pieceIndex];
				
				// Verify if it fits anywhere.
				if(_openMap[i, j] && hasSpace(i, j, replacement.width, replacement.height)) {

					// Clear the space and update the map.
					for(int x = i; x < i + replacement.width; x++) {
						for(int y = j; y < j + replacement.height; y++) {
							_openMap[x, y] = false;
							_map[x, y] = true;
							
							// Every cell in the footprint must already hold a piece, because
							// _openMap is only true where constructMap placed one.
							Destroy(_pieces[x, y].gameObject);
						}
					}
					
					// Each replacement is used only once, so remove it from the list.
					possiblePieces.RemoveAt(pieceIndex);
					
					// Add the replacement and position it accordingly.
					GameObject pieceObject = Instantiate(replacement.gameObject);
					pieceObject.transform.SetParent(LevelContainer.transform, true);

					_ContainerMaxItems++;
					
					// Once a container holds more than MaxItemsPerContainer pieces, a fresh
					// container takes the next ones. The counter restarts at 0, so each later
					// container receives MaxItemsPerContainer + 1 pieces.
					if(_ContainerMaxItems > MaxItemsPerContainer) {
						GameObject newContainer = Instantiate(container);
						LevelContainer = newContainer;
						_ContainerMaxItems = 0;
					}
					
					// Square pieces can turn in 90 degree steps and keep their footprint.
					// Rectangular pieces turn only by 0 or 180 degrees, so width still runs along
					// x.
					if(replacement.width == replacement.height) {
						pieceObject.transform.rotation = Quaternion.AngleAxis(Random.Range(0, 4) * 90, Vector3.up);
					}
					else {
						pieceObject.transform.rotation = Quaternion.AngleAxis(Random.Range(0, 2) * 180, Vector3.up);
					}
					
					// Piece origins are centred, so the piece is moved by half its extra extent.
					// For example, width 3 with pieceSize 10 gives an offset of 10 from the anchor
					// tile.
					pieceObject.transform.position = new Vector3(i * pieceSize + (replacement.width - 1f) * pieceSize / 2f, 0, j * pieceSize + (replacement.height - 1f) * pieceSize / 2f);
					
					if(possiblePieces.Count == 0) {
						return;
					}
				}
			}
		}

	}

	public void createDecos() {
		
		AmbientSpecs ambientSpecs = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).getRandomAmbientEffect();
		if(ambientSpecs != null) {
			if(ambientSpecs.effect) {
				Instantiate(ambientSpecs.effect);
			}
			
			if(ambientSpecs.audio && ambientAudio) {
				ambientAudio.clip = ambientSpecs.audio;
				AudioManager.Instance.playSound(ambientAudio, 1.0f, 1.0f, 1.0f);
			}
		}
		
		
		
		DecoPiece[] _possibles = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).getDecos(GameData.Instance.getSessionLevel());
		
		if(_possibles.Length == 0) {
			return;
		}

		float weightSum = 0;

		foreach(DecoPiece p in _possibles) {
			weightSum += p.weight;
		}

		float localPercentage = decoPercentage;

		if(GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel())) {
			// Boss levels get a quarter of the usual deco density.
			localPercentage *= 0.25f;
		}

		for(int i = 0; i < _maxWidth; i++) {
			for(int j = 0; j < _maxHeight; j++) {
				
				// Skip checking further for spaces that don't meet the replacement requirements.		
				if(_map[i, j] || Random.value >= localPercentage) {
					continue;
				}

				// Weighted random pick of a deco.
				float decoPercent = weightSum * Random.value;
				float weightAccumulator = 0;
				int weightChosen = 0;

				for(int x = 0; x < _possibles.Length; x++) {
					
					weightAccumulator += _possibles[x].weight;
					if(decoPercent <= weightAccumulator) {
						weightChosen = x;
						break;
					}
				}

				Vector3 position = new Vector3(i * pieceSize, 0, j * pieceSize);
				// This jitters the deco by up to half a tile either way around the tile centre.
				// pieceSize/2 is integer division.
				position.x += Random.value * pieceSize - pieceSize/2;
				position.z += Random.value * pieceSize - pieceSize/2;

				GameObject deco = Instantiate(_possibles[weightChosen].gameObject, position, Quaternion.identity);

				float scale = Random.Range(_possibles[weightChosen].minScale, _possibles[weightChosen].maxScale);
				deco.transform.localScale = new Vector3(scale, scale, scale);
				deco.transform.rotation = Quaternion.AngleAxis(Random.value * 360 , Vector3.up);
				deco.transform.SetParent(DecoContainer.transform, true);

				addDecoChildren(deco.GetComponent<DecoPiece>(), 1, _possibles[weightChosen].maxChildDepth);

				if(deco.GetComponentInChildren<Collider>()) {
					// Decos with a collider block the tile, so later checks of _openMap treat it
					// as occupied.
					_openMap[i, j] = false;
				}
			}
		}
		// Culling issues with things spawning on cliffs cause the camera to not see it and players can see through walls.
		foreach(Transform t in DecoContainer.transform) {
			MeshFilter mesh = t.GetComponentInChildren<MeshFilter>();

			if(mesh != null) {

				Mesh m = mesh.mesh;

				Vector3 center = Vector3.zero;
				Vector3 size = m.bounds.size;

				// The bounds are widened horizontally by the mesh height and stretched downward by
				// 3 units after dividing out the scale, so renderer culling still sees decos set
				// on cliffs.
				size += Vector3.forward * m.bounds.size.y;
				size += Vector3.right * m.bounds.size.y;

				// Extend the bounds vertically, compensating for the deco scale.
				float inverseScale = 1f / t.localScale.x;
				center -= Vector3.up * inverseScale * 3.0f / 2.0f;
				size += Vector3.up * inverseScale * 3.0f;
				m.bounds = new Bounds (center, size);
			}
		}
	}

	// This recursive function will add childObjects to the deco position based on the childrenSpecs
	public void addDecoChildren(DecoPiece deco, int depth, int endDepth) {

		if(depth > endDepth) {
			return;
		}

		int max = deco.maxChildren;


		for(int i = 0; i < max; i++) {
			Vector3 position = deco.gameObject.transform.position + (Quaternion.AngleAxis(Random.value * 360 , Vector3.up)) * Vector3.forward * deco.childDistance;

			// This converts the world position back to a tile index, rounding to the nearest tile
			// centre. There is no bounds check, so childDistance must keep children on the map.
			if(_map[(int)((position.x + pieceSize/2) / pieceSize), (int)((position.z + pieceSize/2) / pieceSize)]) {
				continue;
			}

			GameObject childDeco = Instantiate(deco.childObjects[(int)(Random.value * 0.99f * deco.childObjects.Length)].gameObject);
			childDeco.transform.SetParent(DecoContainer.transform, true);

			// Each deeper level is scaled down further: the scale is divided by 2 at depth 1 and
			// by 3 at depth 2.
			float scale = Random.Range(deco.minScale, deco.maxScale) / (depth+1);
			childDeco.transform.localScale = new Vector3(scale, scale, scale);
			childDeco.transform.rotation = Quaternion.AngleAxis(Random.value * 360 , Vector3.up);

			childDeco.transform.position = position;

			addDecoChildren(childDeco.GetComponent<DecoPiece>(), depth+1, endDepth);
		}
	}

	// Spawn Utilities

	private SpawnPosition addSpawn(SpawnType type, int x, int y) {
		GameObject spawn = new GameObject("Spawn_" + type + "_" + x + "_" + y);
		
		SpawnPosition script = spawn.AddComponent<SpawnPosition>();
		script.type = type;
		
		spawn.transform.position = new Vector3(x * pieceSize, 0, y * pieceSize);
		spawn.transform.SetParent(spawnContainer.transform, true);
		
		return script;
	}
	
	private void markMapPosition(int xP, int yP, int size, bool value) {
		for(int x = xP - size; x <= xP + size; x++) {
			for(int y = yP - size; y <= yP + size; y++) {
				// Index 0 is excluded (x > 0), so row and column 0 are never written. The outer
				// two rings are already walls from randomFillMap anyway.
				if(x > 0 && x < _map.GetLength(0) && y > 0 && y < _map.GetLength(1)) {
					_map[x, y] = value;
				}
			}
		}
	}
	
	public bool hasCloseSpawn(SpawnType type, Vector3 position, float distance) {
		foreach(SpawnPosition spawnPos in _spawns) {
			if(spawnPos.type == type && Vector3.Distance(position, spawnPos.gameObject.transform.position) < distance) {
				return true;
			}
		}
		
		return false;
	}


	public void generateSpawns() {

		bool spawnDefined = false;	

		List<Vector2> spawnCandidates = new List<Vector2>();

		for(int i = 0; i < _maxWidth; i++) {
			for(int j = 0; j < _maxHeight; j++) {

				if(!spawnDefined) {
					for(int x = -1; x <=1 && !spawnDefined; x++) {
						for(int y = -1; y <= 1 && !spawnDefined; y++) {
							
							// Search outward from the center for an empty tile.
							int xIndex = _maxWidth/2 + x * i;
							int yIndex = _maxHeight/2 + y * j;
							
							// Check if we have a candidate into the map indexes we traveled.
							if(!_map[xIndex, yIndex]) {
								Vector2 target = new Vector2(xIndex, yIndex);
								
								// We found it, flag this loop to stop trying.
								spawnDefined = true;
								
								// Add a marker here and clean the space for the statue.
								_spawns.Add(addSpawn(SpawnType.SPAWN_PLAYER, (int)target.x, (int)target.y));
								markMapPosition((int)target.x, (int)target.y, 1, true);
							}
						}
					}
				}
				
				// An objective candidate needs a fully open 5x5 block and must be at least five
				// pieces from the player spawn.
				if(getAdjacentFilledCount(i, j, _map, 2) == 0) {
					Vector3 position = new Vector3(i * pieceSize, 0, j * pieceSize);
					
					// This runs before the player spawn is found only on tiles visited earlier, so
					// those candidates are not filtered against it.
					if(!hasCloseSpawn(SpawnType.SPAWN_PLAYER, position, pieceSize * 5)) {
						spawnCandidates.Add(new Vector2(i, j));
					}
				}
				
			}
		}

		// Fall back to default session data if we don't have a mission for this level.
		if(GameData.Instance.GetCurrentMission() == null) {
			// Without a mission, session data is reset so that GetCurrentMission below returns
			// something.
			GameData.Instance.setSessionDataForLevel(1, PlanetIds.PLANET_JUNGLE);
		}
		// Here we poke the current handler information to get how many positions we need for this level
		List<Objective> currentObjectives = GameData.Instance.GetCurrentMission().Objectives;

		for(int iObjective = 0; iObjective < currentObjectives.Count; iObjective++) {
			
			currentObjectives[iObjective].CreateObjective();
			
			if(currentObjectives[iObjective].Handler.HasSpawnPosition())
			{

				bool added = false;
				
				while(spawnCandidates.Count > 0 && !added) {
					int index = UnityEngine.Random.Range(0, spawnCandidates.Count);
					
					
					Vector2 target = spawnCandidates[index];
					
					// Add a marker here.
					Vector3 position = new Vector3(target.x * pieceSize, 0, target.y * pieceSize);
					if(!hasCloseSpawn(SpawnType.SPAWN_OBJECTIVE, position, pieceSize * 5)) {
						_spawns.Add(addSpawn(SpawnType.SPAWN_OBJECTIVE, (int)target.x, (int)target.y));
						markMapPosition((int)target.x, (int)target.y, 1, true);
						
						added = true;
					}
					
					// Either way, we removed that candidate because either it has a place or it doesn't.
					spawnCandidates.RemoveAt(index);
				}
				
				if(!added) {
					Debug.LogError("No more positions left for quests spawns." + currentObjectives[iObjective].Handler.GetName());
				}
				
			}
		}
		
		if(GameData.Instance.getSessionLevel() == 0) {
			// On level 0 the list is reversed, which puts the objective spawns ahead of the player
			// spawn.
			_spawns.Reverse();
		}

	}
	
	public void cullSpawns() {

		for(int i = 0; i < _spawns.Count; i ++) {
		}
	}
	
	public void constructMap() {
		for(int i = 0; i < _maxWidth; i++) {
			for(int j = 0; j < _maxHeight; j++) {
				
				// If we are on a filled area, set the piece connections to closed to create walls.
				if(_map[i,j]) {
					Connections conns = new Connections();
					conns.top = PieceConnection.CLOSED;
					conns.right = PieceConnection.CLOSED;
					conns.left = PieceConnection.CLOSED;
					conns.bottom = PieceConnection.CLOSED;
					
					GameObject go = getPiece(conns);
					LevelPiece lp = go.GetComponent<LevelPiece>();
					
					// Define the coordinates.
					lp.x = i;
					lp.y = j;
					
					// Open the path from this position.
					_openPieces.Add(lp);
					// Wall tiles are placed first and seed the flood in Start. Open-pocket tiles
					// go into _pieces but are not queued.
					_pieces[lp.x, lp.y] = lp;
					
					go.transform.position = new Vector3(i * pieceSize, 0, j * pieceSize);
				}
				// If we are on an unfilled area and all the adjacent tiles are unfilled too, then
				// add a patch of open ground "sacred spawn pocket"
				else if(getAdjacentFilledCount(i, j, _map, 1) == 0) {
					Connections conns = new Connections();
					conns.top = PieceConnection.OPEN;
					conns.right = PieceConnection.OPEN;
					conns.left = PieceConnection.OPEN;
					conns.bottom = PieceConnection.OPEN;
					
					GameObject go = getPiece(conns);
					LevelPiece lp = go.GetComponent<LevelPiece>();					
					lp.x = i;
					lp.y = j;
					_pieces[lp.x, lp.y] = lp;
					_openMap[i, j] = true;
					
					go.transform.position = new Vector3(i * pieceSize, 0, j * pieceSize);
				}
			}
		}
	}

	public void cleanMap() {
		for(int i = 0; i < _maxWidth; i++) {
			for(int j = 0; j < _maxHeight; j++) {
				// A count of 25 means the whole 5x5 block is wall. Pieces that cannot be seen are
				// destroyed, but _map still marks them as walls.
				if(_map[i, j] && getAdjacentFilledCount(i, j, _map, 2) >= 25) {
					Destroy(_pieces[i, j].gameObject);
					_pieces[i, j] = null;
				}
			}
		}		
	}
	
	private void createPieceNeighbours(LevelPiece piece) {
		
		// Neighbouring positions: top, right, left and bottom.
		Vector2[] neighbors = new [] { 
			new Vector2(piece.x, piece.y + 1),
			new Vector2(piece.x + 1, piece.y),
			new Vector2(piece.x - 1, piece.y),
			new Vector2(piece.x, piece.y - 1)
		};
		
		foreach(Vector2 neighbor in neighbors) {
			if( (neighbor.x >= _maxWidth) || 
			    (neighbor.y >= _maxHeight) || 
			    (neighbor.x < 0) || 
			    (neighbor.y < 0) ||
			    _pieces[(int)neighbor.x, (int)neighbor.y] != null) {
				continue;
			}
			
			Connections reqs = findReqs((int)neighbor.x, (int)neighbor.y);
			
			GameObject go = getPiece(reqs);
			if(go != null) {
				LevelPiece lp = go.GetComponent<LevelPiece>();
				
				lp.x = (int)neighbor.x;
				lp.y = (int)neighbor.y;
				_openPieces.Add(lp);
				_pieces[lp.x, lp.y] = lp;
				
				go.transform.position = new Vector3(lp.x * pieceSize, 0, lp.y * pieceSize);				
			} 
			else {
				Debug.LogError("No piece was added to " + neighbor + ". PANIC! Just fill it with a plane.");
				reqs.top = PieceConnection.OPEN;
				reqs.right = PieceConnection.OPEN;
				reqs.left = PieceConnection.OPEN;
				reqs.bottom = PieceConnection.OPEN;
				
				go = getPiece(reqs);
				LevelPiece lp = go.GetComponent<LevelPiece>();
				
				lp.x = (int)neighbor.x;
				lp.y = (int)neighbor.y;
				_openPieces.Add(lp);
				_pieces[lp.x, lp.y] = lp;
				
				go.transform.position = new Vector3(lp.x * pieceSize, 0, lp.y * pieceSize);
			}
		}
	}
	
	private Connections findReqs(int x, int y) {
		return new Connections {

			// If we are near the upper line of the map, set this piece connection to closed.
			top = y+1 >= _maxHeight ? PieceConnection.CLOSED : (_pieces[x, y+1] == null ? PieceConnection.ANY : _pieces[x, y+1].connections.bottom),
			
			// Same as above for Right, Left and Bottom
			right = x+1 >= _maxWidth ? PieceConnection.CLOSED : (_pieces[x+1, y] == null ? PieceConnection.ANY : _pieces[x+1, y].connections.left),
			left = x-1 < 0 ? PieceConnection.CLOSED : (_pieces[x-1, y] == null ? PieceConnection.ANY : _pieces[x-1, y].connections.right),
			bottom = y-1 < 0 ? PieceConnection.CLOSED : (_pieces[x, y-1] == null ? PieceConnection.ANY : _pieces[x, y-1].connections.top)
		};
	}
	
	private Connections rotateConnections(Connections c) {
		return new Connections {
			
			// If we are rotating a Connection object 90 degrees, all the positions must be left shifted. 
			top = c.left,
			right = c.top,
			left = c.bottom,
			bottom = c.right
		};
	}
	
	private bool isConnectionMatch(PieceConnection c1, PieceConnection c2) {
		
		// Each connection matches itself, except the middle connections which match their mirrored counterpart.
		PieceConnection[] connectionSpecs = new PieceConnection[5];
		
		for(int i = 0; i < 5;i++) {
			connectionSpecs[i] = (PieceConnection)i;
		}
		
		// Values 2 and 3 are swapped, so MIDDLE_LEFT and MIDDLE_RIGHT each match only the other,
		// mirrored across the seam. Other values match themselves. The enum must have exactly five
		// values in this order.
		connectionSpecs[2] = PieceConnection.MIDDLE_RIGHT;
		connectionSpecs[3] = PieceConnection.MIDDLE_LEFT;

		// if the connection check from c1 is c2 return true;
		return connectionSpecs[(int)c1] == c2;
		
	}

	private bool isConnectionAllowed(Connections required, Connections attempted)	{

		// If we have 4 closed connections for our attempted check and 3 for our required
		// we know its the initial area to remove all potential for situations or a loop
		if(countConnections(attempted, PieceConnection.CLOSED) == 4 && countConnections(required, PieceConnection.CLOSED) >= 3) {
			return true;
		}

		// Check based on left align (if something is open in attempt it should be open in required, or only be open in both to work
		// also any is automatically allowed because it will connect regardless all four checks the attempt with the required and return
		// true if all are met to return whether an piece is allowed to be linked to the given required piece connections
		if(isConnectionMatch(attempted.top, required.top) || (required.top == PieceConnection.ANY && attempted.top != PieceConnection.CLOSED))
		{
			if(isConnectionMatch(attempted.right, required.right) || (required.right == PieceConnection.ANY && attempted.right != PieceConnection.CLOSED))
			{
				if(isConnectionMatch(attempted.left, required.left) || (required.left == PieceConnection.ANY && attempted.left != PieceConnection.CLOSED))
				{
					if(isConnectionMatch(attempted.bottom, required.bottom) || (required.bottom == PieceConnection.ANY && attempted.bottom != PieceConnection.CLOSED))
					{
						return true;
					}
				}
			}
		}
		// if we have made it this far its bad connection
		return false;
	}

	private int countConnections(Connections conn, PieceConnection target) {
		int count = 0;
		if (conn.top == target)
			count++;
		if (conn.left == target)
			count++;
		if (conn.right == target)
			count++;
		if (conn.bottom == target)
			count++;
		return count;
	}
	
	private GameObject getPiece(Connections req) {
		
		// Initialize our possiblePieces array
		List<LevelPiece> possiblePieces = new List<LevelPiece>();

		
		// All pieces active in the level.
		LevelPiece[] currentPieces = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).getPieces(GameData.Instance.getSessionLevel());

		// We need to find the pieces that work for this request so we iterate through all possible pieces in the game
		foreach(LevelPiece p in currentPieces) {
			// for our connections we need to find every possible rotation that will work in our index these are the holding variables for that index but we need to clear
			// this out to make sure we don't have any old info in it preventing us from building our possibilities.
			p.possibleRotations.Clear();
			// These lists live on the shared prefab and are rebuilt on every call, so their
			// contents are only valid until the next call.
			p.rotatedConnections.Clear();
			
			// Iterator for finding the possible rotations such that, that i node can be at the end of the possiblity indexing that's allowed
			int i = 0;
			Connections rotation = p.connections;
			do {
				// Iterate with value checks to see which rotations are possible or not
				if(isConnectionAllowed(req, rotation)) {
					// Add any allowed index calls to the pointing variables that track that the possible connections for each index
					p.rotatedConnections.Add(rotation);
					p.possibleRotations.Add(i);
				}

				// Rotations start to change to the next index
				rotation = rotateConnections(rotation);
				i+=90;
				// This needs to loop until it hits its max possibilities in indexing of 4 store variants of said piece in PieceRotation and rotatedConnections for a total of 4 pieces
			} while (i < 360);

			// If we have at least one possibility, add it to the possiblePieces list
			if(p.rotatedConnections.Count > 0) {
				possiblePieces.Add(p);
			}
		}
		
		// Return null if no pieces can be found.
		if(possiblePieces.Count == 0) {
			Debug.LogWarning("No compatible pieces were found for " + req);
			return null;
		}
		
		// randomly chose a possible piece to be placed
		LevelPiece selectedPiece = possiblePieces[(int)(Random.value * 0.99f * possiblePieces.Count)];
		
		// Add this piece to the world and do housekeeping
		GameObject pieceObject = Instantiate(selectedPiece.gameObject);
		int rotationIndex = (int)(Random.value * 0.99f * selectedPiece.possibleRotations.Count);
		
		// possibleRotations holds degrees (0, 90, 180, 270) and not indices, which is why it can
		// be passed straight to Euler.
		pieceObject.transform.rotation = Quaternion.Euler(0, selectedPiece.possibleRotations[rotationIndex], 0);
		pieceObject.GetComponent<LevelPiece>().connections = selectedPiece.rotatedConnections[rotationIndex];
		pieceObject.transform.SetParent(LevelContainer.transform, true);
		_ContainerMaxItems ++;
		if(_ContainerMaxItems > MaxItemsPerContainer) {
			GameObject newContainer = Instantiate(container);
			LevelContainer = newContainer;
			_ContainerMaxItems = 0;
		}
		// We have what we need so return it
		return pieceObject;
	}

	public void randomFillMap() {
		
		_map = new bool[_maxWidth, _maxHeight];
		_openMap = new bool[_maxWidth, _maxHeight];
		_edgeMap = new bool[_maxWidth, _maxHeight];
		
		int centerWidth = _maxWidth/2;
		int centerHeight = _maxHeight/2;
		
		for(int y = 0; y < _maxHeight; y++) {
			for(int x = 0; x < _maxWidth; x++) {
				
				// Bound our x and y axes such that they cannot exceed the defined borders iterator functionally identical to 
				// if( x == 0 || x == _maxWidth - 1 || y == 0 || y == _maxHeight -1)
				// except it bounds the iterator in a double bounds such that
				// 0 and -1 - 0 and +n for the maxWidth in unison with the same bounds for maxHeight
				if (x <= 1 || y <= 1 || x >= _maxWidth - 2 || y >= _maxHeight - 2) {
					_map[x, y] = true;
					continue;
				} else {

					// The cross of tiles within openWidth or openHeight of the centre lines is
					// always left open.
					if(Mathf.Abs(centerWidth - x) < openWidth || Mathf.Abs(centerHeight - y) < openHeight) {
						_map[x, y] = false;
					} else {

						
						_map[x, y] = wallPercentage > Random.value;
					}
					
				}
			}
			
		}
	}
	
	public int getAdjacentFilledCount(int x, int y, bool[,] map, int dist = 1) {
		int total = 0;
		
		for(int i = x - dist; i <= x+dist; i++) {
			for(int j = y-dist; j<=y+dist; j++) {
				// Tiles outside the map count as filled, which keeps the border solid during
				// smoothing.
				if(i < 0 || j < 0 || i >= _maxWidth || j >= _maxHeight) {
					// Adding null counts as a filled space..
					total++;
					continue;
				}

				if(map[i,j]) {
					total++;
				}
			}
		}
		
		return total;
	}
	
	
	public bool[,] getExplorableMap() {
		return _edgeMap;
	}
	
	public void reduceNoise() {
		bool[,] newMap = new bool[_maxWidth, _maxHeight];
		
		for(int i = 0; i < _maxHeight; i ++) {
			for(int j = 0; j < _maxWidth; j ++) {
				// if fewer than 5 tiles around the spot are walls, make the spot open.
				if(getAdjacentFilledCount(j, i, _map, 1) < 5) {
					newMap[j, i] = false;
				}
				// otherwise make the spot a wall
				else {
					newMap[j, i] = true;
				}
			}
			
		}
		
		_map = newMap;
	}
	
	public void printMap(bool[,] map) {
		string mapOutline = string.Empty;	

		for(int i = 0; i < _maxHeight; i ++) {

			for(int j = 0; j < _maxWidth; j ++) {
				// Creates our visualized map representation using text strings, X for walls and O for open spaces in the logger

				if(map[j, i]) {
					mapOutline += "x";
				}
				else {
					mapOutline += "o";
				}
			}

			mapOutline += "\n";
		}
		
		Debug.Log (mapOutline);
	}
}
