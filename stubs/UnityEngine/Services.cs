// Stand-in for Unity's services (UnityEngine: Social, AndroidJavaClass/AndroidJavaObject;
// UnityEngine.SocialPlatforms, UnityEngine.Analytics, UnityEngine.Advertisements).
// The local user authenticates, scores are kept, ads are always ready and finish, events are logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    // The player on this phone: authenticating always succeeds.
    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    public static class Social
    {
        private sealed class LocalPlatform : ISocialPlatform
        {
            public ILocalUser localUser { get; } = new LocalUser();

            public void ReportScore(long score, string board, Action<bool> callback)
            {
                Scores.Add((board, score));
                callback(true);
            }

            /// <summary>
            /// Only logs. Unity opens the platform's leaderboard screen.
            /// </summary>
            public void ShowLeaderboardUI() => Debug.Log("Leaderboard shown");
        }

        // Stand-in-only: the scores reported so far, by leaderboard.
        public static List<(string Board, long Score)> Scores { get; } = new List<(string, long)>();

        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className) { }

        public T Call<T>(string methodName, params object[] args) => Answer<T>();
        public T GetStatic<T>(string fieldName) => Answer<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>();

        // The device: objects are further stand-ins, strings its Android id.
        private static T Answer<T>()
        {
            // .NET randomizes string hash codes for each process, so this id can change between
            // runs. A real Android id stays the same.
            if (typeof(T) == typeof(string)) return (T)(object)("android-" + Math.Abs(Environment.MachineName.GetHashCode()).ToString("x"));
            return (T)Activator.CreateInstance(typeof(T), new object[] { "stand-in" });
        }
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void SetUserId(string userId) => Debug.Log("Analytics user: " + userId);

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }

        public static void Transaction(string productId, decimal amount, string currency)
        {
            Debug.Log("Analytics transaction: " + productId + " " + amount + " " + currency);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() => true;

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Unity Ads video shown");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
