/*
 * Plain data holder for one page of leaderboard scores and the page number it came from.
 */
using System.Collections.Generic;
namespace Mogade
{
    public class LeaderboardScores
    {
        public IList<Score> Scores { get; set; }   
        public int Page { get; set; }
    }
}
