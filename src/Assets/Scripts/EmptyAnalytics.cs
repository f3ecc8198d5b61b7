/*
 * Accepts analytics events and discards them.
 */
using UnityEngine.Analytics;

namespace FENBENOR
{
	public class EmptyAnalytics : IAnalytics
	{
		public void Log(AnalyticsEvent analyticsEvent)
		{
		}
	}
}
