/*
 * Contract for a leaderboard and achievement service client. Every call is asynchronous and
 * delivers its outcome to a callback as a Response, typed by the data it returns. Players are
 * identified by a user name together with a unique identifier.
 */
namespace Mogade
{
    using System;
    using System.Collections.Generic;

    public interface IDriver
    {
        string ApiVersion { get; }
        void AchievementEarned(string achievementId, string userName, string uniqueIdentifier, Action<Response<Achievement>> callback);
        void GetEarnedAchievements(string userName, string uniqueIdentifier, Action<Response<ICollection<string>>> callback);
        void GetLeaderboard(string leaderboardId, LeaderboardScope scope, int page, int records, Action<Response<LeaderboardScores>> callback);
        /// <summary>
        /// Selects the player's entries instead of a page number.
        /// </summary>
        void GetLeaderboard(string leaderboardId, LeaderboardScope scope, string userName, string uniqueIdentifier, int records, Action<Response<LeaderboardScores>> callback);
        void GetRanks(string leaderboardId, string userName, string uniqueIdentifier, Action<Response<Ranks>> callback);
        /// <summary>
        /// One scope gives a single rank as an int; the overload below takes several scopes and
        /// returns them together as Ranks.
        /// </summary>
        void GetRank(string leaderboardId, string userName, string uniqueIdentifier, LeaderboardScope scope, Action<Response<int>> callback);
        void GetRanks(string leaderboardId, string userName, string uniqueIdentifier, LeaderboardScope[] scopes, Action<Response<Ranks>> callback);
        void LogApplicationStart(string uniqueIdentifier, Action<Response> callback);
        void LogError(string subject, string details, Action<Response> callback);
        void SaveScore(string leaderboardId, Score score, string uniqueIdentifier, Action<Response<SavedScore>> callback);
    }
}
