/*
 * Marks a scene object as a spawn point of a SpawnType.
 */
using UnityEngine;

public class SpawnPosition : MonoBehaviour 
{
	public SpawnType type;
}
