/*
 * Counts pushes of a fixed set of screens on the screen stack and logs a ScreenNavigation event
 * for each one. LogSession then sends all counts together in one ScreenNavigationStats event.
 */
using FENBENOR;
using System.Collections.Generic;

namespace DiscoDave
{
	public class NavigationAnalytics
	{
		private IAnalytics _analytics;
		private ScreenStack _screenStack;
		private Dictionary<ScreenId, int> _trackedScreens;

		public NavigationAnalytics(ScreenStack screenStack, IAnalytics analytics)
		{
			_screenStack = screenStack;
			_analytics = analytics;
			_trackedScreens = new Dictionary<ScreenId, int>
			{
				{ Screens.MainMenu, 0 }, { Screens.Gameplay, 0 },
				{ Screens.Pause, 0 }, { Screens.GameOver, 0 },
				{ Screens.CharacterIAP, 0 }, { Screens.CharacterUnlock, 0 },
				{ Screens.Shop, 0 },
				{ Screens.Gift, 0 },
				{ Screens.RewardedVideo, 0 }
			};

			// Assigning rather than adding replaces any handler already set on OnPush.
			_screenStack.OnPush = OnScreenStackPush;
		}

		private void OnScreenStackPush(ScreenStack stack)
		{
			var top = stack.Top();
			// Screens outside the dictionary are neither counted nor logged.
			if (_trackedScreens.ContainsKey(top.Id))
			{
				_trackedScreens[top.Id]++;
				LogScreenPush(top.Id);
			}
		}

		private void LogScreenPush(ScreenId id)
		{
			var evnt = new AnalyticsEvent("ScreenNavigation");
			evnt.Add("screen", id.ToString());
			_analytics.Log(evnt);
		}

		public void LogSession()
		{
			var evnt = new AnalyticsEvent("ScreenNavigationStats");
			// Every tracked screen is included, with 0 for screens never pushed, and the counts
			// are not reset afterwards.
			foreach (var pair in _trackedScreens)
				evnt.Add(pair.Key.ToString(), pair.Value);

			_analytics.Log(evnt);
		}
	}
}
