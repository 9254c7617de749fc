using UnityEngine;

namespace App
{
    /// <summary>
    /// Sign-in, leaderboards and achievements, all through UnityEngine.Social.
    /// </summary>
    public static class GamerManager
    {
        /// <summary>
        /// One leaderboard per match: for example "leaderboard_rock_bar_angus".
        /// </summary>
        public static string GetEventLeaderboardID(string eventID, string bullID)
        {
            return "leaderboard_" + eventID + "_" + bullID;
        }

        /// <summary>
        /// Signs the player in; it does not open the leaderboard afterwards.
        /// </summary>
        public static void AuthenticatePlayer(bool userInitiated)
        {
            Social.localUser.Authenticate(success =>
            {
                Debug.Log("[GamerManager] Sign-in " + (success ? "succeeded" : "failed") + (userInitiated ? " (player request)" : ""));
            });
        }

        public static void ReportScore(string leaderboardID, long score)
        {
            Social.ReportScore(score, leaderboardID, success =>
            {
                if (!success)
                {
                    Debug.Log("[GamerManager] Score not reported to " + leaderboardID);
                }
            });
        }

        public static void ReportAchievementProgress(string achievementID, double progress)
        {
            Social.ReportProgress(achievementID, progress, success =>
            {
                if (!success)
                {
                    Debug.Log("[GamerManager] Progress not reported for " + achievementID);
                }
            });
        }
    }
}
