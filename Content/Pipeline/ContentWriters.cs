/*
 * Build-time forms of the game's own content types, read from XNA intermediate XML by the
 * standard XmlImporter, and the writers that store them in the order the game's readers
 * (GameFontReader, AnimatedObject2dDataReader and its Animation, Frame and HitBox readers,
 * EditorObjectReader and PropertyDataReader) read.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace WWMD.Pipeline
{
    public class GameFontContent
    {
        public string TextureFilename;
        public int Baseline;
        public int CharacterSpacing;
        public int TiledCharacterWidth;
        public int TiledCharacterHeight;
        public int SpaceSize;
        public List<Rectangle> Characters = new List<Rectangle>();
    }

    public class AnimatedObject2dDataContent
    {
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
        [ContentSerializer(Optional = true)]
        public List<HitBoxContent> HitBoxes;
        [ContentSerializer(Optional = true)]
        public Vector2 Pos;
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
        public object Value;
    }

    [ContentTypeWriter]
    public class GameObjectTemplateWriter : ContentTypeWriter<GameObjectTemplateContent>
    {
        protected override void Write(ContentWriter output, GameObjectTemplateContent value)
        {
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
            output.WriteObject(value.HitBoxes ?? new List<HitBoxContent>());
            output.Write(value.Pos);
            output.Write(value.Rect.X);
            output.Write(value.Rect.Y);
            output.Write(value.Rect.Width);
            output.Write(value.Rect.Height);
            output.Write(value.Duration);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.FrameReader, WWMD"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "Paris.Engine.Graphics.Animations.AnimatedObject2dData+Frame, WWMD"; }
    }

    [ContentTypeWriter]
    public class HitBoxWriter : ContentTypeWriter<HitBoxContent>
    {
        protected override void Write(ContentWriter output, HitBoxContent value)
        {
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
