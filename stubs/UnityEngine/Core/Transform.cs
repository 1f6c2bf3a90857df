// Stand-in for Unity's UnityEngine.Transform (not Unity): local and world position, rotation and scale through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        /// <summary>Counts the changes of local positions, rotations, scales and parents; a transform's stamp is the count at its last change.</summary>
        internal static int Version;
        internal int _stamp;

        private Transform m_parent;
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;
        internal readonly List<Transform> _children = new List<Transform>();

        internal Transform _parent { get { return m_parent; } set { m_parent = value; _stamp = ++Version; } }
        internal Vector3 _localPosition { get { return m_localPosition; } set { m_localPosition = value; _stamp = ++Version; } }
        internal Quaternion _localRotation { get { return m_localRotation; } set { m_localRotation = value; _stamp = ++Version; } }
        internal Vector3 _localScale { get { return m_localScale; } set { m_localScale = value; _stamp = ++Version; } }

        /// <summary>True when neither this transform nor a parent changed after the count <paramref name="version"/>.</summary>
        internal bool UnchangedSince(int version)
        {
            for (Transform t = this; t != null; t = t.m_parent) if (t._stamp > version) return false;
            return true;
        }

        internal Transform() { }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (Transform t = parent; t != null; t = t._parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot set the parent of " + name + " to one of its own children.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasLive = !_gameObject.IsAsset && _gameObject.activeInHierarchy;
            List<GameObject> wasActive = wasLive ? _gameObject.Subtree(true) : null;
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            bool isLive = !_gameObject.IsAsset && _gameObject.activeInHierarchy;
            if (wasLive && !isLive) PlayerLoop.Deactivate(wasActive);
            else if (!wasLive && isLive) PlayerLoop.Activate(_gameObject);
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        /// <summary>
        /// Root transforms always report 0 here, and SetSiblingIndex leaves them in place; Unity
        /// orders root objects among the roots of their scene.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent._children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
            Vector3 q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Divide(q.x, _localScale.x), Divide(q.y, _localScale.y), Divide(q.z, _localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        public void Rotate(Vector3 eulerAngles) { _localRotation = _localRotation * Quaternion.Euler(eulerAngles); }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public void Rotate(Vector3 axis, float angle) { _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(direction, worldUp);
        }

        // AddComponent<RectTransform>() on an object with a plain Transform: the RectTransform takes its place.
        internal static RectTransform ReplaceWithRect(GameObject go)
        {
            Transform old = go.transform;
            var rect = new RectTransform
            {
                _gameObject = go,
                _parent = old._parent,
                _localPosition = old._localPosition,
                _localRotation = old._localRotation,
                _localScale = old._localScale
            };
            rect._children.AddRange(old._children);
            foreach (Transform child in rect._children) child._parent = rect;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
            go._components[0] = rect;
            old._destroyed = true;
            return rect;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);

        public RectTransform() { }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        // Size of the parent's rect; a root canvas covers the screen.
        Vector2 ParentSize()
        {
            if (_parent is RectTransform p) return p.rect.size;
            return Vector2.zero;
        }

        Vector2 AnchorReference()
        {
            if (!(_parent is RectTransform p)) return Vector2.zero;
            Rect pr = p.rect;
            float ax = Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x);
            float ay = Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y);
            return new Vector2(pr.xMin + pr.width * ax, pr.yMin + pr.height * ay);
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference();
                return new Vector2(_localPosition.x - r.x, _localPosition.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference();
                _localPosition = new Vector3(r.x + value.x, r.y + value.y, _localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                // Any root object with a Canvas takes the screen size here, whatever its render
                // mode; in Unity a world-space canvas keeps its own size.
                if (_parent == null && _gameObject.GetComponent("Canvas") != null) return new Rect(-Screen.width * _pivot.x, -Screen.height * _pivot.y, Screen.width, Screen.height);
                Vector2 parentSize = ParentSize();
                float w = parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                float h = parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }
    }
}
