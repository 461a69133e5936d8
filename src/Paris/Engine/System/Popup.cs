/*
 * Modal message box offering either OK or OK/Back, drawn through a Dialog. Init loads the box and
 * button textures and must run before Show. Show stores the callback and popup type and makes the
 * box visible. Tick then reads the main controller, and Render draws the dialog plus gamepad or
 * keyboard button icons, chosen by the controller type. Accept works for both types and Cancel
 * only for OkBack; either hides the popup before calling the callback with true or false.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Paris.System.Input;

using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.DialogSystem;

namespace Paris.Engine.System
{
    public class Popup
    {
        public enum PopupType
        {
            Ok,
            OkBack
        }

        /// <summary>
        /// Receives true when the player accepts and false when they cancel.
        /// </summary>
        public delegate void PopupChoiceCallback(bool i_bAccept);

        /// <summary>
        /// Button positions are relative to the dialog position, not to the screen.
        /// </summary>
        private static readonly Vector2 POPUP_BUTTON_A_POS = new Vector2(32, 100);
        private static readonly Vector2 POPUP_BUTTON_B_POS = new Vector2(128, 100);
        private static readonly Color POPUP_TEXT_COLOR = Color.White;
        private static readonly Vector2 POPUP_TEXT_OFFSET = new Vector2(8, 8);
        private static readonly Vector2 POPUP_TEXT_SIZE = new Vector2(200, 120);
        /// <summary>
        /// Default box position, used by the Show overload that takes no position.
        /// </summary>
        private static readonly Vector2 POPUP_POS = new Vector2(92, 48);
        private static readonly Vector2 POPUP_BUTTON_TEXT_OFFSET = new Vector2(1, 12);
        private static readonly Vector2 POPUP_LINE_OFFSET = new Vector2(0, 12);

        private const string POPUP_BOX = @"Global\Popup\Box";

        private const string POPUP_BUTTON_A = @"Global\Popup\ButtonA";
        private const string POPUP_KEY_J = @"Global\Popup\KeyJ";

        private const string POPUP_BUTTON_B = @"Global\Popup\ButtonB";
        private const string POPUP_KEY_K = @"Global\Popup\KeyK";

        private Dialog m_dialog = new Dialog();
        private PopupChoiceCallback m_callback;
        private bool m_bVisible = false;
        private PopupType m_popupType;

        private BaseController m_mainController;

        private Texture2D m_buttonA;
        private Texture2D m_keyJ;
        private Texture2D m_buttonB;
        private Texture2D m_keyK;

        private int m_iFontType;

        public BaseController MainController
        {
            get { return m_mainController; }
            set { m_mainController = value; }
        }

        public Popup()
        {
        }

        public int FontType
        {
            set { m_iFontType = value; }
        }

        public bool Visible 
        {
            get
            {
                return m_bVisible;
            }
        }

        public void Init()
        {
            // The text passed here is empty because Show supplies the text each time.
            m_dialog.Init(POPUP_BOX, POPUP_POS, POPUP_TEXT_SIZE, POPUP_TEXT_OFFSET, POPUP_LINE_OFFSET,"", Vector2.Zero);
            m_dialog.TextColor = POPUP_TEXT_COLOR;
            m_dialog.CenterText = true;
            // Keeps the text on screen after the dialog finishes, so it remains readable until the
            // player answers.
            m_dialog.ClearOnDone = false;

            m_buttonA = ContextManager.Singleton().LoadContent<Texture2D>(POPUP_BUTTON_A);
            m_buttonB = ContextManager.Singleton().LoadContent<Texture2D>(POPUP_BUTTON_B);
            m_keyJ = ContextManager.Singleton().LoadContent<Texture2D>(POPUP_KEY_J);
            m_keyK = ContextManager.Singleton().LoadContent<Texture2D>(POPUP_KEY_K);
        }

        public void Show(string i_sText, PopupType i_popupType, PopupChoiceCallback i_callback)
        {
            this.Show(i_sText, i_popupType, i_callback, POPUP_POS);

        }

        public void Show(string i_sText, PopupType i_popupType, PopupChoiceCallback i_callback, Vector2 i_vPos)
        {
            m_callback = i_callback;
            m_popupType = i_popupType;
            m_bVisible = true;

            // The dialog is played with the new text and moved to the end of its block before
            // being placed at i_vPos.
            m_dialog.Play(i_sText, null);
            m_dialog.GoToEndOfBlock();

            m_dialog.Position = i_vPos;
    
        }

        public void Hide()
        {
            // Dropping the callback means a popup closed with Hide never reports a choice.
            m_callback = null;
            m_bVisible = false;
        }

        public void Tick(GameTime i_gameTime)
        {
            // While hidden, input is not read, so a closed popup cannot fire a callback.
            if (!m_bVisible) return;

            m_dialog.Tick(i_gameTime);

            // With no main controller the popup cannot be answered and stays open until Hide is
            // called.
            if (m_mainController != null)
            {
                // Accept is checked first, so a frame that reports both accept and cancel counts
                // as accept.
                if (m_mainController.Accept() || m_mainController.MouseAccept())
                {
                    Accept();
                }
                else if (m_mainController.Cancel())
                {
                    Cancel();
                }
            }
        }

        private void Accept()
        {
            switch (m_popupType)
            {
                case PopupType.OkBack:
                case PopupType.Ok:

                    // The callback is copied before Hide clears it, and is called after the popup
                    // is hidden, so the callback may call Show again without its new popup being
                    // closed.
                    PopupChoiceCallback acceptCallback = m_callback;
                    Hide();
                    if (acceptCallback != null) acceptCallback(true);
                    break;
            }
        }

        private void Cancel()
        {
            // Only OkBack reacts to cancel; an Ok popup ignores it and can only be accepted.
            switch (m_popupType)
            {
                case PopupType.OkBack:

                    PopupChoiceCallback cancelCallback = m_callback;
                    Hide();
                    if (cancelCallback != null) cancelCallback(false);
                    break;
            }
        }

        public void Render()
        {
            if (!m_bVisible) return;

            m_dialog.Render();  // dialog

            // Controller types from 0 up to IT_Controller4 count as gamepads; any other type, or
            // no controller, shows the J and K key icons instead.
            bool bIsGamePad = (m_mainController != null && m_mainController.GetControllerType() >= 0 && m_mainController.GetControllerType() <= InputManager.InputType.IT_Controller4);

            switch (m_popupType)
            {
                case PopupType.OkBack:

                    if (bIsGamePad)
                    {
                        RenderButton(POPUP_BUTTON_A_POS, m_buttonA, "OK");
                        RenderButton(POPUP_BUTTON_B_POS, m_buttonB, "BACK");
                    }
                    else
                    {
                        RenderButton(POPUP_BUTTON_A_POS, m_keyJ, "OK");
                        RenderButton(POPUP_BUTTON_B_POS, m_keyK, "BACK");
                    }
                    
                    break;

                case PopupType.Ok:

                    if (bIsGamePad)
                    {
                        RenderButton(POPUP_BUTTON_A_POS, m_buttonA, "OK");
                    }
                    else
                    {
                        RenderButton(POPUP_BUTTON_A_POS, m_keyJ, "OK");
                    }
                    break;
            }
        }

        private void RenderButton(Vector2 i_vPos, Texture2D i_texture, string i_sText)
        {
            // With the dialog at (92, 48), button A is drawn at (124, 148).
            Vector2 vPos = i_vPos + m_dialog.Position;
            Renderer oRenderer = Renderer.Singleton;

            oRenderer.DrawTexture(i_texture, Vector2.Zero, Vector2.Zero, vPos, Vector2.Zero, Color.White);

            // The label sits 1 pixel to the right of the icon's right edge and 12 pixels lower, so
            // for button A its Y is 160.
            vPos = vPos + POPUP_BUTTON_TEXT_OFFSET;
            vPos.X += i_texture.Width;

            oRenderer.DrawText(m_iFontType,vPos, i_sText);
        }
    }
}
