/*
 * Ignores the given id and opens the active Social platform's general leaderboard screen.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace FENBENOR
{
	public class EmptyLeaderboardsAPI : ILeaderboardsAPI
	{
		public EmptyLeaderboardsAPI()
		{
		}

		public void ShowLeaderboard(string id)
		{
			Social.Active.ShowLeaderboardUI();
		}
	}
}
