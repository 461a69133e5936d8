/*
 * Build-time forms of the game's own content types, read from XNA intermediate XML by the
 * standard XmlImporter, and the writers that store them in the order the game's readers
 * (GameFontReader, AnimatedObject2dDataReader and its Animation, Frame and HitBox readers,
 * EditorObjectReader and PropertyDataReader, SceneReader, PlayfieldReader, LayerReader,
 * TileLayerReader, TileReader and GameObjectDataReader) read.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace WWMD.Pipeline
{
    /// <summary>
    /// GameFontWriter stores these fields in the order they are declared here, with Characters last
    /// as one list of rectangles.
    /// </summary>
    public class GameFontContent
    {
        public string TextureFilename;
        public int Baseline;
        public int CharacterSpacing;
        public int TiledCharacterWidth;
        public int TiledCharacterHeight;
        public int SpaceSize;
        /// <summary>
        /// Starts as an empty list, so a font with no character entries still writes a list.
        /// </summary>
        public List<Rectangle> Characters = new List<Rectangle>();
    }

    public class AnimatedObject2dDataContent
    {
        /// <summary>
        /// AnimatedObject2dDataWriter writes both lists whole, textures first and then animations.
        /// </summary>
        public List<string> Textures = new List<string>();
        public List<AnimationContent> Animations = new List<AnimationContent>();
    }

    // Animation and Frame are structs in the game, so their build-time forms are too: the list
    // writers store value types without a type id.
    public struct AnimationContent
    {
        public string Name;
        public bool CycleOnLastFrame;
        public List<FrameContent> Frames;
    }

    public struct FrameContent
    {
        /// <summary>
        /// When the XML has no HitBoxes element this stays null, and FrameWriter then writes an
        /// empty list in its place.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<HitBoxContent> HitBoxes;
        /// <summary>
        /// When the XML leaves Pos out, it stays at Vector2.Zero.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Pos;
        /// <summary>
        /// FrameWriter stores this as four separate ints rather than through a Rectangle writer.
        /// </summary>
        public Rectangle Rect;
        public float Duration;
    }

    public class HitBoxContent
    {
        public int Type;
        public Rectangle Rect;
    }

    /// <summary>
    /// A game object template: the class to create and the properties to set on it.
    /// </summary>
    public class GameObjectTemplateContent
    {
        public string TypeName;
        public List<PropertyContent> Properties = new List<PropertyContent>();
    }

    public struct PropertyContent
    {
        public string Name;
        /// <summary>
        /// This is written with WriteObject, so its writer is chosen by the runtime type of the
        /// value it holds, and each type used here needs a writer the pipeline can find.
        /// </summary>
        public object Value;
    }

    /// <summary>
    /// A level: its playfield's path, what the scene shows and plays, and its object list.
    /// </summary>
    public class SceneContent
    {
        public string PlayfieldPath;
        /// <summary>
        /// An optional field that the XML omits keeps its default: TypeOfLevel is 0, Offset is
        /// zero, and the strings and UseEarclip take the initializers below.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int TypeOfLevel;
        [ContentSerializer(Optional = true)]
        public Vector2 Offset;
        public Color BackgroundColor;
        [ContentSerializer(Optional = true)]
        public string HUDType = "";
        [ContentSerializer(Optional = true)]
        public string SceneMusicCue = "";
        [ContentSerializer(Optional = true)]
        public bool UseEarclip = true;
        /// <summary>
        /// GameObjectDataWriter writes each entry, using the same layout as a template.
        /// </summary>
        public List<GameObjectDataContent> GameObjects = new List<GameObjectDataContent>();
    }

    /// <summary>
    /// One object of a level's list: a type name or a template path, and its properties.
    /// </summary>
    public class GameObjectDataContent : GameObjectTemplateContent
    {
    }

    public class PlayfieldContent
    {
        /// <summary>
        /// This list can hold TileLayerContent entries as well as plain layers; the list writer
        /// picks each element's writer from its runtime type, so a tile layer goes to
        /// TileLayerWriter.
        /// </summary>
        public List<LayerContent> Layers = new List<LayerContent>();
    }

    public class LayerContent
    {
        public string Description;
        [ContentSerializer(Optional = true)]
        public bool Hidden;
    }

    /// <summary>
    /// Rows are written top to bottom, one digit a tile id (0 is empty); the game's map is
    /// indexed by column first.
    /// </summary>
    public class TileLayerContent : LayerContent
    {
        public int TilesetWidth;
        public int TileSize;
        /// <summary>
        /// These three ints are written right after the base layer fields, in the order they are
        /// declared here.
        /// </summary>
        public int TileScale;
        public List<string> Rows = new List<string>();
        /// <summary>
        /// Declared last and written last, after the tile map.
        /// </summary>
        public string TilesetFilename;
    }

    public class TileContent
    {
        public int Id;
        /// <summary>
        /// Nothing in this file sets Effect, so every tile built from Rows carries 0.
        /// </summary>
        public int Effect;
    }

    /// <summary>
    /// One column of a tile map. The standard list writer can't name the game's type for a list
    /// of lists, so a column is written as the list of tiles the game reads.
    /// </summary>
    public class TileColumnContent : List<TileContent>
    {
    }

    [ContentTypeWriter]
    public class SceneWriter : ContentTypeWriter<SceneContent>
    {
        protected override void Write(ContentWriter output, SceneContent value)
        {
            // SceneReader must read in exactly this order, so adding, removing or moving a field
            // here needs the same change in the reader.
            output.Write(value.PlayfieldPath);
            output.Write(value.TypeOfLevel);
            output.Write(value.Offset);
            // Unlike the scalar fields around it, the color goes through WriteObject, so it is
            // stored as an object and has to be read back as one.
            output.WriteObject(value.BackgroundColor);
            output.Write(value.HUDType);
            output.Write(value.SceneMusicCue);
            output.Write(value.UseEarclip);
            // The object list comes last and is written as one list through the standard list
            // writer.
            output.WriteObject(value.GameObjects);
        }

        /// <summary>
        /// The game looks up its reader and runtime type by these exact names, including the WWMD
        /// assembly.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Scene.SceneReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Scene.Scene2d, WWMD"; }
    }

    [ContentTypeWriter]
    public class GameObjectDataWriter : ContentTypeWriter<GameObjectDataContent>
    {
        protected override void Write(ContentWriter output, GameObjectDataContent value)
        {
            // This writes the template fields through GameObjectTemplateWriter with no type id in
            // front, so an object in a level has a template's layout: TypeName first, then the
            // property list.
            output.WriteRawObject<GameObjectTemplateContent>(value);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.GameObjectDataReader, WWMD"; }
        /// <summary>
        /// The plus sign names a type nested inside GameObjectLayer.
        /// </summary>
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.GameObjectLayer+GameObjectData, WWMD"; }
    }

    [ContentTypeWriter]
    public class PlayfieldWriter : ContentTypeWriter<PlayfieldContent>
    {
        protected override void Write(ContentWriter output, PlayfieldContent value)
        {
            // Only the layer list is stored here; each layer's own writer adds that layer's
            // fields.
            output.WriteObject(value.Layers);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.PlayfieldReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.Playfield, WWMD"; }
    }

    [ContentTypeWriter]
    public class LayerWriter : ContentTypeWriter<LayerContent>
    {
        protected override void Write(ContentWriter output, LayerContent value)
        {
            // TileLayerWriter repeats these two values at the start of a tile layer through
            // WriteRawObject.
            output.Write(value.Description);
            output.Write(value.Hidden);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.Layer+LayerReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.Layer, WWMD"; }
    }

    [ContentTypeWriter]
    public class TileLayerWriter : ContentTypeWriter<TileLayerContent>
    {
        protected override void Write(ContentWriter output, TileLayerContent value)
        {
            // The base layer fields go first and carry no type id, so a tile layer begins the same
            // way as any other layer.
            output.WriteRawObject<LayerContent>(value);
            output.Write(value.TilesetWidth);
            output.Write(value.TileSize);
            output.Write(value.TileScale);
            // The row strings become a column-first map; for Rows "120" and "003", the columns are
            // [1,0], [2,0] and [0,3], each listing its tiles from top to bottom.
            List<TileColumnContent> map = new List<TileColumnContent>();
            // The width comes from the first row, so Rows needs at least one entry, and every row
            // needs at least as many characters as the first.
            for (int x = 0; x < value.Rows[0].Length; x++)
            {
                TileColumnContent column = new TileColumnContent();
                foreach (string row in value.Rows)
                    column.Add(new TileContent { Id = row[x] - '0' });
                map.Add(column);
            }
            // Each column is a TileColumnContent, so TileColumnWriter writes it and the game reads
            // it back as a list of tiles.
            output.WriteObject(map);
            output.Write(value.TilesetFilename);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.TileLayer+TileLayerReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.TileLayer, WWMD"; }
    }

    [ContentTypeWriter]
    public class TileColumnWriter : ContentTypeWriter<TileColumnContent>
    {
        /// <summary>
        /// This writes the same layout as the standard list writer, a count followed by each
        /// element, which is why the runtime reader below is the framework's ListReader for the
        /// game's Tile.
        /// </summary>
        protected override void Write(ContentWriter output, TileColumnContent value)
        {
            output.Write(value.Count);
            // Each tile goes through WriteObject, so TileWriter stores it.
            foreach (TileContent tile in value)
                output.WriteObject(tile);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Microsoft.Xna.Framework.Content.ListReader`1[[Paris.Engine.Graphics.Playfield.Tile, WWMD]]"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "System.Collections.Generic.List`1[[Paris.Engine.Graphics.Playfield.Tile, WWMD]]"; }
    }

    [ContentTypeWriter]
    public class TileWriter : ContentTypeWriter<TileContent>
    {
        protected override void Write(ContentWriter output, TileContent value)
        {
            // Two ints: Id first, then Effect.
            output.Write(value.Id);
            output.Write(value.Effect);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.TileReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Playfield.Tile, WWMD"; }
    }

    [ContentTypeWriter]
    public class GameObjectTemplateWriter : ContentTypeWriter<GameObjectTemplateContent>
    {
        protected override void Write(ContentWriter output, GameObjectTemplateContent value)
        {
            // The type name comes first, followed by the property list as one list of
            // PropertyContent.
            output.Write(value.TypeName);
            output.WriteObject(value.Properties);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.EditorObjectReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.GameObject2d, WWMD"; }
    }

    [ContentTypeWriter]
    public class PropertyWriter : ContentTypeWriter<PropertyContent>
    {
        protected override void Write(ContentWriter output, PropertyContent value)
        {
            // The reader takes the name first and then reads the value as an object.
            output.Write(value.Name);
            output.WriteObject(value.Value);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.PropertyDataReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.PropertyData, WWMD"; }
    }

    [ContentTypeWriter]
    public class GameFontWriter : ContentTypeWriter<GameFontContent>
    {
        protected override void Write(ContentWriter output, GameFontContent value)
        {
            // The texture path comes first, then five ints, then the character rectangles, in the
            // order GameFontReader reads them.
            output.Write(value.TextureFilename);
            output.Write(value.Baseline);
            output.Write(value.CharacterSpacing);
            output.Write(value.TiledCharacterWidth);
            output.Write(value.TiledCharacterHeight);
            output.Write(value.SpaceSize);
            output.WriteObject(value.Characters);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Font.GameFontReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Font.GameFont, WWMD"; }
    }

    [ContentTypeWriter]
    public class AnimatedObject2dDataWriter : ContentTypeWriter<AnimatedObject2dDataContent>
    {
        protected override void Write(ContentWriter output, AnimatedObject2dDataContent value)
        {
            // Textures are written before the animations.
            output.WriteObject(value.Textures);
            output.WriteObject(value.Animations);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.AnimatedObject2dDataReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.AnimatedObject2dData, WWMD"; }
    }

    [ContentTypeWriter]
    public class AnimationWriter : ContentTypeWriter<AnimationContent>
    {
        protected override void Write(ContentWriter output, AnimationContent value)
        {
            output.Write(value.Name);
            // The cycle flag sits between the name and the frame list.
            output.Write(value.CycleOnLastFrame);
            output.WriteObject(value.Frames);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.AnimationReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.AnimatedObject2dData+Animation, WWMD"; }
    }

    [ContentTypeWriter]
    public class FrameWriter : ContentTypeWriter<FrameContent>
    {
        protected override void Write(ContentWriter output, FrameContent value)
        {
            // A missing hit box list is written as an empty one, so frames from XML without hit
            // boxes still read back with a count of zero.
            output.WriteObject(value.HitBoxes ?? new List<HitBoxContent>());
            // Pos is written raw as its two floats, with no type id.
            output.Write(value.Pos);
            // The rectangle is spelled out as X, Y, Width and Height ints, and Duration follows it
            // as a float.
            output.Write(value.Rect.X);
            output.Write(value.Rect.Y);
            output.Write(value.Rect.Width);
            output.Write(value.Rect.Height);
            output.Write(value.Duration);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.FrameReader, WWMD"; }
        /// <summary>
        /// Like Animation and HitBox, Frame is named as a type nested inside AnimatedObject2dData.
        /// </summary>
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.AnimatedObject2dData+Frame, WWMD"; }
    }

    [ContentTypeWriter]
    public class HitBoxWriter : ContentTypeWriter<HitBoxContent>
    {
        protected override void Write(ContentWriter output, HitBoxContent value)
        {
            // Type comes first, then the rectangle as four ints in the same X, Y, Width, Height
            // order that FrameWriter uses.
            output.Write(value.Type);
            output.Write(value.Rect.X);
            output.Write(value.Rect.Y);
            output.Write(value.Rect.Width);
            output.Write(value.Rect.Height);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.HitBoxReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.AnimatedObject2dData+HitBox, WWMD"; }
    }
}
