/*
 * One leaderboard entry as passed to SaveScore: player name, points, free-form data and date.
 */
namespace Mogade
{
    using System;

    public class Score
    {
        public string UserName { get; set; }
        public int Points { get; set; }
        public string Data { get; set; }
        public DateTime Dated { get; set; }
    }
}
