/*
 * Adapts the AdColony SDK to the video ad provider interface: the constructor configures the SDK
 * with the app and zone ids and subscribes to its finish event, and ShowAd stores the caller's
 * callback so that event can run it later, but only when the ad was shown.
 */
using UnityEngine;
using System;

namespace FENBENOR
{
	public class AdColonyVideoAds : IVideoAdProvider
	{
		private string _appId;
		private string _zoneId;
		private Action _onWatchComplete;

		public AdColonyVideoAds(string appId, string zoneId)
		{
			_appId = appId;
			_zoneId = zoneId;
			AdColony.Configure("1.0", _appId, _zoneId);
			AdColony.OnVideoFinished += OnVideoFinished;
		}

		public bool HasAd()
		{
			return AdColony.IsVideoAvailable(_zoneId);
		}

		public void ShowAd(Action onCompleteCallback)
		{
			_onWatchComplete = onCompleteCallback;
			AdColony.ShowVideoAd(_zoneId);
		}

		private void OnVideoFinished(bool adWasShown)
		{
			if (adWasShown && _onWatchComplete != null)
			{
				_onWatchComplete();
			}
		}
	}
}
