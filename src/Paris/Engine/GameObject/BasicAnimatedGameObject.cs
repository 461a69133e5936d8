/*
 * A game object whose look comes from one AnimatedObject2d that it owns. Its instance properties
 * pass straight through to that animator, and position, reset, tick and render each update the
 * animator together with the GameObject2d base. The starting frame is also stored in this class,
 * so Reset can apply it again after the animator resets.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;

using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.GameObject
{
    public class BasicAnimatedGameObject : GameObject2d
    {
        /// <summary>
        /// Created with the object and never replaced. The Animator property returns this same
        /// instance.
        /// </summary>
        private AnimatedObject2d m_animatedObject = new AnimatedObject2d();

        /// <summary>
        /// Stored here so that Reset can apply it again after it resets the animator.
        /// </summary>
        int m_iInitialFrame = 0;

        #region Properties

        [Category("Instance")]
        [Description("Animation Set")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        public string AnimationSet
        {
            get { return m_animatedObject.AnimationSetPath; }
            set { m_animatedObject.AnimationSetPath = value; }
        }

        [Category("Instance")]
        [Description("Animation to play")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        public int CurrentAnimation
        {
            get { return m_animatedObject.CurrentAnimation; }
            set { m_animatedObject.CurrentAnimation = value; }
        }

        [Category("Instance")]
        [Description("Flip animation horizontally")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        public bool HorizontalFlip
        {
            get { return m_animatedObject.HorizontalFlipped; }
            set { m_animatedObject.HorizontalFlipped = value; }
        }

        [Category("Instance")]
        [Description("Initial animtion frame")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Instance)]
        public int InitialFrame
        {
            get { return m_iInitialFrame; }
            set 
            { 
                m_iInitialFrame = value;
                // The frame is applied to the animator at once and is also kept for later resets.
                m_animatedObject.CurrentFrameID = value;
            }
        }

        public override Vector3 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                // The animator moves first, then the base stores the position, which keeps the two
                // in step.
                m_animatedObject.SetPosition(value);
                base.Position = value;
            }
        }

        public AnimatedObject2d Animator
        {
            get { return m_animatedObject; }
        }

        #endregion

        public override void Reset()
        {
            base.Reset();
            m_animatedObject.Reset();
            // The order matters here: the animator resets first, then the stored starting frame is
            // set on it.
            m_animatedObject.CurrentFrameID = InitialFrame;
        }

        public override void Tick(GameTime i_gameTime)
        {
            m_animatedObject.Tick(i_gameTime);

            base.Tick(i_gameTime);
        }

        public override void Render()
        {
            m_animatedObject.Render(GetRenderPriority());

            base.Render();
        }

        public override Rectangle GetSelectionZone()
        {
            Rectangle l_boundingBox = m_animatedObject.GetCurrentFrameRect();

            // A frame 2 pixels wide or less is given a 10x10 box at the same X and Y, so the
            // object can still be picked. For example, a 1x1 frame at (40,60) becomes the
            // rectangle (40,60,10,10).
            if (l_boundingBox.Width <= 2)
            {
                l_boundingBox.Width = 10;
                l_boundingBox.Height = 10;
            }

            return l_boundingBox;
        }
    }
}
