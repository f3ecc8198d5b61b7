/*
 * Simulates ads: both kinds always report as available, interstitials show nothing, and a rewarded
 * video calls its callback after one second through the shared coroutine runner.
 */
using UnityEngine;
using System.Collections;
using System;

namespace FENBENOR
{
	public class MockAds : IAds
	{
		private Coroutines _coroutines;

		public MockAds(Coroutines coroutines)
		{
			_coroutines = coroutines;
		}

		public bool HasInterstitial()
		{
			return true;
		}

		public bool HasRewardedVideo()
		{
			return true;
		}

		public void ShowInterstitial()
		{
		}

		public void ShowRewardedVideo(Action onWatched)
		{
			_coroutines.StartCoroutine(WaitThenNotify(onWatched));
		}

		private IEnumerator WaitThenNotify(Action onWatched)
		{
			yield return new WaitForSeconds(1.0f);
			onWatched();
		}
	}
}
