/*
 * Starts Google Play Games with a default client configuration and activates it as the Social
 * platform, then opens its leaderboard screen for a given leaderboard id.
 */
using UnityEngine;

namespace FENBENOR
{
	public class AndroidLeaderboarsAPI : ILeaderboardsAPI
	{
		public AndroidLeaderboarsAPI()
		{
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new
				GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				.Build();

			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

			// recommended for debugging:
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

			// Activate the Google Play Games platform
			GooglePlayGames.PlayGamesPlatform.Activate();
		}

		public void ShowLeaderboard(string id)
		{
			GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(id);
		}
	}
}
