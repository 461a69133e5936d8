/*
 * Time window of a leaderboard query; values start at 1, so none is zero.
 */
namespace Mogade
{
    public enum LeaderboardScope
    {
        Daily = 1,
        Weekly = 2,
        Overall = 3,
        Yesterday = 4
    }
}
