using System;
using Paris.Game.Data;
using Microsoft.Xna.Framework;

namespace Paris.Game.Data
{
    /// <summary>
    /// This class holds all the credit data
    /// </summary>
    public static class CreditData
    {
        /// <summary>
        /// Holds information for one Credit
        /// </summary>
        public struct CreditInfo
        {
            /// <summary>
            /// Debug name.
            /// </summary>
            public int m_iName;

            /// <summary>
            /// Boolean to know if it's a header
            /// </summary>
            public bool m_bTitle;

            /// <summary>
            /// Creditinfo ctor
            /// </summary>
            /// <param name="i_iName">Debug name to helps us know what showed.</param>
            /// <param name="i_bTitle">Determine if it's a category name or not.</param>
            public CreditInfo(int i_iName, bool i_bTitle)
            {
                m_iName = i_iName;
                m_bTitle = i_bTitle;
            }
        }

        public const float CREDITS_NAME_IDLE_DURATION = 3.0f;

        public const float CREDITS_SHOWHIDE_DURATION = 0.3f;

        public const float CREDITS_HIDDEN_DURATION = 0.3f;

        /// <summary>
        /// Position of the picture shown with the credits.
        /// </summary>
        public static readonly Vector2 CREDITS_IMAGE_POS = new Vector2(100, 32);

        public static readonly Vector2 CREDITS_CYRUS_POS = new Vector2(290, 99);

        public static readonly Vector2 CREDITS_HEADER_POS = new Vector2(192, 145);

        public static readonly Vector2 CREDITS_OFFSET = new Vector2(0, 11);

        public static readonly Color CREDITS_TITLE_COLOR = new Color(64, 218, 255);

        public static readonly Color CREDITS_NAME_COLOR = new Color(255, 255, 255);

        public static readonly Color CREDITS_TITLE_COLOR_SHOW = new Color(0, 55, 118);

        public static readonly Color CREDITS_NAME_COLOR_SHOW = new Color(115, 115, 115);

        /// <summary>
        /// Credits displayed all in a row with their debug name and if it's a title or not
        /// </summary>
        public static readonly CreditInfo[][] CREDITS_NAMES = 
        {
            new CreditInfo[]{new CreditInfo(118, true), new CreditInfo(119, false)},   // "GAME DESIGN"
            new CreditInfo[]{new CreditInfo(120, true), new CreditInfo(121, false)},   // "PRODUCER"
            new CreditInfo[]{new CreditInfo(122, true), new CreditInfo(123, false)},   // "EXECUTIVE PRODUCER"
            new CreditInfo[]{new CreditInfo(124, true), new CreditInfo(125, false)},       // "GAME DIRECTOR"
            new CreditInfo[]{new CreditInfo(126, true), new CreditInfo(127, false)},       // "GAME MECHANICS PROGRAMMER"
            new CreditInfo[]{new CreditInfo(128, true), new CreditInfo(129, false)},       // "LEVEL DESIGNERS"
            new CreditInfo[]{new CreditInfo(130, true), new CreditInfo(131, false)},       // "PROGRAMMERS"
            new CreditInfo[]{new CreditInfo(132, true), new CreditInfo(133, false)},       // "LEAD GRAPHIC ARTIST"
            new CreditInfo[]{new CreditInfo(136, true)},                                   // "VOICE OVERS FREELANCE ARTISTS"
            new CreditInfo[]{new CreditInfo(137, false), new CreditInfo(138, false)},
            new CreditInfo[]{new CreditInfo(139, false), new CreditInfo(140, false)},
            new CreditInfo[]{new CreditInfo(141, true), new CreditInfo(142, false)},       // "MUSIC AND SOUND DESIGN"
            new CreditInfo[]{new CreditInfo(143, false), new CreditInfo(144, false)},
            new CreditInfo[]{new CreditInfo(145, true)},
            new CreditInfo[]{new CreditInfo(146, false)},
        };
    }
}
