/*
 * Polls the keyboard, four gamepads and the mouse once per Tick and keeps both the previous and
 * the current snapshot. The "just pressed" and "just released" queries compare those two
 * snapshots, so they describe changes between the last two Ticks, and every query reads stored
 * snapshots rather than the live devices. On top of this it builds direction vectors from keys,
 * D-pads and thumbsticks, times rumble so it stops on its own, and when the cursor is hidden it
 * pulls the mouse back to the window centre so movement can be read as a relative delta. Singleton
 * returns the most recently constructed instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Paris.System.Input
{
    public class InputManager
    {
        public enum InputType
        {
            IT_Controller1,
            IT_Controller2,
            IT_Controller3,
            IT_Controller4,
            IT_Keyboard,
            IT_Touch,
            IT_Mouse,
            IT_Max,
            IT_None
        };

        /// <summary>
        /// Dead zone for thumbstick axes; values with magnitude up to 0.1 count as no input.
        /// </summary>
        public const float INPUTMANAGER_THUMBSTICK_ACCEPTANCE = 0.1f;
        public const int MAX_CONTROLLERS = 4;

        private Microsoft.Xna.Framework.Game m_game;
        static private InputManager ms_singleton;

        //keyboard
        private KeyboardState m_keyboardState = Keyboard.GetState();
        /// <summary>
        /// Both keyboard snapshots start from the same reading, so the first Tick reports no false
        /// edges.
        /// </summary>
        private KeyboardState m_keyboardOldState = Keyboard.GetState();

        //gamepad
        private GamePadState[] m_gamePadState = new GamePadState[MAX_CONTROLLERS];
        /// <summary>
        /// Default GamePadState values read as disconnected with no buttons down until the first
        /// Tick fills them.
        /// </summary>
        private GamePadState[] m_gamePadOldState = new GamePadState[MAX_CONTROLLERS];
        private Vector2[] m_gamePadOldDirection = new Vector2[MAX_CONTROLLERS];
        /// <summary>
        /// Digital direction of each pad from the latest Tick; GetDirectionJustPressed compares
        /// against the copy saved from the Tick before.
        /// </summary>
        private Vector2[] m_gamePadDirection = new Vector2[MAX_CONTROLLERS];

        // rumble
        private float[] m_gamePadRumbleForce = new float[MAX_CONTROLLERS];
        /// <summary>
        /// Seconds of rumble left per pad; Tick counts it down and turns vibration off when it
        /// reaches zero.
        /// </summary>
        private float[] m_gamePadRumbleTimer = new float[MAX_CONTROLLERS];

        //mouse
        private MouseState m_mouseState = Mouse.GetState();
        private MouseState m_mouseOldState = Mouse.GetState();
        /// <summary>
        /// Window position that mouse deltas are measured from; it is the previous Tick's position,
        /// or the window centre while the cursor is being recentred.
        /// </summary>
        private Vector2 m_vOldMousePos = Vector2.Zero;

        private bool m_bAllowRumble = true;

        public InputManager(Microsoft.Xna.Framework.Game i_game)
        {
            // Each new instance replaces the static singleton, so the last one constructed wins.
            ms_singleton = this;
            m_game = i_game;
        }

        static public InputManager Singleton
        {
            get
            {
                return ms_singleton;
            }
        }

        public bool AllowRumble
        {
            get { return m_bAllowRumble; }
            set { m_bAllowRumble = value; }
        }

        /// <summary>
        /// Call once per frame. A second call in the same frame would make the old and new
        /// snapshots equal and hide every edge.
        /// </summary>
        public void Tick(GameTime i_gameTime)
        {
            m_keyboardOldState = m_keyboardState;
            m_keyboardState = Keyboard.GetState();

            //gamepad
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                m_gamePadOldState[i] = m_gamePadState[i];
                // The current pad state must be stored before GetDirection runs, because
                // GetDirection reads m_gamePadState.
                m_gamePadState[i] = GamePad.GetState((PlayerIndex)i);

                m_gamePadOldDirection[i] = m_gamePadDirection[i];
                m_gamePadDirection[i] = GetDirection((InputType)i, false);

                // Only the timer is checked here. Once it reaches zero or below, both motors are
                // set to 0 once and the timer stays at or below zero.
                if (m_gamePadRumbleTimer[i] > 0f)
                {
                    m_gamePadRumbleTimer[i] -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_gamePadRumbleTimer[i] <= 0f)
                    {
                        GamePad.SetVibration((PlayerIndex)i, 0f, 0f);
                    }
                }
            }

            //mouse
            m_mouseOldState = m_mouseState;
            // The old position is taken from the previous state before the new state is read, so
            // the delta spans exactly one Tick.
            m_vOldMousePos = new Vector2(m_mouseState.X, m_mouseState.Y);
            m_mouseState = Mouse.GetState();

            if (m_game != null)
            {
                // Only while the cursor is hidden, a mouse exists and the window has focus. The
                // cursor is moved back to the window centre, and the centre becomes the reference
                // for the next delta. In a 1280x720 window the centre is (640,360), and a move to
                // (650,355) reads as (10,-5) on the next Tick.
                if (!Engine.Graphics.Renderer.Singleton.IsMouseVisible
                    && !Engine.Graphics.Renderer.Singleton.HasNoMouse
                    && m_game.IsActive)
                {
                    var halfMaxX = m_game.Window.ClientBounds.Width / 2;
                    var halfMaxY = m_game.Window.ClientBounds.Height / 2;
                    Mouse.SetPosition(halfMaxX, halfMaxY);
                    m_vOldMousePos = new Vector2(halfMaxX, halfMaxY);
                }
            }
        }

        /// <summary>
        /// Checks the four pad snapshots from the last Tick, not the live devices.
        /// </summary>
        public bool HasPluggedInController()
        {
            foreach (var pad in m_gamePadState)
            {
                if (pad.IsConnected) return true;
            }
            return false;
        }
        
        public bool IsKeyPressed(Keys key)
        {
            return (m_keyboardState.IsKeyDown(key));
        }

        public bool IsKeyJustPressed(Keys key)
        {
            // True only on the Tick where the key went from up to down.
            return (m_keyboardState.IsKeyDown(key) && !m_keyboardOldState.IsKeyDown(key));
        }

        public bool IsKeyJustReleased(Keys key)
        {
            // True only on the Tick where the key went from down to up.
            return (!m_keyboardState.IsKeyDown(key) && m_keyboardOldState.IsKeyDown(key));
        }

        public bool IsDisconnected(int playerID)
        {
            var playerIndex = playerID;
            if (playerIndex > MAX_CONTROLLERS - 1) playerIndex = 0; //Upon return from the pause menu, for some reason the id could be 5 and crash the game.

            return !(m_gamePadState[playerIndex].IsConnected);
        }
        
        public bool IsButtonPressed(int playerID, Buttons button)
        {
            var playerIndex = playerID;
            if (playerIndex > MAX_CONTROLLERS - 1) playerIndex = 0; //Upon return from the pause menu, for some reason the id could be 5 and crash the game.

            return m_gamePadState[playerIndex].IsButtonDown(button);
        }

        public bool IsButtonJustPressed(int playerID, Buttons button)
        {
            var playerIndex = playerID;
            if (playerIndex > MAX_CONTROLLERS - 1) playerIndex = 0; //Upon return from the pause menu, for some reason the id could be 5 and crash the game.

            // Compares this Tick's button state with the previous Tick's, so holding the button
            // reports true only once.
            return (m_gamePadState[playerIndex].IsButtonDown(button)
                    && !m_gamePadOldState[playerIndex].IsButtonDown(button));
        }

        public bool IsButtonJustReleased(int playerID, Buttons button)
        {
            var playerIndex = playerID;
            if (playerIndex > MAX_CONTROLLERS - 1) playerIndex = 0; //Upon return from the pause menu, for some reason the id could be 5 and crash the game.

            return (!m_gamePadState[playerIndex].IsButtonDown(button)
                    && m_gamePadOldState[playerIndex].IsButtonDown(button));
        }

        public GamePadThumbSticks GetThumbsticks(int playerID)
        {
            var playerIndex = playerID;
            if (playerIndex > MAX_CONTROLLERS - 1) playerIndex = 0; //Upon return from the pause menu, for some reason the id could be 5 and crash the game.

            // Raw stick values from the snapshot, with no dead zone applied.
            return m_gamePadState[playerIndex].ThumbSticks;
        }

        public bool IsMouseLeftClicked()
        {
            return (m_mouseState.LeftButton == ButtonState.Pressed);
        }

        public bool IsMouseLeftJustClicked()
        {
            // The "just" mouse queries compare against m_mouseOldState, which only Tick updates.
            return (m_mouseState.LeftButton == ButtonState.Pressed && m_mouseOldState.LeftButton == ButtonState.Released);
        }

        private bool IsCtrlPressed()
        {
            return (IsKeyPressed(Keys.LeftControl) || IsKeyPressed(Keys.RightControl));
        }

        public bool IsMouseLeftJustReleased()
        {
            return (m_mouseState.LeftButton == ButtonState.Released && m_mouseOldState.LeftButton == ButtonState.Pressed);
        }

        public bool IsMouseRightClicked()
        {
            return (m_mouseState.RightButton == ButtonState.Pressed);
        }

        public bool IsMouseRightJustClicked()
        {
            return (m_mouseState.RightButton == ButtonState.Pressed && m_mouseOldState.RightButton == ButtonState.Released);
        }

        public bool IsMouseRightJustReleased()
        {
            return (m_mouseState.RightButton == ButtonState.Released && m_mouseOldState.RightButton == ButtonState.Pressed);
        }

        public Vector2 GetMouseDeltaPosition()
        {
            // Converts window pixels to game units by dividing by the render scale. At scale 2, a
            // raw delta of (10,-4) becomes (5,-2).
            var fScale = Engine.Graphics.Renderer.Singleton.GameScale;
            var vNewPos = new Vector2(m_mouseState.X - m_vOldMousePos.X,
                                      m_mouseState.Y - m_vOldMousePos.Y);

            return vNewPos / fScale;
        }

        private Vector2 GetRotatedPosition(Vector2 l_vPosition, DisplayOrientation l_orientation)
        {
            // LandscapeLeft swaps X and Y; LandscapeRight also swaps them and subtracts the
            // original Y from 480; other orientations return the position unchanged.
            switch (l_orientation)
            {
                case DisplayOrientation.LandscapeLeft:
                    return new Vector2(l_vPosition.Y, l_vPosition.X);
                case DisplayOrientation.LandscapeRight:
                    return new Vector2(480 - l_vPosition.Y, l_vPosition.X);
                default:
                    return l_vPosition;
            }
        }

        public Vector2 GetMousePosition()
        {
            var fScale = Engine.Graphics.Renderer.Singleton.GameScale;
            // Divided by the same scale as the delta, so the result is in game units.
            return new Vector2(m_mouseState.X / fScale, m_mouseState.Y / fScale);
        }

        public Vector2 GetOldMousePosition()
        {
            var fScale = Engine.Graphics.Renderer.Singleton.GameScale;
            return new Vector2(m_vOldMousePos.X / fScale, m_vOldMousePos.Y / fScale);
        }

        public bool MouseScrolledUp()
        {
            // ScrollWheelValue is a running total, so direction comes from comparing it with the
            // previous Tick.
            return (m_mouseState.ScrollWheelValue > m_mouseOldState.ScrollWheelValue);
        }

        public bool MouseScrolledDown()
        {
            return (m_mouseState.ScrollWheelValue < m_mouseOldState.ScrollWheelValue);
        }

        /// <summary>
        /// Y is positive upward. Left wins over right and up wins over down when both are held. For
        /// pads, the D-pad sets an axis first, and a left-stick axis past the dead zone overrides
        /// it. That axis becomes the raw stick value when i_acceptRatio is true, or ±1 otherwise.
        /// With stick X at 0.05 the D-pad value stays; at 0.6 the result is 0.6 or 1. Touch, mouse
        /// and the other types return zero.
        /// </summary>
        public Vector2 GetDirection(InputType i_controllerType, bool i_acceptRatio)
        {
            var vDirection = Vector2.Zero;

            //keyboard
            if (i_controllerType == InputType.IT_Keyboard)
            {
                if (IsKeyPressed(Keys.Left) || IsKeyPressed(Keys.A))
                {
                    vDirection.X = -1;
                }
                else if (IsKeyPressed(Keys.Right) || IsKeyPressed(Keys.D))
                {
                    vDirection.X = 1;
                }

                if (IsKeyPressed(Keys.Up) || IsKeyPressed(Keys.W))
                {
                    vDirection.Y = 1;
                }
                else if (IsKeyPressed(Keys.Down) || IsKeyPressed(Keys.S))
                {
                    vDirection.Y = -1;
                }
            }
            else if ((int)i_controllerType >= (int)InputType.IT_Controller1 
                    && (int)i_controllerType <= (int)InputType.IT_Controller4)
            {
                var currentController = (int)i_controllerType;

                //dpad input left or right?
                if (m_gamePadState[currentController].IsButtonDown(Buttons.DPadLeft))
                {
                    vDirection.X = -1;
                }
                else if (m_gamePadState[currentController].IsButtonDown(Buttons.DPadRight))
                {
                    vDirection.X = 1;
                }

                //dpad input up or down?
                if (m_gamePadState[currentController].IsButtonDown(Buttons.DPadUp))
                {
                    vDirection.Y = 1;
                }
                else if (m_gamePadState[currentController].IsButtonDown(Buttons.DPadDown))
                {
                    vDirection.Y = -1;
                }

                //get the initial Stick info X coord
                var vStick = GetThumbsticks(currentController).Left;

                //any joystick nudge left?
                if (vStick.X < -INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    //Do we want the ratio?
                    if (i_acceptRatio)
                    {
                        vDirection.X = vStick.X;
                    }
                    else
                    {
                        vDirection.X = -1;
                    }
                }
                //right
                else if (vStick.X > INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    if (i_acceptRatio)
                    {
                        vDirection.X = vStick.X;
                    }
                    else
                    {
                        vDirection.X = 1;
                    }
                }

                //any joystick nudge up or down?
                if (vStick.Y < -INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    //Do we want the ratio?
                    if (i_acceptRatio)
                    {
                        vDirection.Y = vStick.Y;
                    }
                    else
                    {
                        vDirection.Y = -1;
                    }
                }
                else if (vStick.Y > INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    if (i_acceptRatio)
                    {
                        vDirection.Y = vStick.Y;
                    }
                    else
                    {
                        vDirection.Y = 1;
                    }
                }
            }

            return vDirection;
        }

        /// <summary>
        /// Same dead zone and ratio rules as GetDirection, but read from the right stick with no
        /// D-pad. The keyboard uses F and H for left and right and T and G for up and down.
        /// </summary>
        public Vector2 GetDirectionRightThumb(InputType i_controllerType, bool i_acceptRatio)
        {
            var vDirection = Vector2.Zero;

            if ((int)i_controllerType >= (int)InputType.IT_Controller1 
                && (int)i_controllerType <= (int)InputType.IT_Controller4)
            {
                var currentController = (int)i_controllerType;
                var vStick = GetThumbsticks(currentController).Right;

                //any joystick nudge left?
                if (vStick.X < -INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    //Do we want the ratio?
                    if (i_acceptRatio)
                    {
                        vDirection.X = vStick.X;
                    }
                    else
                    {
                        vDirection.X = -1;
                    }
                }
                //right
                else if (vStick.X > INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    if (i_acceptRatio)
                    {
                        vDirection.X = vStick.X;
                    }
                    else
                    {
                        vDirection.X = 1;
                    }
                }

                //any joystick nudge up or down?
                if (vStick.Y < -INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    //Do we want the ratio?
                    if (i_acceptRatio)
                    {
                        vDirection.Y = vStick.Y;
                    }
                    else
                    {
                        vDirection.Y = -1;
                    }
                }
                else if (vStick.Y > INPUTMANAGER_THUMBSTICK_ACCEPTANCE)
                {
                    if (i_acceptRatio)
                    {
                        vDirection.Y = vStick.Y;
                    }
                    else
                    {
                        vDirection.Y = 1;
                    }
                }
            }
            else if (i_controllerType == InputType.IT_Keyboard)
            {
                if (IsKeyPressed(Keys.F))
                {
                    vDirection.X = -1;
                }
                else if (IsKeyPressed(Keys.H))
                {
                    vDirection.X = 1;
                }

                if (IsKeyPressed(Keys.T))
                {
                    vDirection.Y = 1;
                }
                else if (IsKeyPressed(Keys.G))
                {
                    vDirection.Y = -1;
                }
            }

            return vDirection;
        }

        /// <summary>
        /// Keyboard axes use key edges. Pad axes report a value only when the current digital
        /// direction is nonzero and differs from the one saved at the previous Tick. Going from 0
        /// to -1 gives -1, holding gives 0, and flipping straight from -1 to 1 gives 1.
        /// </summary>
        public Vector2 GetDirectionJustPressed(InputType i_controllerType)
        {
            var vDirection = Vector2.Zero;

            //keyboard
            if (i_controllerType == InputType.IT_Keyboard)
            {
                if (IsKeyJustPressed(Keys.Left) || IsKeyJustPressed(Keys.A))
                {
                    vDirection.X = -1;
                }
                else if (IsKeyJustPressed(Keys.Right) || IsKeyJustPressed(Keys.D))
                {
                    vDirection.X = 1;
                }

                if (IsKeyJustPressed(Keys.Up) || IsKeyJustPressed(Keys.W))
                {
                    vDirection.Y = 1;
                }
                else if (IsKeyJustPressed(Keys.Down) || IsKeyJustPressed(Keys.S))
                {
                    vDirection.Y = -1;
                }
            }
            else if ((int)i_controllerType >= (int)InputType.IT_Controller1 
                    && (int)i_controllerType <= (int)InputType.IT_Controller4)
            {
                // Recomputed from the current pad snapshot, so it matches what Tick stored in
                // m_gamePadDirection this frame.
                var vCurrentDirection = GetDirection(i_controllerType, false);
                var currentController = (int)i_controllerType;

                if (vCurrentDirection.X != 0 && vCurrentDirection.X != m_gamePadOldDirection[currentController].X)
                {
                    vDirection.X = vCurrentDirection.X;
                }

                if (vCurrentDirection.Y != 0 && vCurrentDirection.Y != m_gamePadOldDirection[currentController].Y)
                {
                    vDirection.Y = vCurrentDirection.Y;
                }
            }

            return vDirection;
        }

        public void SetRumble(InputType i_controllerType, float i_force, float i_fDuration)
        {
            // Ignored when rumble is disabled or the type is not one of the four pads. Both motors
            // get the same force, and Tick stops them once the duration has elapsed.
            if (AllowRumble && (int)i_controllerType >= (int)InputType.IT_Controller1 
                && (int)i_controllerType <= (int)InputType.IT_Controller4)
            {
                var currentController = (int)i_controllerType;

                m_gamePadRumbleForce[currentController] = i_force;
                m_gamePadRumbleTimer[currentController] = i_fDuration;

                GamePad.SetVibration((PlayerIndex)currentController, i_force, i_force);
            }
        }

        /// <summary>
        /// Reads the device again so the next mouse delta starts from its current position instead
        /// of the last Tick. m_mouseOldState is not touched, so click edges are still measured
        /// against the previous Tick.
        /// </summary>
        public void ResetMouse()
        {
            m_vOldMousePos = new Vector2(Mouse.GetState().X, Mouse.GetState().Y);
            m_mouseState = Mouse.GetState();
        }

        //check if any button was pressed to see if the player is not idle
        public bool SomeonePressedSomething()
        {
            // Checks only face, Back, Start, shoulder and trigger buttons; D-pad and thumbstick
            // movement do not count.
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                if (IsButtonJustPressed(i, Buttons.A)
                    || IsButtonJustPressed(i, Buttons.B)
                    || IsButtonJustPressed(i, Buttons.X)
                    || IsButtonJustPressed(i, Buttons.Y)
                    || IsButtonJustPressed(i, Buttons.Back)
                    || IsButtonJustPressed(i, Buttons.Start)
                    || IsButtonJustPressed(i, Buttons.LeftShoulder)
                    || IsButtonJustPressed(i, Buttons.RightShoulder)
                    || IsButtonJustPressed(i, Buttons.LeftTrigger)
                    || IsButtonJustPressed(i, Buttons.RightTrigger))
                {
                    return true;
                }
            }

            //check keyboard
            if (m_keyboardState != m_keyboardOldState) return true;

            //check mouse
            if (IsMouseLeftJustClicked() || IsMouseRightJustClicked()) return true;

            // The keyboard check compares whole snapshots, so releasing a key also counts as
            // activity, while mouse movement and scrolling do not.
            return false;
        }
    }
}
