using System;
using Microsoft.Xna.Framework;

using Paris.Engine.GameObject;
using Paris;
using Paris.Engine.System;

namespace Paris.Game.Data
{
    /// <summary>
    /// Data site holding achievements
    /// </summary>
    public class AchievementsData
    {

        /// <summary>
        /// Default achievement image
        /// </summary>
        private static readonly String ACHIEVEMENT_DEFAULT_TEXTURE = "Default";

        /// <summary>
        /// Holds information about one achievement
        /// </summary>
        public struct AchievementInfo
        {
            /// <summary>
            /// Name to be displayed
            /// </summary>
            public LocID m_name;

            /// <summary>
            /// Description to be displayed
            /// </summary>
            public LocID m_description;

            /// <summary>
            /// Path to the icon of the achievement
            /// </summary>
            public String m_sIcon;

            /// <summary>
            /// Amount of points it counts for the unlocker
            /// </summary>
            public Int32 m_iPoints;

            /// <summary>
            /// Ctor structure to ease content creation
            /// </summary>
            /// <param name="i_name">Achievement's name</param>
            /// <param name="i_description">Achievement's description</param>
            /// <param name="i_sIcon">Path to the achievement's icon</param>
            /// <param name="i_iPoints">Amount of points it counts for the unlocker</param>
			public AchievementInfo( LocID i_name, LocID i_description, String i_sIcon,  Int32 i_iPoints)
            {
                m_name = i_name;
                m_description = i_description;
                m_sIcon = i_sIcon;
                m_iPoints = i_iPoints;
            }
        }

        /// <summary>
        /// Achievement identificator
        /// </summary>
        public enum AchievementID
        {
            Count
        }

        /// <summary>
        /// The real data
        /// </summary>
		public static readonly AchievementInfo[] ACHIEVEMENTINFO = new AchievementInfo[0];
    }
}
