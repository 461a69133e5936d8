using System;
using System.Net;
using System.Net.Sockets;
using LeaderboardService;
using Xunit;

// The game and the stand-in are one per process, and MOGADE_URL is read when a driver is built.
// One test thread: the game's graphics belong to the thread that created it.
[assembly: CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = 1)]

namespace WWMD.Tests
{
    /// <summary>
    /// One leaderboard stand-in on a free local port, which MOGADE_URL points the drivers at.
    /// </summary>
    public static class StandIn
    {
        private static ScoreService ms_service;
        public static readonly string Url = StartOnFreePort();

        private static string StartOnFreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://localhost:" + port + "/";
            Environment.SetEnvironmentVariable(Mogade.Driver.URL_VARIABLE, url);
            Start(url);
            return url;
        }

        private static void Start(string i_sUrl)
        {
            ms_service = new ScoreService();
            ms_service.Start(i_sUrl);
        }

        /// <summary>
        /// Makes a driver call and waits for the response its callback gets.
        /// </summary>
        public static T Call<T>(Action<Action<T>> i_call)
        {
            System.Threading.Tasks.TaskCompletionSource<T> reply = new System.Threading.Tasks.TaskCompletionSource<T>();
            i_call(reply.SetResult);
            Assert.True(reply.Task.Wait(TimeSpan.FromSeconds(10)), "no reply");
            return reply.Task.Result;
        }

        public static void Stop()
        {
            ms_service.Stop();
        }

        public static void Restart()
        {
            Start(Url);
        }
    }
}
