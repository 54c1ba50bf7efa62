// Stand-in for the Vungle ad SDK (the ad service can't be had): there is never an ad to show, so no ad event is raised.
using System;
using System.Collections.Generic;

public enum VungleAdOrientation
{
    AutoRotate,
}

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
    public double TotalDuration { get; set; }
}

public static class Vungle
{
    public static event Action onAdStartedEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<bool> adPlayableEvent;

    public static void init(string androidAppId, string iosAppId, string windowsAppId)
    {
    }

    public static bool isAdvertAvailable()
    {
        return false;
    }

    /// <summary>No ad is available, so nothing plays and no event follows.</summary>
    public static void playAdWithOptions(Dictionary<string, object> options)
    {
    }

    public static void onPause()
    {
    }

    public static void onResume()
    {
    }
}
