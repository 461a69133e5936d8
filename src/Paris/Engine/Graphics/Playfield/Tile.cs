/*
 * Holds one playfield tile: its id, a sprite flip effect and a texture id. TileReader builds tiles
 * from content data, and CollidingWithTile tests the tile against a collision bitmask.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Physic;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Playfield
{
    public class Tile
    {
        public Tile()
        {
        }

        public Tile(int id)
        {
            tileId = id;
            effect = SpriteEffects.None;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every field is a value type, so the clone is fully
        /// independent of the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public bool CollidingWithTile(Vector2 l_vPos, PlayfieldMask i_mask)
        {
            if (tileId > 0)
            {
                // Tile id n maps to bit n-1. For example, id 3 gives 1 << 2 = 4, so it collides
                // only when i_mask has bit 4 set. Id 0 and below never collide.
                PlayfieldMask tileMask = (PlayfieldMask)(1 << (tileId - 1));
                return (tileMask & i_mask) != 0;
            }

            return false;
        }

        public int tileId;
        public SpriteEffects effect;
        public int textureID;
    }

    public class TileReader : ContentTypeReader<Tile>
    {
        protected override Tile Read(ContentReader input, Tile existingInstance)
        {
            // Reads the id and then the effect, which is the order the content was written in.
            // textureID is not read and stays 0.
            return new Tile(input.ReadInt32()) { effect = (SpriteEffects)input.ReadInt32() };
        }
    }
}
