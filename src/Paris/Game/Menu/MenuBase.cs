/*
 * Base for menu contexts. The constructor loads the background and button-prompt textures. Init
 * binds player one's controller and starts the state machine. Each Tick advances the state machine
 * and routes just-pressed input to virtual hooks that subclasses override. Render draws the
 * background and a prompt with localised text for each active button, using gamepad or keyboard
 * art depending on the controller type. Init has to run before Tick or Render, because both use
 * the controller that Init sets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Save;
using Paris.Game.Controller;
using Paris.Game.Data;
using Paris.System.FSM;
using Paris.System.Input;
using Paris.System.Utilities;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Menu
{
    public class MenuBase : Context
    {
        /// <summary>
        /// Which buttons are active, mapped as flags
        /// </summary>
        [Flags]
        public enum Buttons
        {
            None = 0,
            A = (1 << 0),
            B = (1 << 1),
        }



        protected PlayerController m_controller;
        protected FSM m_fsm = new FSM();

        private const String MENUBASE_BUTTON_A = "Menu\\ButtonA";            // A button
        private const String MENUBASE_BUTTON_B = "Menu\\ButtonB";            // B button
        private const String MENUBASE_KEY_J    = "Menu\\KeyJ";               // J Key
        private const String MENUBASE_KEY_K    = "Menu\\KeyK";               // K Key
        private static Vector2 MENUBASE_BUTTON_A_POS = new Vector2(244, 185);         // A button's position
        private static Vector2 MENUBASE_BUTTON_B_POS = new Vector2(316, 185);         // B button's position
        /// <summary>
        /// Render adds the width of the icon to X. For example, a joypad A icon 20 pixels wide puts
        /// the confirm text at (244+1+20, 185+12) = (265, 197).
        /// </summary>
        private static readonly Vector2 MENUBASE_TEXT_OFFSET = new Vector2(1, 12);          // Text drawing offset relative to the button drawing, one time for all

        private Buttons m_bActiveButtons;
        private Texture2D m_backgroundTxt;
        private Texture2D m_buttonATxt;
        private Texture2D m_buttonBTxt;
        private Texture2D m_keyJTxt;
        private Texture2D m_keyKTxt;

        protected Buttons ActiveButtons { get { return m_bActiveButtons; } set { m_bActiveButtons = value; } }

        public MenuBase(Buttons i_activeButtons, String i_sBackground)
        {
            ContextManager contextManager = ContextManager.Singleton();
            m_bActiveButtons = i_activeButtons;
            // An empty path skips the background, as in TitleScreen.
            if(i_sBackground != "")
            {
                m_backgroundTxt = contextManager.LoadContent<Texture2D>(i_sBackground);
            }

            // The prompt textures are loaded only when the big file is not used, or after the
            // loading screen has finished. Otherwise the four fields stay null.
            if (!Constants.USEBIGFILE || LoadingScreen.Loaded)
            {
                m_buttonATxt = contextManager.LoadContent<Texture2D>(MENUBASE_BUTTON_A);
                m_keyJTxt = contextManager.LoadContent<Texture2D>(MENUBASE_KEY_J);

                m_buttonBTxt = contextManager.LoadContent<Texture2D>(MENUBASE_BUTTON_B);
                m_keyKTxt = contextManager.LoadContent<Texture2D>(MENUBASE_KEY_K);
            }



        }


        public override void Init()
        {
            base.Init();
            // Player one's controller at Init time. A subclass can reassign it later.
            m_controller = GameInfo.Singleton.Players[0].m_controller;
            m_fsm.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
            m_fsm.Uninit();
        }

        public override void Tick(GameTime i_gameTime)
        {
            base.Tick(i_gameTime);
            m_fsm.Tick(i_gameTime); 

            // Up and down form their own chain, so one of them can fire in the same tick as a hook
            // from the chain below.
            if(m_controller.JustPressedUp())
            {
                PressedUp();
            }
            else if(m_controller.JustPressedDown())
            {
                PressedDown();
            }

            // Only the first match in this chain fires per tick. A left press in the same tick as
            // an accept suppresses the accept, and a mouse accept takes priority over a controller
            // accept.
            if(m_controller.JustPressedLeft())
            {
                PressedLeft();
            }
            else if(m_controller.JustPressedRight())
            {
                PressedRight();
            }
            else if(m_controller.MouseAccept())
            {
                Accept(true);
            }
            else if(m_controller.Accept())
            {
                Accept(false);
            }
            else if(m_controller.Cancel())
            {
                Cancel();
            }

        }

        public override void Render()
        {
            base.Render();

            Renderer renderer = Renderer.Singleton;
            if(m_backgroundTxt != null)
            {
                renderer.DrawTexture(m_backgroundTxt, Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero, Color.White);
            }

            InputManager.InputType controllerType = m_controller.GetControllerType();
            // Gamepad types get the A/B button art. Other types get the J/K key art.
            bool b_isJoypad = controllerType >= InputManager.InputType.IT_Controller1 && controllerType <= InputManager.InputType.IT_Controller4;

            if((m_bActiveButtons & Buttons.A) == Buttons.A)
            {
                Vector2 textPos = MENUBASE_TEXT_OFFSET;
                if (b_isJoypad)
                {
                    renderer.DrawTexture(m_buttonATxt, Vector2.Zero, Vector2.Zero, MENUBASE_BUTTON_A_POS, Vector2.Zero, Color.White);
                    textPos.X += m_buttonATxt.Width;
                }
                else
                {
                    renderer.DrawTexture(m_keyJTxt, Vector2.Zero, Vector2.Zero, MENUBASE_BUTTON_A_POS, Vector2.Zero, Color.White);
                    textPos.X += m_keyJTxt.Width;                    
                }
                renderer.DrawText((int)FontData.FontType.FontType_Game, MENUBASE_BUTTON_A_POS + textPos, LocManager.Singleton.GetString((int)LocID.mnuConfirm));
            }

            if((m_bActiveButtons & Buttons.B) == Buttons.B)
            {
                Vector2 textPos = MENUBASE_TEXT_OFFSET;
                if (b_isJoypad)
                {
                    renderer.DrawTexture(m_buttonBTxt, Vector2.Zero, Vector2.Zero, MENUBASE_BUTTON_B_POS, Vector2.Zero, Color.White);
                    textPos.X += m_buttonBTxt.Width;
                }
                else
                {
                    renderer.DrawTexture(m_keyKTxt, Vector2.Zero, Vector2.Zero, MENUBASE_BUTTON_B_POS, Vector2.Zero, Color.White);
                    textPos.X += m_keyKTxt.Width;
                }
                renderer.DrawText((int)FontData.FontType.FontType_Game, MENUBASE_BUTTON_B_POS + textPos, LocManager.Singleton.GetString((int)LocID.mnuBack));
            }
        }

        /// <summary>
        /// The hooks do nothing by default. Subclasses override only the ones they need.
        /// </summary>
        protected virtual void PressedUp(){}
        protected virtual void PressedDown(){}
        protected virtual void PressedLeft(){}
        protected virtual void PressedRight(){}
        protected virtual void Accept(bool i_bMouseClick) { }
        protected virtual void Cancel() { }

    }
}
