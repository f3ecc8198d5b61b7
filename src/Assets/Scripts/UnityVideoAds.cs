/*
 * Wraps Unity Ads video: ShowAd stores the callback and shows with options whose result callback
 * is VideoWatched, which runs the stored callback only when the ad finished and then clears it, so
 * each ShowAd pays out at most once.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

namespace FENBENOR
{
	public class UnityVideoAds : IVideoAdProvider
	{
		private string _zoneId;
		private ShowOptions _options;
		private Action _onWatchComplete;

		public UnityVideoAds()
		{
			_options = new ShowOptions();
			_zoneId = null;
			_options.resultCallback = VideoWatched;
		}

		public bool HasAd()
		{
			return Advertisement.IsReady();
		}

		public void ShowAd(Action onCompleteCallback)
		{
			_onWatchComplete = onCompleteCallback;
			Advertisement.Show(_zoneId, _options);
		}

		private void VideoWatched(ShowResult result)
		{
			if (result == ShowResult.Finished && _onWatchComplete != null)
			{
				_onWatchComplete();
				_onWatchComplete = null;
			}
		}
	}
}
