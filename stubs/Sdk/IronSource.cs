/*
 * Stands in for the ironSource ads SDK's entry point: IronSource.Agent, the agent interface the
 * game calls, and the small value types those calls take (banner size and position, error,
 * placement). No network and no ads: every agent call prints one line to standard output (the
 * availability query, which the screens make every frame, only the first time), a rewarded video
 * is always available, and showing it or loading a banner queues the events a real SDK would
 * raise, which IronSourceEvents hands out on the following frames.
 */
using System;
using System.Globalization;

public class IronSource
{
    private static IronSourceIAgent agent;

    private IronSource()
    {
    }

    public static IronSourceIAgent Agent
    {
        get
        {
            if (agent == null)
            {
                agent = new IronSourceStandInAgent();
            }
            return agent;
        }
    }
}

public interface IronSourceIAgent
{
    void init(string appKey);

    void setConsent(bool consent);

    void setUserId(string userId);

    void onApplicationPause(bool pause);

    void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position);

    void destroyBanner();

    bool isRewardedVideoAvailable();

    void showRewardedVideo();
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize("SMART");

    private readonly string description;

    private IronSourceBannerSize(string _description)
    {
        description = _description;
    }

    public override string ToString()
    {
        return description;
    }
}

public enum IronSourceBannerPosition
{
    TOP
}

/// <summary>
/// What a failed banner load or a failed show hands to its event. The stand-in never fails, so
/// nothing makes one; the game only logs it.
/// </summary>
public class IronSourceError
{
}

/// <summary>
/// The placement that the rewarded event names; the game only logs it.
/// </summary>
public class IronSourcePlacement
{
    private readonly string placementName;
    private readonly string rewardName;
    private readonly int rewardAmount;

    internal IronSourcePlacement(string _placementName, string _rewardName, int _rewardAmount)
    {
        placementName = _placementName;
        rewardName = _rewardName;
        rewardAmount = _rewardAmount;
    }

    public override string ToString()
    {
        return placementName + ": " + rewardAmount.ToString(CultureInfo.InvariantCulture) + " " + rewardName;
    }
}

/// <summary>
/// The agent behind IronSource.Agent: prints each call and queues the events that follow it.
/// </summary>
internal class IronSourceStandInAgent : IronSourceIAgent
{
    /// <summary>
    /// The screens ask for availability every frame; the answer never changes, so it is printed
    /// only on the first call.
    /// </summary>
    private bool availabilityPrinted;

    public void init(string appKey)
    {
        print("init(" + appKey + ")");
    }

    public void setConsent(bool consent)
    {
        print("setConsent(" + (consent ? "true" : "false") + ")");
    }

    public void setUserId(string userId)
    {
        print("setUserId(" + userId + ")");
    }

    public void onApplicationPause(bool pause)
    {
        print("onApplicationPause(" + (pause ? "true" : "false") + ")");
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        print("loadBanner(" + size + ", " + position + ")");
        IronSourceEvents.Queue(IronSourceEvents.RaiseBannerAdLoaded);
    }

    public void destroyBanner()
    {
        print("destroyBanner()");
    }

    public bool isRewardedVideoAvailable()
    {
        if (!availabilityPrinted)
        {
            availabilityPrinted = true;
            print("isRewardedVideoAvailable() = true");
        }
        return true;
    }

    public void showRewardedVideo()
    {
        print("showRewardedVideo()");
        IronSourcePlacement _placement = new IronSourcePlacement("DefaultRewardedVideo", "Reward", 1);
        IronSourceEvents.Queue(IronSourceEvents.RaiseRewardedVideoAdOpened);
        IronSourceEvents.Queue(IronSourceEvents.RaiseRewardedVideoAdStarted);
        IronSourceEvents.Queue(() => IronSourceEvents.RaiseRewardedVideoAdRewarded(_placement));
        IronSourceEvents.Queue(IronSourceEvents.RaiseRewardedVideoAdEnded);
        IronSourceEvents.Queue(IronSourceEvents.RaiseRewardedVideoAdClosed);
    }

    private static void print(string _call)
    {
        Console.WriteLine("IronSource." + _call);
    }
}
