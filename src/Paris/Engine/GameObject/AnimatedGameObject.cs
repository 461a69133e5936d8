/*
 * Adds an AnimatedObject2d to a 2D game object, keeping the animator placed at Position plus
 * AnimationOffset and passing each lifecycle call on to it. Init and Reset run the base first,
 * while Tick and Uninit run the animator first. Editor selection and visibility use the animator's
 * current frame rectangle.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;
using System;
using System.ComponentModel;

namespace Paris.Engine.GameObject
{
    public class AnimatedGameObject : GameObject2d
    {
        private AnimatedObject2d m_animatedObject = new AnimatedObject2d();

        protected AnimatedObject2d Animator
        {
            get { return m_animatedObject; }
        }

        /// <summary>
        /// Zero here; subclasses can override it to shift the drawn animation away from the
        /// object's position.
        /// </summary>
        public virtual Vector3 AnimationOffset
        {
            get {return Vector3.Zero;}
        }

        public override Vector3 Position
        {
            set
            {
                base.Position = value;
                Animator.SetPosition(value + AnimationOffset);
            }
            get
            {
                return base.Position;
            }
        }


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PS_Class)]
        [DescriptionAttribute("Animation Set")]
        [CategoryAttribute("Class")]
        public String AnimationSet
        {
            set
            {
                m_animatedObject.AnimationSetPath = value;
            }
            get
            {
                return m_animatedObject.AnimationSetPath;
            }
        }

        public override void Init()
        {
            base.Init();

            Animator.Init();
        }

        public override void Tick(GameTime i_gameTime)
        {
            Animator.Tick(i_gameTime);

            base.Tick(i_gameTime);
        }

        public override void Uninit()
        {
            Animator.Uninit();

            base.Uninit();
        }

        public override void Reset()
        {
            base.Reset();

            Animator.Reset();
            // Placed after the animator's reset so it starts at Position plus AnimationOffset.
            Animator.SetPosition(Position + AnimationOffset);
        }

        public override void Render()
        {
            Animator.Render(GetRenderPriority());
            base.Render();
        }

        public override Rectangle GetSelectionZone()
        {
            Rectangle result = Animator.GetCurrentFrameRect();
            // Frames 2 pixels wide or less get a 10x10 zone so the object can still be picked in
            // the editor.
            if (result.Width <= 2)
            {
                result.Width = 10;
                result.Height = 10;
            }

            return result;
        }

        public override Rectangle GetVisibilityZone()
        {
            return Animator.GetCurrentFrameRect();
        }
    }
}
