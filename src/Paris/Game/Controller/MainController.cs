/*
 * A base game controller whose queries all return a neutral answer: no right-stick direction and
 * no action pressed. Every method is virtual, so an overriding controller can report real input.
 */
using Paris.Engine.Controller;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Paris.System.Input;

namespace Paris.Game.Controller
{
    public class MainController : BaseController
    {
        public MainController()
        {
        }
        public virtual Vector2 GetRightDirection()
        {
            return Vector2.Zero;
        }

        public virtual bool ThrowBall()
        {
            return false;
        }
        public virtual bool UseMagicA()
        {
            return false;
        }
        public virtual bool UseMagicB()
        {
            return false;
        }
        public virtual bool TurboPressed()
        {
            return false;
        }
    }
}
