// Stand-in for the Supersonic (pre-ironSource) ads SDK as AdsSystem.cs calls it: no ad network is reached. Once
// started, a rewarded video is available; a shown video opens, plays, rewards and closes on the next frames
// (after showRewardedVideo has returned, as the SDK's callbacks come), raising the SupersonicEvents.
using System;
using UnityEngine;

public class SupersonicError { }

public class SupersonicPlacement
{
    internal SupersonicPlacement(string placementName) { this.placementName = placementName; }

    internal readonly string placementName;
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;

    static void Raise(Action a) { if (a != null) a(); }

    internal static void InitSuccess() { Raise(onRewardedVideoInitSuccessEvent); }

    internal static void Availability(bool available) { if (onVideoAvailabilityChangedEvent != null) onVideoAvailabilityChangedEvent(available); }

    internal static void Play(SupersonicPlacement placement)
    {
        Raise(onRewardedVideoAdOpenedEvent);
        Raise(onVideoStartEvent);
        Raise(onVideoEndEvent);
        if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement);
        Raise(onRewardedVideoAdClosedEvent);
    }
}

public class SupersonicConfig
{
    public static SupersonicConfig Instance { get; } = new SupersonicConfig();

    public void setClientSideCallbacks(bool clientSideCallbacks) { }
}

public class Supersonic
{
    bool started;

    public static Supersonic Agent { get; } = new Supersonic();

    public void start()
    {
        started = true;
        SupersonicEvents.Availability(true);
    }

    public void initRewardedVideo(string appKey, string userId) { SupersonicEvents.InitSuccess(); }

    public bool isRewardedVideoAvailable() { return started; }

    public void showRewardedVideo() { showRewardedVideo("DefaultRewardedVideo"); }

    public void showRewardedVideo(string placementName)
    {
        if (!started) return;
        Engine.MainThread.Post(_ => SupersonicEvents.Play(new SupersonicPlacement(placementName)), null);
    }
}
