/*
 * Stand-in for the Unity engine's player loop (plain, no rendering), driven by the host. It sends
 * the lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
 * OnApplicationPause, OnApplicationQuit), found by name on each Behaviour, resumes coroutines,
 * runs the pending Destroys and scene loads, and keeps the virtual time.
 *
 * One frame: time advances by FrameTime; actions queued for the next frame run; Start for every
 * component that became active; Update; coroutines; LateUpdate; WaitForEndOfFrame coroutines;
 * pending Destroys; pending scene loads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum Phase
        {
            None,
            Start,
            Update,
            Coroutines,
            LateUpdate,
            EndOfFrame,
            Destroy
        }

        /// <summary>Length of one frame in loop seconds.</summary>
        public const float FrameTime = 1f / 30f;

        /* time, read by the coroutines */
        internal static double time;
        internal static int frameCount;

        internal static Phase phase = Phase.None;
        internal static bool inFrame;

        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> startQueue = new List<Behaviour>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static List<Action> nextFrameActions = new List<Action>();

        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, AsyncOperation>> pendingScenes = new List<KeyValuePair<string, AsyncOperation>>();

        private static HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> currentKeys = new HashSet<KeyCode>();

        private static bool quitRequested;

        /* ---------------------------------------------------------------- host API --- */

        /// <summary>Set by Application.Quit(); Run and RunUntil stop when it is set.</summary>
        public static bool QuitRequested
        {
            get { return quitRequested; }
        }

        /// <summary>The live root scene objects (DontDestroyOnLoad ones included) in creation
        /// order.</summary>
        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                List<GameObject> roots = new List<GameObject>();
                foreach (GameObject go in sceneObjects)
                {
                    if (!go.destroyed && ReferenceEquals(go.transform.parent, null))
                    {
                        roots.Add(go);
                    }
                }
                return roots;
            }
        }

        public static void Frame()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("EngineLoop.Frame was called from inside a frame");
            }
            inFrame = true;
            try
            {
                time += FrameTime;
                frameCount++;
                currentKeys = queuedKeys;
                queuedKeys = new HashSet<KeyCode>();

                List<Action> actions = nextFrameActions;
                nextFrameActions = new List<Action>();
                foreach (Action action in actions)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }

                phase = Phase.Start;
                runStarts();

                phase = Phase.Update;
                behaviours.RemoveAll(b => b.destroyed);
                foreach (Behaviour behaviour in behaviours.ToArray())
                {
                    if (canUpdate(behaviour))
                    {
                        send(behaviour, messagesOf(behaviour.GetType()).Update);
                    }
                }

                phase = Phase.Coroutines;
                CoroutineScheduler.ResumeAfterUpdate();

                phase = Phase.LateUpdate;
                foreach (Behaviour behaviour in behaviours.ToArray())
                {
                    if (canUpdate(behaviour))
                    {
                        send(behaviour, messagesOf(behaviour.GetType()).LateUpdate);
                    }
                }

                phase = Phase.EndOfFrame;
                CoroutineScheduler.ResumeEndOfFrame();

                // Pending destroys run here after the WaitForEndOfFrame coroutines; in Unity they
                // are carried out before rendering, so an object destroyed during Update or
                // LateUpdate is already gone when those coroutines resume.
                phase = Phase.Destroy;
                executePendingDestroys();
                // A scene requested with LoadSceneAsync is built and its operation marked done at
                // the end of the same frame; in Unity an asynchronous load completes only in a
                // later frame.
                while (pendingScenes.Count > 0)
                {
                    KeyValuePair<string, AsyncOperation> load = pendingScenes[0];
                    pendingScenes.RemoveAt(0);
                    loadScene(load.Key, load.Value);
                    executePendingDestroys();
                }
                currentKeys.Clear();
            }
            finally
            {
                phase = Phase.None;
                inFrame = false;
            }
        }

        /// <summary>Runs frames until that much loop time passed or quit was requested.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until the condition holds (checked before the first frame and
        /// after each), at most maxSeconds of loop time, or until quit was requested.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            if (condition())
            {
                return true;
            }
            double elapsed = 0;
            while (elapsed < maxSeconds - 1e-4 && !quitRequested)
            {
                Frame();
                elapsed += FrameTime;
                if (condition())
                {
                    return true;
                }
            }
            return condition();
        }

        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        /// <summary>Input.GetKeyDown/GetKeyUp/GetKey answer true for the key during the next
        /// frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            // In Unity GetKeyDown and GetKeyUp fall on different frames, with GetKey true in
            // between; here one press makes all three true together for a single frame.
            queuedKeys.Add(key);
        }

        /// <summary>Broadcasts OnApplicationPause(paused) to the active MonoBehaviours.</summary>
        public static void SetPaused(bool paused)
        {
            broadcast(m => m.OnApplicationPause, new object[] { paused });
        }

        /// <summary>Destroys every scene object at once and clears all loop state, the Resources
        /// cache, the registered scenes, the keys, the quit flag and EventSystem.current; the time
        /// starts again at 0.</summary>
        public static void Reset()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("EngineLoop.Reset was called from inside a frame");
            }
            foreach (GameObject root in RootObjects)
            {
                destroyGameObjectNow(root);
            }
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.destroyed)
                {
                    destroyGameObjectNow(go);
                }
            }
            CoroutineScheduler.Clear();
            sceneObjects.Clear();
            behaviours.Clear();
            startQueue.Clear();
            pendingDestroy.Clear();
            nextFrameActions = new List<Action>();
            sceneBuilders.Clear();
            pendingScenes.Clear();
            queuedKeys = new HashSet<KeyCode>();
            currentKeys = new HashSet<KeyCode>();
            quitRequested = false;
            EventSystem.current = null;
            Resources.ClearCache();
            Object.ClearRegistry();
            Random.ResetSeed();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            time = 0;
            frameCount = 0;
        }

        /* ------------------------------------------------------- engine internals --- */

        internal static bool IsKeyActive(KeyCode key)
        {
            return currentKeys.Contains(key);
        }

        /// <summary>Runs the action at the start of the next frame.</summary>
        internal static void InvokeNextFrame(Action action)
        {
            nextFrameActions.Add(action);
        }

        internal static void RequestQuit()
        {
            if (quitRequested)
            {
                return;
            }
            // Only the flag is set and OnApplicationQuit is sent, to the live MonoBehaviours; in
            // Unity quitting then disables and destroys every object with OnDisable and OnDestroy,
            // which does not happen here.
            quitRequested = true;
            broadcast(m => m.OnApplicationQuit, new object[0]);
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (name == null || !sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: the host registered no builder for it.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            pendingScenes.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
            return operation;
        }

        internal static void RegisterSceneObject(GameObject go)
        {
            sceneObjects.Add(go);
        }

        internal static void RegisterComponent(Component component)
        {
            if (component is Behaviour behaviour && component.gameObject.isScene)
            {
                behaviours.Add(behaviour);
            }
        }

        /// <summary>Brings every component of the tree in line with its active state.</summary>
        internal static void RefreshTree(GameObject go)
        {
            if (!go.isScene || go.destroyed)
            {
                return;
            }
            foreach (Component component in go.components.ToArray())
            {
                RefreshComponent(component);
            }
            Transform transform = go.transform;
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < transform.childCount; i++)
            {
                children.Add(transform.GetChild(i).gameObject);
            }
            foreach (GameObject child in children)
            {
                RefreshTree(child);
            }
        }

        /// <summary>Awake the first time the component's GameObject is active in the hierarchy;
        /// OnEnable/OnDisable when its active-and-enabled state changes; queues Start.</summary>
        internal static void RefreshComponent(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            if (ReferenceEquals(behaviour, null) || behaviour.destroyed)
            {
                return;
            }
            GameObject go = behaviour.gameObject;
            if (ReferenceEquals(go, null) || !go.isScene || go.destroyed)
            {
                return;
            }
            Messages messages = messagesOf(behaviour.GetType());
            bool activeInHierarchy = go.activeInHierarchy;
            if (activeInHierarchy && !behaviour.awakened)
            {
                behaviour.awakened = true;
                send(behaviour, messages.Awake);
                if (behaviour.destroyed)
                {
                    return;
                }
                activeInHierarchy = go.activeInHierarchy;
            }
            bool shouldBeLive = activeInHierarchy && behaviour.enabled;
            if (shouldBeLive && !behaviour.live)
            {
                behaviour.live = true;
                if (!behaviour.started && !behaviour.startQueued)
                {
                    behaviour.startQueued = true;
                    startQueue.Add(behaviour);
                }
                send(behaviour, messages.OnEnable);
            }
            else if (!shouldBeLive && behaviour.live)
            {
                behaviour.live = false;
                send(behaviour, messages.OnDisable);
            }
            if (!go.activeInHierarchy && behaviour is MonoBehaviour mono)
            {
                CoroutineScheduler.StopAll(mono);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            GameObject go = obj as GameObject;
            if (ReferenceEquals(go, null) && obj is Component component)
            {
                go = component.gameObject;
            }
            if (!ReferenceEquals(go, null) && !go.isScene)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (!ReferenceEquals(go, null) && ReferenceEquals(go, obj))
            {
                go.destroyPending = true;
            }
            if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static bool isPendingDestroy(GameObject go)
        {
            for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (t.gameObject.destroyPending)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool canUpdate(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.live && behaviour.started && !isPendingDestroy(behaviour.gameObject);
        }

        private static void runStarts()
        {
            while (startQueue.Count > 0)
            {
                Behaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (Behaviour behaviour in batch)
                {
                    behaviour.startQueued = false;
                    if (behaviour.destroyed || !behaviour.live || behaviour.started || isPendingDestroy(behaviour.gameObject))
                    {
                        continue;
                    }
                    behaviour.started = true;
                    object result = send(behaviour, messagesOf(behaviour.GetType()).Start);
                    if (result is System.Collections.IEnumerator routine && behaviour is MonoBehaviour mono)
                    {
                        CoroutineScheduler.Start(mono, routine);
                    }
                }
            }
        }

        private static void executePendingDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    destroyNow(obj);
                }
            }
            sceneObjects.RemoveAll(go => go.destroyed);
        }

        private static void destroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                destroyGameObjectNow(go);
            }
            else if (obj is Component component)
            {
                destroyComponentNow(component);
            }
            else
            {
                obj.destroyed = true;
                Object.Unregister(obj);
            }
        }

        private static void destroyGameObjectNow(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            collectTree(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component component in go.components.ToArray())
                {
                    disableForDestroy(component);
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component component in go.components.ToArray())
                {
                    if (component is Behaviour behaviour && behaviour.awakened && !behaviour.destroyed)
                    {
                        send(behaviour, messagesOf(behaviour.GetType()).OnDestroy);
                    }
                }
            }
            root.transform.DetachFromParent();
            foreach (GameObject go in tree)
            {
                foreach (Component component in go.components)
                {
                    component.destroyed = true;
                    Object.Unregister(component);
                }
                go.destroyed = true;
                Object.Unregister(go);
            }
        }

        private static void destroyComponentNow(Component component)
        {
            disableForDestroy(component);
            if (component is Behaviour behaviour && behaviour.awakened)
            {
                send(behaviour, messagesOf(behaviour.GetType()).OnDestroy);
            }
            GameObject go = component.gameObject;
            if (!ReferenceEquals(go, null))
            {
                go.components.Remove(component);
            }
            component.destroyed = true;
            Object.Unregister(component);
        }

        private static void disableForDestroy(Component component)
        {
            if (component is MonoBehaviour mono)
            {
                CoroutineScheduler.StopAll(mono);
            }
            if (component is Behaviour behaviour && behaviour.live)
            {
                behaviour.live = false;
                send(behaviour, messagesOf(behaviour.GetType()).OnDisable);
            }
        }

        private static void collectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            Transform transform = go.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                collectTree(transform.GetChild(i).gameObject, tree);
            }
        }

        private static void loadScene(string name, AsyncOperation operation)
        {
            foreach (GameObject root in RootObjects)
            {
                if (!root.dontDestroyOnLoad && !root.destroyed)
                {
                    destroyGameObjectNow(root);
                }
            }
            sceneObjects.RemoveAll(go => go.destroyed);
            Action build;
            if (sceneBuilders.TryGetValue(name, out build))
            {
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            operation.isDone = true;
        }

        private static void broadcast(Func<Messages, MethodInfo> select, object[] args)
        {
            foreach (Behaviour behaviour in behaviours.ToArray())
            {
                if (behaviour is MonoBehaviour && !behaviour.destroyed && behaviour.live)
                {
                    send(behaviour, select(messagesOf(behaviour.GetType())), args);
                }
            }
        }

        /* ------------------------------------------------------------ messages --- */

        internal sealed class Messages
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
            public MethodInfo OnApplicationPause;
            public MethodInfo OnApplicationQuit;
        }

        private static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        private static Messages messagesOf(Type type)
        {
            Messages messages;
            if (!messageCache.TryGetValue(type, out messages))
            {
                // Only these nine messages are looked up; FixedUpdate, OnApplicationFocus, OnGUI
                // and the physics and rendering messages that Unity also sends are never called
                // here.
                messages = new Messages
                {
                    Awake = findMessage(type, "Awake", Type.EmptyTypes),
                    OnEnable = findMessage(type, "OnEnable", Type.EmptyTypes),
                    Start = findMessage(type, "Start", Type.EmptyTypes),
                    Update = findMessage(type, "Update", Type.EmptyTypes),
                    LateUpdate = findMessage(type, "LateUpdate", Type.EmptyTypes),
                    OnDisable = findMessage(type, "OnDisable", Type.EmptyTypes),
                    OnDestroy = findMessage(type, "OnDestroy", Type.EmptyTypes),
                    OnApplicationPause = findMessage(type, "OnApplicationPause", new[] { typeof(bool) }),
                    OnApplicationQuit = findMessage(type, "OnApplicationQuit", Type.EmptyTypes),
                };
                messageCache[type] = messages;
            }
            return messages;
        }

        /// <summary>The most derived declaration of the message (any accessibility).</summary>
        private static MethodInfo findMessage(Type type, string name, Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static object send(Behaviour target, MethodInfo method, object[] args = null)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
