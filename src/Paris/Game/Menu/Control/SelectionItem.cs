/*
 * Base for one entry of a menu list. It holds a position plus hidden and disabled flags, and
 * leaves updating, drawing and the clickable area to subclasses through virtual Tick, Render and
 * GetSelectionZone. IsMouseOver ties the shared mouse position to whatever zone the subclass
 * reports.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Paris.System.Input;
#endregion

namespace Paris.Game.Menu.Control
{
    public class SelectionItem
    {
        private bool m_bHidden = false;
        private bool m_bDisabled = false;
        public bool Disabled
        {
            get
            {
                return m_bDisabled;
            }
            set
            {
                m_bDisabled = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return m_bHidden;
            }
            set
            {
                m_bHidden = value;
            }
        }

        private Vector2 m_vPosition = Vector2.Zero;
        public Vector2 Position2D
        {
            get
            {
                return m_vPosition;
            }
            set
            {
                m_vPosition = value;
            }
        }

        public virtual void Tick( bool i_bSelected, GameTime i_gameTime )
        {            
        }

        public virtual void Render( Vector2 i_vPos, bool i_bSelected, bool i_bCentered )
        {
        }
        

        /// <summary>
        /// The base entry has an empty zone, so IsMouseOver is never true unless a subclass
        /// overrides this.
        /// </summary>
        public virtual Rectangle GetSelectionZone(Vector2 i_vPos, bool i_bCentered)
        {
            return (Rectangle.Empty);            
        }

        /// <summary>
        /// Hidden or disabled entries are never hovered. The mouse position is truncated to whole
        /// pixels before the hit test against the subclass zone.
        /// </summary>
        public bool IsMouseOver ( Vector2 i_vPos, bool i_bCentered)
        {
            if (!Hidden && !Disabled)
            {
                Vector2 v = InputManager.Singleton.GetMousePosition();
                if ( GetSelectionZone( i_vPos, i_bCentered ).Contains( (int)v.X, (int)v.Y ) )
                    return (true);
            }
            return (false);
        }

        /// <summary>
        /// Groups three ints, one each for the selected, unselected and disabled states, set
        /// together by the constructor.
        /// </summary>
        public struct SelectionInfo
        {
            public int m_iSelected;
            public int m_iUnselected;
            public int m_iDisabled;

            public SelectionInfo(int i_iSelected, int i_iUnselected, int i_iDisabled)
            {
                m_iSelected = i_iSelected;
                m_iUnselected = i_iUnselected;
                m_iDisabled = i_iDisabled;
            }
        }
    }
}
