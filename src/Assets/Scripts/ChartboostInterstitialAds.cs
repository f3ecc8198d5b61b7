/*
 * Wraps Chartboost interstitials at the default location: once the SDK reports a successful start
 * it requests caching, and each HasAd call requests caching again before asking whether one is
 * ready.
 */
using UnityEngine;
using ChartboostSDK;

namespace FENBENOR
{
	public class ChartboostInterstitialAds : IInterstitialAdProvider
	{
		public ChartboostInterstitialAds()
		{
			Chartboost.didInitialize += Initialized;
		}

		private void Initialized(bool done)
		{
			if (done)
				Chartboost.cacheInterstitial(CBLocation.Default);
		}

		public bool HasAd()
		{
			Chartboost.cacheInterstitial(CBLocation.Default);
			return Chartboost.hasInterstitial(CBLocation.Default);
		}

		public void ShowAd()
		{
			Chartboost.showInterstitial(CBLocation.Default);
		}
	}
}
