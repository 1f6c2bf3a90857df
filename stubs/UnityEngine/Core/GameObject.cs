// Stand-in for Unity's UnityEngine.GameObject (not Unity): only the members the game uses.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each GameObject keeps its Transform, or a RectTransform when one is requested, at index 0 of
    /// _components, which is what transform reads. Construction, added components and activation
    /// changes are reported to PlayerLoop. Every component query skips destroyed components.
    /// activeInHierarchy walks the parent chain, so one inactive ancestor hides the whole subtree
    /// from Find and from the children queries.
    /// </summary>
    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _assetRoot;
        internal bool _dontDestroyOnLoad;
        internal bool _pendingAwake;
        int _layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, null) { }

        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] components)
        {
            this.name = name;
            _assetRoot = asset;
            tag = "Untagged";
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Transform t = rect ? new RectTransform() : new Transform();
            t._gameObject = this;
            _components.Add(t);
            PlayerLoop.Register(this);
            if (components != null)
            {
                foreach (Type type in components) if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
            }
        }

        public Transform transform { get { return (Transform)_components[0]; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted here. Unity throws for a tag that is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// Any int is stored here. Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t._parent) if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        internal bool IsAsset
        {
            get
            {
                Transform t = transform;
                while (t._parent != null) t = t._parent;
                return t._gameObject._assetRoot;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            if (value)
            {
                _activeSelf = true;
                if (activeInHierarchy) PlayerLoop.Activate(this);
            }
            else
            {
                bool wasActive = activeInHierarchy;
                List<GameObject> subtree = wasActive ? Subtree(true) : null;
                _activeSelf = false;
                if (wasActive) PlayerLoop.Deactivate(subtree);
            }
        }

        // This object and its descendants, depth first; only those active in hierarchy if activeOnly.
        internal List<GameObject> Subtree(bool activeOnly)
        {
            var list = new List<GameObject>();
            Collect(transform, activeOnly, list);
            return list;
        }

        static void Collect(Transform t, bool activeOnly, List<GameObject> list)
        {
            if (activeOnly && !t._gameObject._activeSelf) return;
            list.Add(t._gameObject);
            foreach (Transform child in t._children.ToArray()) Collect(child, activeOnly, list);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (_destroyed) return null;
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null && needed != componentType) AddComponent(needed);
                }
            }
            if (componentType == typeof(RectTransform))
            {
                if (transform is RectTransform) return transform;
                return Transform.ReplaceWithRect(this);
            }
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null) return null;
            Component c = AddComponentRaw(componentType);
            PlayerLoop.ComponentAdded(c);
            return c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour mb) PlayerLoop.RegisterBehaviour(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components) if (c.GetType().Name == type && !c._destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>() { return Collect<T>(new List<GameObject> { this }); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            foreach (GameObject go in Subtree(!includeInactive))
            {
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return Collect<T>(Subtree(!includeInactive));
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                if (!t._gameObject.activeInHierarchy) continue;
                Component c = t._gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        static T[] Collect<T>(List<GameObject> objects, Type type = null)
        {
            type = type ?? typeof(T);
            var result = new List<T>();
            foreach (GameObject go in objects)
            {
                foreach (Component c in go._components) if (type.IsInstanceOfType(c) && !c._destroyed) result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed) received |= PlayerLoop.CallMessage(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool rootOnly = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in PlayerLoop.SceneObjects())
                {
                    if (go.name != first || !go.activeInHierarchy) continue;
                    if (rootOnly && go.transform._parent != null) continue;
                    if (slash < 0) return go;
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return PlayerLoop.FindSceneObject(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null here, while Unity throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return PlayerLoop.FindSceneObject(go => go.tag == tag && go.activeInHierarchy);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            string collider = type == PrimitiveType.Sphere ? "SphereCollider"
                : type == PrimitiveType.Cube ? "BoxCollider"
                : type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? "CapsuleCollider" : "MeshCollider";
            // Unity always adds these components and assigns the primitive's mesh. Here a
            // component is added only if a class of that name exists in this assembly, and no mesh
            // is set.
            foreach (string typeName in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                Type t = typeof(GameObject).Assembly.GetType("UnityEngine." + typeName);
                if (t != null) go.AddComponent(t);
            }
            return go;
        }
    }
}
