/*
 * Chooses among several ad providers at random on each ad check. Ads wraps the interstitial and
 * rewarded-video providers in random pickers that fall back to the empty providers below when none
 * has an ad. Each Has call picks and remembers a provider, and the matching Show call uses that
 * remembered one, so Has must run before Show. EmptyAds reports no ads and shows nothing.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace FENBENOR
{
	public interface IAds
	{
		bool HasInterstitial();

		void ShowInterstitial();

		bool HasRewardedVideo();

		void ShowRewardedVideo(Action onWatched);
	}

	public class Ads : IAds
	{
		private EmptyInterstitialAds EMPTY_INTERSTITIALS = new EmptyInterstitialAds();
		private EmptyVideoAds EMPTY_VIDEOS = new EmptyVideoAds();

		private IPicker<IInterstitialAdProvider> _interstitialPicker;
		private IPicker<IVideoAdProvider> _videoPicker;
		private IInterstitialAdProvider _currentInterstitial;
		private IVideoAdProvider _currentVideo;

		public Ads(IEnumerable<IInterstitialAdProvider> interstitials, IEnumerable<IVideoAdProvider> videos)
		{
			_interstitialPicker = new RandomPicker<IInterstitialAdProvider>(interstitials, (x) => x.HasAd(), EMPTY_INTERSTITIALS);
			_videoPicker = new RandomPicker<IVideoAdProvider>(videos, (x) => x.HasAd(), EMPTY_VIDEOS);
		}

		public bool HasInterstitial()
		{
			// Re-picks on every call, so two checks in a row may land on different providers; the
			// pick stays in _currentInterstitial for ShowInterstitial.
			_currentInterstitial = _interstitialPicker.Pick();
			return _currentInterstitial.HasAd();
		}

		public void ShowInterstitial()
		{
			_currentInterstitial.ShowAd();
		}

		public bool HasRewardedVideo()
		{
			// Same rule as interstitials: ShowRewardedVideo uses the provider chosen here.
			_currentVideo = _videoPicker.Pick();
			return _currentVideo.HasAd();
		}

		public void ShowRewardedVideo(Action onWatched)
		{
			_currentVideo.ShowAd(onWatched);
		}
	}

	public class EmptyAds : IAds
	{
		public bool HasInterstitial()
		{
			return false;
		}

		public void ShowInterstitial()
		{
		}

		public bool HasRewardedVideo()
		{
			return false;
		}

		public void ShowRewardedVideo(Action onWatched)
		{
		}
	}

	public class EmptyInterstitialAds : IInterstitialAdProvider
	{
		public bool HasAd()
		{
			return false;
		}

		public void ShowAd()
		{
			Debug.Log("empty interstitials show");
		}
	}

	public class EmptyVideoAds : IVideoAdProvider
	{
		public bool HasAd()
		{
			return false;
		}

		public void ShowAd(Action onCompleteCallback)
		{
		}
	}
}
