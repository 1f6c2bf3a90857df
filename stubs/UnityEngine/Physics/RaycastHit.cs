// Stand-in for Unity's RaycastHit, Collision and QueryTriggerInteraction (not Unity): query and contact results.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        internal Collider _collider;
        private Vector3 _point;
        private Vector3 _normal;
        private float _distance;

        public Collider collider { get { return _collider; } }

        public Vector3 point { get { return _point; } set { _point = value; } }

        public Vector3 normal { get { return _normal; } set { _normal = value; } }

        public float distance { get { return _distance; } set { _distance = value; } }

        public Transform transform { get { return _collider != null ? _collider.transform : null; } }
    }

    public class Collision
    {
        internal Collider _collider;
        internal Rigidbody _rigidbody;

        /// <summary>The other body's object: its Rigidbody's object if it has one, else its collider's (as Unity 5).</summary>
        public GameObject gameObject { get { return _rigidbody != null ? _rigidbody.gameObject : _collider != null ? _collider.gameObject : null; } }
    }
}
