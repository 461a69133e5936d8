/*
 * Base class for a game context. Every lifecycle, focus and render hook is an empty virtual
 * method, so a subclass overrides only the hooks it needs, and the clear color defaults to black.
 * Scene2d is a subclass that overrides it to run a scene.
 */
using Microsoft.Xna.Framework;

namespace Paris.Engine.Context
{
    public class Context
    {
        public Context()
        {
        }

        public virtual Color ClearColor
        {
            get
            {
                return Color.Black;
            }
        }

        public virtual void Init()
        {
            
        }

        public virtual void Load()
        {
            
        }

        public virtual void Reset()
        {

        }

        public virtual void Tick(GameTime gameTime)
        {
            
        }

        public virtual void Uninit()
        {
            
        }

        public virtual void Render()
        {
            
        }

        public virtual void RegainFocus()
        {

        }

        public virtual void LoseFocus()
        {

        }

        public virtual void RenderOverDrapes()
        {
            
        }
    }
}
