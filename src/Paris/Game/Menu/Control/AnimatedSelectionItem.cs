/*
 * A menu item drawn with a single animation set. On each render it picks one of three animation
 * IDs for the disabled, selected or unselected state. StayOnAnim stops that switching and leaves
 * whatever animation a caller has put on Animator. Tick advances the animation, and the selection
 * zone is the animator's current frame rectangle.
 */
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Paris.System.Input;

namespace Paris.Game.Menu.Control
{
    public class AnimatedSelectionItem : SelectionItem
    {
        public AnimatedSelectionItem(string i_sPath, int i_iSelectedAnimID, int i_iUnselectedAnimID, int i_iDisabledAnimID)
        {
            m_anim.AnimationSetPath = i_sPath;
            m_iSelectedAnimID = i_iSelectedAnimID;
            m_iUnselectedAnimID = i_iUnselectedAnimID;
            m_iDisabledAnimID = i_iDisabledAnimID;
        }
        #region Properties
        /// <summary>
        /// Exposed so callers can set an animation themselves, which only lasts while StayOnAnim is
        /// true.
        /// </summary>
        public AnimatedObject2d Animator
        {
            get
            {
                return m_anim;
            }
        }

        public bool StayOnAnim
        {
            get
            {
                return m_bStayOnAnim;
            }
            set
            {
                m_bStayOnAnim = value;
            }
        }
        #endregion

        #region Methods
        public override void Tick(bool i_bSelected, GameTime i_gameTime)
        {
            base.Tick(i_bSelected, i_gameTime);
            Animator.Tick(i_gameTime);
        }

        public override void Render(Vector2 i_vPos, bool i_bSelected, bool i_bCentered)
        {
            base.Render(i_vPos, i_bSelected, i_bCentered);

            if (!Hidden)
            {
                if (!StayOnAnim)
                {
                    // Disabled takes priority over selected, so an item that is both disabled and
                    // selected shows the disabled animation.
                    int iAnimID = m_iUnselectedAnimID;
                    if (Disabled)
                    {
                        iAnimID = m_iDisabledAnimID;
                    }
                    else if (i_bSelected)
                    {
                        iAnimID = m_iSelectedAnimID;
                    }

                    // The animation is set only when the state changes, not on every render.
                    if (Animator.CurrentAnimation != iAnimID)
                    {
                        Animator.CurrentAnimation = iAnimID;
                    }
                }

                // The item is drawn at the list position plus its own offset.
                Animator.SetPosition(i_vPos + Position2D);

                Animator.Render();
            }
        }

        public override Rectangle GetSelectionZone(Vector2 i_vPos, bool i_bCentered)
        {
            // The position and centering arguments are not used; the zone is whatever rectangle
            // the animator reports for its current frame.
            return Animator.GetCurrentFrameRect();
        }
        #endregion

        #region Fields
        int m_iSelectedAnimID;
        int m_iUnselectedAnimID;
        int m_iDisabledAnimID;
        bool m_bStayOnAnim = false;
        AnimatedObject2d m_anim = new AnimatedObject2d();
        #endregion
    }
}
