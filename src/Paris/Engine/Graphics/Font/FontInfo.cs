/*
 * Base font type whose members do nothing: drawing draws nothing, measuring gives a zero size and
 * no character counts as supported, until a subclass overrides them.
 */
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Font
{
    public class FontInfo
    {
        public virtual void Load(string i_sFilename) { }
        public virtual void    DrawText        (  Vector2 pos, string text, Color color, float i_fScale, float i_fPriority)
        {}

        public virtual Vector2 MeasureString   (  string i_sString)
        { 
            return Vector2.Zero;
        }

        public virtual bool ContainsChar(char i_char)
        { return false; }
    }
}
