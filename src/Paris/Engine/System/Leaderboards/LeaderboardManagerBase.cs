/*
 * Keeps an ordered list of leaderboards, addressed by their position in the list, and forwards
 * refresh and per-frame Tick calls to them. It also tracks the current score filter and cleans
 * usernames down to characters that every loaded font can draw. The Username, DefaultUsername and
 * UserUniqueID properties return empty strings for subclasses to override. Singleton returns the
 * most recently constructed manager.
 */
using System.Collections.Generic;
using Paris.Engine.Graphics;

namespace Paris.Engine.System.Leaderboards
{
    public class LeaderboardManagerBase
    {
        public enum FilterType
        {
            MyScore,
            Overall,
            Count
        }

        public const int LEADERBOARDMANAGER_NB_RANKS = 10;
        public const int LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE = 50;
        const float LEADERBOARDMANAGER_MIN_REFRESH_TIME = 45.0f; //45 seconds min

        public LeaderboardManagerBase()
        {
            ms_singleton = this;
        }

        public static LeaderboardManagerBase Singleton
        {
            get { return ms_singleton; }
        }

        public List<LeaderboardBase> Leaderboards
        {
            get { return m_leaderboards; }
        }

        public FilterType CurrentFilter
        {
            get { return m_currentFilter; }
            // Values out of range fall back to MyScore. For example, Overall + 1 equals Count and
            // becomes MyScore, so adding one to the filter cycles through the values.
            set
            {
                m_currentFilter = value;
                if (m_currentFilter >= FilterType.Count)
                    m_currentFilter = FilterType.MyScore;
                else if (m_currentFilter < 0)
                    m_currentFilter = FilterType.MyScore;
            }
        }

        public virtual string Username
        {
            get { return ""; }
            set { }
        }

        public virtual string DefaultUsername
        {
            get { return ""; }
        }

        public virtual string UserUniqueID
        {
            get { return ""; }
        }

        /// <summary>
        /// Clearing drops any leaderboards added before this call, so Add must come after Init.
        /// </summary>
        public virtual void Init()
        {
            m_leaderboards.Clear();
        }

        public virtual void Add(LeaderboardBase i_newLeaderboard)
        {
            m_leaderboards.Add(i_newLeaderboard);
        }

        /// <summary>
        /// IDs at or beyond Count are ignored. This overload starts at rank 0 and uses
        /// CurrentFilter.
        /// </summary>
        public virtual void Refresh(int i_leaderboardID)
        {
            if (i_leaderboardID < m_leaderboards.Count)
            {
                m_leaderboards[i_leaderboardID].Refresh(0, CurrentFilter);
            }
        }

        /// <summary>
        /// Ticks each leaderboard in the order it was added.
        /// </summary>
        public virtual void Tick()
        {
            foreach (LeaderboardBase leaderboard in Leaderboards)
            {
                leaderboard.Tick();
            }
        }

        /// <summary>
        /// Keeps only characters that every font in Renderer.Singleton's font manager contains, so
        /// Renderer.Singleton must exist. For example, "Zoë" with one font lacking "ë" becomes
        /// "Zo". If nothing remains, "Player" is returned.
        /// </summary>
        public string ValidateUsername(string i_sUsername)
        {
            var renderer = Renderer.Singleton;
            string sUsernameCorrected = "";
            for (int i = 0; i < i_sUsername.Length; i++)
            {
                var character = i_sUsername[i];
                bool bValid = true;
                for (int j = 0; j < renderer.Fontmanager.Count; j++)
                {
                    if (!renderer.Fontmanager.FontContainsChar(j, character))
                        bValid = false;
                }
                if (bValid)
                    sUsernameCorrected += character;
            }
            if (sUsernameCorrected.Length == 0)
                return "Player";
            else
                return sUsernameCorrected;
        }

        /// <summary>
        /// When a base rank is given, the Overall filter is used regardless of CurrentFilter.
        /// </summary>
        public virtual void Refresh(int i_leaderboardID, int i_baseRank)
        {
            if (i_leaderboardID < m_leaderboards.Count)
            {
                m_leaderboards[i_leaderboardID].Refresh(i_baseRank, FilterType.Overall);
            }
        }

        protected static LeaderboardManagerBase ms_singleton;
        private FilterType m_currentFilter = FilterType.MyScore;
        List<LeaderboardBase> m_leaderboards = new List<LeaderboardBase>();
    }
}
