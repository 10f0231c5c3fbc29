/*
 * Delivers messages to the listeners registered for the message's type. Each context keeps its own
 * bus; a message class derives from the nested EventBusMessage. Notify works on a copy of the
 * listeners, so a listener may add or remove listeners while it is being notified.
 */
using System;
using System.Collections.Generic;

namespace aldetor.util
{
    public class EventBus
    {
        public class EventBusMessage
        {
        }

        private Dictionary<Type, List<Action<object>>> listeners = new Dictionary<Type, List<Action<object>>>();

        public void AddListener<T>(Action<object> _listener) where T : EventBusMessage
        {
            List<Action<object>> list;
            if (!listeners.TryGetValue(typeof(T), out list))
            {
                list = new List<Action<object>>();
                listeners.Add(typeof(T), list);
            }
            list.Add(_listener);
        }

        /// <summary>
        /// Removes the listener from every message type it was added for.
        /// </summary>
        public void RemoveListener(Action<object> _listener)
        {
            foreach (var entry in listeners)
            {
                entry.Value.RemoveAll((Action<object> _l) => { return _l == _listener; });
            }
        }

        public void Notify(EventBusMessage _message)
        {
            List<Action<object>> list;
            if (!listeners.TryGetValue(_message.GetType(), out list))
            {
                return;
            }
            List<Action<object>> current = new List<Action<object>>(list);
            for (int i = 0; i < current.Count; ++i)
            {
                // a listener removed by an earlier one in this round is not called any more
                if (list.Contains(current[i]))
                {
                    current[i](_message);
                }
            }
        }
    }
}
