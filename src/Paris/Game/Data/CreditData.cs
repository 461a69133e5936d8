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
            /// LocID of the text shown.
            /// </summary>
            public int m_iName;

            /// <summary>
            /// Boolean to know if it's a header
            /// </summary>
            public bool m_bTitle;

            /// <summary>
            /// Creditinfo ctor
            /// </summary>
            /// <param name="i_iName">LocID of the text shown.</param>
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
        /// Credits displayed all in a row with the LocID of their text and if it's a title or not
        /// </summary>
        public static readonly CreditInfo[][] CREDITS_NAMES = 
        {
            new CreditInfo[]{new CreditInfo((int)LocID.creGameDesignGraphics, true), new CreditInfo((int)LocID.creJonathanSelrezo, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creProgramming, true), new CreditInfo((int)LocID.creQuabeLia, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creCharacterAnimation, true), new CreditInfo((int)LocID.creElviRel, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creAnimationSounds, true), new CreditInfo((int)LocID.creDrateTo, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creMusic, true), new CreditInfo((int)LocID.creMivoRia, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creBoxArt, true), new CreditInfo((int)LocID.creTorbeVan, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.crePromoArt, true), new CreditInfo((int)LocID.creZalroTec, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.crePhysicsEngine, true), new CreditInfo((int)LocID.creFarseer, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creTesters, true)},
            new CreditInfo[]{new CreditInfo((int)LocID.creSelmeMex, false), new CreditInfo((int)LocID.creElreVel, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creGuillaumeSelrezo, false), new CreditInfo((int)LocID.creMichaelSelrezo, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creSpecialThanks, true), new CreditInfo((int)LocID.creWelleLia, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.crePriraTec, false), new CreditInfo((int)LocID.creSylaRex, false)},
            new CreditInfo[]{new CreditInfo((int)LocID.creThankYou, true)},
            new CreditInfo[]{new CreditInfo((int)LocID.creTheEnd, false)},
        };
    }
}
