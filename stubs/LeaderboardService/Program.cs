/*
 * Starts the stand-in leaderboard service (ScoreService) at the address given as the first
 * argument, else MOGADE_URL, else http://localhost:5080/, and serves until stopped.
 */
using System;
using System.Threading;

namespace LeaderboardService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("MOGADE_URL") ?? "http://localhost:5080/";
            new ScoreService().Start(prefix);
            Console.WriteLine("Leaderboard stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
