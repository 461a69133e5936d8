/*
 * Draws a paused animation under an owner object and picks its frame from the owner's height
 * rather than from playback. The constructor adds the shadow to the active scene's object layer.
 * Render splits the height range 0..m_fPeak evenly across the animation's frames.
 */
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;

namespace Paris.Game.Effects
{
    public class Shadow : GameObject2d
    {
        public Shadow(GameObject2d i_owner, string i_sAnimation, float i_fPeak)
        {
            Scene2d.Active.Playfield.GOLayer.AddGameObject(this);
            m_animatedObject.AnimationSetPath = i_sAnimation;
            // The animation is paused because Render sets the frame directly every time.
            m_animatedObject.Paused = true;
            m_owner = i_owner;
            m_fPeak = i_fPeak;
        }

        #region Methods
        #region GameObject2d methods
        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);

            m_animatedObject.Tick(gameTime);
        }

        public override void Render()
        {
            base.Render();
            
            if (m_owner != null && m_animatedObject != null && m_owner.Active)
            {
                Vector3 vOwnerPos = m_owner.Position;

                int iMaxFrame = m_animatedObject.CurrentAnimationFrameCount;

                // The height is the owner's Z minus the ground height, which is initialised to 0.
                float fHeight = vOwnerPos.Z - m_fGroundHeight;
                float fHeightStep = m_fPeak / iMaxFrame;

                // With a peak of 40 and 4 frames the step is 10, so a height of 25 gives frame 2,
                // and heights of 40 or more clamp to frame 3.
                int iCurrentFrame = (int)MathHelper.Clamp((int)(fHeight / fHeightStep), 0, iMaxFrame - 1);
                m_animatedObject.CurrentFrameID = iCurrentFrame;
                m_animatedObject.SetPosition(m_owner.Position2D);
                m_animatedObject.Render(GetRenderPriority());
            }
        }
        #endregion
        #endregion

        #region Fields
        GameObject2d m_owner;
        AnimatedObject2d m_animatedObject = new AnimatedObject2d();
       
        float m_fGroundHeight = 0f;
        float m_fPeak = 0f;
        #endregion
    }
}
