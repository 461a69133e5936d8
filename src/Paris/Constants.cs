/*
 * Fixed, read-only game settings for display mode, content loading and rendering.
 */
using Microsoft.Xna.Framework;
using Paris.System.Utilities;
using Paris.Engine.Save;

namespace Paris
{
    public static class Constants
    {
        public static readonly bool FULLSCREEN = true;
        public static readonly bool USEBIGFILE = true;
        public static readonly bool ONECONTENTMANAGER = false;
        public static readonly int  SOFT_SCALE = 3;
        /// <summary>
        /// A base resolution of 384 by 216, which is a 16:9 aspect ratio.
        /// </summary>
        public static readonly Vector2 GAME_SCREENSIZE = new Vector2(384f, 216f);
        public static readonly int RENDERER_CIRCLE_DEGREE_INCREMENT = 10;
    }
}
