/*
 * Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (plain, no rendering):
 * the link to the GameObject, the enabled flag and coroutines. The lifecycle messages (Awake,
 * OnEnable, Start, Update, ...) are sent by EngineLoop.
 */
using System;
using System.Collections;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;

        /* lifecycle state, kept by EngineLoop */
        internal bool awakened;
        internal bool live;
        internal bool started;
        internal bool startQueued;

        internal void Attach(GameObject go)
        {
            owner = go;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return ReferenceEquals(owner, null) ? null : owner.transform; }
        }

        internal override string GetName()
        {
            return ReferenceEquals(owner, null) ? base.GetName() : owner.name;
        }

        internal override void SetName(string value)
        {
            if (ReferenceEquals(owner, null))
            {
                base.SetName(value);
            }
            else
            {
                owner.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return ReferenceEquals(owner, null) ? default(T) : owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return ReferenceEquals(owner, null) ? null : owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return ReferenceEquals(owner, null) ? new T[0] : owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return ReferenceEquals(owner, null) ? default(T) : owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return ReferenceEquals(owner, null) ? new T[0] : owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField, FormerlySerializedAs("enabled")]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (!ReferenceEquals(gameObject, null) && gameObject.isScene)
                {
                    EngineLoop.RefreshComponent(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the loop resumes it later.
        /// The GameObject must be active, as in Unity.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (destroyed || ReferenceEquals(gameObject, null) || !gameObject.isScene || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                CoroutineScheduler.Stop(routine);
            }
        }

        public void StopAllCoroutines()
        {
            CoroutineScheduler.StopAll(this);
        }
    }
}
