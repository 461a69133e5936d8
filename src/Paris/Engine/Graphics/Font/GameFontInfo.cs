/*
 * Font implementation backed by a GameFont loaded through the content manager. Drawing passes
 * straight to GameFont.Render. Measuring and the character check repeat GameFont's index
 * arithmetic without any scaling. Every member falls back to the empty base behaviour while no
 * font is loaded.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Context;

namespace Paris.Engine.Graphics.Font
{
	public class GameFontInfo : FontInfo
	{
        private GameFont m_gameFont;

        public GameFont Font
        {
            get { return m_gameFont; }
        }
        public override void Load(string i_sFilename)
        {
            base.Load(i_sFilename);
            // The file name is passed to the content manager as it is, and GameFontReader builds
            // the font from it.
            m_gameFont = ContextManager.Singleton().LoadContent<GameFont>(i_sFilename);
        }
        public override void DrawText(Vector2 pos, string text, Color color, float i_fScale, float i_fPriority)
        {
            base.DrawText(pos, text, color, i_fScale, i_fPriority);

            if ( m_gameFont != null )
            {
                m_gameFont.Render(pos, text, color, i_fScale);
            }
        }

        /// <summary>
        /// Height is always the font's tiled character height, whatever the string holds. Width
        /// follows the same rules as GameFont.Render at scale 1. For example, "AB" with glyph
        /// widths 6 and 7 and spacing 1 gives 6 + 7 + 1 = 14.
        /// </summary>
        public override Vector2 MeasureString(string i_sString)
        {
            if ( m_gameFont != null )
            {
                Vector2 vSize = new Vector2(0, m_gameFont.TiledCharacterHeight);

                for ( int i = 0; i < i_sString.Length; i++ )
                {
                    int character = i_sString[i];
                    if ( character == ' ' )
                    {
                        vSize.X += m_gameFont.SpaceSize;
                    }
                    else
                    {
                        character -= m_gameFont.BaseCharacter;
                        if ( character >= 0 && character < m_gameFont.Characters.Count )
                        {
                            vSize.X += m_gameFont.Characters[character].Width;

                            if ( i > 0 )
                            {
                                vSize.X += m_gameFont.CharacterSpacing;
                            }
                        }
                    }
                }

                return vSize;
            }
            return base.MeasureString(i_sString);
        }

        public override bool ContainsChar(char i_char)
        {
            if ( m_gameFont != null )
            {
                // This is a pure range check on the index, so with BaseCharacter 32 a space counts
                // as contained when the table is not empty, even though Render never draws a glyph
                // for it.
                int character = i_char - m_gameFont.BaseCharacter;
                return (character >= 0 && character < m_gameFont.Characters.Count);
            }
            return base.ContainsChar(i_char);
        }
	}
}
