/*
 * An animated game object that can own a rigid body built from its collision box, runs a state
 * machine and rebuilds world-space hit boxes every tick. Position is kept in step both ways:
 * setting Position moves the body to Position plus m_vBodyOffset, and after physics (PostTick,
 * PostCollision) the actor takes back the body's position minus that offset. Init creates the body
 * before base and state-machine initialisation. Tick runs the animator and base first, then the
 * state machine, then the hit-box rebuild. Uninit destroys the body so a later Init can build a
 * fresh one.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.System.FSM;
using System.Collections.Generic;
using System.ComponentModel;
using Paris.Engine.Context;

namespace Paris.Engine
{
    public class Actor2d : AnimatedGameObject
    {
        private RigidBody m_rigidBody = null;
        private Rectangle m_collisionBox = Rectangle.Empty;
        protected FSM m_fsm = new FSM();

        /// <summary>
        /// Offset from the actor's position to its body's position; every sync adds it going to the
        /// body and subtracts it coming back.
        /// </summary>
        protected Vector3 m_vBodyOffset = Vector3.Zero;

        /// <summary>
        /// World-space hit boxes of the current animation frame, cleared and rebuilt by
        /// UpdateActiveHitBoxes.
        /// </summary>
        private List<AnimatedObject2dData.HitBox> m_hitBoxes = new List<AnimatedObject2dData.HitBox>();

        public Actor2d()
        {

        }

        public override bool FacingRight
        {
            get
            {
                // The actor faces right exactly when the animator is not flipped.
                return !Animator.HorizontalFlipped;
            }
        }

        public override Vector3 Position
        {
            set
            {
                base.Position = value; 
                if (BodyComponent != null)
                {
                    // Only the body is moved here; the animator already follows through the
                    // AnimatedGameObject setter called just above.
                    BodyComponent.Position = Position + m_vBodyOffset;
                }
            }
            get
            {
                return base.Position;
            }
        }

        public override bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                if (BodyComponent != null)
                {
                    // Disabling the actor also disables its body, and re-enabling turns it back
                    // on.
                    BodyComponent.Enabled = value;
                }
                base.Active = value;
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Class)]
        [DescriptionAttribute("Collision box")]
        [CategoryAttribute("Class")]
        public Rectangle CollisionBox
        {
            get { return m_collisionBox; }
            set { 
                m_collisionBox = value;
                // In the editor the body is built as soon as a box is set, because CreateBody does
                // nothing while the box is empty or a body already exists; an existing body just
                // takes the new rectangle below.
                if (ContextManager.Singleton().EditorMode)
                {
                    CreateBody();
                }
                if (BodyComponent != null)
                {
                    BodyComponent.CollisionRect = value;
                }
            }
        }

        public RigidBody BodyComponent
        {
            get { return m_rigidBody;}
            set { m_rigidBody = value;}
        }

        public override bool HorizontalFlipped
        {
            set 
            {
                // Animator flag and base flag are set to the same value; reads come from the base.
                Animator.HorizontalFlipped = value; 
                base.HorizontalFlipped = value; 
            }
            get
            {
                return base.HorizontalFlipped;
            }
        }

        public override void Init()
        {
            // Built first, so the body already exists while base and state-machine initialisation
            // run.
            CreateBody();

            base.Init();

            m_fsm.Init();
        }

        public override void Tick(GameTime i_gameTime)
        {
            base.Tick(i_gameTime);

            m_fsm.Tick(i_gameTime);
            // Rebuilt last, so the boxes come from the frame the animator and state machine leave
            // after this tick.
            UpdateActiveHitBoxes();
        }

        public override void PostTick()
        {
            base.PostTick();

            if (BodyComponent != null)
            {
                // Physics may have moved the body; going through the Position setter also moves
                // the animator and writes the same value back to the body.
                Position = BodyComponent.Position - m_vBodyOffset;
            }
        }

        public override void Uninit()
        {
            base.Uninit();

            m_fsm.Uninit();

            if (BodyComponent != null)
            {
                // Set to null after destruction so CreateBody builds a new body on the next Init.
                BodyComponent.Destroy();
                BodyComponent = null;
            }
        }

        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                // Reset puts the body back in step: enabled, placed at Position plus the offset,
                // and at rest.
                BodyComponent.Enabled = true;
                BodyComponent.Position = Position + m_vBodyOffset;
                BodyComponent.Displacement.Speed = Vector3.Zero;
            }
        }

        public override void RegainFocus()
        {
            base.RegainFocus();

            // The state machine is updated once on regaining focus, outside the normal Tick.
            m_fsm.UpdateState();
        }

        public virtual void CreateBody()
        {
            // No body is made for an empty collision box, and never a second one.
            if (CollisionBox != Rectangle.Empty && BodyComponent == null)
            {
                BodyComponent = new RigidBody(this, CollisionBox);
                BodyComponent.Position = Position + m_vBodyOffset;
            }
        }

        public override void Render()
        {
            base.Render();
        }

        public override void RenderDebug()
        {
            base.RenderDebug();

            // Draw hit boxes.
            Renderer renderer = Renderer.Singleton;
            for (int i = 0; i < m_hitBoxes.Count; i++)
            {
                // Attack boxes draw red and every other type blue; a purple 1x1 box then marks the
                // actor's origin.
                renderer.DrawRectangle(m_hitBoxes[i].rect, m_hitBoxes[i].boxtype == AnimatedObject2dData.HitBoxType.HitBox_Attack ? Color.Red : Color.Blue);
            }

            renderer.DrawBox(new Rectangle((int)Position.X, (int)Position.Y, 1, 1), Color.Purple);
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                Renderer renderer = Renderer.Singleton;

                if (BodyComponent != null)
                {
                    // Body debug drawing appears only for the selected actor in the editor.
                    BodyComponent.RenderDebug();
                }
            }
        }

        public void UpdateActiveHitBoxes()
        {
            // Cleared first, so index i below always refers to the box just added.
            m_hitBoxes.Clear();
            if (Animator != null && Animator.Ready)
            {
                for (int i = 0; i < Animator.CurrentFrame.hitboxes.Count; i++)
                {
                    // Each frame-space box is shifted by the actor's X and by Y minus Z; for
                    // example, position (100, 200, 30) moves a box at (5, -40) to (105, 130).
                    m_hitBoxes.Add(new AnimatedObject2dData.HitBox(Animator.CurrentFrame.hitboxes[i]));
                    m_hitBoxes[i].rect.X += (int)Position.X;
                    m_hitBoxes[i].rect.Y += (int)(Position.Y - Position.Z);

                    if (Animator.HorizontalFlipped)
                    {
                        // For a flipped animator the world-space box goes through
                        // ParisMath.MirrorRect with the actor's X.
                        m_hitBoxes[i].rect = ParisMath.MirrorRect(m_hitBoxes[i].rect, (int)Position.X);
                    }
                }
            }
        }

        public override void PostCollision(RigidBody i_contact)
        {
            base.PostCollision(i_contact);

            // After the base handles the contact, the actor is re-synced from the body; this needs
            // BodyComponent to be non-null.
            Position = BodyComponent.Position - m_vBodyOffset;
        }

        public override List<AnimatedObject2dData.HitBox> GetActiveHitBoxes()
        {
            // Returns the live list, so its contents change at the next UpdateActiveHitBoxes.
            return m_hitBoxes;
        }
    }
}
