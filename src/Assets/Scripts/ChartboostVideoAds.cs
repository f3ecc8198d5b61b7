/*
 * Wraps Chartboost rewarded videos at the default location, caching one after a successful SDK
 * start and again on each HasAd check. ShowAd stores the caller's callback, and the SDK's
 * rewarded-video close event runs it.
 */
using UnityEngine;
using System;
using ChartboostSDK;

namespace FENBENOR
{
	public class ChartboostVideoAds : IVideoAdProvider
	{
		private Action _onWatchComplete;

		public ChartboostVideoAds()
		{
			Chartboost.didInitialize += Initialized;
			Chartboost.didCloseRewardedVideo += VideoWatched;
		}

		private void Initialized(bool done)
		{
			if (done)
				Chartboost.cacheRewardedVideo(CBLocation.Default);
		}

		public bool HasAd()
		{
			Chartboost.cacheRewardedVideo(CBLocation.Default);
			return Chartboost.hasRewardedVideo(CBLocation.Default);
		}

		public void ShowAd(Action onCompleteCallback)
		{
			_onWatchComplete = onCompleteCallback;
			Chartboost.showRewardedVideo(CBLocation.Default);
		}

		private void VideoWatched(CBLocation location)
		{
			if (_onWatchComplete != null)
				_onWatchComplete();
		}
	}
}
