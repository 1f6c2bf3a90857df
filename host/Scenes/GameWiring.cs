// The host's helper for the Game scene's inspector values: fills a component's unset UI references with blank child objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Plays the part of the inspector for the many UI references (texts, images, bars, markers)
    /// that the in-level scripts only write into: each public (or [SerializeField]) field of type
    /// Text, Image, GameObject, Transform, RectTransform, Button, CanvasGroup, ParticleSystem,
    /// Animation or Collider that is still null gets a blank child object named after the field.
    /// References that matter (prefabs, other scripts, cameras) are set by the builders first.
    /// </summary>
    internal static class GameWiring
    {
        private static readonly Type[] _wired =
        {
            typeof(Text), typeof(Image), typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(Button),
            typeof(CanvasGroup), typeof(ParticleSystem), typeof(Animation), typeof(Collider),
        };

        /// <summary>Fills the unset references of the component, skipping the named fields.</summary>
        public static T Fill<T>(T component, params string[] skip) where T : Component
        {
            HashSet<string> skipped = new HashSet<string>(skip);
            for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
                    if (!serialized || skipped.Contains(field.Name) || field.GetCustomAttribute<NonSerializedAttribute>() != null)
                    {
                        continue;
                    }
                    if (field.FieldType.IsArray || (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        continue;
                    }
                    if (Array.IndexOf(_wired, field.FieldType) < 0)
                    {
                        continue;
                    }
                    UnityEngine.Object current = field.GetValue(component) as UnityEngine.Object;
                    if (current == null)
                    {
                        field.SetValue(component, Make(field.FieldType, field.Name, component.transform));
                    }
                }
            }
            return component;
        }

        /// <summary>A blank child object of the given reference type.</summary>
        public static object Make(Type type, string name, Transform parent)
        {
            bool isUi = parent.GetComponent<RectTransform>() != null;
            if (type == typeof(Text))
            {
                return text(name, parent);
            }
            if (type == typeof(Image))
            {
                return image(name, parent);
            }
            if (type == typeof(Button))
            {
                return button(name, parent);
            }
            if (type == typeof(RectTransform))
            {
                return ui(name, parent).transform;
            }
            if (type == typeof(CanvasGroup))
            {
                return ui<CanvasGroup>(name, parent);
            }
            if (type == typeof(Collider))
            {
                return obj<SphereCollider>(name, parent);
            }
            GameObject go = isUi ? ui(name, parent) : obj(name, parent);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            return go.AddComponent(type);
        }
    }
}
