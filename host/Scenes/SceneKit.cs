// The host's scene-building helpers: small factories for the objects the scene builders create.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Small factories for scene objects: plain objects, UI objects (with a RectTransform), texts,
    /// images, buttons, and prefabs (assets, optionally registered under a Resources path).
    /// Art is a blank placeholder.
    /// </summary>
    internal static class SceneKit
    {
        /// <summary>A plain object under parent (a root when parent is null) with the given components.</summary>
        public static GameObject obj(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                go.layer = parent.gameObject.layer;
            }
            return go;
        }

        /// <summary>A plain object carrying T; returns the component.</summary>
        public static T obj<T>(string name, Transform parent) where T : Component
        {
            return obj(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>A UI object (RectTransform, layer UI) under parent with the given components.</summary>
        public static GameObject ui(string name, Transform parent, params Type[] components)
        {
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            Array.Copy(components, 0, all, 1, components.Length);
            GameObject go = new GameObject(name, all);
            go.layer = LayerMask.NameToLayer("UI");
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>A UI object carrying T; returns the component.</summary>
        public static T ui<T>(string name, Transform parent) where T : Component
        {
            return ui(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>A root canvas (Canvas, CanvasGroup-free) to hang UI under.</summary>
        public static Transform canvas(string name, string tag = null)
        {
            GameObject go = ui(name, null, typeof(Canvas));
            if (tag != null)
            {
                go.tag = tag;
            }
            return go.transform;
        }

        public static Text text(string name, Transform parent, string value = "")
        {
            Text label = ui<Text>(name, parent);
            label.text = value;
            return label;
        }

        /// <summary>
        /// A fixed label: its text is a key of Localization/&lt;language&gt;, which its LocalizeThis
        /// replaces with the loaded language's text when the label wakes.
        /// </summary>
        public static Text label(string name, Transform parent, string key)
        {
            Text label = text(name, parent, key);
            label.gameObject.AddComponent<LocalizeThis>();
            return label;
        }

        public static Image image(string name, Transform parent)
        {
            return ui<Image>(name, parent);
        }

        /// <summary>A button (Image + Button); onClick, when given, is its inspector listener.</summary>
        public static Button button(string name, Transform parent, UnityAction onClick = null)
        {
            Button btn = ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (onClick != null)
            {
                btn.onClick.AddListener(onClick);
            }
            return btn;
        }

        /// <summary>Deactivates the object and returns it.</summary>
        public static GameObject inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        public static T inactive<T>(T component) where T : Component
        {
            component.gameObject.SetActive(false);
            return component;
        }

        /// <summary>An asset object (not in the scene), registered for Resources.Load when a path is given.</summary>
        public static GameObject prefab(string name, string resourcesPath, params Type[] components)
        {
            GameObject go = EngineHost.CreatePrefab(name);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            if (resourcesPath != null)
            {
                EngineHost.RegisterPrefab(resourcesPath, go);
            }
            return go;
        }

        /// <summary>A blank material (art placeholder), registered for Resources.Load when a path is given.</summary>
        public static Material material(string name, string resourcesPath = null)
        {
            Material mat = new Material(Shader.Find("Standard"));
            mat.name = name;
            if (resourcesPath != null)
            {
                EngineHost.RegisterPrefab(resourcesPath, mat);
            }
            return mat;
        }

        /// <summary>A blank animation clip with a name (the code plays clips by name).</summary>
        public static AnimationClip clip(string name, float length = 1f)
        {
            AnimationClip animationClip = new AnimationClip();
            animationClip.name = name;
            animationClip.length = length;
            return animationClip;
        }

        /// <summary>A MeshRenderer with a blank material on the object.</summary>
        public static MeshRenderer renderer(GameObject go, Material mat = null)
        {
            MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.material = mat ?? material(go.name);
            return meshRenderer;
        }
    }
}
