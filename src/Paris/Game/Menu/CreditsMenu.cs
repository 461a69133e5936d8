/*
 * Shows the credits screen: a fixed title and a centred column of credit lines, each drawn 14
 * pixels below the previous one. Accepting returns to the title screen through a one-second fade
 * to black.
 */
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Microsoft.Xna.Framework;

namespace Paris.Game.Menu
{
    public class CreditsMenu : MenuBase
    {
        /// <summary>
        /// One credit line: its text and its draw colour.
        /// </summary>
        private struct CreditLineInfo
        {
            public string m_name;
            public Color m_color;

            public CreditLineInfo( string i_name, Color i_color )
            {
                m_name = i_name;
                m_color = i_color;
            }
        }

        #region Constantes
        /// <summary>
        /// Positions are text centres, since lines are drawn centred.
        /// </summary>
        private static readonly Vector2 CREDITS_TITLE_POS   = new Vector2( 192, 10 );
        private static readonly Vector2 CREDITS_START_POS   = new Vector2( 192, 30 );
        private static readonly Vector2 CREDITS_POS_OFFSET  = new Vector2( 0, 14 );
        private static readonly Color CREDITS_TEXT_COLOR    = new Color( 224, 224, 224 );
        private static readonly Color CREDITS_TITLE_COLOR   = new Color( 192, 192, 32 );

        /// <summary>
        /// Headings use the title colour and entries the text colour; array order is draw order.
        /// </summary>
        private static readonly CreditLineInfo[] CREDITS_NAMES = new CreditLineInfo[]
        {
            new CreditLineInfo( "-ART-", CREDITS_TITLE_COLOR ),
            new CreditLineInfo( "Alex Marsh", CREDITS_TEXT_COLOR ),
            new CreditLineInfo( "Robin Hale", CREDITS_TEXT_COLOR ),
            new CreditLineInfo( "-PROGRAMMING-", CREDITS_TITLE_COLOR ),
            new CreditLineInfo( "Casey Dunmore", CREDITS_TEXT_COLOR ),
            new CreditLineInfo( "-SOUNDS & MUSIC-", CREDITS_TITLE_COLOR ),
            new CreditLineInfo( "Taylor Brook", CREDITS_TEXT_COLOR ),
            new CreditLineInfo( "-FACE MELT SCENE-", CREDITS_TITLE_COLOR ),
            new CreditLineInfo( "Morgan Fields", CREDITS_TEXT_COLOR ),
            new CreditLineInfo( "-SCREAM-", CREDITS_TITLE_COLOR ),
            new CreditLineInfo( "Jamie \"Thunder Voice\"", CREDITS_TEXT_COLOR ),
            new CreditLineInfo( "-THANKS-", CREDITS_TITLE_COLOR ),
        };
        #endregion

        public CreditsMenu() : base( Buttons.None, "" )
        {
        }

        protected override void Accept( bool i_bMouseClick )
        {
            base.Accept( i_bMouseClick );
            // Switches by the TitleScreen type's assembly-qualified name with a one-second black
            // transition.
            ContextManager.Singleton().SwitchToContext( typeof( TitleScreen ).AssemblyQualifiedName, 1.0, Color.Black );
        }

        public override void Render()
        {
            base.Render();
            Renderer.Singleton.DrawTextAligned( (int)FontData.FontType.FontType_Game, CREDITS_TITLE_POS, "CREDITS", new Color( 176, 39, 32 ), Renderer.Alignement.Centered );

            // Example: the twelfth line lands at y = 30 + 11 × 14 = 184.
            Vector2 l_vPos = CREDITS_START_POS;
            foreach( CreditLineInfo l_line in CREDITS_NAMES )
            {
                Renderer.Singleton.DrawTextAligned( (int)FontData.FontType.FontType_Game, l_vPos, l_line.m_name, l_line.m_color, Renderer.Alignement.Centered );
                l_vPos += CREDITS_POS_OFFSET;
            }
        }
    }
}
