/*
 * Base input controller whose virtual queries all report no input: a zero direction, no buttons
 * pressed, still connected, and type IT_None. Subclasses override the queries they support, and
 * Tick receives the GameTime so a subclass can update its state before being queried.
 */
using Microsoft.Xna.Framework;
using Paris.System.Input;

namespace Paris.Engine.Controller
{
    public class BaseController
    {
        public virtual InputManager.InputType GetControllerType() { return InputManager.InputType.IT_None; }
        public virtual void SetController(InputManager.InputType i_iControllerType) { }
        public virtual void Tick(GameTime i_gameTime) { }
        public virtual Vector2 GetDirection(bool i_bGetMouseDelta) { return Vector2.Zero; }
        public virtual bool MouseAccept() { return false; }
        public virtual bool Accept() { return false; }
        public virtual bool Cancel() { return false; }
        public virtual bool JustPressedDown() { return false; }
        public virtual bool JustPressedUp() { return false; }
        public virtual bool JustPressedLeft() { return false; }
        public virtual bool JustPressedRight() { return false; }
        public virtual bool Disconnected() { return false; }
    }
}
