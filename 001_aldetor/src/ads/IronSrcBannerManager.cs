/*
 * Keeps one smart banner at the top of the screen alive through the ironSource agent. Ad network
 * events and a timer callback from IronSrcManager drive a small state machine. A load that stalls
 * for 30 seconds is destroyed and retried, and a failed load is retried after 5 seconds. A clicked
 * banner is replaced once its screen is dismissed or the game unpauses.
 */
using System;
using aldetor.logging;
using aldetor.util;

namespace aldetor.ads
{
    public class IronSrcBannerManager
    {
        /// <summary>
        /// The banner's current phase; timerCallback reads it together with bannerTs to decide
        /// whether to retry.
        /// </summary>
        public enum State
        {
            None,
            Loading,
            LoadFaield,
            Active,
            AdActvie
        }

        private static Logger log = LogManager.Instance.GetLogger(typeof(IronSrcBannerManager), false);

        private State state;
        private CallbackList adClickedCallbacks = new CallbackList(true);

        private static IronSrcBannerManager instance;

        /// <summary>
        /// UTC time of the last load request, load failure or load success; timerCallback subtracts
        /// it from now to get how long the current state has lasted.
        /// </summary>
        private DateTime bannerTs;

        /// <summary>
        /// Private so that only Instance creates it, which means the event handlers and the
        /// IronSrcManager callbacks are attached once.
        /// </summary>
        private IronSrcBannerManager()
        {
            IronSrcManager.Instance.RegisterTimerCallback(timerCallback);
            IronSrcManager.Instance.RegisterPauseCallback(pauseCallback);

            IronSourceEvents.onBannerAdLoadedEvent += onBannerAdLoadedEvent;
            IronSourceEvents.onBannerAdLoadFailedEvent += onBannerAdLoadFailedEvent;
            IronSourceEvents.onBannerAdClickedEvent += onBannerAdClickedEvent;
            IronSourceEvents.onBannerAdScreenPresentedEvent += onBannerAdScreenPresentedEvent;
            IronSourceEvents.onBannerAdScreenDismissedEvent += onBannerAdScreenDismissedEvent;
            IronSourceEvents.onBannerAdLeftApplicationEvent += onBannerAdLeftApplicationEvent;
        }

        /// <summary>
        /// Creates the single instance lazily on first access, with no locking.
        /// </summary>
        public static IronSrcBannerManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IronSrcBannerManager();
                }

                return instance;
            }
        }

        public void AddClickCallback(Action _callback)
        {
            adClickedCallbacks.AddCallback(_callback);
        }

        #region Banner Callbacks

        private void onBannerAdLeftApplicationEvent()
        {
            log.Info("IRONSRC: onBannerAdLeftApplicationEvent()");
        }

        private void onBannerAdScreenDismissedEvent()
        {
            log.Info("IRONSRC: onBannerAdScreenDismissedEvent()");
            // Replaces a clicked banner with a fresh one once its full screen is closed.
            reloadBanner();
        }

        private void onBannerAdScreenPresentedEvent()
        {
            log.Info("IRONSRC: onBannerAdScreenPresentedEvent()");
        }

        private void onBannerAdClickedEvent()
        {
            log.Info("IRONSRC: onBannerAdClickedEvent()");
            // Marks the banner as clicked, so pauseCallback reloads it on the next unpause.
            state = State.AdActvie;
            adClickedCallbacks.CallCallbacks();
        }

        private void onBannerAdLoadFailedEvent(IronSourceError _obj)
        {
            log.Warn("IRONSRC: onBannerAdLoadFailedEvent() " + _obj);
            state = State.LoadFaield;
            // Starts the 5-second retry clock that timerCallback checks.
            bannerTs = DateTime.UtcNow;
        }

        private void onBannerAdLoadedEvent()
        {
            log.Info("IRONSRC: onBannerAdLoadedEvent()");
            state = State.Active;
            // timerCallback never times out Active; only a click followed by a dismissal or an
            // unpause replaces it.
            bannerTs = DateTime.UtcNow;
        }

        #endregion

        /// <summary>
        /// Nothing loads until this is called.
        /// </summary>
        public void EnableBanners()
        {
            loadBanner();
        }

        private void loadBanner()
        {
            state = State.Loading;
            // Resetting the timestamp here makes the 30-second stall check count from this
            // request.
            bannerTs = DateTime.UtcNow;
            IronSource.Agent.loadBanner(IronSourceBannerSize.SMART,
                IronSourceBannerPosition.TOP);
        }

        private void reloadBanner()
        {
            // Destroys the current banner before requesting its replacement.
            IronSource.Agent.destroyBanner();
            loadBanner();
        }

        private void pauseCallback(bool _paused)
        {
            // Reloads only on resume (_paused false), and only after a click.
            if (state == State.AdActvie && !_paused)
            {
                reloadBanner();
            }
        }

        private void timerCallback()
        {
            double passed = DateTime.UtcNow.Subtract(bannerTs).TotalSeconds;

            // A load that has neither succeeded nor failed within 30 seconds is treated as stalled
            // and restarted.
            if (state == State.Loading && passed > 30)
            {
                reloadBanner();
            }

            // Example: a failure 6 seconds before a tick gives passed 6 > 5, so loadBanner sets
            // Loading and a new timestamp. Because the first branch also leaves the state Loading,
            // both branches never fire in one tick.
            if (state == State.LoadFaield && passed > 5)
            {
                loadBanner();
            }
        }
    }
}
