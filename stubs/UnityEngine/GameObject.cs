/*
 * Stand-in for the Unity engine's GameObject (plain, no rendering): a name, an active flag, a
 * list of components and a transform (always a RectTransform, so UI code finds one).
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each scene object (made by the public constructor, or by the internal one with scene true)
    /// registers itself and each component it later attaches with EngineLoop, which then handles
    /// its lifecycle messages, while asset trees built with scene false get none. SetActive on a
    /// scene object asks EngineLoop to refresh the whole tree, whereas SetActiveSilently only flips
    /// the flag. Lookups skip components flagged destroyed, and activeInHierarchy walks the parents
    /// up to the root.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly RectTransform rectTransform;
        private string objectName;
        private bool active = true;

        /// <summary>False for loaded assets (prefab trees): they never get lifecycle messages.</summary>
        internal bool isScene;
        internal bool dontDestroyOnLoad;
        internal bool destroyPending;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool scene)
        {
            objectName = name ?? string.Empty;
            isScene = scene;
            rectTransform = new RectTransform();
            rectTransform.Attach(this);
            components.Add(rectTransform);
            if (scene)
            {
                EngineLoop.RegisterSceneObject(this);
            }
        }

        internal override string GetName()
        {
            return objectName;
        }

        internal override void SetName(string value)
        {
            objectName = value ?? string.Empty;
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed)
                {
                    return false;
                }
                Transform parent = rectTransform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            active = value;
            if (isScene)
            {
                EngineLoop.RefreshTree(this);
            }
        }

        /// <summary>Sets the flag without messages (Instantiate and Resources build trees so).</summary>
        internal void SetActiveSilently(bool value)
        {
            active = value;
        }

        /* components */

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type componentType)
        {
            if (destroyed)
            {
                return null;
            }
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add " + componentType + " to " + name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return rectTransform;
            }
            Component component = (Component)CreateInstanceOf(componentType);
            AttachComponent(component);
            return component;
        }

        /// <summary>Adds an already created component (Instantiate, Resources) and, on a scene
        /// object, runs its Awake/OnEnable when it is active.</summary>
        internal void AttachComponent(Component component)
        {
            component.Attach(this);
            components.Add(component);
            if (isScene)
            {
                EngineLoop.RegisterComponent(component);
                EngineLoop.RefreshComponent(component);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && component is T typed)
                {
                    return typed;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        internal T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component component in components)
            {
                if (!component.destroyed && component is T typed)
                {
                    result.Add(typed);
                }
            }
            return result.ToArray();
        }

        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            collectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void collectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            result.AddRange(go.GetComponents<T>());
            for (int i = 0; i < go.rectTransform.childCount; i++)
            {
                collectInChildren(go.rectTransform.GetChild(i).gameObject, includeInactive, result);
            }
        }
    }
}
