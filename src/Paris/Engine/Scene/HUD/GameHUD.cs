/*
 * A base heads-up display with a three-item pause menu (Resume, Restart, Quit), which subclasses
 * extend through Load, Reset and the Render hooks. While paused, Tick lets the controller that
 * owns the pause move the highlight up and down with wraparound. RenderPause dims the screen and
 * draws the menu, and ReturnFromPause tells the caller when pausing should end. Setting Paused or
 * PauseOwner resets the highlight to the first item.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Audio;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;

namespace Paris.Engine.Scene.HUD
{
    public class GameHUD : ParisObject
    {
        public GameHUD()
        {
        }

        public virtual bool Paused
        {
            get
            {
                return m_bPaused;
            }
            set
            {
                // Any assignment, even to the same value, moves the highlight back to Resume.
                m_bPaused = value;
                m_iSelectedItem = 0;
            }
        }

        public BaseController PauseOwner
        {
            get { return m_owner; }
            set { m_iSelectedItem = 0; m_owner = value; }
        }

        public virtual bool OnRightSide
        {
            get { return true; }
        }

        public virtual int Width
        {
            get { return 0; }
        }

        public bool Initialized
        {
            get { return m_bInitialized; }
        }

        /// <summary>
        /// Marks the HUD initialized and starts unpaused.
        /// </summary>
        public override void Init()
        {
            base.Init();
            m_bInitialized = true;
            m_iSelectedItem = 0;
            Paused = false;
        }

        public override void Uninit()
        {
            base.Uninit();
            m_bInitialized = false;
        }

        public virtual void Load()
        {
        }

        public virtual void Reset()
        {
        }

        /// <summary>
        /// Up from item 0 wraps to MI_Count - 1, which is Quit; down from Quit wraps back to
        /// Resume. Nothing moves without an owner.
        /// </summary>
        public virtual void Tick(GameTime i_gameTime)
        {
            if (m_bPaused && m_owner != null)
            {
                if (m_owner.JustPressedUp())
                {
                    if (--m_iSelectedItem < 0)
                    {
                        m_iSelectedItem = (int)MenuItems.MI_Count - 1;
                    }
                }
                else if (m_owner.JustPressedDown())
                {
                    if (++m_iSelectedItem >= (int)MenuItems.MI_Count)
                    {
                        m_iSelectedItem = 0;
                    }
                }
            }
        }

        public virtual void Render()
        {
        }

        public virtual void RenderOverDrapes()
        {
        }

        /// <summary>
        /// i_fDimScreen scales the alpha of a full-screen black overlay. For example, 0.5 gives
        /// 127, since 127.5 is truncated. A gray 60 by 12 box sits behind "PAUSED", each item is
        /// drawn 12 lower than the last, and the highlighted item is drawn in red.
        /// </summary>
        protected virtual void RenderPause(int i_fontType, Vector2 i_vPos, float i_fDimScreen)
        {
            Renderer renderer = Renderer.Singleton;

            Vector2 vPos = i_vPos;
            Color color = Color.Black;
            color.A = (byte)(255f * i_fDimScreen);
            renderer.DrawBox(new Rectangle(0, 0, (int)renderer.ScreenSize.X, (int)renderer.ScreenSize.Y), color);
            renderer.DrawBox(new Rectangle((int)vPos.X, (int)vPos.Y, 60, 12), Color.Gray);
            renderer.DrawText(i_fontType, vPos, "PAUSED", Color.Aqua);
            vPos.Y += 12f;
            for (int ii = 0; ii < (int)MenuItems.MI_Count; ++ii)
            {
                color = Color.White;
                if (ii == m_iSelectedItem)
                {
                    color = Color.Red;
                }
                renderer.DrawText(i_fontType, vPos, m_menuStrings[ii], color);
                vPos.Y += 12f;
            }
        }

        /// <summary>
        /// True when the owner pressed cancel or the HUD is no longer paused.
        /// </summary>
        public virtual bool ReturnFromPause()
        {
            if (m_owner != null && m_owner.Cancel())
            {
                return true;
            }
            return !Paused;
        }

        private const string m_snd_menu_browse = "sfx_menu_browse";
        private const string m_snd_menu_close = "sfx_menu_pause_close";

        protected bool m_bPaused;
        protected BaseController m_owner;
        protected int m_iSelectedItem;

        private bool m_bInitialized;

        /// <summary>
        /// MI_Count serves as the item count, so it must stay equal to the length of m_menuStrings.
        /// </summary>
        protected enum MenuItems
        {
            MI_Resume,
            MI_Restart,
            MI_Quit,
            MI_Count,
        }

        private string[] m_menuStrings = { "Resume", "Restart", "Quit" };
    }
}
