/*
 * Maps the JSON fields "1" to "4" onto the daily, weekly, overall and yesterday ranks, and lets
 * callers pick one of them by leaderboard scope.
 */
using Newtonsoft.Json;

namespace Mogade
{
    public class Ranks
    {
        [JsonProperty("1")]
        public int Daily { get; set; }

        [JsonProperty("2")]
        public int Weekly { get; set; }

        [JsonProperty("3")]
        public int Overall { get; set; }

        [JsonProperty("4")]
        public int Yesterday { get; set; }

        public int GetByScope(LeaderboardScope scope)
        {
            switch (scope)
            {
                case LeaderboardScope.Daily: return Daily;
                case LeaderboardScope.Yesterday: return Yesterday;
                case LeaderboardScope.Overall: return Overall;
                case LeaderboardScope.Weekly: return Weekly;
            }
            // Any scope value not matched above gets 0 instead of an exception.
            return 0;
        }
    }
}
