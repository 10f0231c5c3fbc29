/*
 * Sends each back-button press to a single handler: the newest screen callback, or the context
 * callback when no screen is registered or screens are being ignored. One shared instance keeps
 * these callbacks; the screens form a stack whose top is the end of the list, and setting a new
 * context empties it.
 */
using System;
using System.Collections.Generic;

namespace aldetor.util
{
    public class BackButtonStack
    {
        private static aldetor.logging.Logger log = logging.LogManager.Instance.GetLogger(typeof(BackButtonStack));
        private static BackButtonStack instance = null;

        public static BackButtonStack Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BackButtonStack();
                }

                return instance;
            }
        }

        private System.Action contextCallback = null;
        /// <summary>
        /// Notify calls only the last entry, so a screen added later handles the back button before
        /// the screens below it.
        /// </summary>
        private List<System.Action> screenCallbacks = new List<Action>();

        private bool ignoreBackButtonOnScreen = false;

        public BackButtonStack()
        {
        }

        public void SetIgnoreBackButtonOnScreen(bool _val)
        {
            this.ignoreBackButtonOnScreen = _val;
        }

        public void SetContextCallback(System.Action _contextCallback)
        {
            this.contextCallback = _contextCallback;
            // Screens registered under the previous context are dropped here.
            this.screenCallbacks.Clear();
        }

        public void AddCallback(System.Action _callback)
        {
            if (_callback != null)
            {
                // A duplicate is not added again, so it keeps its old place rather than moving to
                // the top.
                if (!this.screenCallbacks.Contains(_callback))
                {
                    this.screenCallbacks.Add(_callback);
                    log.Info("Added screen callback: " + this.screenCallbacks.Count);
                }
            }
        }

        public void RemoveCallback(System.Action _callback)
        {
            if (_callback != null)
            {
                this.screenCallbacks.Remove(_callback);
                log.Info("Removed screen callback: " + this.screenCallbacks.Count);
            }
        }

        public void Notify()
        {
            // With the ignore flag set, presses bypass every screen, even when some are
            // registered.
            if (this.screenCallbacks.Count > 0 && this.ignoreBackButtonOnScreen == false)
            {
                log.Info("Notify back button to screen.");
                this.screenCallbacks[this.screenCallbacks.Count - 1]();
            }
            else if (this.contextCallback != null)
            {
                log.Info("Notify back button to context.");
                this.contextCallback();
            }
            else
            {
                log.Warn("Notify back button called, but no callbacks available.");
            }
        }
    }
}
