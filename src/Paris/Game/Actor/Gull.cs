using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using global::Paris.Engine.Context;
using global::Paris.Engine.GameObject;
using global::Paris.Engine.Graphics.Animations;
using global::Paris.System.Helper;
using global::Paris.Engine;
using global::Paris.Engine.Messaging;
using global::Paris.Engine.Physic;
using Paris.Game.Actor.Projectiles;

namespace Paris.Game.Actor
{
    public class Gull:global::Paris.Engine.Actor2d
    {
        private static readonly Vector3 GULL_GRAVITY_MAX = new Vector3(0, 150, 0);
        private static readonly Vector3 GULL_GRAVITY = new Vector3(0, 60, 0);
        private const float GULL_SPEED = -120f;
        bool m_bDead = false;

        public override void Reset()
        {
            base.Reset();

            BodyComponent.CollideWith = CollisionMask.PROJECTILE;
            Animator.VerticalFlipped = false;
            m_bDead = false;

            m_fsm.SetState(new System.FSM.FSM.State(StateIdle));
        }

        public override void ProcessMessage(global::Paris.Engine.ParisObject i_sender, int i_messageType, global::Paris.Engine.Messaging.MessageExtraInfo i_param)
        {
            base.ProcessMessage(i_sender, i_messageType, i_param);
            switch ((MessageType)i_messageType)
            {
                case MessageType.Die:
                    if (!m_bDead)
                    {
                        m_fsm.ChangeState(new global::Paris.System.FSM.FSM.State(StateDie));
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
        public void StateIdle(System.FSM.FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case System.FSM.FSM.StateStep.SS_Constructor:
                    Animator.CurrentAnimation = 0;
                    Animator.Paused = false;
                    Animator.HorizontalFlipped = true;
           
                    if (BodyComponent != null && !ContextManager.Singleton().EditorMode)
                    {
                        BodyComponent.Enabled = false;
                    }
                    break;

                case System.FSM.FSM.StateStep.SS_Tick:
                    if (IsVisibleOnScreen())
                    {
                        m_fsm.ChangeState(new global::Paris.System.FSM.FSM.State(StateFly));
                    }
                    break;
            }
        }

        public void StateFly(System.FSM.FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case System.FSM.FSM.StateStep.SS_Constructor:
                    BodyComponent.Displacement.MaxSpeed = new Vector3(GULL_SPEED, 0, 0);
                    BodyComponent.Displacement.Speed = new Vector3(GULL_SPEED, 0, 0);
                    BodyComponent.Enabled = true;
                    break;
            }
        }
        
        public void StateDie(System.FSM.FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case System.FSM.FSM.StateStep.SS_Constructor:
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = GULL_GRAVITY_MAX;
                    BodyComponent.Displacement.Acceleration = GULL_GRAVITY;
                    BodyComponent.CollideWith = CollisionMask.ENTITIES;
                    Animator.VerticalFlipped = true;
                    Animator.Paused = true;
                    m_bDead = true;
                    break;
            }
        }
    }
}
