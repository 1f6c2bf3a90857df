// Stand-in for Unity's UnityEngine.MonoBehaviour (not Unity): coroutines, Invoke and the message state the player loop keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine and Invoke calls are handed to PlayerLoop's simulated frames, and this stub has
    /// fewer members than Unity's MonoBehaviour: it has no InvokeRepeating, CancelInvoke,
    /// IsInvoking or StopCoroutine by method name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal readonly List<PlayerLoop.InvokeEntry> _invokes = new List<PlayerLoop.InvokeEntry>();

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? PlayerLoop.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return PlayerLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, args));
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutine(routine); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.ToArray()) if (c._root == routine) PlayerLoop.StopCoroutine(c);
        }

        public void StopAllCoroutines() { PlayerLoop.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { PlayerLoop.ScriptableObjects.Add(this); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            PlayerLoop.ScriptableObjectCreated(so);
            return so;
        }
    }
}
