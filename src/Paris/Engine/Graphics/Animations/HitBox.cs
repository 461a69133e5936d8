/*
 * Content-pipeline readers that rebuild the hitboxes, frames and animations used by
 * AnimatedObject2dData from compiled binary content. Each reader reads its fields in a fixed
 * stream order that must match what was written, and it ignores existingInstance, always returning
 * a new value. FrameReader hands its hitbox list to the reader for HitBox elements, and
 * AnimationReader does the same for its frame list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Graphics.Animations
{
    public class HitBoxReader : ContentTypeReader<AnimatedObject2dData.HitBox>
    {
        protected override AnimatedObject2dData.HitBox Read(ContentReader input, AnimatedObject2dData.HitBox existingInstance)
        {
            // C# evaluates arguments left to right, so the four integers are read in the order X,
            // Y, Width, Height. The enum cast does not check its value, so integers other than 1
            // or 2 pass through unchanged.
            return new AnimatedObject2dData.HitBox
                   {
                       boxtype = (AnimatedObject2dData.HitBoxType)input.ReadInt32(),
                       rect = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32())
                   };
        }
    }

    public class FrameReader : ContentTypeReader<AnimatedObject2dData.Frame>
    {
        protected override AnimatedObject2dData.Frame Read(ContentReader input, AnimatedObject2dData.Frame existingInstance)
        {
            // The stream order is hitboxes, position, rectangle, duration, which differs from the
            // field order in the struct; only the stream order matters here.
            return new AnimatedObject2dData.Frame
                   {
                       hitboxes = input.ReadObject<global::System.Collections.Generic.List<AnimatedObject2dData.HitBox>>(),
                       pos = input.ReadVector2(),
                       rect = new Rectangle(input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32()),
                       frameDuration = input.ReadSingle()
                   };
        }
    }

    public class AnimationReader : ContentTypeReader<AnimatedObject2dData.Animation>
    {
        protected override AnimatedObject2dData.Animation Read(ContentReader input, AnimatedObject2dData.Animation existingInstance)
        {
            // Name and the looping flag come before the frame list in the stream.
            return new AnimatedObject2dData.Animation
                   {
                       name = input.ReadString(),
                       cycleOnLastFrame = input.ReadBoolean(),
                       frame = input.ReadObject<global::System.Collections.Generic.List<AnimatedObject2dData.Frame>>()
                   };
        }
    }
}
