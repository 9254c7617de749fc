// Stand-in for the Unity engine's Social API: a plain local user that signs in at once, and
// reports that are kept, printed and answered with success.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Holds only authenticated and Authenticate here; Unity's ILocalUser also carries profile
    /// members such as userName and id, and friends.
    /// </summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        private static LocalUser _localUser = new LocalUser();

        public static readonly List<KeyValuePair<string, long>> reportedScores = new List<KeyValuePair<string, long>>();
        public static readonly List<KeyValuePair<string, double>> reportedProgress = new List<KeyValuePair<string, double>>();
        public static int leaderboardUIShown;

        public static ILocalUser localUser { get { return _localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            reportedScores.Add(new KeyValuePair<string, long>(board, score));
            Debug.Log("Social.ReportScore: " + score + " on " + board);
            if (callback != null)
            {
                callback(true);
            }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reportedProgress.Add(new KeyValuePair<string, double>(achievementID, progress));
            Debug.Log("Social.ReportProgress: " + achievementID + " at " + progress);
            if (callback != null)
            {
                callback(true);
            }
        }

        /// <summary>
        /// Only counts the call; Unity opens the platform's leaderboard view.
        /// </summary>
        public static void ShowLeaderboardUI()
        {
            leaderboardUIShown++;
        }

        internal static void Clear()
        {
            _localUser = new LocalUser();
            reportedScores.Clear();
            reportedProgress.Clear();
            leaderboardUIShown = 0;
        }
    }
}
