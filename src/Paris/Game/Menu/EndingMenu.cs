/*
 * Ending screen with a fixed background and no button prompts. Any accept input leads to the
 * credits.
 */
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Microsoft.Xna.Framework;


namespace Paris.Game.Menu
{
    public class EndingMenu: MenuBase
    {

        public EndingMenu()
            :base(Buttons.None, "Menu\\Ending\\Ending")
        {
        }

        protected override void Accept(bool i_bMouseClick)
        {
            base.Accept(i_bMouseClick);
            //opens credits screen
            ContextManager contextManager = ContextManager.Singleton();
            // The target is a type-name string rather than typeof, so renaming that class needs
            // this string changed too.
            contextManager.SwitchToContext("Paris.Game.Menu.CreditsMenu", 1.0, Color.Black);
        }

    }
}
