/*
 * Settings type with no state, only a default constructor.
 */
using Microsoft.Xna.Framework;

namespace Paris.Game.Data
{
    public class GlobalGameSettings
    {
        public GlobalGameSettings()
        {
        }
    }
}
