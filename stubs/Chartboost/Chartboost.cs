// Stand-in for the Chartboost SDK (ChartboostSDK): an ad is ready once cached; showing a rewarded video
// reports that it was closed after being watched.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string _name;

        private CBLocation(string name) { _name = name; }

        public override string ToString() => _name;
    }

    public static class Chartboost
    {
        private static readonly HashSet<CBLocation> _interstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> _videos = new HashSet<CBLocation>();

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation> didCloseRewardedVideo;

        /// <summary>
        /// Ready at once here; the SDK fetches ads over the network first.
        /// </summary>
        public static void cacheInterstitial(CBLocation location) => _interstitials.Add(location);
        public static bool hasInterstitial(CBLocation location) => _interstitials.Contains(location);
        public static void cacheRewardedVideo(CBLocation location) => _videos.Add(location);
        public static bool hasRewardedVideo(CBLocation location) => _videos.Contains(location);

        public static void showInterstitial(CBLocation location)
        {
            _interstitials.Remove(location);
            Debug.Log("Chartboost interstitial shown at " + location);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            _videos.Remove(location);
            Debug.Log("Chartboost rewarded video shown at " + location);
            // Raised before the call returns; the SDK raises it when the player closes the video.
            didCloseRewardedVideo?.Invoke(location);
        }
    }
}
