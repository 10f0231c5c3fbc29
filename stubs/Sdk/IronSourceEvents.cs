/*
 * Stands in for the ironSource SDK's event hub: the static events that the game subscribes for
 * banners and rewarded videos. The stand-in agent queues events here; a hidden component of this
 * class on a DontDestroyOnLoad GameObject named "IronSourceEvents" raises them from the engine's
 * frame loop, one per frame and never in the frame that queued them. The component is made again
 * when the engine has destroyed it (on a reset of the loop); the events queued before that are
 * dropped with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
    public static event Action onBannerAdLoadedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

    // Subscribed by the game but never raised here: the stand-in's banner is not clicked or
    // dismissed, nothing fails, and the rewarded video is always available.
#pragma warning disable 0067
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onBannerAdClickedEvent;
    public static event Action onBannerAdScreenPresentedEvent;
    public static event Action onBannerAdScreenDismissedEvent;
    public static event Action onBannerAdLeftApplicationEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
#pragma warning restore 0067

    private class PendingEvent
    {
        public Action Raise;
        /// <summary>
        /// Set by the first Update that sees the entry; only a ready entry is raised, so an event
        /// never comes in the frame in which it was queued.
        /// </summary>
        public bool Ready;
    }

    private static IronSourceEvents dispatcher;

    private readonly List<PendingEvent> pending = new List<PendingEvent>();

    /// <summary>
    /// Queues an event to be raised on a later frame, making the dispatcher first if there is
    /// none (a destroyed one compares equal to null).
    /// </summary>
    internal static void Queue(Action _raise)
    {
        if (dispatcher == null)
        {
            GameObject _host = new GameObject("IronSourceEvents");
            UnityEngine.Object.DontDestroyOnLoad(_host);
            dispatcher = _host.AddComponent<IronSourceEvents>();
        }
        dispatcher.pending.Add(new PendingEvent { Raise = _raise });
    }

    private void Update()
    {
        // The entry is taken out before it is raised, so a handler that queues more events (or
        // throws) does not disturb the list.
        if (pending.Count > 0 && pending[0].Ready)
        {
            PendingEvent _next = pending[0];
            pending.RemoveAt(0);
            _next.Raise();
        }

        for (int i = 0; i < pending.Count; i++)
        {
            pending[i].Ready = true;
        }
    }

    internal static void RaiseBannerAdLoaded()
    {
        if (onBannerAdLoadedEvent != null)
        {
            onBannerAdLoadedEvent();
        }
    }

    internal static void RaiseRewardedVideoAdOpened()
    {
        if (onRewardedVideoAdOpenedEvent != null)
        {
            onRewardedVideoAdOpenedEvent();
        }
    }

    internal static void RaiseRewardedVideoAdStarted()
    {
        if (onRewardedVideoAdStartedEvent != null)
        {
            onRewardedVideoAdStartedEvent();
        }
    }

    internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement _placement)
    {
        if (onRewardedVideoAdRewardedEvent != null)
        {
            onRewardedVideoAdRewardedEvent(_placement);
        }
    }

    internal static void RaiseRewardedVideoAdEnded()
    {
        if (onRewardedVideoAdEndedEvent != null)
        {
            onRewardedVideoAdEndedEvent();
        }
    }

    internal static void RaiseRewardedVideoAdClosed()
    {
        if (onRewardedVideoAdClosedEvent != null)
        {
            onRewardedVideoAdClosedEvent();
        }
    }
}
