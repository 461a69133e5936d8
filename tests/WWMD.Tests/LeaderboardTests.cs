using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mogade;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.Context;
using Paris.Game.Data;
using Xunit;

namespace WWMD.Tests
{
    /// <summary>
    /// In the Game collection so these tests never run alongside the others that use the same
    /// service.
    /// </summary>
    [Collection("Game")]
    public class DriverTests
    {
        private readonly Driver m_driver;

        public DriverTests()
        {
            Assert.NotNull(StandIn.Url);
            m_driver = new Driver("key", "secret");
        }

        /// <summary>
        /// The user id is the name plus "-id", so saving under the same name again counts for the
        /// same player.
        /// </summary>
        private Response<SavedScore> Save(string i_sBoard, string i_sName, int i_iPoints)
        {
            return StandIn.Call<Response<SavedScore>>(cb => m_driver.SaveScore(i_sBoard, new Score { UserName = i_sName, Points = i_iPoints }, i_sName + "-id", cb));
        }

        [Fact]
        public void SavedScoresAreRankedByPoints()
        {
            // Ann 300, Bob 500, then Cid 400: Cid is second overall and this is Cid's best.
            Save("ranked", "Ann", 300);
            Save("ranked", "Bob", 500);
            Response<SavedScore> saved = Save("ranked", "Cid", 400);
            Assert.True(saved.Success);
            Assert.Equal(2, saved.Data.Ranks.Overall);
            Assert.True(saved.Data.Highs.Overall);

            Assert.False(Save("ranked", "Cid", 100).Data.Highs.Overall);  // not Cid's best
            // Ann, lowest of the three, is third both overall and today; yesterday holds no
            // scores, which gives 0.
            Response<Ranks> ranks = StandIn.Call<Response<Ranks>>(cb => m_driver.GetRanks("ranked", "Ann", "Ann-id", cb));
            Assert.Equal(3, ranks.Data.Overall);
            Assert.Equal(3, ranks.Data.Daily);
            Assert.Equal(0, ranks.Data.Yesterday);
        }

        [Fact]
        public void PagesListEachPlayersBestScoreHighestFirst()
        {
            // P1 to P5 score 10 to 50; P1 then saves 5, which leaves P1's best at 10.
            for (int i = 1; i <= 5; i++)
                Save("paged", "P" + i, i * 10);
            Save("paged", "P1", 5);
            // Pages of two, numbered from 1: page 1 is P5 and P4, page 3 holds only P1.
            Response<LeaderboardScores> page1 = StandIn.Call<Response<LeaderboardScores>>(cb => m_driver.GetLeaderboard("paged", LeaderboardScope.Overall, 1, 2, cb));
            Response<LeaderboardScores> page3 = StandIn.Call<Response<LeaderboardScores>>(cb => m_driver.GetLeaderboard("paged", LeaderboardScope.Overall, 3, 2, cb));
            Assert.Equal(new[] { "P5", "P4" }, new[] { page1.Data.Scores[0].UserName, page1.Data.Scores[1].UserName });
            Assert.Equal(40, page1.Data.Scores[1].Points);
            Assert.Equal("P1", Assert.Single(page3.Data.Scores).UserName);
            Assert.Equal(10, page3.Data.Scores[0].Points);
        }

        [Fact]
        public void ErrorRepliesAndUnreachableServiceFailTheResponse()
        {
            // An empty board id draws an error reply, whose message reaches the response.
            Response<Ranks> error = StandIn.Call<Response<Ranks>>(cb => m_driver.GetRanks("", "Ann", "Ann-id", cb));
            Assert.False(error.Success);
            Assert.Equal("lid is required", error.Error.Message);

            // With the service down the save fails with a transport exception as the inner error.
            StandIn.Stop();
            try
            {
                Response<SavedScore> down = Save("ranked", "Ann", 1);
                Assert.False(down.Success);
                Assert.NotNull(down.Error.InnerException);
            }
            finally
            {
                StandIn.Restart();
            }
        }
    }

    [Collection("Game")]
    public class RankingsTests
    {
        private readonly GameFixture m_fixture;

        public RankingsTests(GameFixture i_fixture)
        {
            m_fixture = i_fixture;
        }

        private LeaderboardBase Board(LeaderboardData.LeaderboardType i_type)
        {
            // Boards are indexed by the value of their type.
            return LeaderboardManagerBase.Singleton.Leaderboards[(int)i_type];
        }

        private void OpenRankings()
        {
            m_fixture.SwitchTo(GameFixture.LEADERBOARD_MENU);
            // The menu is only driven once its m_bIdle flag is set.
            m_fixture.StepUntil(() => GameFixture.Field<bool>(GameFixture.CurrentContext, "m_bIdle"));
        }

        private static Driver GameDriver
        {
            // Rivals are saved through the game's own driver so they reach the service the menu
            // reads.
            get { return ((LeaderboardManager)LeaderboardManagerBase.Singleton).MogadeDriver; }
        }

        private static void SaveRivals(string i_sBoard, int i_iCount, Func<int, int> i_points)
        {
            // Rival1 to RivalN, with ids rival1 to rivalN and points computed from each index.
            for (int i = 1; i <= i_iCount; i++)
                StandIn.Call<Response<SavedScore>>(cb => GameDriver.SaveScore(i_sBoard, new Score { UserName = "Rival" + i, Points = i_points(i) }, "rival" + i, cb));
        }

        /// <summary>
        /// Leaderboard.PostScore, as the game saves the player's score; waits until the service has it.
        /// </summary>
        private static void PostPlayerScore(LeaderboardData.LeaderboardType i_type, int i_iPoints)
        {
            // The post is not waited on, so the service is polled for the player's overall rank up
            // to 100 times, 50 ms apart (about five seconds), until it is no longer 0.
            LeaderboardManagerBase manager = LeaderboardManagerBase.Singleton;
            manager.Leaderboards[(int)i_type].PostScore(i_iPoints);
            string key = LeaderboardData.LEADERBOARDINFO[(int)i_type].m_sKey;
            for (int i = 0; i < 100 && StandIn.Call<Response<Ranks>>(cb => GameDriver.GetRanks(key, manager.Username, manager.UserUniqueID, cb)).Data.Overall == 0; i++)
                System.Threading.Thread.Sleep(50);
        }

        private void WaitIdle()
        {
            // The board checked for refreshing is the one the menu is showing, read from its
            // m_showingLeaderBoard.
            m_fixture.StepUntil(() => GameFixture.Field<bool>(GameFixture.CurrentContext, "m_bIdle") && !Board((LeaderboardData.LeaderboardType)GameFixture.Field<LeaderboardData.LeaderboardType>(GameFixture.CurrentContext, "m_showingLeaderBoard")).Refreshing);
        }

        [Fact]
        public void RankingsShowTheSavedScoresInOrderPageByFiftyAndCycleBoardsAndFilters()
        {
            LeaderboardManagerBase.Singleton.CurrentFilter = LeaderboardManagerBase.FilterType.Overall;
            // Rivals score 2 to 118 in steps of 2; the player's 61 has the 29 rivals from 62 to
            // 118 above it.
            SaveRivals("world1", 59, i => i * 2);
            PostPlayerScore(LeaderboardData.LeaderboardType.World1, 61);  // 30th of 60

            OpenRankings();
            LeaderboardBase world1 = Board(LeaderboardData.LeaderboardType.World1);
            List<LeaderboardBase.HighScoreInfo> scores = world1.HighScores;
            // The first page holds 50 of the 60 scores: 118 on top and the player's 61 at index
            // 29.
            Assert.Equal(50, scores.Count);
            Assert.Equal(118, scores[0].m_value);
            Assert.Equal(61, scores[29].m_value);
            for (int i = 1; i < scores.Count; i++)
                Assert.True(scores[i - 1].m_value >= scores[i].m_value);
            Assert.Equal(0, GameFixture.Field<int>(GameFixture.CurrentContext, "m_iSelection"));
            m_fixture.StepUntil(() => world1.HasNextPage);

            // Fifty presses of Down walk off the page's last row, loading ranks 50 to 59: ten
            // scores, the first being 20, as 61 sits at index 29 and the scores after it fall by 2
            // from 60.
            for (int i = 0; i < 50; i++)
                m_fixture.Press(Microsoft.Xna.Framework.Input.Keys.Down);
            WaitIdle();
            Assert.Equal(50, world1.FetchedBaseRank);
            Assert.Equal(10, world1.HighScores.Count);
            Assert.Equal(20, world1.HighScores[0].m_value);

            // In MyScore the page holding the player is loaded, from rank 0, with the player's row
            // 29 selected.
            m_fixture.Press(Microsoft.Xna.Framework.Input.Keys.N);  // Overall -> MyScore
            WaitIdle();
            Assert.Equal(LeaderboardManagerBase.FilterType.MyScore, LeaderboardManagerBase.Singleton.CurrentFilter);
            Assert.Equal(0, world1.FetchedBaseRank);
            Assert.Equal(29, GameFixture.Field<int>(GameFixture.CurrentContext, "m_iSelection"));

            // Left from World1 wraps to Total, and Right comes back to World1.
            m_fixture.Press(Microsoft.Xna.Framework.Input.Keys.Left);
            WaitIdle();
            Assert.Equal(LeaderboardData.LeaderboardType.Total, GameFixture.Field<LeaderboardData.LeaderboardType>(GameFixture.CurrentContext, "m_showingLeaderBoard"));
            m_fixture.Press(Microsoft.Xna.Framework.Input.Keys.Right);
            WaitIdle();
            Assert.Equal(LeaderboardData.LeaderboardType.World1, GameFixture.Field<LeaderboardData.LeaderboardType>(GameFixture.CurrentContext, "m_showingLeaderBoard"));
        }

        [Fact]
        public void MyScoreOpensOnThePageHoldingThePlayersRank()
        {
            LeaderboardManagerBase.Singleton.CurrentFilter = LeaderboardManagerBase.FilterType.MyScore;
            // Rivals score 1001 to 1070, so the player's 5 is last at index 70.
            SaveRivals("world3", 70, i => 1000 + i);
            PostPlayerScore(LeaderboardData.LeaderboardType.World3, 5);  // 71st

            OpenRankings();
            for (int i = 0; i < 2; i++)
            {
                // Two presses of Right move from the board the menu opens on to World3.
                m_fixture.Press(Microsoft.Xna.Framework.Input.Keys.Right);
                WaitIdle();
            }
            LeaderboardBase world3 = Board(LeaderboardData.LeaderboardType.World3);
            Assert.Equal(70, world3.UserPosition);
            Assert.Equal(50, world3.FetchedBaseRank);
            // Index 70 lies on the page starting at 50, so row 70 - 50 = 20 is selected.
            Assert.Equal(20, GameFixture.Field<int>(GameFixture.CurrentContext, "m_iSelection"));

            for (int i = 0; i < 21; i++)  // up past the page's first row: the page before it
                m_fixture.Press(Microsoft.Xna.Framework.Input.Keys.Up);
            WaitIdle();
            Assert.Equal(0, world3.FetchedBaseRank);
        }

        [Fact]
        public void WithTheServiceStoppedTheRankingsAreEmptyAndTheGameGoesOn()
        {
            // With the service stopped the menu must still open with an empty board and return to
            // the main menu on Escape.
            StandIn.Stop();
            try
            {
                OpenRankings();
                Assert.Empty(Board(LeaderboardData.LeaderboardType.World1).HighScores);
                m_fixture.Press(Microsoft.Xna.Framework.Input.Keys.Escape);
                m_fixture.StepUntil(() => GameFixture.CurrentContext is Paris.Game.Menu.MainMenu && GameFixture.Settled);
            }
            finally
            {
                StandIn.Restart();
            }
        }
    }
}
