/*
 * Handles one leaderboard through Unity's Social API: Authenticate signs in and logs the outcome,
 * scores are reported only while signed in, and Display opens the leaderboard through the given
 * API, signing in first when needed.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace FENBENOR
{
	public class Leaderboards
	{
		private string _leaderboardId;
		private ILeaderboardsAPI _api;
		private ILogger _logger;

		public Leaderboards(ILeaderboardsAPI api, string leaderboardId, ILogger logger)
		{
			_api = api;
			_leaderboardId = leaderboardId;
			_logger = logger;
		}

		public void Authenticate()
		{
			Social.localUser.Authenticate(OnAuthenticate);
		}

		public void ReportScore(long score)
		{
			// A score reported while not signed in is dropped without a log.
			if(Social.localUser.authenticated)
			{
				Social.ReportScore(score, _leaderboardId, OnReportScore);
			}
		}

		public void Display()
		{
			var user = Social.localUser;

			if(user.authenticated)
			{
				_api.ShowLeaderboard(_leaderboardId);
			}
			else
			{
				// The board is shown from the callback only if sign-in succeeds.
				user.Authenticate(ShowLeaderboardWhenAuthenticated);
			}
		}

		private void OnAuthenticate(bool ok)
		{
			_logger.Log(string.Format("Leaderboards authentication: {0}", ok ? "succes" : "fail"));
		}

		private void ShowLeaderboardWhenAuthenticated(bool ok)
		{
			_logger.Log(string.Format("Leaderboards authentication: {0}", ok ? "succes" : "fail"));

			if(ok)
			{
				_api.ShowLeaderboard(_leaderboardId);
			}
		}

		private void OnReportScore(bool ok)
		{
			_logger.Log(string.Format("Score report: {0}", ok ? "succes" : "fail"));
		}
	}
}
