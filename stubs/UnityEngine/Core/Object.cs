// Stand-in for Unity's UnityEngine.Object (not Unity): identity, fake null after Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// As in Unity, destroyed objects compare equal to null and test false. Here, though, Destroy,
    /// Instantiate and the scene search run through PlayerLoop and Cloner rather than the engine.
    /// FindObjectsOfType returns its matches in creation order, which Unity does not promise.
    /// </summary>
    public class Object
    {
        static int s_nextId;
        internal int _instanceId = NewId();
        internal bool _destroyed;
        internal bool _pendingDestroy;
        string _name = "";

        internal static int NewId() { return ++s_nextId; }

        public string name
        {
            get { return this is Component c && c._gameObject != null ? c._gameObject.name : _name; }
            set { if (this is Component c && c._gameObject != null) c._gameObject.name = value; else _name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }

        public override int GetHashCode() { return _instanceId; }

        internal static bool IsAlive(Object o) { return (object)o != null && !o._destroyed; }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            if (!xAlive && !yAlive) return true;
            if (!xAlive || !yAlive) return false;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { if (IsAlive(obj)) PlayerLoop.ScheduleDestroy(obj, t); }

        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) PlayerLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies DontDestroyOnLoad only to root objects and warns for a child; this
            // stub instead marks the root of the target's hierarchy, so that whole tree is kept.
            if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }

        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in PlayerLoop.ScriptableObjects) if (type.IsInstanceOfType(so) && !so._destroyed) found.Add(so);
            }
            else
            {
                foreach (GameObject go in PlayerLoop.SceneObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go)) found.Add(go);
                    foreach (Component c in go._components) if (type.IsInstanceOfType(c) && !c._destroyed) found.Add(c);
                }
            }
            Array typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
            return (Object[])typed;
        }
    }
}
