/*
 * Graph node for path search with neighbours, costs and back-link.
 */
using UnityEngine;

class PathNode
{
	public PathNode[] neighbours;
	public Vector3 position;

	public bool isCombined;

	public float estimatedCost;
	public float pathCost;
	public PathNode previousNode;
}
