/*
 * Holds sprite-sheet animation data: a list of named animations, each made of frames that give a
 * source rectangle, an anchor position, a duration and hitboxes, plus the textures those
 * rectangles are cut from. The reader classes in HitBox.cs fill in the animation list, and Render
 * draws it. Render picks one frame by animation index and frame index, turns its anchor into a
 * draw origin, and passes the rectangle from the chosen texture to Renderer.Singleton.DrawTexture.
 * Textures must be put into the Texture list before anything is drawn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Engine.Graphics.Animations
{
    public class AnimatedObject2dData
    {
        public struct Animation
        {
            public List<Frame> frame;
            public string name;
            public bool cycleOnLastFrame;
        }

        /// <summary>
        /// Copying a Frame copies rect, pos and frameDuration, but hitboxes is a reference, so the
        /// copy shares the same list.
        /// </summary>
        public struct Frame
        {
            public List<HitBox> hitboxes;
            public Vector2 pos;
            public Rectangle rect;
            public float frameDuration;
        }

        public enum HitBoxType
        {
            HitBox_Attack = 1,
            HitBox_Vulnerability = 2,
        }

        public class HitBox
        {
            public HitBoxType boxtype;
            public Rectangle rect;

            public HitBox()
            {
            }

            /// <summary>
            /// Rectangle is a struct, so the new hitbox gets its own copy of the rectangle and can
            /// be moved without changing the source box.
            /// </summary>
            public HitBox(HitBox i_hitBox)
            {
                boxtype = i_hitBox.boxtype;
                rect = i_hitBox.rect;
            }
        }

        private List<string> m_textureFilename;
        /// <summary>
        /// Starts empty, while m_textureFilename stays null until it is assigned; Render draws
        /// nothing while this list is empty.
        /// </summary>
        private List<Texture2D> m_texture = new List<Texture2D>();
        private List<Animation> m_animationList;

        public AnimatedObject2dData()
        {
            m_animationList = new List<Animation>();
        }

        public List<Animation> AnimationList
        {
            get { return m_animationList; }
            set { m_animationList = value; }
        }

        public List<string> TextureFilename
        {
            get { return m_textureFilename; }
            set { m_textureFilename = value; }
        }

        public List<Texture2D> Texture
        {
            get { return m_texture; }
            set { m_texture = value; }
        }

        public void Render(Vector2 i_vPos, int i_iCurrentAnimation, int i_iCurrentFrame, int i_iCurrentAnimationTexture, bool i_bHorizontalFlipped, bool i_bVerticalFlipped, float i_fRotation, float i_fPriority)
        {
            if (m_texture.Count > 0)
            {
                SpriteEffects flip = SpriteEffects.None;

                // Both indices index List<T> directly, so a value outside the animation or frame
                // list throws ArgumentOutOfRangeException.
                var frame = m_animationList[i_iCurrentAnimation].frame[i_iCurrentFrame];
                // A frame whose rectangle has zero width is treated as an empty frame and skipped.
                if (frame.rect.Width > 0)
                {
                    var vRect = new Vector2(frame.rect.X, frame.rect.Y);
                    var vSize = new Vector2(frame.rect.Width, frame.rect.Height);
                    // The frame position is the offset of the sprite from its anchor, so its
                    // negation is the draw origin: pos (-8,-16) gives origin (8,16).
                    var vCenter = -frame.pos;

                    if (i_bHorizontalFlipped)
                    {
                        flip |= SpriteEffects.FlipHorizontally;
                        // Mirrors the origin so the anchor stays on the same part of the sprite.
                        // With width 32 and origin X 8, the new origin X is 24. Vertical flips
                        // keep the origin Y unchanged.
                        vCenter.X = vSize.X - vCenter.X;
                    }

                    if (i_bVerticalFlipped)
                    {
                        flip |= SpriteEffects.FlipVertically;
                    }

                    // The destination size equals the source size, so frames are drawn unscaled,
                    // and Color.White leaves the texture colours as they are.
                    Renderer.Singleton.DrawTexture(m_texture[i_iCurrentAnimationTexture], vRect, vSize, i_vPos, vSize, i_fRotation, vCenter, flip, Color.White, i_fPriority);
                }
            }
        }
    }
}
