/*
 * Turns the trigger zone into one that shows a line of dialog. Init narrows the body's collision
 * mask to the chosen character kind. The first contact turns the body off, plays DialogText in the
 * active scene's dialog box with the shared auto-continue delay, then queues the actor as the base
 * trigger does. Because the body stays off, the line plays once until Reset turns it back on.
 */
#region Using Statements

using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.Input;
using System.ComponentModel;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Messaging;
using Paris.Engine.Audio;
using Paris;
using Microsoft.Xna.Framework;
using System;

#endregion

namespace Paris.Game.Trigger
{
    public class TriggerDialog : Trigger
    {
        /// <summary>
        /// Defaults to Kid, which Init maps to the KID collision mask.
        /// </summary>
        private CollideWith m_collideWith = CollideWith.Kid;

        public enum CollideWith
        {
            Kid = 0,
            Choppy,
            Both
        };

        [Description("Dialog text to show on trigger")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        [Category("Instance")]
        public String DialogText
        {
            get { return m_sDialogText; }
            set { m_sDialogText = value; }
        }

        /// <summary>
        /// Exposed as an int so the editor's enum converter can edit it. The setter casts without a
        /// range check.
        /// </summary>
        [TypeConverter(typeof(EnumTypeConverter))]
        [Category("Instance")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        [EnumType(typeof(CollideWith))]
        [Description("Triggered by whom?")]
        public int TriggerWith
        {
            get { return (int)m_collideWith; }
            set { m_collideWith = (CollideWith)value; }
        }

        private String m_sDialogText="";

        public override void Init()
        {
            base.Init();
            // m_body exists only after base.Init. Both combines the two masks so either character
            // fires the trigger. A value outside the three cases leaves the mask as RigidBody set
            // it.
            switch (m_collideWith)
            {
                case CollideWith.Both: m_body.CollideWith = CollisionMask.KID | CollisionMask.CHOPPER; break;
                case CollideWith.Kid: m_body.CollideWith = CollisionMask.KID; break;
                case CollideWith.Choppy: m_body.CollideWith = CollisionMask.CHOPPER; break;
                default: break;
            }
        }
        
        public override bool OnCollision(RigidBody i_bodyContact)
        {
            // Turning the body off is what makes the line play once; Reset turns it back on.
            m_body.Enabled = false;
            Scene2d.Active.DialogBox.Play( DialogText, GameConstants.DIALOG_AUTO_CONTINUE_DELAY );

            return (base.OnCollision(i_bodyContact));
        }
    }
}
