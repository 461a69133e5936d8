/*
 * Turns one input device's state into the game's movement vector and action queries, for the
 * device type set at construction or by SetController. Every query reads the shared InputManager
 * singleton and branches on the stored type. Keyboard maps actions to keys (J, K, N, Enter,
 * Escape) and mouse buttons. The four 360 pad types use their own number as the pad index and map
 * actions to face buttons. The mouse type differs only in MouseAccept and in the mouse-delta
 * fallback of GetDirection. Held checks (TurboPressed) are kept apart from edge checks (the
 * JustPressed and Pressed methods), so the edge checks give one true per press.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Paris.Engine;
using Paris.Engine.Scene;
using Paris.System.Input;
using Paris.Engine.Messaging;
#endregion

namespace Paris.Game.Controller
{
    public class PlayerController : MainController
    {
        public PlayerController (InputManager.InputType i_iControllerType)
        {
            SetController (i_iControllerType);
        }

        public const int PLAYERCONTROLLER_SPEED_LEVELS= 3;
        private static readonly float[]     PLAYERCONTROLLER_SPEED  = new float[]{ 60.0f, 80.0f, 100.0f };

        /// <summary>
        /// The device every query reads. It is set only through SetController, so a device switch
        /// takes effect on the next query with no other state to reset.
        /// </summary>
        InputManager.InputType  m_iControllerType;

        public override InputManager.InputType GetControllerType()
        {
            return (m_iControllerType);
        }

        /// <summary>
        /// Only the four pad types can report a disconnect. Keyboard, mouse and any other type
        /// always return false.
        /// </summary>
        public override bool Disconnected()
        {
            switch (m_iControllerType)
            {
                case InputManager.InputType.IT_Controller1:
                case InputManager.InputType.IT_Controller2:
                case InputManager.InputType.IT_Controller3:
                case InputManager.InputType.IT_Controller4:
                        return (InputManager.Singleton.IsDisconnected ((int)m_iControllerType));
            }
            return (false);
        }

        /// <summary>
        /// For pad types, the stored type is cast straight to PlayerIndex, keeping its numeric
        /// value. Every other type gets PlayerIndex.One.
        /// </summary>
        public PlayerIndex GetPlayerIndex()
        {
            if ((m_iControllerType >= InputManager.InputType.IT_Controller1) && (m_iControllerType <= InputManager.InputType.IT_Controller4))
                return ((PlayerIndex)m_iControllerType);
            return (PlayerIndex.One);
        }

        public override void SetController (InputManager.InputType i_iControllerType)
        {
            m_iControllerType = i_iControllerType;
        }

        /// <summary>
        /// True every frame the N key or pad X button is held, which GetDirection needs to keep the
        /// speed raised. The mouse type never has turbo.
        /// </summary>
        public override bool TurboPressed()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return (InputManager.Singleton.IsKeyPressed (Keys.N));
            if ((m_iControllerType >= InputManager.InputType.IT_Controller1) && (m_iControllerType <= InputManager.InputType.IT_Controller4))
                return (InputManager.Singleton.IsButtonPressed ((int)m_iControllerType, Buttons.X));
            return (false);
        }

        public override Vector2 GetRightDirection()
        {
            return (InputManager.Singleton.GetDirectionRightThumb (m_iControllerType, true));
        }
        
        /// <summary>
        /// Builds the movement vector in three steps, each able to replace the one before. First
        /// the InputManager direction is scaled for speed. Then a pad's raw left stick replaces it
        /// when pushed past a small dead zone. Last, the mouse delta is used when nothing else
        /// moved.
        /// </summary>
        public override Vector2 GetDirection (bool i_bGetMouseDelta)
        {
            Vector2 vDirection = InputManager.Singleton.GetDirection (m_iControllerType, true);
            float fSpeedRatio = 1.0f;
            
            switch (m_iControllerType)
            {
                case InputManager.InputType.IT_Controller1:
                case InputManager.InputType.IT_Controller2:
                case InputManager.InputType.IT_Controller3:
                case InputManager.InputType.IT_Controller4:
                case InputManager.InputType.IT_Keyboard:
                    // Digital direction is doubled, or quadrupled with turbo. A right press of
                    // length 1 gives (2, 0), or (4, 0) with N held.
                    vDirection *= TurboPressed () ? 2.0f * 2 : 2.0f;
                    break;
            }

            if ((m_iControllerType >= InputManager.InputType.IT_Controller1) 
             && (m_iControllerType <= InputManager.InputType.IT_Controller4))
            {
                Vector2 raw_direction = InputManager.Singleton.GetThumbsticks ((int)m_iControllerType).Left;

                // Outside the 0.1 dead zone the analog stick replaces the scaled value, always
                // times 4 and regardless of turbo: a half push right gives (2, 0) with or without
                // X held. Inside the dead zone the scaled digital value from above stays.
                if (raw_direction.Length () >= 0.1f)
                {
                    vDirection = (raw_direction * 4.0f);
                }
            }

            if (i_bGetMouseDelta)
            {
                if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                {
                    // The mouse only steers when keys gave nothing, so a held key always wins over
                    // mouse motion. Y is negated because screen Y grows downward, while this
                    // vector, like the JustPressed checks, treats positive Y as up.
                    if (vDirection == Vector2.Zero)
                    {
                        vDirection = InputManager.Singleton.GetMouseDeltaPosition ();
                        vDirection.Y = - vDirection.Y;
                    }
                }
                else if (m_iControllerType == InputManager.InputType.IT_Mouse)
                {
                    // Same fallback as the keyboard branch, for the mouse-only type.
                    if (vDirection == Vector2.Zero)
                    {
                        vDirection = InputManager.Singleton.GetMouseDeltaPosition ();
                        vDirection.Y = - vDirection.Y;
                    }
                }
            }
            return (vDirection * fSpeedRatio);
        }

        /// <summary>
        /// On keyboard, J and a left click both throw. Every other type falls back to Accept, so on
        /// a pad, A both throws and confirms.
        /// </summary>
        public override bool ThrowBall()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return(InputManager.Singleton.IsKeyJustPressed (Keys.J)||InputManager.Singleton.IsMouseLeftJustClicked());
            else
                return (Accept ());
        }

        /// <summary>
        /// Shares ThrowBall's inputs, so the first magic and a throw can't be told apart by input.
        /// </summary>
        public override bool UseMagicA()
        {
            return ThrowBall();
        }

        /// <summary>
        /// Keyboard uses K or a right click, on the frame the button goes down; other types use
        /// Cancel. Cancel reacts to the right button's release instead, so one right click reports
        /// UseMagicB and Cancel on different frames.
        /// </summary>
        public override bool UseMagicB()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return (InputManager.Singleton.IsKeyJustPressed (Keys.K) || InputManager.Singleton.IsMouseRightJustClicked());
            else
                return (Cancel ());
        }

        /// <summary>
        /// Confirms on the left button's release rather than its press, for both keyboard and mouse
        /// types. Pads never report it.
        /// </summary>
        public override bool MouseAccept()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return (InputManager.Singleton.IsMouseLeftJustReleased ());
			
			else if (m_iControllerType == InputManager.InputType.IT_Mouse)
                return (InputManager.Singleton.IsMouseLeftJustReleased ());
            
            return (false);
        }

        /// <summary>
        /// J is shared with ThrowBall, so on keyboard one J press reports both a throw and an
        /// accept that frame.
        /// </summary>
        public override bool Accept()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return (InputManager.Singleton.IsKeyJustPressed (Keys.J) || InputManager.Singleton.IsKeyJustPressed(Keys.Enter));
            else
                return (InputManager.Singleton.IsButtonJustPressed ((int)m_iControllerType, Buttons.A));
        }

        /// <summary>
        /// Escape also pauses through PressedPause, so a caller checking both sees one press as
        /// both.
        /// </summary>
        public override bool Cancel()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return (InputManager.Singleton.IsKeyJustPressed (Keys.K) || InputManager.Singleton.IsKeyJustPressed(Keys.Escape) || InputManager.Singleton.IsMouseRightJustReleased ());
            else
                return (InputManager.Singleton.IsButtonJustPressed ((int)m_iControllerType, Buttons.B));
        }

        /// <summary>
        /// Edge-triggered twin of TurboPressed with the same N key and X button: true only on the
        /// frame the press starts.
        /// </summary>
        public bool PressedFilter()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return (InputManager.Singleton.IsKeyJustPressed (Keys.N));
            else if ((m_iControllerType >= InputManager.InputType.IT_Controller1) 
                    && (m_iControllerType <= InputManager.InputType.IT_Controller4))
                return (InputManager.Singleton.IsButtonJustPressed ((int)m_iControllerType, Buttons.X));
            return (false);
        }

        /// <summary>
        /// Each direction check reads the sign of the InputManager just-pressed vector, where
        /// negative Y is down and positive Y is up.
        /// </summary>
        public override bool JustPressedDown()
        {
            return InputManager.Singleton.GetDirectionJustPressed (m_iControllerType).Y<0;
        }

        public override bool JustPressedUp()
        {
            return InputManager.Singleton.GetDirectionJustPressed (m_iControllerType).Y>0;
        }

        public override bool JustPressedLeft()
        {
            return InputManager.Singleton.GetDirectionJustPressed (m_iControllerType).X<0;
        }

        public override bool JustPressedRight()
        {
            return InputManager.Singleton.GetDirectionJustPressed (m_iControllerType).X>0;
        }

        /// <summary>
        /// Enter on keyboard. Every other type asks for the Start button, using its own type number
        /// as the pad index.
        /// </summary>
        public bool PressedStart()
        {
            if (m_iControllerType == InputManager.InputType.IT_Keyboard)
                return (InputManager.Singleton.IsKeyJustPressed (Keys.Enter));
            return (InputManager.Singleton.IsButtonJustPressed ((int)m_iControllerType, Buttons.Start));
        }

        /// <summary>
        /// Escape pauses only on keyboard; every type also pauses on whatever PressedStart reports.
        /// </summary>
        public bool PressedPause ()
        {
            if ((m_iControllerType == InputManager.InputType.IT_Keyboard) 
                && (InputManager.Singleton.IsKeyJustPressed (Keys.Escape)))
                return (true);
            return (PressedStart ());
        }
    }
}
