/*
 * Collects callbacks and calls them together. A list made to keep its callbacks calls them on
 * every CallCallbacks; otherwise each callback is called once and then dropped.
 */
using System;
using System.Collections.Generic;

namespace aldetor.util
{
    public class CallbackList
    {
        private readonly List<Action> callbacks = new List<Action>();
        private readonly bool keepCallbacks;

        public CallbackList() : this(false)
        {
        }

        public CallbackList(bool _keepCallbacks)
        {
            keepCallbacks = _keepCallbacks;
        }

        public void AddCallback(Action _callback)
        {
            if (_callback != null)
            {
                callbacks.Add(_callback);
            }
        }

        public void CallCallbacks()
        {
            // a copy, so that a callback may add callbacks for the next call
            List<Action> current = new List<Action>(callbacks);
            if (!keepCallbacks)
            {
                callbacks.Clear();
            }
            for (int i = 0; i < current.Count; ++i)
            {
                current[i]();
            }
        }
    }
}
