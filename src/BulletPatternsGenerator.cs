/*
 * Places pooled bullets along the edges of a regular polygon on the ground plane. Corner bullets
 * go first. Then each edge from a corner to the next is filled with evenly spaced bullets. Corners
 * and fillers are returned together, edge by edge.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletPatternsGenerator
{
	public static List<GameObject> GenerateRegularPolygonBulletsPattern(Vector3 position, float patternRadius, int patternSidesCount, int patternBulletsCount, float startingAngle, PoolIds projectileId)
	{
		GameObject[] planeProjectiles = new GameObject[patternSidesCount];
		for(int i = 0; i < planeProjectiles.Length; i++)
		{
			// Corner i lies at angle 360/sides·i + startingAngle; with 4 sides and a start of 0,
			// corners sit at 0°, 90°, 180° and 270°.
			Vector3 perpendicularVector = Quaternion.AngleAxis(360f / patternSidesCount * i + startingAngle, Vector3.up) * Vector3.forward;

			planeProjectiles[i] = ListConfig<PoolSpecs, PoolIds>.getFromPool(projectileId);
			var vecPosition = position + perpendicularVector * patternRadius;
			// Every corner is placed at height 0.5, whatever height the given position has.
			vecPosition.y = 0.5f;
			planeProjectiles[i].transform.position = vecPosition;
		}

		// spawn middle projectiles

		List<GameObject> generatedProjectiles = new List<GameObject>();
		for(int i = 0; i < planeProjectiles.Length; i++)
		{
			generatedProjectiles.Add(planeProjectiles[i]);
			// The modulo joins the last corner back to the first, closing the polygon.
			int nextIndex = (i + 1) % patternSidesCount;
			for(int j = 0; j < patternBulletsCount - 1; j++)
			{
				// Fractions run 1/n to (n−1)/n along the edge. With 3 sides and 4 bullets per
				// side, each edge gets 3 fillers at 1/4, 2/4 and 3/4, giving 12 bullets in all.
				Vector3 spawnPos = Vector3.Lerp(planeProjectiles[i].transform.position, planeProjectiles[nextIndex].transform.position, (float)(j + 1) / (float)patternBulletsCount);
				GameObject bullet = ListConfig<PoolSpecs, PoolIds>.getFromPool(projectileId);
				bullet.transform.position = spawnPos;
				generatedProjectiles.Add(bullet);
			}
		}

		return generatedProjectiles;
	}
}
