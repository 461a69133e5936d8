/*
 * A game object that plays an animation at its position plus an offset, and adds itself to the
 * active scene's game-object layer when constructed. When following, the owner is assigned to
 * Link. Setting Position places the animation at the new position plus m_vOffset. Tick advances
 * the animation and deactivates the effect once it finishes, if it was built to die on finish.
 * Setting Active to true restarts the animation at frame 0, unpaused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;

namespace Paris.Engine.Effects
{
    public class FX : GameObject2d
    {
        /// <summary>
        /// A null owner leaves Position unset. i_bPlayAndPause goes to CycleOnLastFrame.
        /// </summary>
        public FX(GameObject2d i_owner, string i_sAnimation, Vector3 i_vOffset, bool i_bFollow, bool i_bPlayAndPause, bool i_bDieOnFinish)
        {
            Scene2d.Active.Playfield.GOLayer.AddGameObject(this);
            
            m_animatedObject.AnimationSetPath = i_sAnimation;
            if (i_bFollow)
            {
                Link = i_owner;
            }

            m_vOffset = i_vOffset;
            if (i_owner != null)
            {
                Position = i_owner.Position;
            }

            m_animatedObject.CycleOnLastFrame = i_bPlayAndPause;
            m_bDieOnFinish = i_bDieOnFinish;

            ClassPriority = 5;
            Init();
        }

        public override bool Active
        {
            set
            {
                base.Active = value;
                
                // Reactivation rewinds, so a stopped effect replays from its start.
                if (value)
                {
                    Animator.CurrentFrameID = 0;
                    Animator.Paused = false;
                }
            }
            get
            {
                return base.Active;
            }
        }

        public override Vector3 Position
        {
            get { return base.Position; }
            set 
            {
                // The animation is placed at the new position plus the offset, before the base
                // value is stored.
                m_animatedObject.SetPosition(value + m_vOffset);
                base.Position = value;
            }
        }

        public Vector3 FXOffset
        {
            get { return m_vOffset; }
            // Changing the offset moves the animation at once, relative to the current Position.
            set { m_vOffset = value; m_animatedObject.SetPosition(Position + m_vOffset); }
        }

        public AnimatedObject2d Animator
        {
            get { return m_animatedObject; }
        }

        public virtual bool Visible
        {
            set { m_animatedObject.Visible = value; }
            get { return m_animatedObject.Visible; }
        }

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);
            m_animatedObject.Tick(gameTime);

            // Effects built without die-on-finish stay active after their animation ends.
            if (m_animatedObject.Finished && m_bDieOnFinish)
            {
                Stop();
            }
        }

        public override void Render()
        {
            base.Render();
            m_animatedObject.Render(GetRenderPriority());
        }

        /// <summary>
        /// Goes through the Active setter, so a later Active = true plays the effect again from
        /// frame 0.
        /// </summary>
        public void Stop()
        {
            Active = false;
        }

        private bool m_bDieOnFinish;
        private Vector3 m_vOffset = Vector3.Zero;
        private AnimatedObject2d m_animatedObject = new AnimatedObject2d();
    }
}
