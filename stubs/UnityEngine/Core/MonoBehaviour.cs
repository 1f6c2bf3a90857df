// Stand-in for Unity's UnityEngine.MonoBehaviour (not Unity): coroutines, Invoke and the message state the player loop keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;
        internal readonly long _serial = PlayerLoop.NextSerial();
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal readonly List<PlayerLoop.InvokeEntry> _invokes = new List<PlayerLoop.InvokeEntry>();

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? PlayerLoop.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return PlayerLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutine(routine); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.ToArray()) if (c._root == routine) PlayerLoop.StopCoroutine(c);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in _coroutines.ToArray()) if (c._methodName == methodName) PlayerLoop.StopCoroutine(c);
        }

        public void StopAllCoroutines() { PlayerLoop.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { _invokes.Clear(); }

        public void CancelInvoke(string methodName) { _invokes.RemoveAll(e => e.Method == methodName); }

        public bool IsInvoking() { return _invokes.Count > 0; }

        public bool IsInvoking(string methodName) { return _invokes.Exists(e => e.Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { PlayerLoop.ScriptableObjects.Add(this); }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            PlayerLoop.ScriptableObjectCreated(so);
            return so;
        }
    }
}
