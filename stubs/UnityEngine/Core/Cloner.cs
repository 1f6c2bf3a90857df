// Stand-in for Unity's Object.Instantiate cloning (not Unity): copies an object as Unity serialises a prefab, references remapped into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones by reflection. A GameObject or Component is cloned as its whole GameObject tree, and
    /// any other Object goes to CloneAsset. CopyHierarchy builds the tree first and records each
    /// original against its copy in map. It adds each live non-Transform component by type through
    /// AddComponentRaw, which skips RequireComponent and ComponentAdded. Fields are copied only
    /// after the tree exists, so a reference to any object in it, even a later child, resolves to
    /// the copy, while references outside stay shared. Fields declared in this engine assembly are
    /// all copied. From other assemblies only public or [SerializeField], non-static, non-readonly
    /// fields of a serializable type are. Past a nesting depth of ten, Copy shares the original
    /// instance.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;
        static readonly Assembly s_engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (source == null) return CloneAsset(original, map);
            PlayerLoop.BeginDefer();
            try
            {
                GameObject copy = CopyHierarchy(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
                    else if (pair.Key is RectTransform) CopyFields(pair.Key, pair.Value, map);
                }
                Transform t = copy.transform;
                Transform st = source.transform;
                if (position.HasValue)
                {
                    t._localPosition = position.Value;
                    t._localRotation = rotation.Value;
                    if (parent != null) t.SetParent(parent, true);
                }
                else if (parent != null && !worldPositionStays)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    t._localPosition = st.position;
                    t._localRotation = st.rotation;
                    if (parent != null) t.SetParent(parent, true);
                }
            }
            finally
            {
                PlayerLoop.EndDefer();
            }
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            var copy = new GameObject(source.name, false, rect ? new[] { typeof(RectTransform) } : null)
            {
                tag = source.tag,
                layer = source.layer,
                _activeSelf = source._activeSelf
            };
            map[source] = copy;
            Transform st = source.transform, t = copy.transform;
            map[st] = t;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component cc = copy.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc)._enabled = b._enabled;
                map[c] = cc;
            }
            foreach (Transform child in st._children.ToArray()) CopyHierarchy(child._gameObject, t, map);
            return copy;
        }

        static Object CloneAsset(Object original, Dictionary<Object, Object> map)
        {
            Type type = original.GetType();
            Object copy;
            if (type.GetConstructor(Declared, null, Type.EmptyTypes, null) != null) copy = (Object)Activator.CreateInstance(type, true);
            else
            {
                copy = (Object)RuntimeHelpers.GetUninitializedObject(type);
                copy._instanceId = Object.NewId();
            }
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            if (copy is ScriptableObject so)
            {
                if (!PlayerLoop.ScriptableObjects.Contains(so)) PlayerLoop.ScriptableObjects.Add(so);
                PlayerLoop.ScriptableObjectCreated(so);
            }
            return copy;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            if (s_fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsLiteral) continue;
                    if (t.Assembly == s_engine || IsSerializedField(f)) list.Add(f);
                }
            }
            return s_fields[type] = list.ToArray();
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField))) return false;
            return IsSerializableType(f.FieldType, 0);
        }

        static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == s_engine) return true;
            if (depth == 0 && t.IsArray && t.GetArrayRank() == 1) return IsSerializableType(t.GetElementType(), 1);
            if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0], 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsArray) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                bool engine = f.DeclaringType.Assembly == s_engine;
                f.SetValue(target, Copy(f.GetValue(source), map, engine, depth));
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map, bool engine, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || depth > MaxDepth) return value;
            if (value is Delegate d) return Rebind(d, map);
            if (value is Array array)
            {
                if (array.Rank != 1) return array.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, engine, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(Copy(item, map, engine, depth + 1));
                return list;
            }
            if (value is IDictionary dictionary)
            {
                if (!engine) return value;
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dictionary) copy[e.Key] = Copy(e.Value, map, engine, depth + 1);
                return copy;
            }
            bool deep = t.Assembly == s_engine || (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")));
            if (!deep) return value;
            if (t.IsValueType && !HasReferences(t)) return value;
            bool engineType = t.Assembly == s_engine;
            object clone = !engineType && (t.IsValueType || t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null)
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
            {
                foreach (FieldInfo f in bt.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    bool engineField = bt.Assembly == s_engine;
                    if (engineField || IsSerializedField(f)) f.SetValue(clone, Copy(f.GetValue(value), map, engineField, depth + 1));
                }
            }
            return clone;
        }

        static readonly Dictionary<Type, bool> s_hasRefs = new Dictionary<Type, bool>();

        static bool HasReferences(Type t)
        {
            if (s_hasRefs.TryGetValue(t, out bool cached)) return cached;
            s_hasRefs[t] = false;
            bool result = false;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum) continue;
                if (!ft.IsValueType || HasReferences(ft))
                {
                    result = true;
                    break;
                }
            }
            return s_hasRefs[t] = result;
        }

        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate part = single;
                if (single.Target is Object target && map.TryGetValue(target, out Object mapped))
                {
                    part = Delegate.CreateDelegate(single.GetType(), mapped, single.Method, false) ?? single;
                }
                result = Delegate.Combine(result, part);
            }
            return result;
        }
    }
}
