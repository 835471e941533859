// Stand-in for the IronSource ads plug-in (IronSource.Agent, IronSourceEvents): ads print a line and raise their events.
using System;
using UnityEngine;

public static class IronSource
{
    public static IronSourceAgent Agent { get; } = new IronSourceAgent();
}

public class IronSourceAgent
{
    /// <summary>True between loadBanner and destroyBanner (readable by tests).</summary>
    public bool BannerShown { get; internal set; }

    /// <summary>Test hooks: interstitials fail to show; videos are closed before their reward.</summary>
    public bool ShowFails { get; set; }
    public bool ClosedEarly { get; set; }

    public void init(string appKey) { Debug.Log("IronSource: init " + appKey); }

    public void setUserId(string userId) { Debug.Log("IronSource: user " + userId); }

    public void loadInterstitial() { Debug.Log("IronSource: load interstitial"); }

    public void showInterstitial()
    {
        Debug.Log("IronSource: show interstitial");
        if (ShowFails) { IronSourceEvents.RaiseInterstitialShowFailed(new IronSourceError()); return; }
        IronSourceEvents.RaiseInterstitialShown();
        IronSourceEvents.RaiseInterstitialClosed();
    }

    /// <summary>
    /// The game declares IronSourceBannerSize and IronSourceBannerPosition itself (src/O_IronSource.cs),
    /// which this project can't see, so they arrive as System.Enum.
    /// </summary>
    public void loadBanner(Enum size, Enum position)
    {
        Debug.Log("IronSource: load banner " + size + " at " + position);
        BannerShown = true;
    }

    public void destroyBanner()
    {
        Debug.Log("IronSource: destroy banner");
        BannerShown = false;
    }

    public bool isRewardedVideoAvailable() => true;

    public void showRewardedVideo()
    {
        Debug.Log("IronSource: show rewarded video");
        IronSourceEvents.RaiseRewardedVideoOpened();
        if (!ClosedEarly) IronSourceEvents.RaiseRewardedVideoRewarded(new IronSourcePlacement());
        IronSourceEvents.RaiseRewardedVideoClosed();
    }
}

public static class IronSourceEvents
{
    // Loads never fail and a video is always available here, so two events are never raised.
#pragma warning disable CS0414
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
#pragma warning restore CS0414

    internal static void RaiseInterstitialShown() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void RaiseInterstitialClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void RaiseInterstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    internal static void RaiseRewardedVideoOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RaiseRewardedVideoRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void RaiseRewardedVideoClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }

    /// <summary>Test hook: drops every handler (static events outlive a test) and the agent's banner.</summary>
    public static void Reset()
    {
        onInterstitialAdShowSucceededEvent = null;
        onInterstitialAdLoadFailedEvent = null;
        onInterstitialAdShowFailedEvent = null;
        onInterstitialAdClosedEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        IronSource.Agent.BannerShown = IronSource.Agent.ShowFails = IronSource.Agent.ClosedEarly = false;
    }
}

public class IronSourceError { }

public class IronSourcePlacement { }
