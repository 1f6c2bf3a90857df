/*
 * Each frame, steers the inherited direction toward the center of the target collider's bounds,
 * turning at most AngularSpeed degrees per second, then advances at speed along that direction and
 * faces the new position.
 */
using UnityEngine;

public class HomingMovementHandler : LinearMovementHandler {

    public float AngularSpeed = 45;
    public float MaxHomingAngle = 60;

    private void Update() {
        if (_targetCollider) {
            Vector3 fwd = _direction;
            Vector3 targetDir = (_targetCollider.bounds.center - transform.position).normalized;
            float maxRadiansDelta = AngularSpeed * Mathf.Deg2Rad * Time.deltaTime;
            float angle = Vector3.Angle( fwd, targetDir );
            // Beyond MaxHomingAngle the heading stays fixed, so a target that falls behind is no
            // longer chased.
            if ( angle < MaxHomingAngle ) {
                Vector3 newDir = Vector3.RotateTowards( fwd, targetDir, maxRadiansDelta, 0.0f );
                _direction = newDir.normalized;
            }
        }

        Vector3 newPos = transform.position + _direction * Time.deltaTime * speed;

        if (_targetCollider) {
            // If this frame's step would pass the center, the position snaps onto it instead;
            // squared lengths avoid a square root.
            if ((transform.position - newPos).sqrMagnitude > (transform.position - _targetCollider.bounds.center).sqrMagnitude) {
                newPos = _targetCollider.bounds.center;
            }
        }

        transform.LookAt( newPos );
        transform.position = newPos;
    }

}
