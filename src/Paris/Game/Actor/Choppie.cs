/*
 * A flying actor steered by the player and run by a small state machine. Init subscribes to Win
 * messages, sets the body's acceleration and adds the actor to the camera's follow list, and Reset
 * starts StateIdle. Each idle tick drains the shared battery in GameInfo, turns the direction
 * given by ControlMe into a max-speed target, and eases the sprite's tilt toward the current
 * horizontal speed. A hole collision, or playfield contact outside a safe zone, leads to
 * StateDead, which deactivates the actor and broadcasts GameOver. A Win message leads to
 * StateLanded, which turns off the body and refills the battery.
 */
using System;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.System.FSM;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Engine.Graphics.Animations;
using Paris.Game.Effects;
using Paris.Engine.Messaging;

namespace Paris.Game.Actor
{
    public class Choppie : Actor2d
    {
        #region Messages class
        /// <summary>
        /// Carries the actor's 2D position at the moment of death to every GameOver receiver.
        /// </summary>
        public class GameOverParams : MessageExtraInfo
        {
            public Vector2 m_vExplodePos;

            public GameOverParams(Vector2 l_vPos)
            {
                m_vExplodePos = l_vPos;
            }
        }
        #endregion

        #region Methods
        #region GameObject2d method
        public override void Init()
        {
            base.Init(); 

            // Without this subscription ProcessMessage never sees Win, and StateLanded could never
            // be reached.
            LinkMessage((int)MessageType.Win);      
            
            BodyComponent.Displacement.Acceleration = CHOPPIE_ACCELERATION;
            Scene2d.Active.GameCamera.AddFollow(this);
        }
 
        public override void Reset()
        {
            base.Reset();
            m_fsm.SetState(StateIdle);
        }
      
        public override bool OnCollision(RigidBody i_bodyContact)
        {
            // A bitwise test, so any contact whose type includes the HOLE bit kills the actor
            // whatever its other bits are, and the contact still goes on to the base handler.
            if((i_bodyContact.CollisionType & CollisionMask.HOLE) != 0)
            {
                m_fsm.ChangeState(StateDead);
            }
            return base.OnCollision(i_bodyContact);
        }

        public override void ProcessMessage(ParisObject i_sender, int i_messageType, MessageExtraInfo i_param)
        {
            base.ProcessMessage(i_sender, i_messageType, i_param);

            MessageType mType = (MessageType)i_messageType;
            switch(mType)
            {
                case MessageType.Win:
                    m_fsm.ChangeState(StateLanded);
                    break;
                default:
                    break;
            }
        }

        public override void CreateBody()
        {
            base.CreateBody();

            BodyComponent.CollisionType = CollisionMask.CHOPPER;
            BodyComponent.CollideWith = CollisionMask.ENEMY | CollisionMask.HOLE | CollisionMask.PLAYFIELD;
            BodyComponent.CollideWithTiles = PlayfieldMask.ALL | PlayfieldMask.CHOPPER;
        }
 
        public override void Render()
        {            
            base.Render();                    
        }
        #endregion

        /// <summary>
        /// The direction is used by the next UpdateControlInput only, and control counts only while
        /// the battery is above zero, so an empty battery sends ticks into the uncontrolled branch.
        /// </summary>
        public void ControlMe(Vector2 i_vDirection, bool i_bBeingControlled)
        {
            m_vControlDirection = i_vDirection;
            m_bBeingControlled = (i_bBeingControlled && GameInfo.Singleton.ChoppyBatteryLevel > 0);
        }

        private void UpdateControlInput(GameTime i_gameTime)
        {
            if(m_bBeingControlled)
            {
                // Y is negated between input and body, so a direction of (1, 0.5) gives a max
                // speed of (100, -50, 0).
                BodyComponent.Displacement.MaxSpeed = new Vector3(m_vControlDirection.X * CHOPPIE_SPEED, -m_vControlDirection.Y * CHOPPIE_SPEED, 0f);
            }
            else
            {
                // Without control the horizontal target is kept and the vertical target is forced
                // to CHOPPIE_SPEED, so the actor drifts along +Y at full speed.
                BodyComponent.Displacement.MaxSpeed = new Vector3(BodyComponent.Displacement.MaxSpeed.X, CHOPPIE_SPEED, 0f);
            }

            // Clearing the direction makes each ControlMe call affect only one tick, so it must be
            // called again every frame to keep steering.
            m_vControlDirection = Vector2.Zero;
        }

        private void UpdateTilt(GameTime i_gameTime)
        {
            // Animation 1 starts when the horizontal speed points against the facing, meaning
            // positive speed while flipped or negative speed while not flipped. Once it finishes,
            // the sprite flips and goes back to animation 0.
            if(Animator.CurrentAnimation != 1)
            {
                if (BodyComponent.Displacement.Speed.X != 0 && ((BodyComponent.Displacement.Speed.X > 0) != (!Animator.HorizontalFlipped)))
                {
                    Animator.CurrentAnimation = 1;
                }
            }
            else if(Animator.Finished)
            {
                Animator.HorizontalFlipped = !Animator.HorizontalFlipped;
                Animator.CurrentAnimation = 0;
            }

            // The target tilt is the speed as a fraction of the max speed, for example a speed of
            // 50 against a max of 100 gives 0.5, and a zero max gives a target of 0.
            float fDisplayedTilt = 0f;
            if (BodyComponent.Displacement.MaxSpeed.X != 0 && BodyComponent.Displacement.Speed.X != 0)
            {
                fDisplayedTilt = BodyComponent.Displacement.Speed.X / Math.Abs(BodyComponent.Displacement.MaxSpeed.X);
            }
            float slope = fDisplayedTilt - m_fTilt;
            float sign = (slope >= 0) ? 1f : -1f;
            // The change per tick is limited to 5 units per second, about 0.083 at 60 ticks per
            // second, so going from 0 to 0.5 takes about 6 ticks.
            float maxSlope = CHOPPIE_TILT_SPEED * (float)i_gameTime.ElapsedGameTime.TotalSeconds;
            if (Math.Abs(slope) > maxSlope)
            {
                slope = sign * maxSlope;
            }
            // The tilt stays within -1..1 and maps linearly onto 30 degrees, so a tilt of 0.5
            // turns the sprite by 15 degrees, given in radians.
            m_fTilt = ParisMath.ClampValue(m_fTilt + slope, -1f, 1f);
            Animator.Rotation = m_fTilt * ParisMath.DegreeToRadian(CHOPPIE_MAX_TILT_ANGLE);
        }
        #endregion


        #region Fields
        private static readonly Vector3 CHOPPIE_ACCELERATION = new Vector3(100f, 100f, 0f);

        private const float CHOPPIE_BATTERY_DRAIN_SPEED = 2f;
        private const float CHOPPIE_SPEED = 100f;
        private const float CHOPPIE_TILT_SPEED = 5f;
        private const float CHOPPIE_MAX_TILT_ANGLE = 30f;
        /// <summary>
        /// The safe-zone flag is set from outside through InSafeZone and is used up by a single
        /// idle tick.
        /// </summary>
        private bool m_bInSafeZone = false;
        
        public Vector2 m_vControlDirection = Vector2.Zero;
        public float m_fTilt;
        private bool m_bBeingControlled = true;

        public bool InSafeZone
        {
            get
            {
                return m_bInSafeZone;
            }
            set
            {
                m_bInSafeZone = value;
            }
        }
        #endregion
        #region FSM State Methods

        public void StateIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    Animator.CurrentAnimation = 0;
                    break;
                case FSM.StateStep.SS_Tick:
                    // The battery drains 2 units per second in every idle tick, whether or not the
                    // actor is being steered.
                    GameInfo.Singleton.ChoppyBatteryLevel -= CHOPPIE_BATTERY_DRAIN_SPEED * (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                    UpdateControlInput(i_gameTime);
                    UpdateTilt(i_gameTime);

                    // The safe zone excuses playfield contact for one tick only and is then
                    // cleared, so whatever sets it must set it again every frame.
                    if (InSafeZone)
                    {
                        InSafeZone = false;
                    }
                    else if (BodyComponent.PlayfieldCollision.Length() != 0f)
                    {
                        m_fsm.ChangeState(StateDead);                     
                    }
                    break;
            }
        }

        public void StateLanded(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    // With the body turned off, no further collisions or movement can pull the
                    // actor out of the landed state, and the battery starts full for whatever
                    // comes next.
                    BodyComponent.Enabled = false;
                    GameInfo.Singleton.ChoppyBatteryLevel = GameInfo.GAMEINFO_FULL_BATTERY;
                    break;
                case FSM.StateStep.SS_Tick:
                    break;
            }
        }

        public void StateDead(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    // The actor is deactivated first, then every receiver gets GameOver with the
                    // position where it died.
                    Active = false;
                    SendMessageAll((int)MessageType.GameOver, new GameOverParams(Position2D));
                    break;
                case FSM.StateStep.SS_Tick:
                    break;
            }
        }
        #endregion
    }
}
