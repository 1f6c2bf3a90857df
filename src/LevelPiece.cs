/*
 * Describes a level building block: its grid size, position and the connection on each side, with
 * rotated variants beside them; Connections maps top and bottom to ±Z and right and left to ±X.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Connections
{
	[Tooltip("Top is positive Z")]
	public PieceConnection top;
	[Tooltip("Right is positive X")]
	public PieceConnection right;
	[Tooltip("Left is negative X")]
	public PieceConnection left;
	[Tooltip("Bottom is negative Z")]
	public PieceConnection bottom;

	public override string ToString ()
	{
		return "Connections:[TOP:"+top+", RIGHT:"+right+", LEFT:"+left+", BOTTOM:"+bottom+"]";
	}
}

public class LevelPiece : MonoBehaviour {

	public int width;
	public int height;
	public Connections connections;

	[HideInInspector]
	public int x;
	[HideInInspector]
	public int y;
	[HideInInspector]
	public List<Connections> rotatedConnections = new List<Connections>();
	[HideInInspector]
	public List<int> possibleRotations = new List<int>();
}
