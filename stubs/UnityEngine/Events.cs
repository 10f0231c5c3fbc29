/*
 * Stand-in for the Unity engine's UnityEvent (plain, no rendering): a list of listeners that
 * Invoke calls in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        internal List<UnityAction> Listeners
        {
            get { return listeners; }
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Listeners.Remove(call);
        }

        /// <summary>Calls the listeners present when Invoke starts.</summary>
        public void Invoke()
        {
            foreach (UnityAction listener in Listeners.ToArray())
            {
                listener();
            }
        }
    }
}
