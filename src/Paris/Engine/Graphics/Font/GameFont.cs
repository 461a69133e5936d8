/*
 * Holds a bitmap font: a texture plus one source rectangle per character, indexed by character
 * code minus BaseCharacter. Loading the texture happens as a side effect of setting
 * TextureFilename. The static Render walks a string, moving a pen from left to right and drawing
 * each known glyph through the Renderer. GameFontReader fills these properties, and GameFontInfo
 * uses the same layout rules to measure strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace Paris.Engine.Graphics.Font
{
	public class GameFont
    {
        public string TextureFilename
        {
            get{ return m_sTextureFilename; }
            // The texture is loaded only when the name changes to a non-empty value. Setting ""
            // stores the empty name but keeps any texture already loaded.
            set
            {
                if ( m_sTextureFilename != value && value != "" )
                {
                    m_texture = global::Paris.Engine.Context.ContextManager.Singleton().LoadContent<Texture2D>(value);
                }
                m_sTextureFilename = value;
            }
        }

        public int Baseline             { get { return m_iBaseline        ; } set { m_iBaseline         = value;} }
        public int CharacterSpacing     { get { return m_iSpacing         ; } set { m_iSpacing        = value;} }
        public int TiledCharacterWidth  { get { return m_iWidth           ; } set { m_iWidth          = value;} }
        public int TiledCharacterHeight { get { return m_iHeight          ; } set { m_iHeight         = value;} }
        public int BaseCharacter        { get { return m_iBaseCharacterID ; } set { m_iBaseCharacterID= value;} }
        public int SpaceSize            { get { return m_iSpaceWidth      ; } set { m_iSpaceWidth     = value;} }
        /// <summary>
        /// Index 0 holds the glyph for BaseCharacter, index 1 the next code, and so on.
        /// </summary>
        public List<Rectangle> Characters { get { return m_characters;} set{ m_characters = value; } }
        
        private string				m_sTextureFilename    = ""; 

        private int					m_iWidth                = 8;
        private int					m_iHeight               = 8;
        private int					m_iBaseline             = 8;
        /// <summary>
        /// Code of the first glyph in Characters; the default of 32 makes index 0 the glyph for a
        /// space.
        /// </summary>
        private int					m_iBaseCharacterID      = 32;
        private int					m_iSpaceWidth           = 4;
        private int					m_iSpacing;
        private List<Rectangle>		m_characters = new List<Rectangle>();

        private Texture2D m_texture=null;

        // The colour is baked into each font's texture (OutlineWhite, OutlineBeige), so i_color is not applied.
        public void Render(Vector2 i_vpos, string i_text, Color i_color, float i_fScale)
        {
            // Draws nothing until a texture has been loaded through TextureFilename.
            if ( m_texture != null )
            {
                Render(Renderer.Singleton, i_text, i_vpos, m_texture, Characters, CharacterSpacing, BaseCharacter, Baseline, SpaceSize, i_fScale);
            }
        }

        /// <summary>
        /// Shares its pen rules with GameFontInfo.MeasureString, except that here every advance is
        /// multiplied by i_fScale. Changing one without the other makes measured and drawn widths
        /// disagree.
        /// </summary>
        public static void Render( Renderer i_renderer, string i_sText, Vector2 i_vPos, Texture2D i_texture
                                            ,List<Rectangle> i_characters, int i_spacing, int i_baseCharacter, int i_baseline, int i_spaceSize, float i_fScale)
        {
            Vector2 vPos = i_vPos;		
		    // The caller's Y marks the baseline, so the pen moves up by the scaled baseline to
		    // reach the top of the glyphs.
		    vPos.Y -= i_baseline * i_fScale;
            for ( int i = 0; i < i_sText.Length; i++ )
            {
                int character = i_sText[i];
                // A space is never looked up in the glyph table. It only advances the pen, and no
                // inter-character spacing is added for it.
                if ( character == ' ')
                {
                    vPos.X += i_spaceSize * i_fScale;
                }
                else
                {
                    // Turns the character code into a table index; for example, with BaseCharacter
                    // 32, 'A' (65) becomes index 33.
                    character -= i_baseCharacter;
                    // Characters outside the table are skipped entirely: nothing is drawn and the
                    // pen does not move.
                    if ( character >= 0 && character < i_characters.Count )
                    {
                        // The test uses the position in the string, so spacing goes before every
                        // drawn glyph except one in position 0, including a glyph that follows a
                        // space.
                        if(i > 0)
                        {
    				        vPos.X += i_spacing * i_fScale;
                        }

                        Vector2 vSourceTopLeftCorner = new Vector2(i_characters[character].X,i_characters[character].Y); 
		                Vector2 vCharacterSize = new Vector2(i_characters[character].Width,i_characters[character].Height);

                        i_renderer.DrawTexture( i_texture   
                                                ,vSourceTopLeftCorner
                                                ,vCharacterSize
                                                ,vPos
                                                ,vCharacterSize * i_fScale
                                                ,Color.White
                        );

                        // The pen moves by the glyph's own scaled width, so glyphs can differ in
                        // width.
                        vPos.X += vCharacterSize.X * i_fScale;
                    }
                }
            }
        }
    }
}
