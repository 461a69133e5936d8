using Paris.Engine.Messaging;
using Paris.Engine;

namespace Paris
{
    /// <summary>
    /// Message content for warp messages
    /// </summary>
    public class WarpMessageInfo : MessageExtraInfo
    {

        /// <summary>
        /// The object we'll manipulate
        /// </summary>
        public GameObject2d m_object;
        
        public WarpMessageInfo()
        {
        }
        
    }


 
}
