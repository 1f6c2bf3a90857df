/*
 * Tags a game object with an enemy type set in the inspector.
 */
using UnityEngine;

public class BossTypeHint : MonoBehaviour
{
    public EnemyIds EnemyType;
}
