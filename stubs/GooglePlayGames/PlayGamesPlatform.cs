// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): the local user authenticates,
// reported scores are kept in Social.Scores, a leaderboard shown is logged.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser { get; } = new LocalUser();

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            // The configuration is ignored here.
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// The callback gets true before this returns; Play Games reports the outcome later and can
        /// report false.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Social.Scores.Add((board, score));
            callback(true);
        }

        public void ShowLeaderboardUI() => Debug.Log("Google Play Games leaderboards shown");

        public void ShowLeaderboardUI(string leaderboardId) => Debug.Log("Google Play Games leaderboard shown: " + leaderboardId);
    }
}
