/*
 * A battery pickup that falls and spins, can be carried sideways by the Choppie, and refills the
 * shared remote battery when collected. Touching a KID body, or any contact reported to
 * PostCollision, calls DoPickup, which enters StatePickedUp. That state disables the body, and on
 * its next tick moves to StateDead, which deactivates the object. A Choppie contact changes the
 * thank-you dialog and keeps its push for one tick.
 */
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.DialogSystem;
using Paris.Engine.Graphics.Playfield;
using Paris.System.Input;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Game.Controller;
using Paris.Engine.Scene;
using Paris.Engine.Messaging;
using Paris.Game.Data;
using Paris.System.FSM;
using Paris.System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Game.Actor
{
    public class Pickup : Actor2d
    {
        private const float PICKUP_FALL_SPEED = 50;
        private const float PICKUP_ACCELERATION = 70;

        private const float PICKUP_ROTATION_SPEED = 15;

        /// <summary>
        /// Set on each Choppie contact and cleared on the next idle tick; m_bChoppyHit stays set
        /// until Reset.
        /// </summary>
        private bool m_bCollidedWithChopper;
        private bool m_bChoppyHit = false;

        private float m_fLocalTimer;

        public Pickup()
        {
        }
        public override void Init()
        {
            base.Init();
        }

        public override void Tick( GameTime gameTime )
        {
            base.Tick( gameTime );
        }
        public override void Reset()
        {
            base.Reset();
            m_fsm.SetState( new FSM.State( StateIdle ) );
            m_bChoppyHit = false;
        }
        public override void Render()
        {
            base.Render();
        }

        public override void CreateBody()
        {
            base.CreateBody();
            BodyComponent.CollisionType = CollisionMask.PICKUP;
        }
        /// <summary>
        /// Any contact that reaches post-collision collects the pickup.
        /// </summary>
        public override void PostCollision( RigidBody i_contact )
        {
            base.PostCollision( i_contact );

            DoPickup();
        }
        public override bool OnCollision( RigidBody i_bodyContact )
        {
            if ( ( i_bodyContact.CollisionType & CollisionMask.CHOPPER ) != 0 )
            {
                // Checks first so repeated contacts do not stack the bump sound.
                if( !AudioManager.Singleton.IsSoundPlaying( ( int )SFXHeader.SoundType.Batterybump ) )
                    AudioManager.Singleton.PlaySound( ( int )SFXHeader.SoundType.Batterybump );
                // Hack to move the battery with the choppy
                BodyComponent.Displacement.MaxSpeed = new Vector3( i_bodyContact.Displacement.Speed.X, BodyComponent.Displacement.MaxSpeed.Y, 0 );
                // Copies the Choppie's horizontal speed into both cap and speed so the battery
                // moves with it; Y is set to the current fall cap.
                BodyComponent.Displacement.Speed = new Vector3( i_bodyContact.Displacement.Speed.X, BodyComponent.Displacement.MaxSpeed.Y, 0 );
                m_bChoppyHit = true;
                m_bCollidedWithChopper = true;
            }
            else if ( ( i_bodyContact.CollisionType & CollisionMask.KID ) != 0 )
            {
                DoPickup();
            }

            return base.OnCollision( i_bodyContact );
        }

        /// <summary>
        /// Refills the battery to full whoever collects it, and thanks the Choppie only if it
        /// touched the battery earlier.
        /// </summary>
        public virtual void DoPickup()
        {
            PlaySound();
            if( m_bChoppyHit )
            {
                Scene2d.Active.DialogBox.Play( "Thanks Choppy! You're the greatest!", 5f );
            }

            GameInfo.Singleton.RemoteBatteryLevel = GameInfo.GAMEINFO_FULL_BATTERY;
            m_fsm.ChangeState( new FSM.State( StatePickedUp ) );
        }

        // ----------------------------------------------
        // Sound management
        // ----------------------------------------------
        private void PlaySound()
        {
            AudioManager.Singleton.PlaySound( (int)SFXHeader.SoundType.Batterypickup );
        }

        public virtual void StateIdle( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    this.Active = true;

                    // Horizontal cap 0 means the pickup only falls unless a Choppie contact raises
                    // the cap.
                    BodyComponent.Displacement.MaxSpeed = new Vector3( 0, PICKUP_FALL_SPEED, 0 );
                    BodyComponent.Displacement.Acceleration = new Vector3( PICKUP_ACCELERATION, PICKUP_ACCELERATION, 0 );
                break;
                case FSM.StateStep.SS_Tick:
                    // Spins only while falling faster than 10 and not touched this tick.
                    if( BodyComponent.Displacement.Speed.Y > 10 && !m_bCollidedWithChopper )
                    {
                        Animator.Rotation += PICKUP_ROTATION_SPEED * ( float )i_gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    // A contact keeps the Choppie's speed cap for one tick, then the cap returns
                    // to a straight fall.
                    if( m_bCollidedWithChopper )
                    {
                        m_bCollidedWithChopper = false;
                    }
                    else
                    {
                        BodyComponent.Displacement.MaxSpeed = new Vector3( 0, PICKUP_FALL_SPEED, 0 );
                    }
                break;
            }
        }

        public virtual void StatePickedUp( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    BodyComponent.Enabled = false;
                    break;
                case FSM.StateStep.SS_Tick:
                    // SetState rather than ChangeState is used to move on the tick after pickup.
                    m_fsm.SetState( new FSM.State( StateDead ) );
                    break;
            }
        }

        public virtual void StateDead( FSM.StateStep i_stateStep, GameTime i_gameTime )
        {
            switch ( i_stateStep )
            {
                case FSM.StateStep.SS_Constructor:
                    // Deactivates the object.
                    Active = false;
                    break;
                case FSM.StateStep.SS_Tick:
                    break;
                case FSM.StateStep.SS_Destructor:
                    break;
            }
        }
    }
}
