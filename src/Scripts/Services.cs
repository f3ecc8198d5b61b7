/*
 * Interfaces for the services the game calls: logging, localisation with formatting and a locale
 * switch that reports through a callback, analytics events, a device id, leaderboards,
 * interstitial and rewarded video ads, and a generic picker. RateUs opens the store URL it was
 * given through Application.OpenURL.
 */
using System;
using UnityEngine;

namespace FENBENOR
{
	public interface ILogger
	{
		void Log(string message);
	}

	public interface ILocalizer
	{
		string Get(string id);

		string Get(string id, params string[] formatParams);

		void SetLocale(string locale, Action<string> done);

		string GetLocale();
	}

	public interface IAnalytics
	{
		void Log(AnalyticsEvent analyticsEvent);
	}

	public interface IDeviceInfo
	{
		string DeviceId();
	}

	public interface ILeaderboardsAPI
	{
		void ShowLeaderboard(string id);
	}

	public interface IInterstitialAdProvider
	{
		bool HasAd();

		void ShowAd();
	}

	public interface IVideoAdProvider
	{
		bool HasAd();

		void ShowAd(Action onCompleteCallback);
	}

	public interface IPicker<T>
	{
		T Pick();
	}

	public class RateUs
	{
		private string _storeUrl;

		public RateUs(string storeUrl)
		{
			_storeUrl = storeUrl;
		}

		public void Redirect()
		{
			Application.OpenURL(_storeUrl);
		}
	}
}
