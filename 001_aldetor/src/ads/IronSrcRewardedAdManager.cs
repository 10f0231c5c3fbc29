/*
 * Shows rewarded videos through the ironSource agent and tells each caller whether the reward was
 * earned. ShowReardedAd clears the reward flag and queues the callback. The rewarded event sets
 * the flag. The closed event, or a show failure passing false, hands the result to every queued
 * callback and records an impression with FBManager.
 */
using System;
using System.Collections.Generic;
using aldetor.logging;
using aldetor.tracking;

namespace aldetor.ads
{
    public class IronSrcRewardedAdManager {


        private static Logger log = LogManager.Instance.GetLogger(typeof(IronSrcRewardedAdManager), false);

        private static IronSrcRewardedAdManager instance;


        /// <summary>
        /// Set only by the rewarded event and cleared at each show; a close with no rewarded event
        /// before it reports false.
        /// </summary>
        private bool rewardReceived;
        /// <summary>
        /// Callers waiting for the current show's outcome. The list is emptied on each delivery, so
        /// each entry runs at most once.
        /// </summary>
        private List<Action<bool>> rewardCallbacks = new List<Action<bool>>();

        /// <summary>
        /// Subscribes to the agent's rewarded video events; only Instance calls it, so this happens
        /// once.
        /// </summary>
        IronSrcRewardedAdManager() {
            IronSourceEvents.onRewardedVideoAdOpenedEvent += onRewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += onRewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += onRewardedVideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdStartedEvent += onRewardedVideoAdStartedEvent;
            IronSourceEvents.onRewardedVideoAdEndedEvent += onRewardedVideoAdEndedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += onRewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += onRewardedVideoAdShowFailedEvent;
        }

        public static IronSrcRewardedAdManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IronSrcRewardedAdManager();
                }

                return instance;
            }
        }


        private void onRewardedVideoAdShowFailedEvent(IronSourceError _obj) {
            log.Warn("IRONSRC Rewarded Ad: ShowFailedEvent() " + _obj);
            // A failed show gives false to all waiting callers and still records an impression.
            callRewardCallbacks(false);
        }

        private void onRewardedVideoAdRewardedEvent(IronSourcePlacement _obj) {
            log.Info("IRONSRC Rewarded Ad: onRewardedVideoAdRewardedEvent() " + _obj);
            rewardReceived = true;
        }

        private void onRewardedVideoAdEndedEvent() {
            log.Info("IRONSRC Rewarded Ad: EndedEvent()");
        }

        private void onRewardedVideoAdStartedEvent() {
            log.Info("IRONSRC Rewarded Ad: StartedEvent()");
        }

        private void onRewardedVideoAvailabilityChangedEvent(bool _obj) {
            log.Info("IRONSRC Rewarded Ad: AvailabilityChangedEvent() " + _obj);
        }

        private void onRewardedVideoAdClosedEvent() {
            log.Info("IRONSRC Rewarded Ad: ClosedEvent()");
            // Example: a rewarded event followed by a close reports true; closing with no rewarded
            // event reports false.
            callRewardCallbacks(rewardReceived);
        }

        private void onRewardedVideoAdOpenedEvent() {
            log.Info("IRONSRC Rewarded Ad: OpenedEvent()");
        }

        public bool RewardedAdAvailable
        {
            get
            {
                // Asks the agent on every read; nothing is cached here.
                return IronSource.Agent.isRewardedVideoAvailable();
            }
        }

        void callRewardCallbacks(bool _val) {
            FBManager.Instance.TrackAdImpression();
            // The list is swapped out before the loop, so a callback that calls ShowReardedAd adds
            // to the new list and is not run in this pass.
            List<Action<bool>> callbacks = rewardCallbacks;
            rewardCallbacks = new List<Action<bool>>();
            for (int i = 0; i < callbacks.Count; i++) {
                callbacks[i](_val);
            }

        }

        public void ShowReardedAd(Action<bool> _callback)
        {
            // Cleared before showing, so a reward from an earlier ad can't carry over.
            rewardReceived = false;
            // A null callback still shows the ad; the result is then only tracked.
            if (_callback != null) {
                rewardCallbacks.Add(_callback);
            }
            IronSource.Agent.showRewardedVideo();
        }
    }
}
