/*
 * A projectile that flies in a straight line. Spawn creates it from a named template and sets its
 * direction, and Reset puts it in StateIdle. Each tick, StateIdle moves Position2D by direction
 * times speed and deactivates the projectile once it leaves the screen. A collision reported
 * through PostCollision switches it to StateDead, which plays animation 0 and deactivates it when
 * that animation ends. Dead just mirrors Active, so callers see the projectile as finished as soon
 * as either state clears Active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics.Animations;
using Paris.System.Helper;
using Paris.Engine.Physic;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Collision.Shapes;
using Paris.System.FSM;
using System;
using Paris;
using System.ComponentModel;

namespace Paris.Game.Actor.Projectiles
{
	public class Projectile : Actor2d
	{
		public Projectile()
		{
		}

        public enum ProjectileTypes
        {
            Fireball,
            Spit,
            Tornado,
			Energy,
			DeathLaser,
		};

        //---------
        // Attributes
        float m_fSpeed = 100.0f;                        // Travel speed
        Vector2 m_vDirection = Vector2.Zero;            // Flying direction
        CircleShape m_dynamicShape = null;              // circle shape
        Fixture m_fixture = null;                       // Our fixture, if enabled
        bool m_bPlayedHitSfx = false;
        ProjectileTypes m_type = ProjectileTypes.Fireball;// Type of projectile

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        [Category("Class"), Description("Travel speed")]
        public float Speed
        {
            get { return m_fSpeed; }
            set { m_fSpeed = value; }
        }
        
        /// <summary>
        /// Exposed as an int so the editor's EnumTypeConverter can edit it; the setter casts
        /// without a range check, so any integer is stored as-is.
        /// </summary>
        [TypeConverter(typeof(EnumTypeConverter))]
        [Category("Class"), Description("Type of projectile"), GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        [EnumType(typeof(ProjectileTypes))]
        public int ProjectileType
        {
            get { return (int)m_type; }
            set { m_type = (ProjectileTypes)value; }
        }

        public Vector2 Direction
        {
            get { return m_vDirection; }
            // Normalized so that Speed alone sets the travel rate: (3,4) becomes (0.6,0.8). A zero
            // vector stays zero, and the projectile then does not move.
            set { m_vDirection = value; if (m_vDirection.Length() > 0) m_vDirection.Normalize(); }
        }

        public bool Dead
        {
            get
            {
                // Becomes true when StateIdle leaves the screen or StateDead's animation ends,
                // since both of those only clear Active.
                return !Active;
            }
        }

        //--------
        // Overrides
        public override void Init()
        {
 			 base.Init();
        }

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);
        }

        public override void Reset()
        {
            base.Reset();
            m_bPlayedHitSfx = false;

            // Set default state
            m_fsm.SetState(new FSM.State(StateIdle));
        }

        public override void Render()
        {         
            base.Render();
        }

        public override void CreateBody()
        {
        }

        public override void PostCollision(RigidBody i_contact)
        {
			base.PostCollision(i_contact);
            // Any contact ends the flight; StateDead handles the rest of the lifetime.
            m_fsm.ChangeState(new FSM.State(StateDead));
		}

        public void SetFriendly(bool i_bFriendly)
        {
        }

        //--------
        // Helpers

        public static Projectile Spawn(string i_sTemplateName, Vector3 i_vPosition, Vector2 i_vDirection, bool i_bFriendly)
        {
			// The explicit cast throws if the template spawns a different object type; a null
			// spawn result is returned as null.
			Projectile p = (Projectile)GameObjectSpawner.Spawn(i_sTemplateName, i_vPosition);
            if (p != null)
            {
                p.SetFriendly(i_bFriendly);
				// Set after spawning, so it replaces whatever direction the template held; the
				// setter normalizes it.
				p.Direction = i_vDirection;
				return p;
			}
            return null;
        }

        //--------
        // States
        public virtual void StateIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    Active = true;
                    Animator.CurrentAnimation = 1;
                    break;

                case FSM.StateStep.SS_Tick:
                    // Frame-rate independent: with direction (0.6,0.8), speed 100 and a 0.016 s
                    // frame, the position moves by (0.96,1.28).
                    Position2D += m_vDirection * m_fSpeed * (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                    // Checked after the move, so a projectile spawned off screen is deactivated on
                    // its first tick.
                    if (!IsVisibleOnScreen())
                    {
                        Active = false;
                    }
                    break;
            }
        }

        public virtual void StateDead(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    BodyComponent.Enabled = false;
                    Animator.CurrentAnimation = 0;
                break;

                case FSM.StateStep.SS_Tick:
                    // Waits for the hit animation chosen in the constructor step to finish before
                    // deactivating.
                    if (Animator.Finished)
                    {
                        Active = false;
                    }
                break;
            }
        }
	};
};
