/*
 * Loads a list of fonts and addresses each one by position, so a font ID is its index in loading
 * order across all LoadFonts calls. Drawing, measuring and lookup forward to the chosen FontInfo
 * after an ID check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.System.Helper;
using Paris.System.Helper;
using Paris.System;
using Paris.Engine.Context;
using Paris.System.Utilities;

namespace Paris.Engine.Graphics.Font
{
    public class FontManager
    {
        private List<FontInfo> m_fonts = new List<FontInfo>();

        public int Count { get { return m_fonts.Count; } }

        public void LoadFonts(string[] i_fontList)
        {
            for (int i = 0; i < i_fontList.Length; ++i)
            {
                // Example: ["Title.spritefont", "Hud.xnb"] gives ID 0 a SpriteFontInfo and ID 1 a
                // GameFontInfo. The extension check ignores case, and each path is loaded after
                // PathManager.RemoveFileExtension.
                string extension = Path.GetExtension(i_fontList[i]).ToLower();
                if (extension == ".spritefont")
                {
                    m_fonts.Add(new SpriteFontInfo());
                }
                else
                {
                    m_fonts.Add(new GameFontInfo());
                }

                m_fonts[m_fonts.Count - 1].Load(PathManager.RemoveFileExtension(i_fontList[i]));
            }
        }

        public void DrawText(int i_fontID, Vector2 pos, string text, Color color, float i_fScale, float i_fPriority)
        {
            // Asserts that the ID is below Count before indexing.
            Assert.Throw(i_fontID < m_fonts.Count, "Invalid font");

            m_fonts[i_fontID].DrawText(pos, text, color, i_fScale, i_fPriority);
        }

        public Vector2 MeasureString(int i_fontID, string i_sString)
        {
            Assert.Throw(i_fontID < m_fonts.Count, "Invalid font");

            return m_fonts[i_fontID].MeasureString(i_sString);
        }

        public FontInfo GetFontInfo(int i_fontID)
        {
            Assert.Throw(i_fontID < m_fonts.Count, "Invalid font");

            return m_fonts[i_fontID];
        }

        public bool FontContainsChar(int i_fontID, char i_char)
        {
            // Unlike the other lookups, an ID outside 0 to Count-1 returns false instead of
            // asserting.
            return ((i_fontID >= 0) && (i_fontID < Count)) && (m_fonts[i_fontID].ContainsChar(i_char));
        }
    }
}
