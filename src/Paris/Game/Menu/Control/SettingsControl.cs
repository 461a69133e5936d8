/*
 * The base for one entry in a settings menu. It owns an animated label whose animation index is a
 * State value, so Select and Unselect change the label's look and the Selected flag together.
 * Derived controls report edits through ChangedValue, which raises JustChangedValue and runs the
 * registered callback.
 */
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Graphics;

namespace Paris.Game.Menu.Control
{
    public class SettingsControl
    {
        public delegate void SettingChanged();

        public enum State
        {
            Hide,
            Appear,
            Unselected,
            Selected,
        }

        protected AnimatedObject2d m_label = new AnimatedObject2d();

        public virtual bool Visible { get { return m_label.Visible; } set { m_label.Visible = value; } }
        
        int m_iTextOffsetY = 0;
        int m_iFontType = 0;
        bool m_bSelected = false;

        bool m_bJustChanged = false;
        public bool JustChangedValue
        {
            get { return m_bJustChanged; }
            private set { m_bJustChanged = value; }
        }

        /// <summary>
        /// The horizontal distance derived controls add when placing their value text to the right
        /// of the label.
        /// </summary>
        protected const int SETTINGSCONTROL_SETTINGS_INFO_OFFSET_X = 135;

        public virtual int CurrentAnimation { get { return m_label.CurrentAnimation; } set { m_label.CurrentAnimation = value; } }

        public int TextOffsetY
        {
            get { return m_iTextOffsetY; }
            set { m_iTextOffsetY = value; }
        }
        
        public int FontType
        {
            get { return m_iFontType; }
            set { m_iFontType = value; }
        }

        public bool Selected
        {
            get { return m_bSelected; }
            private set { m_bSelected = value; }
        }

        SettingChanged m_valueChangedCallback;
        public SettingChanged Callback
        {
            set { m_valueChangedCallback = value; }
        }

        /// <summary>
        /// The base ignores i_Width; derived controls keep it for layout.
        /// </summary>
        public virtual void Init(string i_sLabelPath, Vector2 i_vPos, int i_Width)
        {
            m_label.AnimationSetPath = i_sLabelPath;
            m_label.SetPosition(i_vPos);
        }
        
        public virtual void Tick(GameTime i_gameTime)
        {
            // Cleared before anything else, so a change made by a derived Tick after this call
            // stays visible until the next Tick.
            JustChangedValue = false;
            m_label.Tick(i_gameTime);
        }

        public virtual void Render()
        {
            if( Visible )
            {
                Renderer renderer = Renderer.Singleton;
    
                // A control with an empty label path skips drawing the label.
                if (m_label.AnimationSetPath != "")
                {
                    m_label.Render();
                }
            }
        }

        public void Select()
        {
            m_label.CurrentAnimation = (int)SettingsControl.State.Selected;
            Selected = true;
        }      

        public void Unselect()
        {
            m_label.CurrentAnimation = (int)SettingsControl.State.Unselected;
            Selected = false;
        }

        protected virtual void ModifySetting(int i_iDiff)
        {
            
        }

        protected void ChangedValue()
        {
            JustChangedValue = true;

            // Optional; without a callback, only the JustChangedValue flag records the change.
            if (m_valueChangedCallback != null)
            {
                m_valueChangedCallback();
            }
        }
    }
}
