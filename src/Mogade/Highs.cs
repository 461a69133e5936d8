/*
 * Holds JSON flags for the daily, weekly and overall scopes, stored under the keys "1", "2" and
 * "3". GetByScope selects one flag by scope.
 */
using System;
using Newtonsoft.Json;


namespace Mogade
{
    public class Highs
    {
        [JsonProperty("1")]
        public Boolean Daily { get; set; }

        [JsonProperty("2")]
        public Boolean Weekly { get; set; }

        [JsonProperty("3")]
        public Boolean Overall { get; set; }

        public Boolean GetByScope(LeaderboardScope scope)
        {
            switch (scope)
            {
                case LeaderboardScope.Daily: return this.Daily;
                case LeaderboardScope.Overall: return this.Overall;
                case LeaderboardScope.Weekly: return this.Weekly;
            }
            // Any scope other than these three returns false.
            return false;
        }
    }
}
