/*
 * Maps each sound effect to its content asset path: a SoundType cast to int indexes Sounds, so the
 * enum and the array must keep the same order.
 */
using Microsoft.Xna.Framework;

namespace Paris.Game.Data
{
    public class SFXHeader 
    {
        public enum SoundType
        {
            Batterybump=0,
            Batterypickup,
            Earthquake,
            Jump,
            Kidscream,
            Nuclearexplosion,
            Title,
            /// <summary>
            /// Count is 7, the number of paths, so it sizes per-sound tables rather than naming a
            /// sound.
            /// </summary>
            Count
        };
        public static readonly string[] Sounds = new string[]
        {
            @"Audio\SFX\BatteryBump",
            @"Audio\SFX\BatteryPickup",
            @"Audio\SFX\Earthquake",
            @"Audio\SFX\Jump",
            @"Audio\SFX\KidScream",
            @"Audio\SFX\NuclearExplosion",
            @"Audio\SFX\title",
        };
        
    }
}
