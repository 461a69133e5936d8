namespace Paris.Game.Data
{
    /// <summary>
    /// Data site holding the leaderboards
    /// </summary>
    public class LeaderboardData
    {
        /// <summary>
        /// Leaderboard identificator, also its index in LEADERBOARDINFO
        /// </summary>
        public enum LeaderboardType
        {
            World1,
            World2,
            World3,
            World4,
            World5,
            Total
        }

        /// <summary>
        /// Holds information about one leaderboard
        /// </summary>
        public struct LeaderboardInfo
        {
            /// <summary>
            /// Name to be displayed
            /// </summary>
            public int m_iName;

            /// <summary>
            /// Key of the leaderboard on the score service
            /// </summary>
            public string m_sKey;

            public LeaderboardInfo(LocID i_name, string i_sKey)
            {
                m_iName = (int)i_name;
                m_sKey = i_sKey;
            }
        }

        /// <summary>
        /// The real data
        /// </summary>
        public static readonly LeaderboardInfo[] LEADERBOARDINFO = new LeaderboardInfo[]
        {
            new LeaderboardInfo(LocID.mnuLeaderboardWorld1, "world1"),
            new LeaderboardInfo(LocID.mnuLeaderboardWorld2, "world2"),
            new LeaderboardInfo(LocID.mnuLeaderboardWorld3, "world3"),
            new LeaderboardInfo(LocID.mnuLeaderboardWorld4, "world4"),
            new LeaderboardInfo(LocID.mnuLeaderboardWorld5, "world5"),
            new LeaderboardInfo(LocID.mnuLeaderboardTotal, "total"),
        };
    }
}
