/*
 * Defines an invisible rectangular zone that a level places. Init builds a trigger-type rigid body
 * from the zone, and each contact passed to OnCollision queues the touching actor. The next Tick
 * sends each queued actor Win and empties the queue. Reset re-arms the body and drops
 * pending actors, and Uninit destroys the body. In the editor, a selected trigger draws its zone
 * as a red rectangle.
 */
#region Using Statements

using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Paris;
using Paris.Engine;

using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Paris.Game.Trigger
{
    
    public class Trigger :  GameObject2d
    {
        /// <summary>
        /// Zone in object-local pixels; the default is a 20 by 20 square centred on the object's
        /// position.
        /// </summary>
        private Rectangle m_zone = new Rectangle( -10,-10,20,20);
        protected RigidBody m_body = null;
        List<GameObject2d> m_actorsToTrigger = new List<GameObject2d>();

        /// <summary>
        /// Read only by Init to size the body. Changing Zone on a live trigger moves the editor
        /// outline but not the collision area.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        [Category("Instance")]
        [Description("Zone to trigger")]
        public Rectangle Zone
        {
            get { return m_zone; }
            set { m_zone = value; }
        }
        
        public override void Init()
        {
            base.Init ();
            // The body is created here, so subclasses that set up m_body must call base.Init
            // first.
            m_body = new RigidBody( this, m_zone );
            m_body.CollisionType = CollisionMask.TRIGGER;
            m_body.Position = Position;
        }

        public override void Uninit()
        {
            base.Uninit ();
            if ( m_body != null )
            {
                m_body.Destroy();
                m_body = null;
            }
        }

        /// <summary>
        /// Re-enables the body, which subclasses such as TriggerDialog turn off after firing. It
        /// also forgets actors queued before the reset so they get no message.
        /// </summary>
        public override void Reset()
        {
            base.Reset ();
            m_body.Enabled = true;
            m_actorsToTrigger.Clear();
        }

        /// <summary>
        /// Queued actors are flushed once per Tick, so every actor that touched the zone since the
        /// last Tick gets its message here.
        /// </summary>
        public override void Tick(GameTime i_gameTime)
        {
            base.Tick (i_gameTime);
            TriggerActors();
        }

        /// <summary>
        /// Queues the owner of the touching body. The owner is cast without a type check, so an
        /// owner that isn't a GameObject2d throws, while a null owner is skipped. An actor reported
        /// several times before the next Tick is queued, and messaged, that many times.
        /// </summary>
        public override bool OnCollision(RigidBody i_bodyContact)
        {
            GameObject2d goActor = (GameObject2d)i_bodyContact.Owner;
            if (goActor != null)
            {
                m_actorsToTrigger.Add( goActor );
            }
            
            return (false);
        }

        private void TriggerActors()
        {
            foreach( GameObject2d goActor in m_actorsToTrigger)
            {
                SendMessage( goActor, (int)MessageType.Win, null );
            }
            // Clear comes after the loop because a List can't be changed while foreach walks it.
            m_actorsToTrigger.Clear();
        }  
        public override string GetEditorTexture()
        {
            return "Editor\\Objects\\Trigger";
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                Renderer renderer = Renderer.Singleton;
                // Zone is relative to the object, so it is shifted by the object's screen position
                // (world position minus camera) before drawing.
                Vector2 v = Position2D - Scene2d.Active.GameCamera.Position2D;

                Rectangle rZone=m_zone;
                rZone.X += (int)v.X;
                rZone.Y += (int)v.Y;
                 renderer.DrawRectangle(rZone, Color.Red);
            }
        }


    }
}
