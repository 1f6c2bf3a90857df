/*
 * Throws the attached Rigidbody in a ballistic arc toward a point. setTarget sets the arc height
 * to grow linearly with horizontal distance, capped at maxDistance. It then gives the body a
 * vertical speed that reaches that height and a horizontal speed that covers the distance in the
 * flight time. getTimeToTarget reads _arcHeight, so its result reflects the last setTarget call.
 * The other overrides return fixed values.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PhysicsLauncher : MovementHandler
{
    public float maxDistance;

    public float maxArcHeight;

    public float minArcHeight;

    private float _arcHeight;

    void Start()
    {

    }

    void Update()
    {

    }

    public override Vector3 getDirectionVector()
    {
        return Vector3.zero;
    }

    public override bool hasReachedTarget()
    {
        return false;
    }

    public override bool hasTarget()
    {
        return false;
    }

    public override void setTarget(GameObject target)
    {
        if (target != null)
            setTarget(target.transform.position);
    }

    public override float getTimeToTarget()
    {
        // Rise time to the peak is sqrt(2h / g); with h = 5 and g = 9.81 that is about 1.01 s.
        float firstPhaseDuration = Mathf.Sqrt(2f * _arcHeight / Mathf.Abs(Physics.gravity.y));
        // Fall time is measured from the peak down to height zero, using the body's current |y|
        // plus the arc height.
        float fallTime = Mathf.Sqrt((Mathf.Abs(transform.position.y) + _arcHeight) / (0.5f * Mathf.Abs(Physics.gravity.y)));
        return fallTime + firstPhaseDuration;//returns the time to target based on our input variables.
    }

    public override void setTarget(Vector3 target)
    {
        movementVector = target;
        float targetDistance = Vector2.Distance(new Vector2(target.x, target.z), new Vector2(transform.position.x, transform.position.z));
        if (targetDistance > maxDistance)
        {
            targetDistance = maxDistance;
        }
        // For example, minArcHeight 2, maxArcHeight 6, maxDistance 10 and a target 5 units away
        // give 2 + 0.5 × 4 = 4.
        _arcHeight = minArcHeight + ((targetDistance / maxDistance) * (maxArcHeight - minArcHeight));

        float firstPhaseDuration = Mathf.Sqrt(2f * _arcHeight / Mathf.Abs(Physics.gravity.y));
        // Drops the y difference before normalizing, so XZ speed does not change when the target is
        // higher or lower.
        Vector3 dirXZ = Vector3.ProjectOnPlane(target - transform.position, Vector3.up).normalized;
        float totalTime = getTimeToTarget();
        float velocityXZ = targetDistance / totalTime;

        // Vertical speed g × riseTime equals sqrt(2gh), which brings the body to rest exactly at
        // the arc height.
        GetComponent<Rigidbody>().velocity = new Vector3(dirXZ.x * velocityXZ, -Physics.gravity.y * firstPhaseDuration, dirXZ.z * velocityXZ);
        GetComponent<Rigidbody>().angularVelocity = new Vector3(Random.value * 10, Random.value * 10, Random.value * 10);
    }
}
