/*
 * Entry point. It parses command-line flags into static settings, then creates and runs the game,
 * which is disposed on exit.
 */
using System;
using Paris.Engine.Context;

namespace Paris
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(String[] args)
        {
            ParamManager.ParseParams(args);
            using(Paris game = new Paris())
                game.Run();
        }
    }

    public static class ParamManager
    {
        public static void ParseParams(String[] args)
        {
            for (int i = 0; i < args.Length; ++i)
            {
                // Flags are compared in lower case, so "-Windowed" also matches.
                if (args[i].ToLower() == "-windowed")
                {
                    Paris.StartWindowed = true;
                }
                else if (args[i].ToLower().StartsWith("-scale="))
                {
                    string sYScale = args[i].Substring("-scale=".Length);
                    int iYScale;
                    // "-scale=2" sets ForcedScale to 2. A value that is not an integer, or is zero
                    // or less, is ignored, as are unknown arguments.
                    if (int.TryParse(sYScale, out iYScale) && iYScale > 0)
                    {
                        global::Paris.Engine.Graphics.Renderer.ForcedScale = iYScale;
                    }
                }
            }
        }
    }
}
