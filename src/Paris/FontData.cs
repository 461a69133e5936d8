/*
 * Lists the font assets the renderer loads, where each FontType value is the index of its asset
 * path in RENDERER_FONT_LIST.
 */
using Paris.Engine.Graphics;
using Microsoft.Xna.Framework;

namespace Paris
{
    public class FontData
    {
        public enum FontType
        {
            FontType_Game = 0,
            FontType_Menu = 1,
            FontType_Options = 2,
            FontType_Debug = 3,
            /// <summary>
            /// FontType_Count comes out as 4 and must stay equal to the length of
            /// RENDERER_FONT_LIST, so the two lists change together.
            /// </summary>
            FontType_Count,
            FontType_Default = FontType_Game,
        }
        public static readonly string[] RENDERER_FONT_LIST = new string[]
        {
			"Fonts\\GameFont.spritefont",
            "Fonts\\OutlineWhiteSettings.xml",
            "Fonts\\OutlineBeigeSettings.xml",
            "Fonts\\DebugFont.spritefont",
        };

        public FontData()
        {
            
        }
    }
}
