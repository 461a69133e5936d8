/*
 * A settings row that holds an integer value with left and right arrow animations. The value is
 * shown either as a formatted number or as an entry of Choices. Tick advances the arrows and
 * handles mouse clicks on them. While the control is selected, Tick also handles player 0's left
 * and right input, repeating every 0.2 s while held. ModifySetting wraps or clamps the new value
 * into the Choices index range or into [min, max), plays the matching arrow press animation,
 * rebuilds the shown text and calls ChangedValue. Render draws both arrows and the value text
 * centred under the label.
 */
using System;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.System.Input;
using Paris.Game.Controller;

namespace Paris.Game.Menu.Control
{
    public class SettingsControlValue : SettingsControl
    {
        private const string SETTINGSCONTROL_SETTINGS_ARROWLEFT = "2d\\Animations\\Menus\\Settings\\ArrowLeft\\Arrowleft";
        private const string SETTINGSCONTROL_SETTINGS_ARROWRIGHT = "2d\\Animations\\Menus\\Settings\\ArrowRight\\Arrowright";
       
        /// <summary>
        /// The same 0.2 s is used both as the first delay after a press and as the gap between
        /// later repeats.
        /// </summary>
        private const float OPTIONS_DELAY_HOLD_MOVE = 0.2f;

        #region Properties
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                m_leftArrow.Visible = value;
                m_rightArrow.Visible = value;
                base.Visible = value;
            }
        }

        public int Value
        {
            get
            {
                return m_iValue;
            }
            // The shown string is rebuilt only here, so Choices or Formating must be set before
            // Value. Changing them later has no effect on the text until Value is assigned again.
            set
            {
                m_iValue = value;
                if (m_sChoices == null)
                    m_sValue = string.Format(m_sFormatting, m_iValue);
                else
                    m_sValue = m_sChoices[m_iValue];
            }
        }

        public bool AllowLoopThru
        {
            get
            {
                return m_bAllowLoopThru;
            }
            set
            {
                m_bAllowLoopThru = value;
            }
        }

        public bool CanHoldToChange
        {
            get
            {
                return m_bCanHoldToChange;
            }
            set
            {
                m_bCanHoldToChange = value;
            }
        }

        public string Formating
        {
            get
            {
                return m_sFormatting;
            }
            set
            {
                m_sFormatting = value;
            }
        }

        public string[] Choices
        {
            get
            {
                return m_sChoices;
            }
            set
            {
                m_sChoices = value;
            }
        }

        /// <summary>
        /// The getter reads the left arrow, while the setter pushes the state animation to the base
        /// control and to both arrows so they stay in step.
        /// </summary>
        public override int CurrentAnimation
        {
            get
            {
                return m_leftArrow.CurrentAnimation;
            }
            set
            {
                base.CurrentAnimation = value;
                m_leftArrow.CurrentAnimation = value;
                m_rightArrow.CurrentAnimation = value;
            }
        }
        #endregion

        #region Methods
        public override void Init(string i_sLabelPath, Vector2 i_vPos, int i_Width)
        {
            base.Init(i_sLabelPath, i_vPos, i_Width);

            // The arrows sit on either side of i_vPos.X and move right by the label offset when a
            // label path is given. With x = 100, width 40 and no label, the left arrow goes at 80
            // and the right at 121. Integer division makes a width of 41 give the same result.
            Vector2 vPos = i_vPos;
            if (i_sLabelPath != "")
                vPos.X = vPos.X + SETTINGSCONTROL_SETTINGS_INFO_OFFSET_X;
            
            vPos.X = vPos.X - (i_Width / 2);
            m_leftArrow.AnimationSetPath = SETTINGSCONTROL_SETTINGS_ARROWLEFT;
            m_leftArrow.SetPosition(vPos);

            vPos = i_vPos;
            if (i_sLabelPath != "")
                vPos.X = vPos.X + SETTINGSCONTROL_SETTINGS_INFO_OFFSET_X;
            vPos.X = vPos.X + ((i_Width / 2) + 1); 
            m_rightArrow.AnimationSetPath = SETTINGSCONTROL_SETTINGS_ARROWRIGHT;
            m_rightArrow.SetPosition(vPos);
        }

        public override void Tick(GameTime i_gameTime)
        {
            base.Tick(i_gameTime);

            m_leftArrow.Tick(i_gameTime);
            // Animation 3 is the press animation set by PressLeft and PressRight; once it
            // finishes, the arrow falls back to animation 2.
            if (m_leftArrow.Finished && m_leftArrow.CurrentAnimation == 3)
                m_leftArrow.CurrentAnimation = 2;
            m_rightArrow.Tick(i_gameTime);
            if (m_rightArrow.Finished && m_rightArrow.CurrentAnimation == 3)
                m_rightArrow.CurrentAnimation = 2;            

            // Mouse clicks count only while the cursor is shown, and the else-if allows at most
            // one change per tick from the mouse.
            if (Renderer.Singleton.IsMouseVisible)
            {
                Vector2 vMousePos = InputManager.Singleton.GetMousePosition();
                if (ClickedLeft(vMousePos))
                    ModifySetting(-1);
                else if (ClickedRight(vMousePos))
                    ModifySetting(1);
            }

            if (Selected)
            {
                PlayerController controller = GameInfo.Singleton.Players[0].m_controller;
                Vector2 vDirection = controller.GetDirection(false);

                // The left hold timer is checked before the press test, but the right one after
                // it. So a right press starts its countdown on the same tick, while a left press
                // starts its countdown on the next tick.
                if (m_fPressingLeftTimer > 0)
                {
                    if (CanHoldToChange)
                    {
                        // Releasing left sets the timer to zero and stops repeats until the next
                        // fresh press. When CanHoldToChange is false the timer never counts down,
                        // so there are no repeats.
                        if (vDirection.X < 0f)
                        {
                            m_fPressingLeftTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                            if (m_fPressingLeftTimer <= 0f)
                            {
                                // Holding left for 0.5 s gives the press change and then repeats
                                // at about 0.2 s and 0.4 s, three changes in all.
                                m_fPressingLeftTimer = OPTIONS_DELAY_HOLD_MOVE;
                                ModifySetting(-1);
                            }
                        }
                        else
                        {
                            m_fPressingLeftTimer = 0f;
                        }
                    }
                }

                if (controller.JustPressedRight())
                {
                    m_fPressingRightTimer = OPTIONS_DELAY_HOLD_MOVE;
                    ModifySetting(1);
                }
                else if (controller.JustPressedLeft())
                {
                    m_fPressingLeftTimer = OPTIONS_DELAY_HOLD_MOVE;
                    ModifySetting(-1);
                }
                if (m_fPressingRightTimer > 0)
                {
                    if (CanHoldToChange)
                    {
                        if (vDirection.X > 0f)
                        {
                            m_fPressingRightTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                            if (m_fPressingRightTimer <= 0f)
                            {
                                m_fPressingRightTimer = OPTIONS_DELAY_HOLD_MOVE;
                                ModifySetting(1);
                            }
                        }
                        else
                        {
                            // Releasing right ends its repeats the same way as releasing left.
                            m_fPressingRightTimer = 0f;
                        }
                    }
                }          
            }
        }

        public override void Render()
        {
            base.Render();

            if (Visible)
            {
                Renderer renderer = Renderer.Singleton;

                m_leftArrow.Render();
                m_rightArrow.Render();

                // The text is anchored on the label's position and moved by the label offset when
                // the label has an animation, then centred horizontally and shifted down by
                // TextOffsetY.
                Vector2 vDrawPos = m_label.Position2D;
                if(m_label.AnimationSetPath != "")
                {
                    vDrawPos.X = vDrawPos.X + SETTINGSCONTROL_SETTINGS_INFO_OFFSET_X;                    
                }
                // No value text is drawn while the control is in its Hide or Appear state.
                if (CurrentAnimation != (int)SettingsControl.State.Hide && CurrentAnimation != (int)SettingsControl.State.Appear)
                {
                    Vector2 vTextSize = renderer.MeasureString(FontType, m_sValue);
                    vDrawPos.X = vDrawPos.X - (vTextSize.X / 2f);
                    vDrawPos.Y = vDrawPos.Y + TextOffsetY;
                    renderer.DrawText(FontType, vDrawPos, m_sValue, Color.Black);
                }
            }            
        }

        /// <summary>
        /// The upper bound is exclusive, so SetRange(0, 10) allows 0 to 9. Equal bounds, such as
        /// the default 0 and 0, turn off all wrapping and clamping in numeric mode.
        /// </summary>
        public void SetRange(int i_iMin, int i_iMax)
        {
            m_iMin = i_iMin;
            m_iMax = i_iMax;
        }

        protected override void ModifySetting(int i_iDiff)
        {
            base.ModifySetting(i_iDiff);

            int iNewValue = Value + i_iDiff;
            // With three choices, adding one at index 2 gives 3, which wraps to 0 or stays at 2
            // when clamped. Subtracting one at index 0 wraps to 2 or stays at 0.
            if(m_sChoices != null)
            {
                if(iNewValue < 0)
                {
                    if(AllowLoopThru)
                    {
                        iNewValue = m_sChoices.Length - 1;
                    }
                    else
                    {
                        iNewValue = 0;
                    }
                }
                else if(iNewValue >= m_sChoices.Length)
                {
                    if (AllowLoopThru)
                    {
                        iNewValue = iNewValue - m_sChoices.Length;
                    }
                    else
                    {
                        iNewValue = m_sChoices.Length - 1;
                    }                    
                }
            }
            else
            {
                // With a range of 0 to 10, adding one at 9 wraps to 0 or stays at 9, and
                // subtracting one at 0 wraps to 9 or stays at 0.
                if (m_iMin != m_iMax)
                {
                    if (iNewValue < m_iMin)
                    {
                        if (AllowLoopThru)
                        {
                            iNewValue = m_iMax - 1;
                        }
                        else
                        {
                            iNewValue = m_iMin;
                        }
                    }
                    else if (iNewValue >= m_iMax)
                    {
                        if (AllowLoopThru)
                        {
                            iNewValue = m_iMin;
                        }
                        else
                        {
                            iNewValue = m_iMax - 1;
                        }
                    }
                }
            }
            // When clamping leaves the value as it was, no arrow animates and ChangedValue is not
            // called. The arrow is picked by comparing the old and new values, so a wrap from 9 to
            // 0 plays the left arrow even though the input was a right move.
            if (iNewValue != Value)
            {
                if (iNewValue > Value)
                    PressRight();
                else
                    PressLeft();
                Value = iNewValue;

                ChangedValue();
            }
        }

        protected void PressLeft()
        {
            m_leftArrow.CurrentAnimation = 3;
        }

        protected void PressRight()
        {
            m_rightArrow.CurrentAnimation = 3;
        }

        /// <summary>
        /// A click is a left-button release this tick inside the arrow's current frame rectangle,
        /// with the mouse position truncated to whole pixels.
        /// </summary>
        private bool ClickedLeft(Vector2 i_vMousePos)
        {
            Rectangle r = m_leftArrow.GetCurrentFrameRect();
            return InputManager.Singleton.IsMouseLeftJustReleased() && r.Contains((int)i_vMousePos.X, (int)i_vMousePos.Y);
        }

        private bool ClickedRight(Vector2 i_vMousePos)
        {
            Rectangle r = m_rightArrow.GetCurrentFrameRect();
            return InputManager.Singleton.IsMouseLeftJustReleased() && r.Contains((int)i_vMousePos.X, (int)i_vMousePos.Y);
        }
        #endregion


        int m_iValue;
        string[] m_sChoices;
        int m_iMin;
        int m_iMax;
        float m_fPressingLeftTimer;
        float m_fPressingRightTimer;
        AnimatedObject2d m_leftArrow = new AnimatedObject2d();
        AnimatedObject2d m_rightArrow = new AnimatedObject2d();
        /// <summary>
        /// The default format shows the plain number.
        /// </summary>
        string m_sFormatting = "{0}";
        string m_sValue = "";
        bool m_bCanHoldToChange = true;
        bool m_bAllowLoopThru = true;
    }
}
