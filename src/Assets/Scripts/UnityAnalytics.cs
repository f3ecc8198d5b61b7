/*
 * Forwards analytics to Unity Analytics: the user id is set once at construction, events go out as
 * custom events with their parameters, and purchases go out as transactions.
 */
using UnityEngine.Analytics;
using UnityEngine;

namespace FENBENOR
{
	public class UnityAnalytics : IAnalytics
	{
		public UnityAnalytics(string userId)
		{
			Analytics.SetUserId(userId);
		}

		public void Log(AnalyticsEvent analyticsEvent)
		{
			Analytics.CustomEvent(analyticsEvent.Name, analyticsEvent.AsDict());
		}

		public void LogTransaction(string productId, decimal amount, string currency)
		{
			Analytics.Transaction(productId, amount, currency);
		}
	}
}
