/*
 * Base leaderboard holding one fetched page of HighScoreInfo entries plus the paging state of the
 * last fetch. Refresh clears the page, resets the user position to -1, clamps and stores the base
 * rank, and records the filter type and the refresh time. Paging, posting and ticking do nothing
 * here, and subclasses fill in the list.
 */
using System;
using System.Collections.Generic;
using Paris.Engine.System.Localisation;
using Paris.Engine.Context;

namespace Paris.Engine.System.Leaderboards
{
    public class LeaderboardBase
    {
        public struct HighScoreInfo
        {
            public String m_sName;
            public int m_value;
            public int m_iRank;

            public HighScoreInfo(String i_sName, int i_value, int i_rank)
            {
                // Names pass through the manager's ValidateUsername before being stored.
                m_sName = LeaderboardManagerBase.Singleton.ValidateUsername(i_sName);
                m_value = i_value;
                m_iRank = i_rank;
            }

            public HighScoreInfo(String i_sName, int i_value)
            {
                m_sName = LeaderboardManagerBase.Singleton.ValidateUsername(i_sName);
                m_value = i_value;
                // -1 marks an entry with no known rank.
                m_iRank = -1;
            }
        }

        /// <summary>
        /// Localisation id; Name looks the string up each time it is read.
        /// </summary>
        private int m_iName;
        protected List<HighScoreInfo> m_highScores = new List<HighScoreInfo>();
        private DateTime m_lastRefresh = new DateTime();
        /// <summary>
        /// Stays -1 until a subclass sets where the user sits in the list.
        /// </summary>
        private int m_iUserPosition = -1;
        private int m_iFetchedBaseRank;
        private LeaderboardManagerBase.FilterType m_fetchType;

        public LeaderboardBase(int i_iName)
        {
            m_iName = i_iName;
        }

        public virtual Boolean Refreshing
        {
            get { return false; }
        }

        public virtual Boolean HasPreviousPage
        {
            // A previous page exists only when the fetch started past rank 0.
            get { return FetchedBaseRank > 0; }
        }

        public virtual Boolean HasNextPage
        {
            get { return false; }
        }

        public String Name
        {
            get { return LocManager.Singleton.GetString(m_iName); }
        }

        public List<HighScoreInfo> HighScores
        {
            get { return m_highScores; }
        }

        public DateTime LastRefresh
        {
            get { return m_lastRefresh; }
        }

        public int UserPosition
        {
            get { return m_iUserPosition; }
            protected set { m_iUserPosition = value; }
        }

        public int FetchedBaseRank
        {
            get { return m_iFetchedBaseRank; }
            protected set 
            { 
                m_iFetchedBaseRank = value;
                if (m_iFetchedBaseRank < 0) m_iFetchedBaseRank = 0; // 0 == first, cannot be < 0 
            }
        }

        public LeaderboardManagerBase.FilterType FetchType
        {
            get { return m_fetchType; }
            protected set { m_fetchType = value; }
        }

        public virtual void Refresh(int i_baseRank, LeaderboardManagerBase.FilterType i_fetchType)
        {
            m_highScores.Clear();

            m_iUserPosition = -1;
            // Goes through the clamping setter, so Refresh(-10, ...) stores 0 and HasPreviousPage
            // becomes false.
            FetchedBaseRank = i_baseRank;
            FetchType = i_fetchType;
            m_lastRefresh = DateTime.Now;
        }

        public virtual void GetNextPage()
        {

        }

        public virtual void GetPreviousPage()
        {

        }

        public virtual void PostScore(int i_iScore)
        {

        }

        public virtual void Tick()
        {
        }
    }
}
