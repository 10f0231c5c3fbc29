/*
 * Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (plain, no rendering):
 * the link to the GameObject and the enabled flag. The lifecycle messages (Awake, OnEnable,
 * Start, Update, ...) are sent by EngineLoop, which runs a Start that yields as a coroutine.
 */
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
            // A component with no GameObject gets default or an empty array here instead of a
            // result; in Unity every component belongs to a GameObject, so this case does not
            // arise there.
            return ReferenceEquals(owner, null) ? default(T) : owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return ReferenceEquals(owner, null) ? new T[0] : owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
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
    }
}
