/*
 * Fetches one Mogade leaderboard, identified by m_key, in pages of
 * LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE scores, and posts scores to it. Refresh starts a chain
 * of asynchronous callbacks: the player's rank, then the page holding FetchedBaseRank (moved to
 * the player's page for MyScore), then the following page, which is buffered so GetNextPage can
 * switch at once. Ranks here are 0-based while Mogade pages start at 1, which explains the +1 and
 * +2 in the page arithmetic.
 */
using System;
using System.Collections.Generic;
using Paris.Engine.System.Localisation;
using Paris.System.Utilities;

namespace Paris.Engine.System.Leaderboards
{
    public class Leaderboard : LeaderboardBase
    {
        public override bool Refreshing
        {
            get
            {
                // True while either the base class or this class's fetch chain is busy.
                return base.Refreshing || m_bRefreshing;
            }
        }

        public override bool HasNextPage
        {
            get
            {
                // Depends on the buffered page, so it is false until LeaderBoardNextPageReceived
                // has delivered a non-empty page.
                return (m_highScoresNextPage.Count > 0);
            }
        }

        public Leaderboard(int i_iName, string i_sKey)
            : base(i_iName)
        {
            m_key = i_sKey;
        }

        public override void Refresh(int i_baseRank, LeaderboardManagerBase.FilterType i_fetchType)
        {
            base.Refresh(i_baseRank, i_fetchType);

            LeaderboardManager leaderboardManager = (LeaderboardManager)LeaderboardManager.Singleton;

            m_bRefreshing = true;

            // -1 means the player's rank is unknown until PlayerRankReceived sets it.
            UserPosition = -1;
            // Fetch user position
            leaderboardManager.MogadeDriver.GetRanks(m_key, leaderboardManager.Username, leaderboardManager.UserUniqueID, PlayerRankReceived);

        }

        private void PlayerRankReceived(Mogade.Response<Mogade.Ranks> response)
        {
            LeaderboardManager leaderboardManager = (LeaderboardManager)LeaderboardManager.Singleton;

            // Mogade's Overall rank is 1-based; with 10 per page, rank 27 gives UserPosition 26
            // and FetchedBaseRank 20, the start of that page.
            if (response.Success && FetchType == LeaderboardManagerBase.FilterType.MyScore )
            {
                UserPosition = response.Data.Overall - 1;
                FetchedBaseRank = (UserPosition / LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE) * LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE;
            }

            // The page is requested even when the rank lookup fails, using FetchedBaseRank as it
            // stands; base 20 with 10 per page asks for page 3.
            leaderboardManager.MogadeDriver.GetLeaderboard(m_key, Mogade.LeaderboardScope.Overall, (FetchedBaseRank / LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE) + 1, LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE, LeaderBoardReceived);
        }

        private void LeaderBoardReceived(Mogade.Response<Mogade.LeaderboardScores> response)
        {
            LeaderboardManager leaderboardManager = (LeaderboardManager)LeaderboardManager.Singleton;

            if (response.Success == true)
            {
                // Fill the leaderboards info
                for (int iScore = 0; iScore < response.Data.Scores.Count; iScore++)
                {
                    // Scores are appended to m_highScores in the order Mogade returns them.
                    m_highScores.Add(new HighScoreInfo(response.Data.Scores[iScore].UserName, response.Data.Scores[iScore].Points));
                }

                // next page
                leaderboardManager.MogadeDriver.GetLeaderboard(m_key, Mogade.LeaderboardScope.Overall, (FetchedBaseRank / LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE) + 2, LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE, LeaderBoardNextPageReceived);
            }

            // Cleared even when the request fails, so callers stop waiting either way.
            m_bRefreshing = false;
        }

        private void LeaderBoardNextPageReceived(Mogade.Response<Mogade.LeaderboardScores> response)
        {
            // Clear next page buffer
            m_highScoresNextPage.Clear();

            if (response.Success == true )
            {
                // Fill the next page buffer
                for (int iScore = 0; iScore < response.Data.Scores.Count; iScore++)
                {
                    m_highScoresNextPage.Add(new HighScoreInfo(response.Data.Scores[iScore].UserName, response.Data.Scores[iScore].Points));
                }
            }

            m_bRefreshing = false;
        }

        public override void PostScore(int i_iScore)
        {
            base.PostScore(i_iScore);

            LeaderboardManager leaderboardManager = (LeaderboardManager)LeaderboardManager.Singleton;

            Mogade.Score oScore = new Mogade.Score();

            oScore.UserName = leaderboardManager.Username;
            oScore.Points = i_iScore;
            // The date is local time taken when the score is posted.
            oScore.Dated = DateTime.Now;

            // send score to mogade
            leaderboardManager.MogadeDriver.SaveScore(m_key, oScore, leaderboardManager.UserUniqueID, SaveScoreComplete);
        }

        public override void GetNextPage()
        {
            base.GetNextPage();

            // next page exists?
            if (m_highScoresNextPage.Count > 0)
            {
                // copy existent next page list
                m_highScores = new List<HighScoreInfo>(m_highScoresNextPage);
                FetchedBaseRank += LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE;

                LeaderboardManager leaderboardManager = (LeaderboardManager)LeaderboardManager.Singleton;

                // next page
                leaderboardManager.MogadeDriver.GetLeaderboard(m_key, Mogade.LeaderboardScope.Overall, (FetchedBaseRank / LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE) + 2, LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE, LeaderBoardNextPageReceived);
            }
        }

        public override void GetPreviousPage()
        {
            base.GetPreviousPage();
            // previous page exists?
            if (m_highScoresPreviousPage.Count > 0)
            {
                // The current page becomes the buffered next page before the previous page is
                // restored.
                m_highScoresNextPage = new List<HighScoreInfo>(m_highScores);
                m_highScores = new List<HighScoreInfo>(m_highScoresPreviousPage);
                m_highScoresPreviousPage.Clear();
                FetchedBaseRank -= LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE;
            }
            else
            {
                // Refetches one page earlier with the Overall filter, so the player's rank does
                // not move the page: with base 20 and 10 per page, Refresh is called with 10.
                Refresh(FetchedBaseRank - LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE, LeaderboardManagerBase.FilterType.Overall);
            }

        }

 
        private void SaveScoreComplete(Mogade.Response<Mogade.SavedScore> response)
        {
            if (!response.Success)
            {
                // A failed post passes the error message to Assert.Throw; a successful one does
                // nothing.
                Assert.Throw(response.Success,"Failed to post score " + response.Error.Message);
            }
        }

        private bool m_bRefreshing = false;
        protected string m_key = "";

        private List<HighScoreInfo> m_highScoresNextPage = new List<HighScoreInfo>();
        private List<HighScoreInfo> m_highScoresPreviousPage = new List<HighScoreInfo>();
    }
}
