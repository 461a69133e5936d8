/*
 * Runs the ending credits screen. Pages of credit names cycle through a small state machine (show,
 * hold, hide, blank). Four seasonal images swap on a timer sized to the whole run. An animated
 * character plays a wait, flashing and final pose sequence that starts on the last page and ends
 * the credits. Init loads images, sets timings and starts music; Load resets counters and starts
 * the state machine; Tick advances the character, its animation and the image timer. Accept, or
 * reaching the end, switches to the main menu with a one-second black fade.
 */
#region Using Statements
using Microsoft.Xna.Framework.Graphics;

using Paris.System.Input;
using Paris.Engine.Graphics;
using Paris.Engine.System.Localisation;
using Paris.System.FSM;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Game.Data;
#endregion

using XNARectangle = Microsoft.Xna.Framework.Rectangle;

namespace Paris.Game.Menu
{
    public class EndCredits : MenuBase
    {
        private const string ENDCREDITS_MUSIC = "Audio\\Music\\BGM_EndCredits";

        private const string ENDCREDITS_CYRUS_ANIM = "2d\\Animations\\Menus\\Ending\\Ending";
        private const float ENDCREDITS_CYRUS_WAIT_DURATION = 1f;
        private const float ENDCREDITS_CYRUS_BLINKOUT_DURATION = 1.0f;
        private const float ENDCREDITS_CYRUS_DEAD_DURATION = 10.0f;
        /// <summary>
        /// Time between pose swaps while flashing, so the pose flips roughly thirty times a second.
        /// </summary>
        private const float ENDCREDITS_CYRUS_BLINK_DURATION = 0.0334f;
        /// <summary>
        /// Seconds each image stays up, set by Init from the page count.
        /// </summary>
        private float m_fImageDuration;
        private float m_fImageTimer;
        /// <summary>
        /// Countdown for the current credits state; each state's constructor step sets it.
        /// </summary>
        private float m_fLocalTimer;
        /// <summary>
        /// Index into CreditData.CREDITS_NAMES of the page on screen; -1 before the first page is
        /// shown.
        /// </summary>
        private int m_iCurrentCreditLine;

        private int m_iCurrentImage;
        private Texture2D[] m_images;
        /// <summary>
        /// True while a page fades in or out, which makes Render pick the _SHOW colours.
        /// </summary>
        private bool m_bTransition;
        /// <summary>
        /// True in the blank gap between pages, when Render draws no names.
        /// </summary>
        private bool m_bHidden;

        /// <summary>
        /// States advance with ++, so their order here is the order they play.
        /// </summary>
        private enum CyrusAnimState
        {
            Idle = 0,
            Wait,
            FlashOut,
            Dead,
            Done,
        };

        private CyrusAnimState m_cyrusAnimState;
        AnimatedObject2d m_cyrus = new AnimatedObject2d();
        /// <summary>
        /// Counts down the current character phase; UpdateCyrusState only decrements it while it is
        /// positive.
        /// </summary>
        float m_fCyrusTimer;
        /// <summary>
        /// Starts at 0 so the first FlashOut tick swaps the pose at once.
        /// </summary>
        float m_fBlinkTimer;

        private static readonly string[] ENDCREDITS_IMAGE =
        {
            "Menu\\Credits\\1_autumn",
            "Menu\\Credits\\2_winter",
            "Menu\\Credits\\3_spring",
            "Menu\\Credits\\4_summer"
        };

        public EndCredits() : base(Buttons.None, "")
        {
            ContextManager.Singleton().QuickSetDrapePos(0);
        }

        public override void Init()
        {
            base.Init();

            m_cyrus.AnimationSetPath = ENDCREDITS_CYRUS_ANIM;
            m_cyrus.SetPosition( CreditData.CREDITS_CYRUS_POS );

            // 3.9 seconds is one page's full cycle: 0.3 show, 3.0 hold, 0.3 hide and 0.3 blank.
            // With 20 pages that is 78 seconds, so each of the four images stays 19.5 seconds.
            float fDuration = CreditData.CREDITS_NAMES.Length * 3.9f;
            m_fImageDuration = fDuration / ENDCREDITS_IMAGE.Length;

            ContextManager contextManager = ContextManager.Singleton();
            // Images are loaded once here and picked by m_iCurrentImage in Render.
            m_images = new Texture2D[ENDCREDITS_IMAGE.Length];
            for (int i = 0; i < ENDCREDITS_IMAGE.Length; ++i)
            {
                m_images[i] = contextManager.LoadContent<Texture2D> (ENDCREDITS_IMAGE[i]);
            }

            AudioManager.Singleton.PlayMusic(ENDCREDITS_MUSIC, true);
        }


        public override void Load()
        {
            base.Load();
            // Starts at -1 because StateShowCredits increments before use, which makes the first
            // page index 0.
            m_iCurrentCreditLine = -1;

            m_iCurrentImage = 0;
            // Uses the duration computed in Init, so Init must run before Load.
            m_fImageTimer = m_fImageDuration;
            m_bTransition = false;
            m_bHidden = false;
            m_fBlinkTimer = 0;
            m_cyrusAnimState = CyrusAnimState.Idle;

            m_fsm.SetState(StateWaitToStart);
        }

        public override void Uninit()
        {
            base.Uninit();
            AudioManager.Singleton.PlayMusic("", true);
        }

        public override void Tick(GameTime i_gameTime)
        {
            // Runs before m_cyrus.Tick, so an animation chosen by the flashing phase is used by
            // this frame's animation tick.
            UpdateCyrusState( i_gameTime );

            base.Tick(i_gameTime);

            m_cyrus.Tick( i_gameTime );

            // The image index stops at the last entry, so the last season stays up until the
            // screen closes. The timer restarts at a full duration, dropping any overshoot.
            if ((m_iCurrentImage + 1) < ENDCREDITS_IMAGE.Length)
            {
                m_fImageTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                if (m_fImageTimer < 0.0f)
                {
                    m_fImageTimer = m_fImageDuration;

                    ++m_iCurrentImage;
                }

            }
        }

        public override void Render()
        {
            base.Render();

            Renderer renderer = Renderer.Singleton;
            // Drawn before the season image, so the image sits on top wherever the two overlap.
            m_cyrus.Render();

            renderer.DrawTexture(m_images[m_iCurrentImage],
                Vector2.Zero,
                Vector2.Zero,
                CreditData.CREDITS_IMAGE_POS,
                Vector2.Zero,
                Color.White);

            if (!m_bHidden)
            {
                // Guards the -1 start index and any index past the last page.
                if (m_iCurrentCreditLine >= 0 && m_iCurrentCreditLine < CreditData.CREDITS_NAMES.Length)
                {
                    Vector2 vPos = CreditData.CREDITS_HEADER_POS;

                    // Each page is a list of entries drawn top to bottom from CREDITS_HEADER_POS,
                    // one CREDITS_OFFSET apart and centred; titles and names take different
                    // colours.
                    for (int i = 0; i < CreditData.CREDITS_NAMES[m_iCurrentCreditLine].Length; ++i)
                    {
                        Color color = Color.White;
                        // During fade-in and fade-out the _SHOW colours are used instead of the
                        // resting ones.
                        if (m_bTransition)
                        {
                            if (CreditData.CREDITS_NAMES[m_iCurrentCreditLine][i].m_bTitle == true)
                            {
                                color = CreditData.CREDITS_TITLE_COLOR_SHOW;
                            }
                            else
                            {
                                color = CreditData.CREDITS_NAME_COLOR_SHOW;
                            }
                        }
                        else
                        {
                            if (CreditData.CREDITS_NAMES[m_iCurrentCreditLine][i].m_bTitle == true)
                            {
                                color = CreditData.CREDITS_TITLE_COLOR;
                            }
                            else
                            {
                                color = CreditData.CREDITS_NAME_COLOR;
                            }
                        }

                        renderer.DrawTextAligned((int)FontData.FontType.FontType_Game,
                                             vPos,
                                             LocManager.Singleton.GetString(CreditData.CREDITS_NAMES[m_iCurrentCreditLine][i].m_iName),
                                             color,
                                             Renderer.Alignement.Centered);

                        vPos += CreditData.CREDITS_OFFSET;
                    }
                }
            }
        }

        /// <summary>
        /// Lets the player leave the credits early, with the same one-second black fade as the
        /// natural end.
        /// </summary>
        protected override void Accept(bool i_bMouseClick)
        {
            base.Accept(i_bMouseClick);

            ContextManager.Singleton().SwitchToContext(typeof(MainMenu).AssemblyQualifiedName, 1.0, Color.Black);
        }

        /// <summary>
        /// Runs the character's sequence: Idle until the last page appears, Wait for one second,
        /// FlashOut for one second swapping poses, Dead for ten seconds on pose 1, then Done.
        /// Leaving Dead forces the credits to hide, which ends the screen because the last page is
        /// on.
        /// </summary>
        private void UpdateCyrusState( GameTime i_gameTime )
        {
            // The shared timer only counts down while positive, so between phases it rests at or
            // just below zero.
            if (m_fCyrusTimer > 0)
            {
                m_fCyrusTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
            }

            switch (m_cyrusAnimState)
            {
                case CyrusAnimState.Wait:
                    if (m_fCyrusTimer <= 0.0f)
                    {
                        m_fCyrusTimer = ENDCREDITS_CYRUS_BLINKOUT_DURATION;
                        m_cyrusAnimState++;
                    }
                break;
                case CyrusAnimState.FlashOut:
                    m_fBlinkTimer-= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fBlinkTimer <= 0)
                    {
                        m_fBlinkTimer = ENDCREDITS_CYRUS_BLINK_DURATION;
                        // Toggles between animations 0 and 1; any other current animation jumps to
                        // 0.
                        m_cyrus.CurrentAnimation = (m_cyrus.CurrentAnimation == 0) ? 1 : 0;
                    }
                    if (m_fCyrusTimer <= 0.0f)
                    {
                        // Ends on animation 1 whatever the toggle left.
                        m_cyrus.CurrentAnimation = 1;
                        m_fCyrusTimer = ENDCREDITS_CYRUS_DEAD_DURATION;
                        m_cyrusAnimState++;
                    }
                break;
                case CyrusAnimState.Dead:
                    if (m_fCyrusTimer <= 0.0f)
                    {
                        m_cyrusAnimState++;
                        // StateIdle never times out on the last page, so this forced hide is the
                        // only path past it. It comes about 12 seconds (1 + 1 + 10) after the last
                        // page appears.
                        m_fsm.ChangeState(StateHideCredits);
                    }
                break;
                default:
                break;
            }
        }

    /// <summary>
    /// Passes straight to the first page on its first tick, so pages always begin through
    /// StateShowCredits' constructor step.
    /// </summary>
    public void StateWaitToStart (FSM.StateStep i_stateStep, GameTime i_gameTime)
    {
        switch (i_stateStep)
        {
            case FSM.StateStep.SS_Constructor: break;
            case FSM.StateStep.SS_Tick: m_fsm.ChangeState (StateShowCredits); break;
            case FSM.StateStep.SS_Destructor: break;
            default: break;
        }
    }

    /// <summary>
    /// Fade-in. The constructor step advances to the next page, the _SHOW colours stay for 0.3 seconds, then the
    /// page holds in StateIdle.
    /// </summary>
    public void StateShowCredits (FSM.StateStep i_stateStep, GameTime i_gameTime)
    {
        switch (i_stateStep)
        {
            case FSM.StateStep.SS_Constructor:
            {
                m_fLocalTimer = CreditData.CREDITS_SHOWHIDE_DURATION;
                ++m_iCurrentCreditLine;

                // Reaching the last page moves the character from Idle to Wait with its one-second
                // timer.
                if (m_iCurrentCreditLine == CreditData.CREDITS_NAMES.Length - 1)
                {
                    m_fCyrusTimer = ENDCREDITS_CYRUS_WAIT_DURATION;
                    m_cyrusAnimState++;
                }

                m_bTransition = true;
            }
            break;
            case FSM.StateStep.SS_Tick:
            {
                m_fLocalTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;

                if (m_fLocalTimer <= 0)
                {
                    m_fsm.ChangeState(StateIdle);
                }
            }
            break;
            case FSM.StateStep.SS_Destructor:
            {
                m_bTransition = false;
            }
            break;
        }
    }

    /// <summary>
    /// Holds a page for 3 seconds. On the last page it never counts down, leaving the character
    /// sequence to end the hold.
    /// </summary>
    public void StateIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
    {
        switch (i_stateStep)
        {
            case FSM.StateStep.SS_Constructor:
            {
                m_fLocalTimer = CreditData.CREDITS_NAME_IDLE_DURATION;
            }
            break;
            case FSM.StateStep.SS_Tick:
            {
                if (m_iCurrentCreditLine < CreditData.CREDITS_NAMES.Length - 1)
                {
                    m_fLocalTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;

                    if (m_fLocalTimer <= 0)
                    {
                        m_fsm.ChangeState(StateHideCredits);
                    }
                }
            }
            break;
            case FSM.StateStep.SS_Destructor: break;
        }
    }

    /// <summary>
    /// Fade-out: 0.3 seconds of _SHOW colours before the blank gap.
    /// </summary>
    public void StateHideCredits(FSM.StateStep i_stateStep, GameTime i_gameTime)
    {
        switch (i_stateStep)
        {
            case FSM.StateStep.SS_Constructor:
            {
                m_fLocalTimer = CreditData.CREDITS_SHOWHIDE_DURATION;
                m_bTransition = true;
            }
            break;
            case FSM.StateStep.SS_Tick:
            {
                m_fLocalTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                if (m_fLocalTimer <= 0)
                {
                    m_fsm.ChangeState(StateHidden);
                }
            }
            break;
            case FSM.StateStep.SS_Destructor:
            {
                m_bTransition = false;
            }
            break;
        }
    }

    /// <summary>
    /// Blank gap of 0.3 seconds with no names drawn, then the next page, or the main menu after the
    /// last page.
    /// </summary>
    public void StateHidden(FSM.StateStep i_stateStep, GameTime i_gameTime)
    {
        switch (i_stateStep)
        {
            case FSM.StateStep.SS_Constructor:
            {
                m_fLocalTimer = CreditData.CREDITS_HIDDEN_DURATION;
                m_bHidden = true;
            }
            break;
            case FSM.StateStep.SS_Tick:
            {
                m_fLocalTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                if (m_fLocalTimer <= 0)
                {
                    // With 5 pages, after index 4 is hidden, 4 + 1 is not below 5, so the screen
                    // leaves instead of showing more.
                    if ((m_iCurrentCreditLine + 1) < CreditData.CREDITS_NAMES.Length)
                    {
                        m_fsm.ChangeState(StateShowCredits);
                    }
                    else
                    {
                        ContextManager.Singleton().SwitchToContext(typeof(MainMenu).AssemblyQualifiedName, 1.0, Color.Black);
                    }
                }
            }
            break;
            case FSM.StateStep.SS_Destructor:
            {
                m_bHidden = false;
            }
            break;
        }
    }
    }
}
