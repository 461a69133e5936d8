/*
 * Plays one sprite animation from a loaded animation set. Setting AnimationSetPath loads the data,
 * setting CurrentAnimation picks a clip and restarts it, and Tick advances one frame whenever the
 * current frame's duration runs out; Render and GetCurrentFrameRect then use the current clip and
 * frame. Tick, Render and GetCurrentFrameRect check for loaded data, while CurrentFrame and both
 * duration members index it directly, so a set must be loaded first. Paused, Finished and
 * JustChangedFrames are shared between Tick and the setters.
 */
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Types;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Graphics.Animations
{
    public class AnimatedObject2d
    {
        private bool m_bVisible = true;

        private int m_currentFrame = 0;
        private int m_currentAnimation = 0;
        private int m_currentAnimationTexture = 0;
        /// <summary>
        /// Seconds left on the current frame; Tick subtracts elapsed time and acts once this drops
        /// below zero.
        /// </summary>
        private double m_delay = 0;
        private Vector2 m_position = Vector2.Zero;

        private float m_fRotation = 0.0f;
        
        private bool m_bPaused = false;
        /// <summary>
        /// When true, the clip stops on its last frame instead of looping; it is recopied from the
        /// clip each time CurrentAnimation is set.
        /// </summary>
        private bool m_bCycleOnLastFrame = false;
        private bool m_bFinished = false;
        private bool m_bHorizontalFlipped = false;
        private bool m_bVerticalFlipped = false;
        /// <summary>
        /// True only for the Tick that moved to a new frame, or right after CurrentAnimation is
        /// set; every Tick clears it first.
        /// </summary>
        private bool m_bChangedFrames = false;

        private bool m_bAlignScreen = false;

        private string m_sAnimationSetPath = "";

        private AnimatedObject2dData m_animationData = null;



        public AnimatedObject2d()
        {

        }

        public bool AlignScreen
        {
            get { return m_bAlignScreen; }
            set { m_bAlignScreen = value; }
        }

        public bool Ready
        {
            get { return m_animationData != null; }
        }

        #region COMMON_GAMEOBJECT2D_INTERFACE

        public string AnimationSetPath
        {
            get { return m_sAnimationSetPath; }
            set
            {
                // An empty path is ignored and the previously loaded set stays in use.
                if (value != "")
                {
                    m_sAnimationSetPath = value;
                    m_animationData = ContextManager.Singleton().LoadContent<AnimatedObject2dData>(m_sAnimationSetPath);

                    m_currentFrame = 0;
                    // The clip index is kept if the new set has that many clips, else it falls
                    // back to 0. The delay is zeroed, so the first Tick with any elapsed time
                    // leaves frame 0 at once: 0 - 0.016 is below zero.
                    if (m_currentAnimation >= m_animationData.AnimationList.Count)
                        m_currentAnimation = 0;
                    m_delay = 0.0;
                    m_bFinished = false;
                }
            }
        }

        public bool Paused
        {
            get { return m_bPaused; }
            set { m_bPaused = value; }
        }

        public bool Finished
        {
            get { return m_bFinished; }
        }

        #endregion

        #region ANIMATED_OBJECT2D_INTERFACE

        public int CurrentFrameID
        {
            get { return m_currentFrame; }
            set
            {
                m_currentFrame = value;
                // Clamped to 0..frame count-1; with 4 frames, 7 becomes 3 and -2 becomes 0. The
                // delay and JustChangedFrames are left unchanged.
                if (m_currentFrame < 0)
                {
                    m_currentFrame = 0;
                    return;
                }
                if (m_currentFrame >= CurrentAnimationFrameCount)
                {
                    m_currentFrame = CurrentAnimationFrameCount - 1;
                }

            }
        }

        public AnimatedObject2dData.Frame CurrentFrame
        {
            // Dereferences the animation data directly, so it throws if no set is loaded.
            get { return m_animationData.AnimationList[CurrentAnimation].frame[CurrentFrameID]; }
        }

        public int CurrentAnimation
        {
            get { return m_currentAnimation; }
            set
            {
                if (m_animationData != null)
                {
                    // An index past the last clip falls back to clip 0. Any assignment, even of
                    // the current index, restarts the clip: frame 0, unpaused, not finished and
                    // visible.
                    if (m_animationData.AnimationList.Count <= value)
                    {
                        m_currentAnimation = 0;
                    }
                    else
                    {
                        m_currentAnimation = value;
                    }
                    m_bChangedFrames = true;
                    m_currentFrame = 0;
                    m_bPaused = false;
                    m_bFinished = false;
                    m_bVisible = true;
                    m_bCycleOnLastFrame = m_animationData.AnimationList[m_currentAnimation].cycleOnLastFrame;
                    // Unlike loading a set, this gives the first frame its full duration.
                    m_delay = this.CurrentFrame.frameDuration;
                }
            }
        }

        public int CurrentAnimationTexture
        {
            get { return m_currentAnimationTexture; }
            set
            {
                if (m_animationData != null)
                {
                    // Out-of-range indexes fall back to texture 0; with no set loaded the value is
                    // ignored.
                    if (m_animationData.Texture.Count <= value)
                    {
                        m_currentAnimationTexture = 0;
                    }
                    else
                    {
                        m_currentAnimationTexture = value;
                    }
                }
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Sums the current clip's frame durations in seconds, the unit Tick subtracts; frames of
        /// 0.1, 0.1 and 0.2 give 0.4.
        /// </summary>
        public float CurrentAnimationDuration
        {
            get
            {
                float totalDuration = 0;
                for (int i = 0; i < CurrentAnimationFrameCount; i++)
                {
                    totalDuration += m_animationData.AnimationList[CurrentAnimation].frame[i].frameDuration;
                }

                return totalDuration;
            }
        }

        public int CurrentAnimationFrameCount
        {
            get
            {
                if (m_animationData != null)
                {
                    return m_animationData.AnimationList[m_currentAnimation].frame.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool CycleOnLastFrame
        {
            get { return m_bCycleOnLastFrame; }
            set { m_bCycleOnLastFrame = value; }
        }

        public bool HorizontalFlipped
        {
            get { return m_bHorizontalFlipped; }
            set { m_bHorizontalFlipped = value; }
        }

        public bool VerticalFlipped
        {
            get { return m_bVerticalFlipped; }
            set { m_bVerticalFlipped = value; }
        }

        /// <summary>
        /// 1 normally, -1 when flipped horizontally, so offsets can be multiplied by it to mirror
        /// their direction.
        /// </summary>
        public int HorizontalValue
        {
            get
            {
                if (m_bHorizontalFlipped)
                    return -1;
                else
                    return 1;
            }
        }

        public bool JustChangedFrames
        {
            get { return m_bChangedFrames; }
        }

        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }

        /// <summary>
        /// Read-only; it changes only through SetPosition.
        /// </summary>
        public Vector2 Position2D
        {
            get { return m_position; }
        }

        public float Rotation
        {
            get { return m_fRotation; }
            set { m_fRotation = value; }
        }
        #endregion

        #region PUBLIC_METHODS

        public void Init()
        {
            m_bVisible = true;
            
        }
        public void Uninit()
        {

        }

        /// <summary>
        /// Clears finished, pause, horizontal flip and rotation, but keeps the clip, frame, delay
        /// and vertical flip.
        /// </summary>
        public void Reset()
        {
            m_bFinished = false;
            this.HorizontalFlipped = false;
            m_bPaused = false;
            this.Rotation = 0.0f;
        }

        public void SetPosition(Vector2 i_vNewPos)
        {
            m_position = i_vNewPos;
        }

        public void SetPosition( Vector3 i_vNewPos )
        {
            // Z is subtracted from Y, so a larger Z draws the sprite higher up the screen; (10,
            // 50, 20) becomes (10, 30).
            m_position = new Vector2(i_vNewPos.X, i_vNewPos.Y - i_vNewPos.Z);
        }

        public void Tick(GameTime gameTime)
        {
            this.m_bChangedFrames = false;
            if (m_bPaused == false)
            {
                if (m_animationData != null)
                {
                    // The previous tick's finished state is saved, then cleared, so Finished
                    // reports only this tick.
                    bool wasFinished = m_bFinished;
                    m_bFinished = false;

                    m_delay -= gameTime.ElapsedGameTime.TotalSeconds;

                    // At most one frame advances per tick, however much time has passed; any
                    // overshoot is dropped when the delay is reset to the next frame's full
                    // duration.
                    if (m_delay < 0)
                    {
                        AnimatedObject2dData.Animation currentAnimation = m_animationData.AnimationList[m_currentAnimation];

                        // On a looping clip of 3 frames, when frame 2 expires the first tick only
                        // sets Finished and keeps the negative delay. The next tick sees
                        // wasFinished and wraps to frame 0, so the last frame is held one extra
                        // tick.
                        if (m_currentFrame + 1 >= currentAnimation.frame.Count)
                        {
                            if (CycleOnLastFrame)
                            {
                                // While paused, Tick does nothing, so Finished stays true until
                                // Paused is cleared or CurrentAnimation is set.
                                m_bPaused = true;
                                m_bFinished = true;
                            }
                            else if( wasFinished )
                            {
                                this.m_bChangedFrames = true;
                                m_currentFrame = 0;
                            }
                            else
                                m_bFinished = true;
                        }
                        else
                        {
                            m_currentFrame++;
                            this.m_bChangedFrames = true;
                        }

                        // The delay is reset only on a frame change; on the held last frame it
                        // stays negative so the next tick acts again.
                        if( m_bChangedFrames )
                            m_delay = this.CurrentFrame.frameDuration;
                    }
                }
            }
        }

        /// <summary>
        /// Assigns AnimationSetPath, which loads the set, and returns the same value.
        /// </summary>
        private string PathChanged(string value)
        {
            this.AnimationSetPath = value;
            return value;
        }

        /// <summary>
        /// Returns the frame's source size placed at the position plus the frame offset, truncated
        /// to int: position (100,50), offset (-8,-16) and a 16x32 frame give (92,34,16,32).
        /// </summary>
        public Rectangle GetCurrentFrameRect()
        {
            Vector2 vGoalPosition = this.m_position;
            if (this.m_animationData != null)
            {
                AnimatedObject2dData.Animation currentAnimation = this.m_animationData.AnimationList[this.m_currentAnimation];
                Rectangle frameRect = currentAnimation.frame[this.m_currentFrame].rect;
                Vector2 vNewPos = vGoalPosition + currentAnimation.frame[m_currentFrame].pos;
                frameRect.X = (int)vNewPos.X;
                frameRect.Y = (int)vNewPos.Y;
                return frameRect;

            }
            else
            {
                // The -10 corner is overwritten, so the 20x20 box's top-left sits at the position.
                Rectangle box = new Rectangle(-10,-10,20,20);
                box.X = (int)vGoalPosition.X;
                box.Y = (int)vGoalPosition.Y;
                return box;
            }
        }


        /// <summary>
        /// Draws this sprite on screen with the last set parameters 
        /// </summary>
        public void Render()
        {
            Render(0.0f);
        }

        /// <summary>
        /// Draws this sprite on screen with the last set parameters, in addition with a position and a priority
        /// </summary>
        public void Render(float i_fPriority)
        {
            // Hidden sprites draw nothing; with no set loaded a purple 20x20 placeholder box is
            // drawn instead.
            if (this.Visible == true)
            {
                Vector2 vGoalPosition = this.m_position;
                if (this.m_animationData != null)
                {                
                    m_animationData.Render(vGoalPosition, m_currentAnimation, m_currentFrame, CurrentAnimationTexture, m_bHorizontalFlipped, m_bVerticalFlipped, this.Rotation, i_fPriority);
                }
                else
                {
                    Rectangle box = new Rectangle(-10,-10,20,20);
                    box.X = (int)vGoalPosition.X;
                    box.Y = (int)vGoalPosition.Y;

                    Renderer.Singleton.DrawBox(box, Color.Purple);
                }
            }
        }




        /// <summary>
        /// Same sum as CurrentAnimationDuration but for any clip id, with no range check.
        /// </summary>
        public float GetAnimationDuration(int i_animID)
        {
            float totalDuration = 0;
            for (int i = 0; i < m_animationData.AnimationList[i_animID].frame.Count; i++)
            {
                totalDuration += m_animationData.AnimationList[i_animID].frame[i].frameDuration;
            }

            return totalDuration;
        }


        #endregion
    }

}
