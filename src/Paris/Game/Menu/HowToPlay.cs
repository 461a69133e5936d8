/*
 * A how-to-play slideshow. Init loads one texture per entry of HOWTOPLAY_SLIDES_CONTROLLER,
 * picking one of two localized folders for each slide, shows the mouse and starts at the first
 * slide. Left and right input, or a left click released over one of two small arrow rectangles,
 * steps through the slides with wrap-around. Render draws the current slide at the origin beneath
 * the base menu, and cancelling switches to the HelpAndOptions context. Uninit hides the mouse
 * again.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.System.Input;
using Paris.Engine.System.Localisation;
using Paris.Game.Data;

namespace Paris.Game.Menu
{
    public class HowToPlay : MenuBase
    {
        public HowToPlay()
            :
            base(Buttons.B, "")
	    {
	    }
        
        Texture2D[] m_slides;
        int m_iCurrentSlide;

        public override void Init()
        {
            base.Init();

            // Only IT_Controller1 through IT_Controller4 count as a controller; the keyboard and
            // any other input type do not.
            bool isController = (m_controller.GetControllerType() >= InputManager.InputType.IT_Controller1 && m_controller.GetControllerType() <= InputManager.InputType.IT_Controller4);
        
            m_slides = new Texture2D[HOWTOPLAY_SLIDES_CONTROLLER.Length];
            for (int i = 0; i < HOWTOPLAY_SLIDES_CONTROLLER.Length; i++)
            {
                if (!isController && HOWTOPLAY_SLIDES_CONTROLLER[i])
                {
                    // Slides flagged true load from the mnuHowToPlayPath folder only when the
                    // input is not a controller; every other case uses mnuHowToPlayPCPath. Files
                    // are numbered from 1 with two digits, so index 3 loads 04.
                    m_slides[i] = ContextManager.Singleton().LoadContent<Texture2D>(string.Format(@"{0}\{1:D2}", LocManager.Singleton.GetString((int)LocID.mnuHowToPlayPath), i + 1));
                }
                else
                {
                    m_slides[i] = ContextManager.Singleton().LoadContent<Texture2D>(string.Format(@"{0}\{1:D2}", LocManager.Singleton.GetString((int)LocID.mnuHowToPlayPCPath), i + 1));
                }
            }

            Renderer.Singleton.IsMouseVisible = true;
            m_iCurrentSlide = 0;
        }

        public override void Uninit()
        {
            base.Uninit();

            // Enlever la souris après le menu
            Renderer.Singleton.IsMouseVisible = false;
        }

        /// <summary>
        /// One flag per slide; its length (20) sets how many slides are loaded and the range the
        /// navigation wraps over.
        /// </summary>
        static readonly bool[] HOWTOPLAY_SLIDES_CONTROLLER =
	    {
		    false, 
		    false, 
		    false, 
		    true,
		    true,
		    true,
		    true,
		    false,
		    false,
		    false,
		    true,
            false,
		    false,
		    false,
            false,
            false,
            false,
            false,
            false,
            false,
	    };
		
		// Constants
        static readonly Rectangle HOWTOPLAY_LEFT_ARROW_ZONE = new Rectangle(168, 48, 8, 10);
        static readonly Rectangle HOWTOPLAY_RIGHT_ARROW_ZONE = new Rectangle(206, 48, 8, 10);
        
        public override void Tick(GameTime i_gameTime)
        {
            base.Tick(i_gameTime);

            if( Renderer.Singleton.IsMouseVisible && InputManager.Singleton.IsMouseLeftJustReleased() )
            {
            	Vector2 mousePosition = InputManager.Singleton.GetMousePosition();
            	
            	// Mouse coordinates are truncated to integers before the hit test, and the left
            	// zone is checked first.
            	if( HOWTOPLAY_LEFT_ARROW_ZONE.Contains((int)mousePosition.X, (int)mousePosition.Y) )
            	{
            		MoveLeft();
            	}
            	else
            	if( HOWTOPLAY_RIGHT_ARROW_ZONE.Contains((int)mousePosition.X, (int)mousePosition.Y) )
            	{
            		MoveRight();
            	}
            }            
        }

        public override void Render()
        { 
            Renderer renderer = Renderer.Singleton;
            // Drawn before base.Render so the menu's own drawing appears on top of the slide.
            renderer.DrawTexture(m_slides[m_iCurrentSlide], Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.Zero, Color.White);
           
            base.Render();
        }

        protected override void Cancel()
        {
            base.Cancel();

            ContextManager.Singleton().SwitchToContext(typeof(HelpAndOptions).AssemblyQualifiedName, 1, Color.Black);
		}

        protected override void PressedLeft()
        {
            base.PressedLeft();
            MoveLeft();
        }

        void MoveLeft()
        {
            // Going left from the first slide wraps to the last one, index 19 with 20 slides.
            m_iCurrentSlide--;
            if (m_iCurrentSlide < 0)
            {
                m_iCurrentSlide = m_slides.Length - 1;
            }
        }

        protected override void PressedRight()
        {
            base.PressedRight();
            MoveRight();
        }

        void MoveRight()
        {
            m_iCurrentSlide++;
            if (m_iCurrentSlide >= m_slides.Length)
            {
                m_iCurrentSlide = 0;
            }
        }
   }
}
