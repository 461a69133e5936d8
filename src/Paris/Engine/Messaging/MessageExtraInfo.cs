/*
 * An empty base type for the extra data passed along with a message.
 */
namespace Paris.Engine.Messaging
{
    public class MessageExtraInfo
    {
        public MessageExtraInfo() { }
    }
}
