// Stand-in for Unity's player loop (not Unity): object registry, message calls in Unity's order, coroutines, Invoke, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A static loop stands in for the engine here, and it is not Unity's public
    /// UnityEngine.LowLevel.PlayerLoop, which edits update systems. Objects and behaviours register
    /// here, and Step runs one frame's phases in Unity's message order. Awake, OnEnable, Start,
    /// coroutines, Invoke and Destroy are driven from this loop by reflection over the message
    /// methods. BeginDefer and EndDefer bracket creation so that Awake waits until the batch is
    /// complete, and Reset tears all state down.
    /// </summary>
    internal static class PlayerLoop
    {
        internal enum WaitKind { None, NextFrame, Seconds, Custom, EndOfFrame, FixedUpdate, Coroutine, Async }

        internal sealed class InvokeEntry
        {
            public string Method;
            public float Due;
            public float Repeat;
            public int Frame;
        }

        sealed class PendingDestroy
        {
            public Object Target;
            public float Due;
        }

        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> s_destroy = new List<PendingDestroy>();
        static readonly List<GameObject> s_pendingAwake = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        static int s_deferDepth;
        static bool s_inStep;

        // The frame that code runs in: between two steps (host code) counts as the end of the last frame.
        static int CurrentFrame { get { return s_inStep ? Time.frameCount : Time.frameCount - 1; } }
        static bool s_objectsDirty;

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
            if (s_deferDepth > 0) MarkPendingAwake(go);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb) { s_behaviours.Add(mb); }

        // Live scene objects (not assets) in creation order.
        internal static List<GameObject> SceneObjects()
        {
            if (s_objectsDirty)
            {
                s_objects.RemoveAll(g => g._destroyed);
                s_behaviours.RemoveAll(b => b._destroyed);
                s_objectsDirty = false;
            }
            var list = new List<GameObject>(s_objects.Count);
            foreach (GameObject go in s_objects) if (!go._destroyed && !go.IsAsset) list.Add(go);
            return list;
        }

        // The first live scene object (not an asset) that matches, in creation order, without a copy of the list.
        internal static GameObject FindSceneObject(Func<GameObject, bool> match)
        {
            foreach (GameObject go in s_objects) if (!go._destroyed && match(go) && !go.IsAsset) return go;
            return null;
        }

        // ---- Reflection over message methods ----

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        internal static object Call(Object target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // SendMessage: a method of that name with no parameter or one that takes the value.
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
            {
                Call(mb, name, value);
                return true;
            }
            if (FindMethod(mb.GetType(), name, 0) != null)
            {
                Call(mb, name);
                return true;
            }
            return false;
        }

        // ---- Activation: Awake, OnEnable, OnDisable ----

        internal static void BeginDefer() { s_deferDepth++; }

        internal static void EndDefer()
        {
            if (--s_deferDepth > 0) return;
            while (s_pendingAwake.Count > 0)
            {
                GameObject[] batch = s_pendingAwake.ToArray();
                s_pendingAwake.Clear();
                foreach (GameObject go in batch) go._pendingAwake = false;
                foreach (GameObject go in batch) if (!go._destroyed && !go.IsAsset && go.activeInHierarchy) AwakeObject(go);
            }
        }

        static void MarkPendingAwake(GameObject go)
        {
            if (go._pendingAwake) return;
            go._pendingAwake = true;
            s_pendingAwake.Add(go);
        }

        static void AwakeObject(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb) AwakeBehaviour(mb);
                if (go._destroyed || !go.activeInHierarchy) return;
            }
        }

        static void AwakeBehaviour(MonoBehaviour mb)
        {
            if (mb._destroyed) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
            }
            if (mb._enabled && !mb._onEnableCalled && !mb._destroyed && mb._gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c._gameObject;
            if (!(c is MonoBehaviour mb) || go.IsAsset || !go.activeInHierarchy) return;
            if (s_deferDepth > 0) MarkPendingAwake(go);
            else AwakeBehaviour(mb);
        }

        internal static void Activate(GameObject root)
        {
            if (root.IsAsset) return;
            foreach (GameObject go in root.Subtree(true))
            {
                if (s_deferDepth > 0) MarkPendingAwake(go);
                else if (!go._destroyed && go.activeInHierarchy) AwakeObject(go);
            }
        }

        internal static void Deactivate(List<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    StopAllCoroutines(mb);
                    if (mb._onEnableCalled)
                    {
                        mb._onEnableCalled = false;
                        Call(mb, "OnDisable");
                    }
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._gameObject == null || mb._gameObject.IsAsset || !mb._gameObject.activeInHierarchy) return;
            if (mb._enabled)
            {
                if (!mb._awoken)
                {
                    if (s_deferDepth > 0) MarkPendingAwake(mb._gameObject);
                    else AwakeBehaviour(mb);
                }
                else if (!mb._onEnableCalled)
                {
                    mb._onEnableCalled = true;
                    Call(mb, "OnEnable");
                }
            }
            else if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void ScriptableObjectCreated(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            foreach (PendingDestroy p in s_destroy) if (ReferenceEquals(p.Target, obj) && p.Due <= Time.time + delay) return;
            s_destroy.Add(new PendingDestroy { Target = obj, Due = Time.time + delay });
            if (delay <= 0f) obj._pendingDestroy = true;
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<PendingDestroy> due = s_destroy.FindAll(p => p.Due <= Time.time);
                if (due.Count == 0) return;
                s_destroy.RemoveAll(p => p.Due <= Time.time);
                foreach (PendingDestroy p in due) if (Object.IsAlive(p.Target)) DestroyNow(p.Target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (obj is Component c) DestroyComponent(c);
            else if (obj is ScriptableObject so)
            {
                Call(so, "OnDisable");
                Call(so, "OnDestroy");
                so._destroyed = true;
                ScriptableObjects.Remove(so);
            }
            else obj._destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go._destroyed) return;
            List<GameObject> all = go.Subtree(false);
            bool asset = go.IsAsset;
            if (!asset) Deactivate(all.FindAll(g => g.activeInHierarchy));
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                        mb._invokes.Clear();
                        if (mb._awoken && !asset) Call(mb, "OnDestroy");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                g._destroyed = true;
                foreach (Component c in g._components) c._destroyed = true;
            }
            Transform t = go.transform;
            if (t._parent != null) t._parent._children.Remove(t);
            t._parent = null;
            s_objectsDirty = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                mb._invokes.Clear();
                if (mb._onEnableCalled)
                {
                    mb._onEnableCalled = false;
                    Call(mb, "OnDisable");
                }
                if (mb._awoken) Call(mb, "OnDestroy");
            }
            c._destroyed = true;
            c._gameObject?._components.Remove(c);
            s_objectsDirty = true;
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner._destroyed || owner._gameObject == null || owner._gameObject.IsAsset || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = owner, _root = routine };
            c._stack.Push(routine);
            owner._coroutines.Add(c);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c._done) return;
            c._done = true;
            c._owner._coroutines.Remove(c);
            s_coroutines.Remove(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in mb._coroutines.ToArray()) StopCoroutine(c);
        }

        static void Finish(Coroutine c)
        {
            StopCoroutine(c);
            foreach (Coroutine w in c._waiters.ToArray()) if (!w._done) Advance(w);
            c._waiters.Clear();
        }

        // Runs the coroutine until its next yield that waits.
        static void Advance(Coroutine c)
        {
            c._wait = WaitKind.None;
            c._waitObject = null;
            while (!c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(c);
                    return;
                }
                if (c._done) return;
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c._waitFrame = CurrentFrame;
                switch (y)
                {
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        Wait(c, WaitKind.Custom, custom);
                        return;
                    case IEnumerator nested:
                        c._stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other._done) continue;
                        other._waiters.Add(c);
                        Wait(c, WaitKind.Coroutine, other);
                        return;
                    case WaitForSeconds seconds:
                        c._resumeTime = Time.time + seconds._seconds;
                        Wait(c, WaitKind.Seconds, null);
                        return;
                    case WaitForEndOfFrame _:
                        Wait(c, WaitKind.EndOfFrame, null);
                        return;
                    case WaitForFixedUpdate _:
                        Wait(c, WaitKind.FixedUpdate, null);
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        Wait(c, WaitKind.Async, op);
                        return;
                    default:
                        Wait(c, WaitKind.NextFrame, null);
                        return;
                }
            }
        }

        static void Wait(Coroutine c, WaitKind kind, object waitObject)
        {
            c._wait = kind;
            c._waitObject = waitObject;
        }

        static bool Ready(Coroutine c)
        {
            switch (c._wait)
            {
                case WaitKind.NextFrame: return Time.frameCount > c._waitFrame;
                case WaitKind.Seconds: return Time.frameCount > c._waitFrame && Time.time >= c._resumeTime;
                case WaitKind.Custom:
                    try
                    {
                        return Time.frameCount > c._waitFrame && !((CustomYieldInstruction)c._waitObject).keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        StopCoroutine(c);
                        return false;
                    }
                case WaitKind.Async: return ((AsyncOperation)c._waitObject).isDone;
                default: return false;
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in s_coroutines.ToArray()) if (!c._done && ready(c)) Advance(c);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            if (FindMethod(mb.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            mb._invokes.Add(new InvokeEntry { Method = method, Due = Time.time + delay, Repeat = repeat, Frame = CurrentFrame });
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb._destroyed || mb._invokes.Count == 0 || mb._gameObject.IsAsset) continue;
                foreach (InvokeEntry e in mb._invokes.ToArray())
                {
                    if (mb._destroyed || !mb._invokes.Contains(e) || e.Due > Time.time || e.Frame >= Time.frameCount) continue;
                    if (e.Repeat > 0f) e.Due += e.Repeat;
                    else mb._invokes.Remove(e);
                    Call(mb, e.Method);
                }
            }
        }

        // ---- Frame ----

        static MonoBehaviour[] Live(string message)
        {
            var list = new List<MonoBehaviour>(s_behaviours.Count);
            foreach (MonoBehaviour mb in s_behaviours)
            {
                if (mb._awoken && !mb._destroyed && (message == null || FindMethod(mb.GetType(), message, 0) != null)) list.Add(mb);
            }
            return list.ToArray();
        }

        static bool Runs(MonoBehaviour mb) { return !mb._destroyed && mb._enabled && mb._gameObject.activeInHierarchy; }

        // Unity calls no Start on a behaviour destroyed before its first frame (e.g. Destroy(gameObject) in Awake).
        static bool DestroyPending(MonoBehaviour mb)
        {
            if (mb._pendingDestroy) return true;
            for (Transform t = mb._gameObject.transform; t != null; t = t._parent) if (t._gameObject._pendingDestroy) return true;
            return false;
        }

        static void StartIfNeeded(MonoBehaviour mb)
        {
            if (mb._started || DestroyPending(mb)) return;
            mb._started = true;
            if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
        }

        static void RunMessage(string message, bool startFirst)
        {
            // A pass runs over the behaviours enabled when it begins, as Unity's: one enabled during
            // the pass (e.g. a popup shown by another's Update) gets the message from the next pass.
            foreach (MonoBehaviour mb in Array.FindAll(Live(message), Runs))
            {
                if (!Runs(mb)) continue;
                if (startFirst) StartIfNeeded(mb);
                if (Runs(mb) && mb._started) Call(mb, message);
            }
        }

        internal static void Step()
        {
            s_inStep = true;
            try
            {
                StepPhases();
            }
            finally
            {
                s_inStep = false;
            }
        }

        static void StepPhases()
        {
            SceneManager.ProcessPendingLoad();
            foreach (MonoBehaviour mb in Live(null)) if (!mb._started && Runs(mb)) StartIfNeeded(mb);
            // FixedUpdate runs at most once per Step here, whenever time is not paused; Unity runs
            // it once for each whole fixed timestep that has elapsed, which can be zero or several
            // times in one frame.
            if (Time.timeScale > 0f)
            {
                Time.InFixedStep = true;
                RunMessage("FixedUpdate", true);
                EngineHost.FixedStepHook?.Invoke();
                ResumeCoroutines(c => c._wait == WaitKind.FixedUpdate && Time.frameCount > c._waitFrame);
                Time.InFixedStep = false;
            }
            Input.NextFrame();
            RunMessage("Update", true);
            ResumeCoroutines(Ready);
            RunInvokes();
            RunMessage("LateUpdate", false);
            // End-of-frame coroutines resume after LateUpdate and before pending destroys; Unity
            // resumes them after rendering, and this loop has no rendering.
            ResumeCoroutines(c => c._wait == WaitKind.EndOfFrame);
            ProcessDestroys();
            if (s_objectsDirty) SceneObjects();
            Time.Advance();
        }

        // Scene change: destroys every root object not kept by DontDestroyOnLoad.
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go._destroyed || go.transform._parent != null || go._dontDestroyOnLoad) continue;
                DestroyGameObject(go);
            }
        }

        // The app's end: the scene's objects go first, as at a scene change, then those kept by
        // DontDestroyOnLoad, so a scene object's OnDisable still finds the kept singletons.
        internal static void Reset()
        {
            DestroySceneObjects();
            foreach (GameObject go in s_objects.ToArray()) if (!go._destroyed && go.transform._parent == null) DestroyGameObject(go);
            foreach (ScriptableObject so in ScriptableObjects.ToArray()) so._destroyed = true;
            ScriptableObjects.Clear();
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroy.Clear();
            s_pendingAwake.Clear();
            s_deferDepth = 0;
            s_objectsDirty = false;
        }
    }
}
