/*
 * A meteor that stays hidden until the right edge of the camera view reaches its X. It then
 * appears above the view and falls left under gravity, bouncing with reduced speed on each landing
 * until the impact is too weak, then freezes in place. Reset sets collision masks and starts
 * StateIdle. StateFly keeps the previous tick's speed, so that each bounce is computed from the
 * speed before contact.
 */
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.DialogSystem;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Playfield;
using Paris.System.Input;
using Paris.Game.Controller;
using Paris.Engine.Messaging;
using Paris.Game.Data;
using Paris.Engine.AnimationData;
using Paris.System.FSM;
using Paris.System;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Paris.Game.Actor
{
    public class Meteor : Actor2d
    {
        /// <summary>
        /// Launch speed and speed cap: leftward and downward.
        /// </summary>
        private static readonly Vector3 METEOR_SPEED = new Vector3( -70, 100, 0 );
        private static readonly Vector3 METEOR_ACCELERATION = new Vector3( 0, 60, 0 );
        /// <summary>
        /// Launch window in pixels around the view's right edge, and also the spawn height above
        /// the camera's top.
        /// </summary>
        private const float METEOR_RANGE_TO_LAUNCH = 20;
        /// <summary>
        /// Share of speed kept on each bounce; a landing slower than METEOR_BOUNCE_STOP_VEL ends
        /// the flight.
        /// </summary>
        private const float METEOR_BOUNCE_RATIO = 0.6f;
        private const float METEOR_BOUNCE_STOP_VEL = 5f;

        private Vector3 m_vPreviousSpeed = Vector3.Zero;

        public override void Reset()
        {
            base.Reset();
            BodyComponent.CollideWith = CollisionMask.PLAYFIELD | CollisionMask.ENEMY;
            BodyComponent.CollisionType = CollisionMask.PROJ_ENEMY;
            BodyComponent.CollideWithTiles = PlayfieldMask.ALL;

            m_fsm.SetState( new FSM.State( StateIdle ) );
        }
        public override void ProcessMessage( ParisObject i_sender, int i_messageType, MessageExtraInfo i_param )
        {
            base.ProcessMessage( i_sender, i_messageType, i_param );
            switch ( (MessageType)i_messageType )
            {
                default:
                break;
            }
        }

        public override void CreateBody()
        {
            base.CreateBody();
        }
        /// <summary>
        /// Camera X plus screen width is the view's right edge. Example: camera 100 with a
        /// 400-pixel width gives 500; a meteor at 490 has delta 10 &lt; 20 and launches.
        /// </summary>
        private bool InRange()
        {
            Vector2 l_screenSize = Renderer.Singleton.ScreenSize;
            Vector2 l_cameraPos =  Scene2d.Active.GameCamera.Position2D;
            float l_xDelta = Position.X - ( l_cameraPos.X + l_screenSize.X );
            return ( Math.Abs( l_xDelta ) < METEOR_RANGE_TO_LAUNCH );
        }

        public void StateIdle( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    Animator.CurrentAnimation = ( int )BobbyAnimList.Idle;
                    Animator.Paused = false;
                    Animator.HorizontalFlipped = true;
                    // In editor mode the meteor stays visible and active so it can be placed.
                    if( BodyComponent != null && !ContextManager.Singleton().EditorMode )
                    {
                        BodyComponent.Enabled = false;
                        Animator.Visible = false;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    if( InRange() )
                        m_fsm.ChangeState( new FSM.State( StateFly ) );
                break;
            }
        }
        public void StateFly( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    Vector2 l_cameraPos =  Scene2d.Active.GameCamera.Position2D;
                    // Keeps its X and moves to 20 pixels above the camera's top.
                    Position2D = new Vector2( Position.X, l_cameraPos.Y - METEOR_RANGE_TO_LAUNCH );
                    Animator.Visible = true;
                    Animator.CurrentAnimation = ( int )BobbyAnimList.Idle;
                    BodyComponent.Displacement.MaxSpeed = METEOR_SPEED;
                    BodyComponent.Displacement.Speed = METEOR_SPEED;
                    BodyComponent.Displacement.Acceleration = METEOR_ACCELERATION;
                    BodyComponent.Enabled = true;
                break;
                case FSM.StateStep.SS_Tick:
                    if( BodyComponent.Displacement.Speed.Y >= 0 && BodyComponent.PlayfieldCollision.Y > 0 )
                    {
                        // Example: a landing speed of (-70, 100) bounces at (-42, -60); a vertical
                        // speed under 5 stops the meteor.
                        if( Math.Abs( m_vPreviousSpeed.Y ) < METEOR_BOUNCE_STOP_VEL )
                        {
                            m_fsm.ChangeState( new FSM.State( StateDie ) );
                        }
                        else
                        {
                            Vector3 l_vSpeed = m_vPreviousSpeed * METEOR_BOUNCE_RATIO;
                            // Forces the bounce upward regardless of the stored sign.
                            l_vSpeed.Y = -Math.Abs( l_vSpeed.Y );
                            BodyComponent.Displacement.Speed = l_vSpeed;
                        }
                    }
                    // Stored after any bounce so the next landing uses this tick's value.
                    m_vPreviousSpeed = BodyComponent.Displacement.Speed;
                break;
            }
        }

        /// <summary>
        /// Disables physics and pauses the animation, leaving the meteor visible where it stopped.
        /// </summary>
        public void StateDie( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    BodyComponent.Enabled = false;
                    Animator.Paused = true;
                    break;
            }
        }
    }
}
