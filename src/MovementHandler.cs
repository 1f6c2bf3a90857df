/*
 * Base for movement components: holds speed and an optional movement vector, while subclasses
 * supply target tracking, direction and time to target.
 */
using UnityEngine;

public abstract class MovementHandler : MonoBehaviour 
{
	public float speed;
	public Vector3? movementVector;

	/// <summary>
	/// Both setTarget overloads do nothing unless a subclass overrides them.
	/// </summary>
	public virtual void setTarget(GameObject target) {}
	public virtual void setTarget(Vector3 target) {}

	public abstract bool hasReachedTarget();
	public abstract bool hasTarget();
	public abstract Vector3 getDirectionVector();
	public abstract float getTimeToTarget();
}
