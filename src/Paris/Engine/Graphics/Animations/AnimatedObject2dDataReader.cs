/*
 * Reads an animation sheet from the content pipeline into a new AnimatedObject2dData, ignoring
 * existingInstance. It reads the texture name list first, then the animation list, and
 * ContentReader is sequential, so the two ReadObject calls must stay in the order the asset stores
 * them.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Context;

namespace Paris.Engine.Graphics.Animations
{
    public class AnimatedObject2dDataReader : ContentTypeReader<AnimatedObject2dData>
    {
        protected override AnimatedObject2dData Read(ContentReader input, AnimatedObject2dData existingInstance)
        {
            AnimatedObject2dData data = new AnimatedObject2dData();
            data.TextureFilename = input.ReadObject<List<string>>();
            // Texture names are relative to the sheet's own folder, so the trailing backslash lets
            // each name be appended directly and loaded through the context manager.
            string path = global::System.IO.Path.GetDirectoryName(input.AssetName.Replace(@"\", "/")) + @"\";
            foreach ( string filename in data.TextureFilename )
            {
                data.Texture.Add( ContextManager.Singleton().LoadContent<Texture2D>(path + filename) );
            }
            data.AnimationList = input.ReadObject<List<AnimatedObject2dData.Animation>>();

            return data;
        }
    }
}
