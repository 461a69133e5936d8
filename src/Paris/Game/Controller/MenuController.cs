/*
 * Reads menu input for one InputManager input type by forwarding direction, confirm and back
 * queries to the InputManager singleton. The keyboard type confirms with Enter and goes back with
 * Escape. Gamepad types confirm with A or Start and go back with B or Back.
 */
using Microsoft.Xna.Framework;
using Paris.System.Input;

namespace Paris.Game.Controller
{
    public class MenuController
    {
        public MenuController(InputManager.InputType i_controllerType)
        {
            m_controllerType = i_controllerType;
        }

        InputManager.InputType m_controllerType;

        /// <summary>
        /// Only stored here; none of the queries below read it.
        /// </summary>
        bool m_bAvailable = true;
        public bool Available
        {
            get
            {
                return m_bAvailable;
            }
            set
            {
                m_bAvailable = value;
            }
        }

        public Vector2 GetDirection()
        {
            return InputManager.Singleton.GetDirection(m_controllerType, false);
        }
        
        public Vector2 GetNewDirection()
        {
            return InputManager.Singleton.GetDirectionJustPressed(m_controllerType);
        }

        public bool Select()
        {
            if ((int)m_controllerType == (int)InputManager.InputType.IT_Keyboard)
            {
                return InputManager.Singleton.IsKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Enter);
            }
            // A non-keyboard type counts as a gamepad only when its integer value is between 0 and
            // IT_Controller4; any other type never confirms. Both checks are just-pressed, so
            // holding a button confirms only once.
            return (int)m_controllerType >= 0 && (int)m_controllerType <= (int)InputManager.InputType.IT_Controller4 && (InputManager.Singleton.IsButtonJustPressed((int)m_controllerType, Microsoft.Xna.Framework.Input.Buttons.A) || InputManager.Singleton.IsButtonJustPressed((int)m_controllerType, Microsoft.Xna.Framework.Input.Buttons.Start));
        }

        public bool Back()
        {
            if ((int)m_controllerType == (int)InputManager.InputType.IT_Keyboard)
            {
                return InputManager.Singleton.IsKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Escape);
            }
            return (int)m_controllerType >= 0 && (int)m_controllerType <= (int)InputManager.InputType.IT_Controller4 && (InputManager.Singleton.IsButtonJustPressed((int)m_controllerType, Microsoft.Xna.Framework.Input.Buttons.B) || InputManager.Singleton.IsButtonJustPressed((int)m_controllerType, Microsoft.Xna.Framework.Input.Buttons.Back));
        }        
    }
}
