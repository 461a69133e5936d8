/*
 * Title screen. It plays the title animation, with a sound on one frame, above two centred text
 * lines. Once the animation finishes, a "PRESS START" prompt blinks. A Start press on a gamepad,
 * Enter or a left click makes that device player one's controller, sets mouse mode and requests
 * that player's save if it is not loaded yet. Ticks then wait until the save system is ready
 * before switching to the story screen. Before that, Cancel through the base menu input goes to
 * the main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.System.Input;
using Paris.System.Utilities;
using Paris.Engine.System;
using Paris.Game.Controller;
using Paris.Game.Data;
using Paris.Engine.Save;
using Paris.Engine;

namespace Paris.Game.Menu
{
    public class TitleScreen : MenuBase
    {
        /// <summary>
        /// Half of the blink period: the prompt shows for one second and hides for one second.
        /// </summary>
        private const float              TITLESCREEN_FADE_DURATION = 1.0f;
        private const String             TITLESCREEN_LOGO = "2d\\Animations\\title\\Title";          // The title's name
        private const int                TITLESCREEN_FRAME_TO_PLAY_SND = 13;              // Sound played during the anim

        private static readonly Vector2  TITLESCREEN_LOGO_POS = new Vector2(86, 22);      // The title's position
        private static readonly Vector2  TITLESCREEN_PRESSSTART_POS = new Vector2(192, 161);      // Pressstart's position

        private float                    m_fLocalTimer = TITLESCREEN_FADE_DURATION;
        private AnimatedObject2d         m_title = new AnimatedObject2d();
        private Boolean                  m_bBlinkedOut;
        /// <summary>
        /// Once set, the base menu input is no longer processed, and each tick only checks whether
        /// the save system is ready.
        /// </summary>
        private Boolean                  m_bRequestStart;            // for when we need to wait on the save system to be ready

        private static readonly Color    TITLESCREEN_TEXT_COLOR = new Color(224,224,224);
        private const String             TITLESCREEN_PRESSSTART_TXT = "PRESS START";
        private const String             TITLESCREEN_COPY_LINE_1 = "©2012 NORTHWIND STUDIO";
        private static readonly Vector2  TITLESCREEN_COPY_LINE1_POS = new Vector2(192, 189);
        private const String             TITLESCREEN_COPY_LINE_2 = "PRODUCED FOR MOLYJAM";
        private static readonly Vector2  TITLESCREEN_COPY_LINE2_POS = new Vector2(192, 198);
        
        public TitleScreen()
            :base(Buttons.None, "" /* no shared background */)
        {

        }

        public override void Init()
        {
            base.Init();
            ContextManager ctxMgr = ContextManager.Singleton();

            m_title.AnimationSetPath = TITLESCREEN_LOGO;
            m_title.SetPosition(TITLESCREEN_LOGO_POS);
            m_title.CurrentAnimation = 0;

            ctxMgr.QuickSetDrapePos(0);
        }

        public override void Tick(GameTime i_gameTime)
        {

            m_title.Tick(i_gameTime);
            // JustChangedFrames makes the sound play once when the frame is entered, not on every
            // tick that stays on that frame.
            if (m_title.CurrentFrameID == TITLESCREEN_FRAME_TO_PLAY_SND && m_title.JustChangedFrames)
            {
                AudioManager.Singleton.PlaySound((int)SFXHeader.SoundType.Title);
            }

            if (m_bRequestStart)
            {
                if (SaveSystemBase.Singleton.Ready)
                {
                    ContextManager ctxMgr = ContextManager.Singleton();
                    ctxMgr.SwitchToContext(typeof(StoryScreen).AssemblyQualifiedName, 1.0, Color.Black);
                }
            }
            else
            {
                // The base tick runs even while the animation is still playing, so Cancel can
                // leave before the prompt appears.
                base.Tick(i_gameTime);
                if(m_title.Finished)
                {
                    m_fLocalTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                    // For example, the timer starts at 1.0, reaches zero after one second, toggles
                    // the prompt and is reset to 1.0.
                    if(m_fLocalTimer <= 0)
                    {
                        m_fLocalTimer = TITLESCREEN_FADE_DURATION;
                        m_bBlinkedOut = !m_bBlinkedOut;
                    }
                    
                    InputManager.InputType type = SomeonePressedStart();
                    if(type != InputManager.InputType.IT_None)
                    {
                        PressedStart(type);
                    }
                }
                    
            }
        }
    
        private void PressedStart(InputManager.InputType i_inputType)
        {
            // Replaces player one with a new player info for the chosen device. The popup's main
            // controller follows that change.
            GameInfo.Singleton.Players[0] = new GameInfo.PlayerInfo(i_inputType);
            ContextManager.Singleton().Popup.MainController = GameInfo.Singleton.Players[0].m_controller;

            // Gamepads turn off the mouse, and the keyboard turns it on. Any other type hits the
            // assert.
            switch (i_inputType)
            {
                case InputManager.InputType.IT_Controller1:
                case InputManager.InputType.IT_Controller2:
                case InputManager.InputType.IT_Controller3:
                case InputManager.InputType.IT_Controller4:
                    Renderer.Singleton.HasNoMouse = true;
                    break;
                case InputManager.InputType.IT_Keyboard:
                    Renderer.Singleton.HasNoMouse = false;
                    break;
                default:
                    Assert.Throw(false, "Controller doesn't implement mouseless control.");
                    break;
            }

            // The controller cached in Init belongs to the replaced player info, so it is
            // refreshed here.
            m_controller = GameInfo.Singleton.Players[0].m_controller;

            PlayerIndex pind = GameInfo.Singleton.Players[0].m_controller.GetPlayerIndex();
            // A load is requested only when nothing is loaded yet for this player index, and the
            // readiness check in Tick waits for it.
            if(!SaveSystemBase.Singleton.LoadedSave(pind))
                SaveSystemBase.Singleton.RequestLoad(GameInfo.Singleton.Save, pind);

            
            // Clearing the blink flag keeps the prompt steadily visible while the save load
            // finishes.
            m_bBlinkedOut = false;
            m_bRequestStart = true;

        }

        protected override void Cancel()
        {
            base.Cancel();
            MainMenu.GoStraightToMainMenu = true;
            ContextManager.Singleton().Popup.MainController = GameInfo.Singleton.Players[0].m_controller;
            ContextManager.Singleton().SwitchToContext(typeof(MainMenu).AssemblyQualifiedName, 1.0, Color.Black);
        }

        private InputManager.InputType SomeonePressedStart()
        {
            // Each integer from 0 up to IT_Controller4 is passed as a pad index. The first pad
            // with Start just pressed is returned, cast back to the input type.
            for (int i = 0; i <= (int)InputManager.InputType.IT_Controller4; ++i)
            {
                if(InputManager.Singleton.IsButtonJustPressed(i, Microsoft.Xna.Framework.Input.Buttons.Start))
                {
                    return (InputManager.InputType)i;
                }
            }
            // Enter and a left click both count as keyboard input.
            if(InputManager.Singleton.IsKeyJustPressed(Keys.Enter) || InputManager.Singleton.IsMouseLeftJustClicked())
            {
                return(InputManager.InputType.IT_Keyboard);
            }
            return InputManager.InputType.IT_None;
        }
        
        public override void Uninit()
        {
            base.Uninit();
        }
        
        public override void Render()
        {
            base.Render();

            int font = (int)FontData.FontType.FontType_Debug;
            Renderer renderer = Renderer.Singleton;

            m_title.Render();
            renderer.DrawTextAligned(font, TITLESCREEN_COPY_LINE1_POS, TITLESCREEN_COPY_LINE_1, TITLESCREEN_TEXT_COLOR, Renderer.Alignement.Centered);
            renderer.DrawTextAligned(font, TITLESCREEN_COPY_LINE2_POS, TITLESCREEN_COPY_LINE_2, TITLESCREEN_TEXT_COLOR, Renderer.Alignement.Centered);
            if(!m_bBlinkedOut && m_title.Finished)
            {
                Vector2 pos = TITLESCREEN_PRESSSTART_POS;
                // Centres the text horizontally by subtracting half of its measured width.
                pos.X -= renderer.MeasureString(font, TITLESCREEN_PRESSSTART_TXT).X / 2;
                renderer.DrawText(font, pos, TITLESCREEN_PRESSSTART_TXT, TITLESCREEN_TEXT_COLOR);
            }
        }
    }
}
