/*
 * Turns 2D height grids into terrain. A float grid can be upsampled by averaging and centred in a
 * larger power-of-two square filled with noise. A float grid can then become a Unity Terrain with
 * grass details and texture layers weighted by height. An integer grid becomes a stepped mesh on
 * this object's MeshFilter and MeshCollider. Start and Update do nothing, so this work runs only
 * when the methods are called.
 */
using UnityEngine;
using System;
using System.Linq;

public class TerrainGenerator : MonoBehaviour {
	
	public Texture2D grassTexture;

	public Texture2D[] splatTextures;

	// Use this for initialization
	void Start () {
		
	}

	float[,] smoothenTerrain(float[,] terrain) {
		int x = terrain.GetLength(0);
		// The total length divided by the first dimension gives the second dimension, the same as
		// GetLength(1).
		int y = terrain.Length / terrain.GetLength(0);

		// An x by y grid becomes (2x-1) by (2y-1). The original values land on even indices, and
		// each gap holds the mean of its 2 or 4 neighbours, so a 3 by 3 grid becomes 5 by 5.
		float[,] newTerrain = new float[x * 2 - 1, y * 2 - 1];

		for (int i = 0; i < x; i++) {
			for (int j = 0; j < y; j++) {
				newTerrain[i * 2, j * 2] = terrain[i, j];
				
				if (i != x - 1)
					newTerrain[i * 2 + 1, j * 2] = (terrain[i, j] + terrain[i + 1, j]) / 2.0f;

				if (j != y - 1)
					newTerrain[i * 2, j * 2 + 1] = (terrain[i, j] + terrain[i, j + 1]) / 2.0f;

				if (i != x - 1 && j != y - 1)
					newTerrain[i * 2 + 1, j * 2 + 1] = (terrain[i, j] + terrain[i + 1, j] + terrain[i, j + 1] + terrain[i + 1, j + 1]) / 4.0f;
			}
		}

		return newTerrain;
	}

	float[,] addTerrainPadding(float[,] terrain) {
		int[] possibleSizes = { 128, 256, 512, 1024 };

		int x = terrain.GetLength(0);
		int y = terrain.Length / terrain.GetLength(0);

		int newSize = -1;

		for (int i = 0; i < possibleSizes.Length; i++) {
			// Picks the smallest listed size that is strictly larger than both sides, so 129 by
			// 129 gives 256. If a side is 1024 or more, newSize stays -1 and the array allocation
			// below throws.
			if (x < possibleSizes[i] && y < possibleSizes[i]) {
				newSize = possibleSizes[i];
				break;
			}
		}

		// Centres the input: a grid 129 wide inside 256 gives minPosX = 128 - 64 = 64 and maxPosX
		// = 193.
		int minPosX = newSize / 2 - x / 2;
		int minPosY = newSize / 2 - y / 2;

		int maxPosX = minPosX + x;
		int maxPosY = minPosY + y;

		float[,] paddedTerrain = new float[newSize, newSize];

		for (int i = 0; i < newSize; i++) {
			for (int j = 0; j < newSize; j++) {
				if (i >= minPosX && i < maxPosX && j >= minPosY && j < maxPosY) {
					paddedTerrain[i, j] = terrain[i - minPosX, j - minPosY];
				} else {
					// Cells outside the copied grid get random heights from 0 to 0.5.
					paddedTerrain[i, j] = UnityEngine.Random.value * 0.5f;
				}
			}
		}

		return paddedTerrain;
	}

	// Update is called once per frame
	void Update () {
		
	}

	void generateTerrainObject(float[,] heightMap) {
		int x = heightMap.GetLength(0);
		int y = heightMap.Length / heightMap.GetLength(0);

		if (x != y)
			Debug.LogWarning("Heightmap must be a power of two + 1!, x == y");

		TerrainData terrainData = new TerrainData();
		// Each sample spans 0.75 world units horizontally, and the full height range is 8 units.
		terrainData.size = new Vector3(x * 0.75f, 8.0f, y * 0.75f);
		terrainData.heightmapResolution = x + 1;

		terrainData.SetHeights(0, 0, heightMap);

		DetailPrototype detailPrototype = new DetailPrototype();
		detailPrototype.prototypeTexture = grassTexture;
		detailPrototype.renderMode = DetailRenderMode.GrassBillboard;

		terrainData.detailPrototypes = new DetailPrototype[] { detailPrototype };
		terrainData.RefreshPrototypes();

		// There is one splat layer per texture. The painting pass writes layers 0 to 3, so at
		// least four textures are needed.
		SplatPrototype[] splatPrototypes = new SplatPrototype[splatTextures.Length];

		for (int i = 0; i < splatTextures.Length; i++) {
			splatPrototypes[i] = new SplatPrototype();
			splatPrototypes[i].texture = splatTextures[i];
		}

		terrainData.splatPrototypes = splatPrototypes;

		GameObject terrainObject = Terrain.CreateTerrainGameObject(terrainData);

		// Painting reads heights back from the terrain data, so it must run after SetHeights, on
		// the created terrain.
		assignTerrainSplatMap(terrainObject.GetComponent<Terrain>());
	}

	void assignTerrainSplatMap(Terrain terrain) {
		TerrainData terrainData = terrain.terrainData;

		float[,,] splatmapData = new float[terrainData.alphamapWidth, terrainData.alphamapHeight, terrainData.alphamapLayers];

		for (int y = 0; y < terrainData.alphamapHeight; y++) {
			for (int x = 0; x < terrainData.alphamapWidth; x++) {
				// Maps the alphamap cell to 0..1, then scales it to heightmap coordinates to
				// sample the height there.
				float y_01 = (float)y / (float)terrainData.alphamapHeight;
				float x_01 = (float)x / (float)terrainData.alphamapWidth;

				float height = terrainData.GetHeight(Mathf.RoundToInt(y_01 * terrainData.heightmapHeight), Mathf.RoundToInt(x_01 * terrainData.heightmapWidth));

				float[] splatWeights = new float[terrainData.alphamapLayers];

				// Layer 0 gets a constant base weight. Layer 1 stays at 1 until the height is
				// within 1 unit of the top. Layer 2 fades linearly with height, and layer 3 gets
				// 0. All weights are then scaled to sum to 1. At height 4 of 8 the weights 0.5, 1,
				// 0.5, 0 sum to 2, giving 0.25, 0.5, 0.25, 0.
				splatWeights[0] = .5f;
				splatWeights[1] = Mathf.Clamp01((terrainData.size.y - height));
				splatWeights[2] = 1f - height / terrainData.size.y;
				splatWeights[3] = 0.0f;
				float sum = splatWeights.Sum();

				for (int i = 0; i < terrainData.alphamapLayers; i++) {
					splatWeights[i] /= sum;
					splatmapData[x, y, i] = splatWeights[i];
				}
			}
		}
		
		terrainData.SetAlphamaps(0, 0, splatmapData);
	}

	void generateTerrainMesh(int[,] map) {
		// There is one vertex, normal and UV per map cell, stored row by row at index i*y+j.
		Vector3[] verts = new Vector3[map.Length];
		Vector3[] normals = new Vector3[map.Length];

		Vector2[] uv = new Vector2[map.Length];

		int x = map.GetLength(0);
		int y = map.Length / map.GetLength(0);

		// Each of the (x-1)(y-1) quads needs two triangles of three indices, so a 3 by 3 map needs
		// 24 indices.
		int[] tris = new int[(x - 1) * (y - 1) * 6];

		{
			for (int i = 0; i < x; i++) {
				for (int j = 0; j < y; j++) {
					int refi = i * y + j;

					// Cells are 10 units apart. A zero cell sits at height 0 and any other value
					// raises the vertex to 5, which gives the stepped surface.
					Vector3 vert = new Vector3(i * 10, map[i, j] == 0 ? 0 : 5, j * 10);

					verts[refi] = vert;
					normals[refi] = Vector3.up;

					uv[refi] = new Vector2(i * x * 0.1f, j * y * 0.1f);
				}
			}
		}
		{
			int ind = 0;

			for (int i = 0; i < x - 1; i++) {
				for (int j = 1; j < y; j++) {
					// For the quad between columns j-1 and j of rows i and i+1, the two triangles
					// are (i,j),(i+1,j-1),(i,j-1) and (i,j),(i+1,j),(i+1,j-1).
					tris[ind++] = i * y + j;
					tris[ind++] = i * y + y + j - 1;
					tris[ind++] = i * y + j - 1;

					tris[ind++] = i * y + j;
					tris[ind++] = i * y + y + j;
					tris[ind++] = i * y + y + j - 1;
				}
			}
		}

		// The object needs a MeshFilter and a MeshCollider. The collider gets the same mesh once
		// its data has been filled in.
		Mesh m = new Mesh();
		GetComponent<MeshFilter>().mesh = m;

		m.vertices = verts;
		m.uv = uv;
		m.normals = normals;
		m.triangles = tris;

		GetComponent<MeshCollider>().sharedMesh = m;
	}
}
