/*
 * Wraps Vungle video ads: the constructor starts the SDK with the Android and iOS app ids and
 * subscribes to its finish event. ShowAd stores the callback, which runs once and is cleared only
 * when the view completed.
 */
using UnityEngine;
using System;

namespace FENBENOR
{
	public class VungleVideoAds : IVideoAdProvider
	{
		private Action _onWatchComplete;

		public VungleVideoAds(string androidAppId, string iosAppId)
		{
			Vungle.init(androidAppId, iosAppId, string.Empty);

			Vungle.onAdFinishedEvent += OnAdFinished;
		}

		public bool HasAd()
		{
			return Vungle.isAdvertAvailable();
		}

		public void ShowAd(Action onCompleteCallback)
		{
			_onWatchComplete = onCompleteCallback;
			Vungle.playAd(false, string.Empty, 6);
		}

		private void OnAdFinished(AdFinishedEventArgs args)
		{
			if (args.IsCompletedView && _onWatchComplete != null)
			{
				_onWatchComplete();
				_onWatchComplete = null;
			}
		}
	}
}
