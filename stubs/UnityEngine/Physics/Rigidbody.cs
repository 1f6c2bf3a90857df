// Stand-in for Unity's Rigidbody, RigidbodyConstraints and ForceMode (not Unity): velocity, gravity and forces move the body each physics step.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        [SerializeField] private Vector3 _velocity;
        [SerializeField] private Vector3 _angularVelocity;
        [SerializeField] private float _mass = 1f;
        [SerializeField] private float _drag;
        [SerializeField] private float _angularDrag = 0.05f;
        [SerializeField] private bool _useGravity = true;
        [SerializeField] private bool _isKinematic;
        [SerializeField] private bool _detectCollisions = true;
        [SerializeField] private RigidbodyConstraints _constraints;

        // Forces accumulated until the next physics step (per unit mass: accelerations).
        private Vector3 _acceleration;
        private bool _hasMove;
        private Vector3 _movePosition;
        private Vector3 _moveFrom;

        /// <summary>
        /// In this stub a new camera-less body registers itself with Physics.Track so the stub's
        /// physics steps can move it; in Unity a Rigidbody is added with AddComponent rather than
        /// constructed.
        /// </summary>
        public Rigidbody() { Physics.Track(this); }

        public Vector3 velocity { get { return _velocity; } set { _velocity = value; } }

        public Vector3 angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }

        public float mass { get { return _mass; } set { _mass = Mathf.Max(value, 1e-7f); } }

        public float drag { get { return _drag; } set { _drag = value; } }

        public bool useGravity { get { return _useGravity; } set { _useGravity = value; } }

        public bool isKinematic { get { return _isKinematic; } set { _isKinematic = value; } }

        public bool detectCollisions { get { return _detectCollisions; } set { _detectCollisions = value; } }

        public RigidbodyConstraints constraints { get { return _constraints; } set { _constraints = value; } }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// Moves the body to the position at the next physics step; the transform set after the call
        /// (a teleport) wins, as Unity hands the body the transform's later position.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            _hasMove = true;
            _movePosition = position;
            _moveFrom = transform.position;
        }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (_isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: _acceleration += force / _mass; break;
                case ForceMode.Acceleration: _acceleration += force; break;
                case ForceMode.Impulse: _velocity += force / _mass; break;
                case ForceMode.VelocityChange: _velocity += force; break;
            }
        }

        // One physics step: pending MovePosition, then gravity, forces, drag and constraints, then velocity moves the body.
        internal Vector3 Integrate(float dt)
        {
            Vector3 start = transform.position;
            if (_hasMove)
            {
                if (transform.position == _moveFrom)
                {
                    transform.position = _movePosition;
                }
                _hasMove = false;
            }
            if (_isKinematic)
            {
                _acceleration = Vector3.zero;
                return transform.position - start;
            }
            Vector3 v = _velocity + _acceleration * dt;
            if (_useGravity) v += Physics.gravity * dt;
            _acceleration = Vector3.zero;
            if (_drag > 0f) v *= Mathf.Max(0f, 1f - _drag * dt);
            if ((_constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((_constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((_constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            _velocity = v;
            if (v != Vector3.zero) transform.position += v * dt;

            Vector3 w = _angularVelocity;
            if (_angularDrag > 0f) w *= Mathf.Max(0f, 1f - _angularDrag * dt);
            if ((_constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((_constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((_constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            _angularVelocity = w;
            float speed = w.magnitude;
            if (speed > 1e-6f) transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * transform.rotation;
            return transform.position - start;
        }

        // Landing on a static collider: the body is lifted onto it and stops falling.
        internal void Land(float lift)
        {
            transform.position += new Vector3(0f, lift, 0f);
            if (_velocity.y < 0f) _velocity.y = 0f;
        }
    }
}
