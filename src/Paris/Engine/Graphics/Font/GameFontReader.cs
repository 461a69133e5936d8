/*
 * Content pipeline reader that builds a GameFont from a compiled asset by reading its fields in a
 * fixed order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Font;

namespace Paris.Engine.Graphics.Font
{
	public class GameFontReader : ContentTypeReader<GameFont>
    {
        protected override GameFont Read(ContentReader input, GameFont existingInstance)
        {
            GameFont font = new GameFont();
            // Setting the name loads the texture at once, through the setter's content load.
            font.TextureFilename = input.ReadString();
            // The reads must follow the exact order in which the asset was written. BaseCharacter
            // is not in the stream, so each font read here keeps its default of 32.
            font.Baseline = input.ReadInt32();
            font.CharacterSpacing = input.ReadInt32();
            font.TiledCharacterWidth = input.ReadInt32();
            font.TiledCharacterHeight = input.ReadInt32();
            font.SpaceSize = input.ReadInt32();
            font.Characters = input.ReadObject<List<Rectangle>>();

            return font;
        }

	}
}
