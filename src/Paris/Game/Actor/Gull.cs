/*
 * A flying enemy run by a state machine. Reset puts it in StateIdle, where its body is disabled
 * outside the editor. StateIdle waits until the gull is on screen, then StateFly launches it at a
 * constant speed toward negative X. A Die message moves it into StateDie, where it stops, flips
 * upside down, freezes its animation and accelerates along +Y. m_bDead makes sure that fall starts
 * only once per life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Context;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics.Animations;
using Paris.System.Helper;
using Paris.Engine;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Game.Actor.Projectiles;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    public class Gull:Actor2d
    {
        /// <summary>
        /// Used only by StateDie: the Y speed starts at zero, grows at the rate in GULL_GRAVITY
        /// (60) and is capped at GULL_GRAVITY_MAX (150).
        /// </summary>
        private static readonly Vector3 GULL_GRAVITY_MAX = new Vector3(0, 150, 0);
        private static readonly Vector3 GULL_GRAVITY = new Vector3(0, 60, 0);
        /// <summary>
        /// Negative, so StateFly moves the body toward decreasing X; it is both the start speed and
        /// the cap, so the flight rate stays constant.
        /// </summary>
        private const float GULL_SPEED = -120f;
        /// <summary>
        /// Set in StateDie and cleared in Reset; it stops a second Die message from re-entering
        /// StateDie and zeroing the falling speed again.
        /// </summary>
        bool m_bDead = false;

        public override void Reset()
        {
            base.Reset();

            // Back to reacting only to projectiles, because StateDie widens this mask to ENTITIES.
            BodyComponent.CollideWith = CollisionMask.PROJECTILE;
            // StateDie flips the sprite vertically, so a reused gull has to be turned upright
            // again here.
            Animator.VerticalFlipped = false;
            m_bDead = false;

            m_fsm.SetState(new FSM.State(StateIdle));
        }

        public override void ProcessMessage(ParisObject i_sender, int i_messageType, MessageExtraInfo i_param)
        {
            base.ProcessMessage(i_sender, i_messageType, i_param);
            switch ((MessageType)i_messageType)
            {
                case MessageType.Die:
                    if (!m_bDead)
                    {
                        m_fsm.ChangeState(new FSM.State(StateDie));
                    }
                break;
            }
        }

        public override void CreateBody()
        {
            base.CreateBody();
            if (BodyComponent != null)
            {
                BodyComponent.CollisionType = CollisionMask.PROPULSED;
            }
        }
        
        //-------------
        // States
        public void StateIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    Animator.CurrentAnimation = 0;
                    Animator.Paused = false;
                    Animator.HorizontalFlipped = true;
           
                    // In the editor the body stays enabled; in play it is off until StateFly turns
                    // it on, so an idle gull takes part in no collisions.
                    if (BodyComponent != null && !ContextManager.Singleton().EditorMode)
                    {
                        BodyComponent.Enabled = false;
                    }
                    break;

                case FSM.StateStep.SS_Tick:
                    // Polled every tick; the gull stays idle until it first becomes visible.
                    if (IsVisibleOnScreen())
                    {
                        m_fsm.ChangeState(new FSM.State(StateFly));
                    }
                    break;
            }
        }

        public void StateFly(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    BodyComponent.Displacement.MaxSpeed = new Vector3(GULL_SPEED, 0, 0);
                    BodyComponent.Displacement.Speed = new Vector3(GULL_SPEED, 0, 0);
                    BodyComponent.Enabled = true;
                    break;
            }
        }
        
        public void StateDie(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = GULL_GRAVITY_MAX;
                    BodyComponent.Displacement.Acceleration = GULL_GRAVITY;
                    // Once dead it collides with ENTITIES instead of projectiles.
                    BodyComponent.CollideWith = CollisionMask.ENTITIES;
                    Animator.VerticalFlipped = true;
                    Animator.Paused = true;
                    m_bDead = true;
                    break;
            }
        }
    }
}
