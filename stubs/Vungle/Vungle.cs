// Stand-in for the Vungle SDK: once initialized an ad is ready; playing it reports a completed view.
using System;
using UnityEngine;

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    private static bool _initialized;

    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string androidAppId, string iosAppId, string windowsAppId) => _initialized = true;

    public static bool isAdvertAvailable() => _initialized;

    public static void playAd(bool incentivized, string user, int orientation)
    {
        Debug.Log("Vungle ad played");
        onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = true });
    }
}
