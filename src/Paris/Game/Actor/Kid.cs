
/*
 * Runs the player-controlled boy who carries the Choppie's remote. Each Tick he moves through an
 * idle, walk or jump state machine, the Choppie is steered with a second controller, and the
 * shared remote battery in GameInfo drains. The battery level scales the antenna range. That range
 * decides whether the Choppie is told it is in range, and whether a dialog line plays after a
 * delay out of range. Expanding circles drawn in Render show the range; UpdateWaves ages and
 * spawns them. Reset looks the Choppie up in the active scene, so it needs the Choppie to be
 * present there.
 */
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.DialogSystem;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Playfield;
using Paris.System.Input;
using Paris.Game.Controller;
using Paris.Engine.Messaging;
using Paris.Game.Data;
using Paris.Engine.AnimationData;
using Paris.System.FSM;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Paris.Engine.Graphics;
using Paris.Engine.Audio;

namespace Paris.Game.Actor
{
	public class Kid : Actor2d
	{
        /// <summary>
        /// Blink half-period in seconds: UpdateWaves toggles m_bWaveBlinked each time this much
        /// time runs out.
        /// </summary>
        private float KID_WAVE_BLINK_DURATION = 0.01666f;
        /// <summary>
        /// Caps live waves; with the 0.5 s spawn spacing and 2 s lifetime more could fit, so this
        /// cap is what limits the count to two.
        /// </summary>
        private int KID_MAX_WAVES = 2;
        /// <summary>
        /// Age in seconds of each live wave, newest first because UpdateWaves inserts new waves at
        /// index 0.
        /// </summary>
        private List<float> m_fWaveTimers = new List<float>();

        private static readonly Color KID_WAVE_START_COLOR = new Color( 223, 72, 176, 255 );
        private static readonly Color KID_WAVE_END_COLOR = new Color( 0, 0, 0, 255);
        /// <summary>
        /// Antenna offset from the kid's position when the sprite is not flipped; GetAntennaPos
        /// mirrors X when it is.
        /// </summary>
        private static readonly Vector2 KID_CONTROLLER_ANTENNA_POS = new Vector2( 9.0f, -19.0f );
        /// <summary>
        /// Gravity is positive Y, so the jump impulse's negative Y is upward; KID_GRAVITY_MAX caps
        /// fall speed.
        /// </summary>
        private static readonly Vector3 KID_GRAVITY = new Vector3( 0, 60, 0 );
        private static readonly Vector3 KID_GRAVITY_MAX = new Vector3( 0.0f, 150.0f, 0.0f );
        private static readonly Vector3 KID_JUMP_IMPULSE = new Vector3( 0, -90, 0 );
        /// <summary>
        /// Seconds the Choppie must stay continuously out of range before the dialog line plays.
        /// </summary>
        private const float KID_OUT_OF_RANGE_CHAT_DELAY = 2f;
		
        protected MainController m_controller;
        private Choppie m_choppie;
		private float m_fOutOfRangeTimer = KID_OUT_OF_RANGE_CHAT_DELAY;
        /// <summary>
        /// Set on Win or GameOver; only suppresses the out-of-range countdown, since ControlMe
        /// still receives the real range result.
        /// </summary>
        private bool m_bDontLookForRange;
        private bool m_bWaveBlinked;
        private float m_fWaveBlinkTimer;

        /// <summary>
        /// Controller whose right direction steers the Choppie; Init starts it as player 0's
        /// controller and FindSomeoneElseToControlChoppie may replace it.
        /// </summary>
        private PlayerController m_choppieController;
        
        /// <summary>
        /// Latched by the first Die message; every state constructor then picks the Die_ animation
        /// variant.
        /// </summary>
        private bool m_bDead;
        
        /// <summary>
        /// Battery units drained per second, scaled by frame time in Tick.
        /// </summary>
        private const float KID_BATTERY_DRAIN_SPEED = 2f;
        private const float KID_WAVE_START_BLINK_RANGE_RATIO = 0.7f; // Blink when we pass this ratio of the total range
        private const float KID_WALK_SPEED = 10;
        /// <summary>
        /// Antenna range in pixels at a full battery; GetAntennaRange scales it down.
        /// </summary>
        private const float KID_CONTROLLER_MAX_RANGE = 160f;
        /// <summary>
        /// Seconds a wave takes to grow to full range; older waves are removed.
        /// </summary>
        private const float KID_WAVE_TIME = 2.0f;
        private const float KID_WAVE_OFFSET_TIME = 0.5f; // TIME BETWEEN TWO EMITTING WAVES
        /// <summary>
        /// Subscribes to Win, GameOver and Die, and takes player 0's controller for the kid and
        /// initially for the Choppie. The camera is set to follow and frame this actor.
        /// </summary>
        public override void Init()
        {
            base.Init();
            LinkMessage( ( int )MessageType.Win );
            LinkMessage( ( int )MessageType.GameOver );
            LinkMessage( ( int )MessageType.Die );

            GameInfo l_gameInfo = GameInfo.Singleton;
            m_controller = l_gameInfo.Players[ 0 ].m_controller;

            m_choppieController = l_gameInfo.Players[0].m_controller;

            Scene2d.Active.GameCamera.AddFollow( this );
            Scene2d.Active.GameCamera.MustFrameActor = this;
        }
        /// <summary>
        /// Restores gravity and the speed cap that UpdateMovement rewrites, clears the dead flag,
        /// resets the chat countdown and enters StateIdle.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_bDead = false;

            // Takes the first Choppie in the scene's object list; without one m_choppie is not
            // reassigned.
            foreach( GameObjectLayer.GameObjectData go in Scene2d.Active.GameObject2dList )
            {
                if( go.m_gameObject is Choppie )
                {
                    m_choppie = ( Choppie )go.m_gameObject;
                    break;
                }
            }

            // Also zeroes the horizontal speed cap that UpdateMovement sets from input.
            BodyComponent.Displacement.MaxSpeed = KID_GRAVITY_MAX;
            BodyComponent.Displacement.Acceleration = KID_GRAVITY;

            m_fOutOfRangeTimer = KID_OUT_OF_RANGE_CHAT_DELAY;
            m_fsm.SetState( new FSM.State( StateIdle ) );
        }
        public override void ProcessMessage( ParisObject i_sender, int i_messageType, MessageExtraInfo i_param )
        {
            base.ProcessMessage( i_sender, i_messageType, i_param );
            switch( ( MessageType )i_messageType )
            {
                case MessageType.Win:
                    Scene2d.Active.DialogBox.Play( "Great job Choppy!\n Fill those batteries up!", 2f );
                    m_bDontLookForRange = true;

                    break;
                case MessageType.GameOver:
                    m_bDontLookForRange = true;
                    break;
                case MessageType.Stop:
                    m_fsm.ChangeState( new FSM.State( StateStop ) );
                break;
                case MessageType.Die:
                    // Only the first Die has an effect: the current animation is swapped for its
                    // Die_ counterpart, and later states choose Die_ variants through m_bDead.
                    if( !m_bDead )
                    {
                        // This is to switch to another animation when hit
                        m_bDead = true;
    
                        // Animations other than Idle, Jump and Walk are left as they are.
                        switch( ( BobbyAnimList )Animator.CurrentAnimation )
                        {
                            case BobbyAnimList.Idle:
                                Animator.CurrentAnimation = ( int )BobbyAnimList.Die_Idle;
                            break;
                            case BobbyAnimList.Jump:
                                Animator.CurrentAnimation = ( int )BobbyAnimList.Die_Jump;
                            break;
                            case BobbyAnimList.Walk:
                                Animator.CurrentAnimation = ( int )BobbyAnimList.Die_Walk;
                            break;
                        }
                    }
                    break;
                default:
                break;
            }
        }

        public override void CreateBody()
        {
            base.CreateBody();
            
            BodyComponent.CollisionType = CollisionMask.KID;
            // Collides with all tiles plus tiles flagged for the kid only.
            BodyComponent.CollideWithTiles = PlayfieldMask.ALL | PlayfieldMask.KID;
        }
        /// <summary>
        /// Steering runs before the wave update, and the battery drains every tick, e.g. a 0.5 s
        /// frame removes 1 unit.
        /// </summary>
        public override void Tick( GameTime i_gameTime )
        {
            base.Tick( i_gameTime );
            UpdateChoppiePos( i_gameTime );
            UpdateWaves( i_gameTime );

            GameInfo.Singleton.RemoteBatteryLevel -= KID_BATTERY_DRAIN_SPEED * ( float )i_gameTime.ElapsedGameTime.TotalSeconds;
        }

        private void UpdateChoppiePos( GameTime i_gameTime )
        {
            FindSomeoneElseToControlChoppie();

            if( m_choppie != null )
            {
                // Distance is measured from the antenna tip, not the kid's origin.
                Vector2 l_vDelta = m_choppie.Position2D - GetAntennaPos();
                float l_fDistance = l_vDelta.Length();

                // If he's too far from Kid, read some dialog
                float l_fAntennaRange = GetAntennaRange();
                // Range shrinks with the battery: at half of GAMEINFO_FULL_BATTERY the limit is 80
                // pixels.
                bool l_bIsInRange = l_fDistance <= l_fAntennaRange;

                if( l_bIsInRange || m_bDontLookForRange )
                {
                    m_fOutOfRangeTimer = KID_OUT_OF_RANGE_CHAT_DELAY;
                }
                else
                {
                    m_fOutOfRangeTimer -= ( float )i_gameTime.ElapsedGameTime.TotalSeconds;
                    // After 2 continuous seconds out of range, a line plays for 5 seconds and the
                    // countdown restarts, so it can repeat every 2 seconds while out of range.
                    if( m_fOutOfRangeTimer <= 0 )
                    {
                        m_fOutOfRangeTimer = KID_OUT_OF_RANGE_CHAT_DELAY;
                        Scene2d.Active.DialogBox.Play( "Choppy you piece of shit!", 5f );
                    }
                }

                // Called every tick with the current range result, so leaving range affects the
                // Choppie immediately.
                m_choppie.ControlMe( m_choppieController.GetRightDirection(), l_bIsInRange );
            }
        }

        /// <summary>
        /// Polled every frame. A Start press on input types 0 to 2, other than the kid's own, hands
        /// the Choppie to that input. Enter or a left click hands it to the mouse unless the kid
        /// already uses the mouse. Later checks override earlier ones in the same frame.
        /// </summary>
        private void FindSomeoneElseToControlChoppie()
        {
            // Check if someone is pressing something other than Kid's controller
            // to gain control
            for( int i = 0; i < 3; ++i )
            {
                // The loop index is used directly as an InputManager.InputType value.
                if( ( int )m_controller.GetControllerType() != i && InputManager.Singleton.IsButtonJustPressed( i, Buttons.Start ) )
                {
                    m_choppieController = new PlayerController( (InputManager.InputType)i );
                }
            }

            // Check if someone is in FreeMouse mode
            if( m_controller.GetControllerType() != InputManager.InputType.IT_Mouse )
            {
                if( InputManager.Singleton.IsKeyJustPressed( Keys.Enter ) || InputManager.Singleton.IsMouseLeftJustClicked() )
                {
                    m_choppieController = new PlayerController( InputManager.InputType.IT_Mouse );
                }
            }
        }

        /// <summary>
        /// Example: the kid at (100, 50), flipped, gives an antenna at (91, 31).
        /// </summary>
        private Vector2 GetAntennaPos()
        {
            Vector2 l_vAntennaPos = KID_CONTROLLER_ANTENNA_POS;
            if( Animator.HorizontalFlipped )
                l_vAntennaPos.X = -l_vAntennaPos.X;

            return Position2D + l_vAntennaPos;
        }

        /// <summary>
        /// Linear in battery level: a quarter battery gives 40 pixels, an empty one zero.
        /// </summary>
        private float GetAntennaRange()
        {
            return KID_CONTROLLER_MAX_RANGE * ( GameInfo.Singleton.RemoteBatteryLevel / GameInfo.GAMEINFO_FULL_BATTERY );
        }

        /// <summary>
        /// Horizontal speed cap follows input, so a full deflection of 1 gives 10. Facing follows
        /// actual speed rather than input, and zero speed keeps the current facing.
        /// </summary>
        private void UpdateMovement()
        {
            Vector2 l_controllerDir = m_controller.GetDirection( false );
            BodyComponent.Displacement.MaxSpeed = new Vector3( l_controllerDir.X * KID_WALK_SPEED, BodyComponent.Displacement.MaxSpeed.Y, BodyComponent.Displacement.MaxSpeed.Z );
            // Flips when moving right while flipped, or left while not flipped.
            if( BodyComponent.Displacement.Speed.X != 0 && BodyComponent.Displacement.Speed.X > 0 != !Animator.HorizontalFlipped )
            {
                Animator.HorizontalFlipped = !Animator.HorizontalFlipped;
            }
        }

        // ----------------------------------------------
        // Rendering
        // ----------------------------------------------
        private void UpdateWaves( GameTime i_gameTime )
        {
            // Iterates backwards so RemoveAt does not shift unvisited entries.
            for( int i = m_fWaveTimers.Count - 1; i >= 0; --i )
            {
                // A wave is removed on the tick after it passes KID_WAVE_TIME; Render clamps its
                // ratio to 1 until then.
                if( m_fWaveTimers[ i ] > KID_WAVE_TIME )
                {
                    m_fWaveTimers.RemoveAt( i );
                }
                else
                {
                    m_fWaveTimers[ i ] += (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                }
            }

            // No new waves while dead or with an empty battery; existing waves still finish
            // growing.
            if( !m_bDead && m_fWaveTimers.Count < KID_MAX_WAVES && GameInfo.Singleton.RemoteBatteryLevel > 0 )
            {
                // A new wave starts only once the newest one is 0.5 s old.
                if( m_fWaveTimers.Count == 0 || m_fWaveTimers[0] >= KID_WAVE_OFFSET_TIME )
                {
                    m_fWaveTimers.Insert( 0, 0 );
                }
            }
            // Toggles the blink flag each time the countdown expires, giving an on/off flicker.
            m_fWaveBlinkTimer -= ( float )i_gameTime.ElapsedGameTime.TotalSeconds;
            if( m_fWaveBlinkTimer <= 0 )
            {
                m_fWaveBlinkTimer = KID_WAVE_BLINK_DURATION;
                m_bWaveBlinked = !m_bWaveBlinked;
            }
        }
        /// <summary>
        /// Each wave is a circle around the antenna with radius age / 2 s times the current range,
        /// e.g. age 1 s at range 160 gives 80 pixels. Waves past 70% of their growth are skipped on
        /// alternate blink periods.
        /// </summary>
        public override void Render()
        {
            Renderer l_renderer = Renderer.Singleton;
            base.Render();

            // Draw an antenna radius for this controller
            foreach( float l_fTimer in m_fWaveTimers )
            {
                float l_fCurrentRange = l_fTimer;
                float l_fAntennaRange = GetAntennaRange();

                float l_fRangeRatio = ParisMath.ClampValue( l_fCurrentRange / KID_WAVE_TIME, 0, 1 );
                bool l_bSkipFrame = m_bWaveBlinked && l_fRangeRatio > KID_WAVE_START_BLINK_RANGE_RATIO;
                
                if( !l_bSkipFrame )
                {
                    l_renderer.DrawCircle( GetAntennaPos(), l_fRangeRatio * l_fAntennaRange, KID_WAVE_START_COLOR );
                }
            }
        }

        // ----------------------------------------------
        // States
        // ----------------------------------------------
        public void StateIdle( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            // Jump input wins over walking when both happen in the same tick.
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    Animator.CurrentAnimation = ( !m_bDead ) ? ( int )BobbyAnimList.Idle : ( int )BobbyAnimList.Die_Idle;
                    break;
                case FSM.StateStep.SS_Tick:
                {
                    if( m_controller.UseMagicA() )
                        m_fsm.ChangeState( new FSM.State( StateJump ) );
                    else
                    {
                        Vector2 l_direction = m_controller.GetDirection( false );
                        if( l_direction.X != 0 )
                            m_fsm.ChangeState( new FSM.State( StateWalk ) );
                    }
                    break;
                }
                default:
                    break;
            }
        }
        /// <summary>
        /// UpdateMovement runs before the transitions, so the last tick of walking still applies
        /// input.
        /// </summary>
        public void StateWalk( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    Animator.CurrentAnimation = ( !m_bDead ) ? ( int )BobbyAnimList.Walk : ( int )BobbyAnimList.Die_Walk;
                    break;
                case FSM.StateStep.SS_Tick:
                {
                    Vector2 l_direction = m_controller.GetDirection( false );
                    UpdateMovement();

                    if( m_controller.UseMagicA() )
                        m_fsm.ChangeState( new FSM.State( StateJump ) );
                    else
                    {
                        if( l_direction.X == 0 )
                            m_fsm.ChangeState( new FSM.State( StateIdle ) );
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// The constructor replaces the whole speed with the impulse, zeroing horizontal speed
        /// until UpdateMovement raises the cap.
        /// </summary>
        public void StateJump( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    Animator.CurrentAnimation = ( !m_bDead ) ? ( int )BobbyAnimList.Jump : ( int )BobbyAnimList.Die_Jump;
                    BodyComponent.Displacement.Speed = KID_JUMP_IMPULSE;
                    AudioManager.Singleton.PlaySound( (int)SFXHeader.SoundType.Jump );
                    break;
                case FSM.StateStep.SS_Tick:
                    UpdateMovement();

                    // Lands once not rising and the playfield reports contact below.
                    if( BodyComponent.Displacement.Speed.Y >= 0 && BodyComponent.PlayfieldCollision.Y > 0 )
                        m_fsm.ChangeState( new FSM.State( StateIdle ) );
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Entered on a Stop message; does nothing in any step and has no exit, so the kid stays
        /// put.
        /// </summary>
        public void StateStop( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    break;
                case FSM.StateStep.SS_Tick:
                    break;
                case FSM.StateStep.SS_Destructor:
                break;
            }
        }
    }
}
