/*
 * Draws and measures text with an XNA SpriteFont loaded through the context manager under the
 * given name. Drawing and measuring fall back to the base class behaviour while no font is loaded.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Context;
using Paris.Engine.Graphics;

namespace Paris.Engine.Graphics.Font
{
    public class SpriteFontInfo : FontInfo
    {
        private SpriteFont m_spriteFont;

        public override void Load(string i_sFilename)
        {
            base.Load(i_sFilename);

            m_spriteFont = ContextManager.Singleton().LoadContent<SpriteFont>(i_sFilename);
        }

        public override void DrawText(Vector2 pos, string text, Color color, float i_fScale, float i_fPriority)
        {
            base.DrawText(pos, text, color, i_fScale, i_fPriority);

            if (m_spriteFont != null)
            {
                // Uses rotation 0, a zero origin and no flip, and i_fPriority becomes the sprite's
                // layer depth, which BackToFront batches sort by.
                Renderer.Singleton.SpriteBatch.DrawString(m_spriteFont, text, pos, color, 0, Vector2.Zero, i_fScale, SpriteEffects.None, i_fPriority);
            }
        }

        public override Vector2 MeasureString(string i_sString)
        {
            if (m_spriteFont != null)
            {
                return m_spriteFont.MeasureString(i_sString);
            }
            
            return base.MeasureString(i_sString);
        }

        public override bool ContainsChar(char i_char)
        {
            if (m_spriteFont != null)
            {
                return m_spriteFont.Characters.Contains(i_char);
            }

            return base.ContainsChar(i_char);
        }
    }
}
