/*
 * Base for objects that can be saved; Write and Read do nothing unless a subclass overrides them.
 */
using System.IO;

namespace Paris.Engine.Save
{
    public class SaveBase
    {
        public virtual void Write(BinaryWriter i_writer)
        {
        }

        public virtual void Read(BinaryReader i_reader)
        {
        }
    }
}
