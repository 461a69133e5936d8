/*
 * Shows the intro story in a dialog box on a black background. Three seconds after the dialog
 * finishes, it switches to the World002 scene. Any input skips straight to that scene.
 */
using Paris.Game.Controller;
using Paris.Engine;
using Paris.Engine.Graphics.Playfield;
using Paris.Game.Actor;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.Messaging;
using Paris.Engine.DialogSystem;
using Paris.System.Input;
using Paris.System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Game.Menu
{    
    public class StoryScreen : MenuBase
    {
        #region Constantes
        private const string STORY_LINE = "You play as a small boy with a remote control helicoptor that is alive and your friend, then you discover a nuclear missle inside it";
        private static readonly Vector2 STORY_BOX_POS       = new Vector2( 40, 80 );
        private static readonly Vector2 STORY_BOX_SIZE      = new Vector2( 306, 48 );
        private static readonly Vector2 STORY_LINE_OFFSET   = new Vector2( 0, 16 );
        private const float STORY_DELAY_TRANSITION          = 3f;
        #endregion

        /// <summary>
        /// Countdown that only runs after the dialog stops playing; once it reaches zero it no
        /// longer runs, so the timed switch fires once.
        /// </summary>
        private float m_fTimer;

        private Dialog m_dialog = new Dialog();

        #region Constructor and Initialisation
        public StoryScreen() : base( Buttons.None, "" )
        {
            
        }
        public override void Init()
        {
            base.Init();
            Renderer.Singleton.ClearColor = Color.Black;
            m_dialog.Init( "", STORY_BOX_POS, STORY_BOX_SIZE, Vector2.Zero, STORY_LINE_OFFSET, "", Vector2.Zero );
            // Keeps the finished text on screen during the wait.
            m_dialog.ClearOnDone = false;
            m_dialog.Play( STORY_LINE, 5.0f );
            m_fTimer = STORY_DELAY_TRANSITION;
        }
        #endregion

        public override void Tick( GameTime i_gameTime )
        {
            base.Tick( i_gameTime );
            m_dialog.Tick( i_gameTime );
            // Waits for the dialog to finish, then counts down 3 s.
            if( !m_dialog.IsPlaying && m_fTimer > 0f )
            {
                m_fTimer -= ( float )i_gameTime.ElapsedGameTime.TotalSeconds;
                if( m_fTimer <= 0f )
                {
                    ContextManager.Singleton().SwitchToContext( "2d\\Level\\Scene2d\\World002", 1.0, Color.Black );
                }
            }
            // Any input switches immediately, without waiting for the dialog or the countdown.
            if( InputManager.Singleton.SomeonePressedSomething() )
                ContextManager.Singleton().SwitchToContext( "2d\\Level\\Scene2d\\World002", 1.0, Color.Black );
        }

        public override void Render()
        {
            base.Render();
            m_dialog.Render();
        }
    }
}
