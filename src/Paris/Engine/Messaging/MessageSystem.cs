/*
 * Routes messages, identified by integer type, to the objects linked to that type. m_links is
 * indexed by message type, and each entry holds that type's recipients in linking order.
 * SendMessage delivers only to recipients whose HasFocus is true. Singleton returns the most
 * recently constructed instance, creating one if none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Paris.Engine.Messaging
{
    public class MessageSystem
    {
        public MessageSystem()
        {
            // Every construction replaces the shared instance.
            ms_singleton = this;
        }

        public static MessageSystem Singleton()
        {
            if (ms_singleton == null)
            {
                new MessageSystem();
            }
            return ms_singleton;
        }

        public void SendMessage(ParisObject i_sender, int i_messageType, MessageExtraInfo i_param)
        {
            // Types that were never linked have no entry, so their messages are dropped.
            if (i_messageType < m_links.Count)
            {
                // A copy: a recipient may link or unlink while it handles the message.
                foreach (ParisObject recipient in m_links[i_messageType].ToList())
                {
                    if (recipient.HasFocus)
                    {
                        recipient.ProcessMessage(i_sender, i_messageType, i_param);
                    }
                }
            }
        }

        public void Link(int i_messageType, ParisObject i_object)
        {
            // Grows the table until the index exists. For example, linking type 3 into an empty
            // table adds four lists. The same object can be linked twice, and then it receives
            // each message twice.
            while (i_messageType >= m_links.Count)
            {
                m_links.Add(new List<ParisObject>());
            }

            m_links[i_messageType].Add(i_object);
        }

        public void Unlink(int i_messageType, ParisObject i_object)
        {
            if (i_messageType < m_links.Count)
            {
                // Remove takes out only the first occurrence, so a twice-linked object stays
                // linked once.
                m_links[i_messageType].Remove(i_object);
            }
        }

        /// <summary>
        /// Removes one occurrence from every message type.
        /// </summary>
        public void UnlinkAll(ParisObject i_object)
        {
            for (int ii = 0; ii < m_links.Count; ++ii)
            {
                Unlink(ii, i_object);
            }
        }

        private static MessageSystem ms_singleton;
        private List<List<ParisObject>> m_links = new List<List<ParisObject>>();
    }
}
