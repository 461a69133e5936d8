/*
 * Tracks the frame rate from the last frame's elapsed time and draws it, with the assembly
 * version, in red near the bottom-right corner. Init does nothing.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Paris.System.Stats
{
    public static class Stats
    {
        private static double m_fps = 0;

        public static void Init(ContentManager content)
        {
        }

        public static void Tick(GameTime gameTime)
        {
            // Example: 0.016 s elapsed gives 62.5, and a zero-length frame gives infinity under
            // double division.
            m_fps = 1.0 / gameTime.ElapsedGameTime.TotalSeconds;
        }

        public static void Render()
        {
            // Offsets from ScreenSize by 60 px left and 32 or 16 px up, stacking the two lines.
            Engine.Graphics.Renderer.Singleton.DrawText(Engine.Graphics.Renderer.Singleton.ScreenSize - new Vector2(60.0f, 32.0f), string.Format("{0:N}",m_fps), Color.Red);
            Engine.Graphics.Renderer.Singleton.DrawText(Engine.Graphics.Renderer.Singleton.ScreenSize - new Vector2(60.0f, 16.0f), Assembly.GetExecutingAssembly().GetName().Version.ToString(), Color.Red);
        }
    }
}
