/*
 * Stand-in for the Unity engine's Object and ScriptableObject (plain, no rendering): names,
 * instance ids, Unity's null semantics for destroyed objects, Instantiate, Destroy and
 * DontDestroyOnLoad.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;
        private static readonly Dictionary<int, Object> liveObjects = new Dictionary<int, Object>();

        private int instanceId;
        private string objectName = string.Empty;

        /// <summary>Set once the object is really gone (end of frame after Destroy).</summary>
        internal bool destroyed;

        protected Object()
        {
            instanceId = ++nextInstanceId;
            liveObjects[instanceId] = this;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value ?? string.Empty;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            if (destroyed)
            {
                return "null";
            }
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        internal static bool IsNullOrDestroyed(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        /* registry of live objects (FindObjectsOfTypeAll, clip lookup by name) */

        internal static void Unregister(Object obj)
        {
            liveObjects.Remove(obj.instanceId);
        }

        internal static void ClearRegistry()
        {
            liveObjects.Clear();
        }

        internal static List<T> LiveObjectsOfType<T>() where T : class
        {
            List<int> ids = new List<int>(liveObjects.Keys);
            ids.Sort();
            List<T> result = new List<T>();
            foreach (int id in ids)
            {
                Object obj = liveObjects[id];
                if (!obj.destroyed && obj is T typed)
                {
                    result.Add(typed);
                }
            }
            return result;
        }

        /* Instantiate */

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, true, position, rotation);
        }

        /* Destroy */

        public static void Destroy(Object obj)
        {
            EngineLoop.ScheduleDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component component)
            {
                go = component.gameObject;
            }
            if (IsNullOrDestroyed(go))
            {
                return;
            }
            if (!ReferenceEquals(go.transform.parent, null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.dontDestroyOnLoad = true;
        }

        /// <summary>Creates an object of the given type: its parameterless constructor when it has
        /// one (any accessibility), else an uninitialized instance.</summary>
        internal static object CreateInstanceOf(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            object obj = RuntimeHelpers.GetUninitializedObject(type);
            if (obj is Object unityObject)
            {
                // The constructor did not run: give the object its id and registry entry by hand.
                unityObject.InitUninitialized();
            }
            return obj;
        }

        private void InitUninitialized()
        {
            instanceId = ++nextInstanceId;
            objectName = string.Empty;
            liveObjects[instanceId] = this;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Awake and OnEnable are not sent to the new instance in this stub, unlike Unity,
            // which calls both when ScriptableObject.CreateInstance makes the object.
            return (T)CreateInstanceOf(typeof(T));
        }
    }
}
