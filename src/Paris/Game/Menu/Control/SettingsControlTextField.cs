/*
 * A single-line text entry in the settings menu. While the field is selected, each Tick turns
 * just-pressed letter and digit keys into characters, Backspace removes the last one, and every
 * edit goes through ChangedValue. Render draws the typed text beside the label, or DefaultValue
 * when nothing is typed and the field is unselected. While more characters fit, it also draws a
 * cursor at the end of the text. Value likewise falls back to DefaultValue when the text is empty.
 */
using System;
using System.Collections.Generic;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics;
using Microsoft.Xna.Framework;
using Paris.System.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Paris.Game.Menu.Control
{
    public class SettingsControlTextField : SettingsControl
    {
        public int MaxLength
        {
            private get
            {
                return m_iMaxLength;
            }
            set
            {
                m_iMaxLength = value;
            }
        }

        /// <summary>
        /// Returns an empty string only when DefaultValue is empty too.
        /// </summary>
        public string Value
        {
            get
            {
                if (m_sValue.Length == 0)
                {
                    return m_sDefaultValue;
                }
                else
                {
                    return m_sValue;
                }
            }
            set
            {
                m_sValue = value;
            }
        }

        public string DefaultValue
        {
            get { return m_sDefaultValue; }
            set { m_sDefaultValue = value; }
        }

        private const string TEXTFIELD_CURSOR = "2d\\Animations\\Menus\\Settings\\TextCursor\\Textcursor";

        string m_sValue = "";
        /// <summary>
        /// Zero means no limit, both in AddText and in Render's cursor check.
        /// </summary>
        int m_iMaxLength = 0;
        int m_iWidth;
        string m_sDefaultValue = "";

        AnimatedObject2d m_cursor = new AnimatedObject2d();
        
        public override void Init(string i_sLabelPath, Vector2 i_vPos, int i_Width)
        {
            base.Init(i_sLabelPath, i_vPos, i_Width);

            m_iWidth = i_Width;
            
            m_cursor.AnimationSetPath = TEXTFIELD_CURSOR;
        }

        /// <summary>
        /// Scanned in this order on each Tick, so keys pressed in the same frame are appended in
        /// array order, not press order.
        /// </summary>
        readonly static Keys[] TEXTFIELD_ALPHANUMERIC_KEYS = { 
                                                             Keys.A, Keys.B, Keys.C, Keys.D, Keys.E, Keys.F, Keys.G, Keys.H, Keys.I, Keys.J, Keys.K, Keys.L, Keys.M, Keys.N, Keys.O, Keys.P, Keys.Q, Keys.R, Keys.S, Keys.T, Keys.U, Keys.V, Keys.W, Keys.X, Keys.Y, Keys.Z,
                                                             Keys.NumPad0, Keys.NumPad1, Keys.NumPad2, Keys.NumPad3, Keys.NumPad4, Keys.NumPad5, Keys.NumPad6, Keys.NumPad7, Keys.NumPad8, Keys.NumPad9,
                                                             Keys.D0, Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9
                                                         };

        public override void Tick(GameTime i_gameTime)
        {
            base.Tick(i_gameTime);

            if (Selected)
            {
                foreach (Keys k in TEXTFIELD_ALPHANUMERIC_KEYS)
                {
                    if (InputManager.Singleton.IsKeyJustPressed(k))
                    {
                        // The key's name gives the character: NumPad7 is seven letters starting
                        // with NumPad and yields 7. The letter key D has the one-letter name D, so
                        // the two-letter digit test below does not catch it.
                        if (k.ToString().Length == 7 && k.ToString().Substring(0, 6) == "NumPad")
                        {
                            AddText(k.ToString().Substring(6, 1));
                        }
                        else if (k.ToString().Length == 2 && k.ToString().Substring(0, 1) == "D")
                        {
                            // Top-row digits are dropped while Shift is held, so D3 with Shift
                            // adds nothing; numpad digits ignore Shift.
                            if (!InputManager.Singleton.IsKeyPressed(Keys.LeftShift) && !InputManager.Singleton.IsKeyPressed(Keys.RightShift))
                            {
                                AddText(k.ToString().Substring(1, 1));
                            }
                        }
                        else
                        {
                            // Letter key names are single letters, so Shift keeps them uppercase
                            // and no Shift lowercases them: Q gives q.
                            if (InputManager.Singleton.IsKeyPressed(Keys.LeftShift) || InputManager.Singleton.IsKeyPressed(Keys.RightShift))
                            {
                                AddText(k.ToString().ToUpper());
                            }
                            else
                            {
                                AddText(k.ToString().ToLower());
                            }
                        }
                    }
                }

                if (InputManager.Singleton.IsKeyJustPressed(Keys.Back))
                {
                    if (m_sValue.Length > 0)
                    {
                        m_sValue = m_sValue.Remove(m_sValue.Length - 1);
                    }

                    // Reported even when the value was already empty.
                    ChangedValue();
                }
                
                m_cursor.Tick(i_gameTime);
            }
        }

        private void AddText(string i_text)
        {
            // The whole addition is rejected rather than truncated: with MaxLength 8 and 8
            // characters typed, a new key is ignored and no change is reported.
            if (m_iMaxLength == 0 || m_sValue.Length + i_text.Length <= m_iMaxLength)
            {
                m_sValue += i_text;
                ChangedValue();
            }
        }

        public override void Render()
        {
            base.Render();

            // Nothing beyond the label is drawn while the field is hidden or playing its appear
            // animation.
            if (CurrentAnimation != (int)SettingsControl.State.Hide && CurrentAnimation != (int)SettingsControl.State.Appear)
            {
                Renderer renderer = Renderer.Singleton;

                Vector2 textPos = m_label.Position2D; 
                if (m_label.AnimationSetPath != "")
                {
                    // The value text sits at a fixed offset from the label minus half the width: a
                    // width of 100 gives an extra 85.
                    textPos.X += (SETTINGSCONTROL_SETTINGS_INFO_OFFSET_X - m_iWidth/2);
                }
                textPos.Y += TextOffsetY;

                if (Selected || m_sValue.Length > 0)
                {
                    renderer.DrawText(FontType, textPos, m_sValue, Color.Black);
                }
                else
                {
                    renderer.DrawText(FontType, textPos, m_sDefaultValue, Color.Black);
                }

                // The cursor is shown only while another character fits, placed after the typed
                // text as measured in the same font.
                if (Selected && (MaxLength == 0 || m_sValue.Length < MaxLength))
                {
                    textPos.X += renderer.MeasureString(FontType, m_sValue).X;
                    m_cursor.SetPosition(textPos);
                    m_cursor.Render();
                }
            }            
        }
    }
}
