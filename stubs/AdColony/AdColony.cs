// Stand-in for the AdColony SDK: a configured zone has a video ready; showing it reports that it finished.
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adWasShown);

    private static readonly HashSet<string> _zones = new HashSet<string>();

    public static VideoFinishedDelegate OnVideoFinished;

    public static void Configure(string appVersion, string appId, params string[] zoneIds) => _zones.UnionWith(zoneIds);

    public static bool IsVideoAvailable(string zoneId) => _zones.Contains(zoneId);

    public static void ShowVideoAd(string zoneId)
    {
        Debug.Log("AdColony video shown in zone " + zoneId);
        OnVideoFinished?.Invoke(true);
    }
}
