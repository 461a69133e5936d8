/*
 * Base for engine objects: a focus flag plus message plumbing. A message can go straight to one
 * object, go out to all subscribers through MessageSystem, or be subscribed to by type. Uninit
 * drops every subscription, so subclasses that override it must call base.
 */
using Paris.Engine.Messaging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Paris.Engine.Scene;
using Paris.System.Utilities;

namespace Paris.Engine
{
    public class ParisObject
    {
        bool m_bHasFocus = true;
        public ParisObject()
        { 
            
        }
        /// <summary>
        /// Init restores focus even if LoseFocus was called before.
        /// </summary>
        public virtual void Init()
        {
            m_bHasFocus = true;
        }
        public virtual void Uninit()
        {
            UnlinkAllMessages();
        }

        public bool HasFocus
        {
            get { return m_bHasFocus; }
        }

        protected void SendMessage(ParisObject i_object, int i_messageType, MessageExtraInfo i_param)
        {
            // A direct, synchronous call that bypasses MessageSystem; the receiver sees this
            // object as the sender.
            i_object.ProcessMessage(this, i_messageType, i_param);
        }

        protected void SendMessageAll(int i_messageType,MessageExtraInfo i_param)
        {
            MessageSystem.Singleton().SendMessage(this, i_messageType, i_param);
        }

        /// <summary>
        /// Ignores every message by default; subclasses override it to react to linked or direct
        /// messages.
        /// </summary>
        public virtual void ProcessMessage(ParisObject i_sender, int i_messageType, MessageExtraInfo i_param)
        {
        }

        protected void LinkMessage(int i_messageType)
        {
            MessageSystem.Singleton().Link(i_messageType,this);
        }

        protected void UnlinkMessage(int i_messageType)
        {
            MessageSystem.Singleton().Unlink(i_messageType, this);
        }

        void UnlinkAllMessages()
        {
            MessageSystem.Singleton().UnlinkAll(this);
        }

        public virtual void RegainFocus()
        {
            m_bHasFocus = true;
        }
        public virtual void LoseFocus()
        {
            m_bHasFocus = false;
        }
    }
}
