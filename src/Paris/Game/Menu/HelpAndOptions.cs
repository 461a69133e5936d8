/*
 * Runs a book-style help and options menu as a finite-state machine. A main list of four entries
 * either switches context to the how-to-play screen or leads, through a page-turn animation, to a
 * controls, settings or paged credits screen. Each screen has appear, idle and disappear states.
 * Only the idle states set m_currentState, and the input overrides check it, so input does nothing
 * during transitions. Accept and Cancel record m_destination and start a disappear state, and
 * StateTurnPage reads it to choose the next appear state. Most settings apply at once through
 * callbacks, but a language change waits until the settings screen closes and the page has turned.
 */
using System;
using System.Text;
using Paris.Engine.Audio;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Save;
using Paris.Engine.Context;
using Paris.Game.Data;
using Paris.Game.Menu.Control;
using Paris.System.FSM;
using Paris.System.Input;
using Microsoft.Xna.Framework;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Menu
{
    public class HelpAndOptions : MenuBase
    {
        #region constants

        /// <summary>
        /// Values match the indices of HELPOPTIONS_MAIN_SELECTION and the order in which
        /// ReloadLanguage adds the list items, so Accept can cast m_mainSelection.Selection
        /// straight to this enum; Count (4) bounds that loop.
        /// </summary>
        private enum MenuMainSelection
        {
            HowToPlay = 0,
            Controls,
            Settings,
            Credits,
            Count
        }

        /**
         * Order: Username, Language, MusicVolume, SFXVolume, Vibration, Fullscreen
         */
        private enum SettingsSelection
        {
            /// <summary>
            /// Indices into both m_settingsControl and HELPOPTIONS_SETTINGS_INFO, so all three must
            /// keep the same order; Count (6) sizes the control array and is the wrap point for
            /// PressedUp and PressedDown.
            /// </summary>
            Username = 0,
            Language,
            Music,
            SoundFX,
            Vibration,
            Fullscreen,
            Count
        }

        /// <summary>
        /// The index chosen from this list is stored in m_iCurrentLanguage and later assigned
        /// unchanged to LocManager.Singleton.CurrentLanguage, so an entry's position is used
        /// directly as the language index.
        /// </summary>
        private static readonly string[] HELPOPTIONS_LANGUAGES = new string[] { "English", "Français" };

        /// <summary>
        /// Localisation IDs, in MenuMainSelection order, that ReloadLanguage resolves through
        /// LocManager into per-language animation paths for the list items.
        /// </summary>
        private static readonly int[] HELPOPTIONS_MAIN_SELECTION = new int[]
		{
			(int)LocID.mnuOptionsButtonHowToPlay, (int)LocID.mnuOptionsButtonControls, (int)LocID.mnuOptionsButtonSettings, (int)LocID.mnuOptionsButtonCredits
		};

        /// <summary>
        /// Given to m_mainSelection as Position2D, with HELPOPTIONS_BOX_OFFSET as its Offset,
        /// before RefreshPositioning lays the items out.
        /// </summary>
        private static readonly Vector2 HELPOPTIONS_BOX_START_POS = new Vector2(192, 86);

        private static readonly Vector2 HELPOPTIONS_BOX_OFFSET = new Vector2(0, 18);

        private static readonly Vector2 HELPOPTIONS_TITLE_POS = new Vector2(192, 21);

        private static readonly Vector2 HELPOPTIONS_PAGE_POS = new Vector2(0, 0);

        private static readonly Vector2 HELPOPTIONS_CONTROLS_TITLE_POS = new Vector2(192, 35);

        private static readonly Vector2 HELPOPTIONS_CONTROLLER_POS = new Vector2(98, 64);

        private static readonly Vector2 HELPOPTIONS_SETTINGS_TITLE_POS = new Vector2(192, 25);

        /// <summary>
        /// Top-left of the first settings row; each later row sits HELPOPTIONS_SETTINGS_OFFSET_Y
        /// lower, and the cursor and mouse zone are measured from here.
        /// </summary>
        private static readonly Vector2 HELPOPTIONS_SETTINGS_POS = new Vector2(112, 56);

        /// <summary>
        /// Mouse hit area for the settings rows, 162 by 108 pixels; 108 equals 6 rows times 18
        /// pixels, so dividing it evenly by the control count gives bands that line up with the
        /// rows placed in ReloadLanguage.
        /// </summary>
        private static readonly Rectangle HELPOPTIONS_SETTINGS_ZONE = new Rectangle((int)HELPOPTIONS_SETTINGS_POS.X, (int)HELPOPTIONS_SETTINGS_POS.Y, 162, 108);

        /// <summary>
        /// Row spacing shared by the control layout in ReloadLanguage and the cursor position in
        /// StateSettingsIdle; changing it without HELPOPTIONS_SETTINGS_ZONE's height puts mouse
        /// bands out of line with the rows.
        /// </summary>
        private const float HELPOPTIONS_SETTINGS_OFFSET_Y = 18;

        private static readonly Vector2 HELPOPTIONS_SINGLE_CURSOR_OFFSET = new Vector2(2, 2);

        /// <summary>
        /// Index 0 is off and 1 is on; VibrationChanged and FullscreenChanged treat Value == 1 as
        /// enabled.
        /// </summary>
        private static readonly string[] HELPOPTIONS_ONOFF_OPTIONS = new string[] { "OFF", "ON" };

        /// <summary>
        /// Per-row label ID, option width and control type, in SettingsSelection order;
        /// ReloadLanguage creates each control from ControlType by reflection, and later code casts
        /// each row to a fixed concrete type, so a type here must match those casts.
        /// </summary>
        private static readonly SettingsInfo[] HELPOPTIONS_SETTINGS_INFO = new SettingsInfo[]
			{
				new SettingsInfo((int)LocID.mnuSettingsUsername, 48, typeof(SettingsControlTextField)),
				new SettingsInfo((int)LocID.mnuSettingsLanguage, 56, typeof(SettingsControlValue)),
				new SettingsInfo((int)LocID.mnuSettingsMusic, 34, typeof(SettingsControlValue)),
				new SettingsInfo((int)LocID.mnuSettingsSoundFX, 34, typeof(SettingsControlValue)),
				new SettingsInfo((int)LocID.mnuSettingsVibration, 22, typeof(SettingsControlValue)),
				new SettingsInfo((int)LocID.mnuSettingsFullScreen, 22, typeof(SettingsControlValue))
			};

        private static readonly Vector2 HELPOPTIONS_CREDITS_POS = new Vector2(192, 99);
        #endregion

        #region members
        private AnimatedObject2d m_helpOptionsTitle = new AnimatedObject2d();
        private SelectionMenuControl m_mainSelection = new SelectionMenuControl();

        private AnimatedObject2d m_page = new AnimatedObject2d();

        private AnimatedObject2d m_controlsTitle = new AnimatedObject2d();
        private AnimatedObject2d m_controllerAnim = new AnimatedObject2d();

        private AnimatedObject2d m_settingsTitle = new AnimatedObject2d();
        /// <summary>
        /// Filled only by ReloadLanguage; until Init has run, the entries are null and Render would
        /// fail on them.
        /// </summary>
        private SettingsControl[] m_settingsControl = new SettingsControl[(int)SettingsSelection.Count];
        /// <summary>
        /// Marks the selected settings row; it is visible only while StateSettingsIdle is active.
        /// </summary>
        private AnimatedObject2d m_singleCursorAnim = new AnimatedObject2d();

        /// <summary>
        /// Set when the settings screen closes with a different language; StateTurnPage then calls
        /// ReloadLanguage, which clears it again.
        /// </summary>
        private bool m_bLanguageChanged = false;
        /// <summary>
        /// The language the settings screen will apply. Init copies it from LocManager,
        /// LanguageChanged updates it, and StateSettingsDisappear writes it back to LocManager.
        /// </summary>
        private int m_iCurrentLanguage = 0;
        /// <summary>
        /// Selected settings row, kept within 0 to 5 by the wrap-around and the mouse band
        /// calculation; it is reset to 0 each time StateSettingsIdle starts.
        /// </summary>
        private int m_iSettingsSelection = 0;

        private AnimatedObject2d m_credits = new AnimatedObject2d();
        /// <summary>
        /// Where StateTurnPage goes next. Accept and Cancel set it before a disappear state starts;
        /// during credits, HelpOptions also tells StateCreditsDisappear to stop paging.
        /// </summary>
        private enum Destination
        {
            HelpOptions,
            Controls,
            Settings,
            Credits
        };
        private Destination m_destination;
        /// <summary>
        /// Zero-based credits page. Page n appears with animation 2n and leaves with 2n+1.
        /// StateCreditsDisappear's exit step increments it, and StateTurnPage sets it back to 0
        /// before credits open.
        /// </summary>
        private int m_iCreditPage = 0;
        /// <summary>
        /// Seconds left before the current credits page leaves on its own.
        /// </summary>
        private float m_fCreditTimer = 0;
        /// <summary>
        /// With 3 pages of 10 seconds, credits left alone run about 30 seconds of idle time plus
        /// animations before returning to the list.
        /// </summary>
        private const int HELPOPTIONS_NB_CREDITS_PAGE = 3;
        private const float HELPOPTIONS_CREDITS_PAGE_DURATION = 10;

        /// <summary>
        /// Not Unhandled only while an idle state is active; each idle state's exit step resets it,
        /// so the input handlers ignore presses during appear, disappear and page-turn animations.
        /// </summary>
        private HelpState m_currentState = HelpState.Unhandled;

        private enum HelpState
        {
            Unhandled,
            HelpIdle,
            SettingsIdle,
            ControlsIdle,
            CreditsIdle
        };

        /// <summary>
        /// One row of HELPOPTIONS_SETTINGS_INFO; AnimPath holds a localisation ID that
        /// ReloadLanguage resolves into the label's path, not a path itself.
        /// </summary>
        private struct SettingsInfo
        {
            public int AnimPath;
            public int OptionWidth;
            public Type ControlType;

            public SettingsInfo(int i_animPath, int i_width, Type i_type)
            {
                AnimPath = i_animPath;
                OptionWidth = i_width;
                ControlType = i_type;
            }
        }

        private const string HELPOPTIONS_BACKGROUND = "Menu\\menubg_book";

        private const string HELPOPTIONS_CURSOR = "2d\\Animations\\Menus\\Cursor\\Cursor";
        private const string HELPOPTIONS_PAGE = "2d\\Animations\\Menus\\Page\\Page";
        private const string HELPOPTIONS_SINGLE_CURSOR = "2d\\Animations\\Menus\\Inventory\\SingleCursor\\Singlecursor";
        #endregion

        #region methods
        /// <summary>
        /// MenuBase receives A and B as the starting active buttons and the book background asset;
        /// all other set-up waits until Init.
        /// </summary>
        public HelpAndOptions()
            : base(Buttons.A | Buttons.B, HELPOPTIONS_BACKGROUND)
        {
        }

        /// <summary>
        /// Initializes the HelpAndOptions menu, setting up the fonts, menu item strings, selections and important
        /// graphical elements.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Snapshot of the active language, so the Language control starts on it and
            // StateSettingsDisappear can tell whether it changed.
            m_iCurrentLanguage = LocManager.Singleton.CurrentLanguage;

            m_page.AnimationSetPath = HELPOPTIONS_PAGE;
            m_page.SetPosition(HELPOPTIONS_PAGE_POS);
            m_page.Visible = false;

            m_singleCursorAnim.AnimationSetPath = HELPOPTIONS_SINGLE_CURSOR;
            m_singleCursorAnim.Visible = false;

            // Must run before the state machine starts, because it creates the settings controls
            // and sets the localized paths that the states animate.
            ReloadLanguage();

            m_currentState = HelpState.Unhandled;

            // StateStart switches to StateHelpAppear on its first tick, so the list animates in
            // straight away.
            m_fsm.SetState(StateStart);

            // Shown for the whole menu and hidden again in Uninit; StateSettingsIdle reads this
            // flag to decide whether mouse hover can change the selection.
            Renderer.Singleton.IsMouseVisible = true;
        }

        /// <summary>
        /// Rebuilds every visual whose animation path comes from LocManager, so after a language
        /// change the titles, list items, row labels and credits load that language's assets. It
        /// recreates the settings controls and discards their shown values; StateSettingsIdle
        /// reloads them through UpdateSettingValues. Everything starts hidden, and the appear
        /// states show it.
        /// </summary>
        void ReloadLanguage()
        {
            m_helpOptionsTitle.AnimationSetPath = LocManager.Singleton.GetString((int)LocID.mnuOptionsTitle);
            m_helpOptionsTitle.SetPosition(HELPOPTIONS_TITLE_POS);
            m_helpOptionsTitle.Visible = false;

            // Cleared first so a second call after a language change replaces the four items
            // instead of adding four more.
            m_mainSelection.Clear();
            for (int i = 0; i < (int)MenuMainSelection.Count; ++i)
            {
                m_mainSelection.Add(new AnimatedSelectionItem(LocManager.Singleton.GetString(HELPOPTIONS_MAIN_SELECTION[i]), 3, 2, 2));
            }
            m_mainSelection.CursorAnim = HELPOPTIONS_CURSOR;
            m_mainSelection.Visible = false;
            m_mainSelection.Position2D = HELPOPTIONS_BOX_START_POS;
            m_mainSelection.Centered = true;
            m_mainSelection.Offset = HELPOPTIONS_BOX_OFFSET;
            m_mainSelection.RefreshPositioning();

            m_controlsTitle.AnimationSetPath = LocManager.Singleton.GetString((int)LocID.mnuControlsTitle);
            m_controlsTitle.SetPosition(HELPOPTIONS_CONTROLS_TITLE_POS);
            m_controlsTitle.Visible = false;

            m_controllerAnim.AnimationSetPath = LocManager.Singleton.GetString((int)LocID.mnuControlsController);
            m_controllerAnim.SetPosition(HELPOPTIONS_CONTROLLER_POS);
            m_controllerAnim.Visible = false;

            m_settingsTitle.AnimationSetPath = LocManager.Singleton.GetString((int)LocID.mnuSettingsTitle);
            m_settingsTitle.SetPosition(HELPOPTIONS_SETTINGS_TITLE_POS);
            m_settingsTitle.Visible = false;

            Vector2 settingPosition = HELPOPTIONS_SETTINGS_POS;
            // Row text is placed two pixels above the options font baseline through TextOffsetY,
            // so every row shares one vertical text alignment.
            GameFontInfo font = (GameFontInfo)Renderer.Singleton.Fontmanager.GetFontInfo((int)FontData.FontType.FontType_Options);
            for (int i = 0; i < (int)SettingsSelection.Count; ++i)
            {
                // Each row gets a new control of the type in its table entry, and the Y position
                // grows by 18 per row: Username 56, Language 74, Music 92, SoundFX 110, Vibration
                // 128, Fullscreen 146.
                m_settingsControl[i] = (SettingsControl)Activator.CreateInstance(HELPOPTIONS_SETTINGS_INFO[i].ControlType);
                m_settingsControl[i].Init(LocManager.Singleton.GetString(HELPOPTIONS_SETTINGS_INFO[i].AnimPath), settingPosition, HELPOPTIONS_SETTINGS_INFO[i].OptionWidth);
                m_settingsControl[i].Visible = false;
                m_settingsControl[i].FontType = (int)FontData.FontType.FontType_Options;
                m_settingsControl[i].TextOffsetY = font.Font.Baseline - 2;
                settingPosition.Y += HELPOPTIONS_SETTINGS_OFFSET_Y;
            }

            // Fullscreen is a two-choice toggle with hold-to-repeat off, so one press flips it
            // once; the callback changes the renderer at once.
            m_settingsControl[(int)SettingsSelection.Fullscreen].Callback = FullscreenChanged;
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Fullscreen]).Choices = HELPOPTIONS_ONOFF_OPTIONS;
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Fullscreen]).CanHoldToChange = false;

            // Entered names are capped at 10 characters; the callback writes them to the
            // leaderboard manager.
            m_settingsControl[(int)SettingsSelection.Username].Callback = UsernameChanged;
            ((SettingsControlTextField)m_settingsControl[(int)SettingsSelection.Username]).MaxLength = 10;

            // Language uses the same two-choice form, but its callback only records the index; the
            // change is applied later, in StateSettingsDisappear.
            m_settingsControl[(int)SettingsSelection.Language].Callback = LanguageChanged;
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Language]).Choices = HELPOPTIONS_LANGUAGES;
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Language]).CanHoldToChange = false;

            // The volume rows show 0 to 100 with a percent sign and are converted to the 0 to 1
            // range in their callbacks.
            m_settingsControl[(int)SettingsSelection.Music].Callback = MusicVolumeChanged;
            m_settingsControl[(int)SettingsSelection.SoundFX].Callback = SFXVolumeChanged;

            m_settingsControl[(int)SettingsSelection.Vibration].Callback = VibrationChanged;
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Vibration]).Choices = HELPOPTIONS_ONOFF_OPTIONS;
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Vibration]).CanHoldToChange = false;

            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Music]).Formating = "{0}%";
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Music]).SetRange(0, 101);

            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.SoundFX]).Formating = "{0}%";
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.SoundFX]).SetRange(0, 101);

            // A language reload also restarts credits at the first page.
            m_iCreditPage = 0;
            m_credits.AnimationSetPath = LocManager.Singleton.GetString((int)LocID.aniCreditsPC);
            m_credits.SetPosition(HELPOPTIONS_CREDITS_POS);
            m_credits.Visible = false;

            // Cleared after the rebuild, so the next page turn does not reload again unless the
            // language changes once more.
            m_bLanguageChanged = false;
        }

        /// <summary>
        /// Uninitializes the HelpAndOptions menu.
        /// </summary>
        public override void Uninit()
        {
            // Undoes the cursor visibility that Init turned on, before the base class tears down.
            Renderer.Singleton.IsMouseVisible = false;

            base.Uninit();
        }

        /// <summary>
        /// Renders the title, menu and help or page graphical elements.
        /// </summary>
        public override void Render()
        {
            // All elements are drawn every frame in this fixed order; the states decide what shows
            // through each element's Visible flag. The single cursor is drawn last, after the
            // settings rows.
            base.Render();

            m_helpOptionsTitle.Render();
            m_mainSelection.Render();

            m_page.Render();

            m_controlsTitle.Render();
            m_controllerAnim.Render();

            m_settingsTitle.Render();
            for (int i = 0; i < (int)SettingsSelection.Count; ++i)
            {
                m_settingsControl[i].Render();
            }

            m_credits.Render();
            m_singleCursorAnim.Render();
        }

        /// <summary>
        /// Moves up the main list in HelpIdle, or up the settings rows with wrap-around in
        /// SettingsIdle. Settings movement is skipped in any frame where the username field reports
        /// JustChangedValue.
        /// </summary>
        protected override void PressedUp()
        {
            base.PressedUp();

            if (m_currentState == HelpState.HelpIdle)
            {
                m_mainSelection.MoveUp();
            }
            else if (m_currentState == HelpState.SettingsIdle && !m_settingsControl[(int)SettingsSelection.Username].JustChangedValue)
            {
                m_settingsControl[m_iSettingsSelection].Unselect();
                --m_iSettingsSelection;
                if (m_iSettingsSelection < 0)
                {
                    // Wrap from the first row: 0 - 1 = -1 becomes Count - 1 = 5, the Fullscreen
                    // row.
                    m_iSettingsSelection = (int)SettingsSelection.Count - 1;
                }
                m_settingsControl[m_iSettingsSelection].Select();
            }
        }

        /// <summary>
        /// Mirror of PressedUp. In SettingsIdle the selection steps down, and from the last row (5
        /// + 1 = 6) it wraps to row 0.
        /// </summary>
        protected override void PressedDown()
        {
            base.PressedDown();

            if (m_currentState == HelpState.HelpIdle)
            {
                m_mainSelection.MoveDown();
            }
            else if (m_currentState == HelpState.SettingsIdle && !m_settingsControl[(int)SettingsSelection.Username].JustChangedValue)
            {
                m_settingsControl[m_iSettingsSelection].Unselect();
                ++m_iSettingsSelection;
                if (m_iSettingsSelection >= (int)SettingsSelection.Count)
                {
                    m_iSettingsSelection = 0;
                }
                m_settingsControl[m_iSettingsSelection].Select();
            }
        }

        protected override void Accept(bool i_bMouseClick)
        {
            base.Accept(i_bMouseClick);

            if (m_currentState == HelpState.HelpIdle)
            {
                // A key or button accept always picks the highlighted entry; a mouse click counts
                // only when the pointer is over an item, so clicks on empty space are ignored.
                if (!i_bMouseClick || m_mainSelection.IsMouseOverAnItem())
                {
                    // Controls, Settings and Credits only record their destination here; the
                    // screen changes after the list's outro and the page turn.
                    switch ((MenuMainSelection)m_mainSelection.Selection)
                    {
                        case MenuMainSelection.HowToPlay:
                            ContextManager.Singleton().SwitchToContext(typeof(HowToPlay).AssemblyQualifiedName, 1d, Color.Black);
                            break;
                        case MenuMainSelection.Controls:
                            m_destination = Destination.Controls;
                            break;
                        case MenuMainSelection.Settings:
                            m_destination = Destination.Settings;
                            break;
                        case MenuMainSelection.Credits:
                            m_destination = Destination.Credits;
                            break;
                        default:
                            break;
                    }
                    m_fsm.ChangeState(StateHelpDisappear);
                }
            }
        }

        /// <summary>
        /// Backs out one level. From the list it returns to the main menu; from the controls,
        /// settings or credits screen it heads back to the list through that screen's disappear
        /// state and a page turn.
        /// </summary>
        protected override void Cancel()
        {
            base.Cancel();

            if (m_currentState == HelpState.HelpIdle)
            {
                ContextManager cm = ContextManager.Singleton();
                cm.SwitchToContext(typeof(MainMenu).AssemblyQualifiedName, 1d, Color.Black);
                // Set together with the context switch so that MainMenu, when it starts, uses this
                // flag.
                MainMenu.GoStraightToMainMenu = true;
            }
            else if (m_currentState == HelpState.ControlsIdle)
            {
                m_destination = Destination.HelpOptions;
                m_fsm.ChangeState(StateControlsDisappear);
            }
            else if (m_currentState == HelpState.SettingsIdle)
            {
                // Like navigation, leaving settings is blocked in a frame where the username field
                // has just changed its value.
                if (!m_settingsControl[(int)SettingsSelection.Username].JustChangedValue)
                {
                    m_destination = Destination.HelpOptions;
                    m_fsm.ChangeState(StateSettingsDisappear);
                }
            }
            else if (m_currentState == HelpState.CreditsIdle)
            {
                // Setting HelpOptions here also makes StateCreditsDisappear return to the list
                // instead of showing the next credits page.
                m_destination = Destination.HelpOptions;
                m_fsm.ChangeState(StateCreditsDisappear);
            }
        }

        /// <summary>
        /// Loads the controls with the engine's current values each time settings opens: fullscreen
        /// as 0 or 1, volumes scaled to whole percent (a MusicVolume of 0.75 shows 75, and 0.333
        /// rounds to 33), rumble as 0 or 1, and language from the pending m_iCurrentLanguage. The
        /// username row is filled only when a leaderboard manager exists, and it also gets the
        /// validated default name as its default.
        /// </summary>
        private void UpdateSettingValues()
        {
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Fullscreen]).Value = Renderer.Singleton.Fullscreen ? 1 : 0;

            if (LeaderboardManagerBase.Singleton != null)
            {
                ((SettingsControlTextField)m_settingsControl[(int)SettingsSelection.Username]).Value = LeaderboardManagerBase.Singleton.Username;
                ((SettingsControlTextField)m_settingsControl[(int)SettingsSelection.Username]).DefaultValue = LeaderboardManagerBase.Singleton.ValidateUsername(LeaderboardManagerBase.Singleton.DefaultUsername);
            }

            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Music]).Value = (int)Math.Round(AudioManager.Singleton.MusicVolume * 100f);
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.SoundFX]).Value = (int)Math.Round(AudioManager.Singleton.SoundVolume * 100f);
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Vibration]).Value = InputManager.Singleton.AllowRumble ? 1 : 0;
            ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Language]).Value = m_iCurrentLanguage;
        }

        private void MusicVolumeChanged()
        {
            // Reverses the percent scaling from UpdateSettingValues: a shown value of 40 sets a
            // volume of 0.4.
            AudioManager.Singleton.MusicVolume = ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Music]).Value / 100f;
        }

        private void SFXVolumeChanged()
        {
            AudioManager.Singleton.SoundVolume = ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.SoundFX]).Value / 100f;
        }

        private void VibrationChanged()
        {
            InputManager.Singleton.AllowRumble = ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Vibration]).Value == 1;
        }

        /// <summary>
        /// Only records the choice; the language is applied when the settings screen closes, and
        /// localized assets are rebuilt after the page turn.
        /// </summary>
        private void LanguageChanged()
        {
            m_iCurrentLanguage = ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Language]).Value;
        }

        /// <summary>
        /// Applied at once, so the window mode changes while the settings screen is still open.
        /// </summary>
        private void FullscreenChanged()
        {
            Renderer.Singleton.Fullscreen = ((SettingsControlValue)m_settingsControl[(int)SettingsSelection.Fullscreen]).Value == 1;
        }

        private void UsernameChanged()
        {
            // Username changes are kept only when a leaderboard manager exists; otherwise the edit
            // has no effect outside the control.
            if (LeaderboardManagerBase.Singleton != null)
            {
                LeaderboardManagerBase.Singleton.Username = ((SettingsControlTextField)m_settingsControl[(int)SettingsSelection.Username]).Value;
            }
        }

        public void StateStart(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            // Every state method handles an entry step (SS_Constructor), a per-update step
            // (SS_Tick) and an exit step (SS_Destructor). This one clears the input state on entry
            // and leaves for StateHelpAppear on its first tick.
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    m_currentState = HelpState.Unhandled;
                    break;
                case FSM.StateStep.SS_Tick:
                    m_fsm.ChangeState(StateHelpAppear);
                    break;
                case FSM.StateStep.SS_Destructor:
                    break;
            }
        }

        /// <summary>
        /// The appearing state. Activate the title and the menu selection.
        /// </summary>
        public void StateHelpAppear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            // Intro for the main list. It restores A and B, which other screens narrow to B and
            // the page turn sets to None, then plays animation 0 on the title and every item. It
            // moves to idle when the title animation finishes, so the title's length sets how long
            // the intro lasts.
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    ActiveButtons = Buttons.A | Buttons.B;
                    m_helpOptionsTitle.CurrentAnimation = 0;
                    m_helpOptionsTitle.Visible = true;
                    m_mainSelection.Visible = true;
                    m_mainSelection.Reset();
                    for (int i = 0; i < m_mainSelection.Items.Count; ++i)
                    {
                        AnimatedSelectionItem asi = (AnimatedSelectionItem)m_mainSelection.Items[i];
                        // StayOnAnim holds the items on the forced intro animation until
                        // StateHelpIdle releases them.
                        asi.StayOnAnim = true;
                        asi.Animator.CurrentAnimation = 0;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    m_helpOptionsTitle.Tick(i_gameTime);
                    m_mainSelection.Tick(i_gameTime);
                    if (m_helpOptionsTitle.Finished)
                    {
                        m_fsm.ChangeState(StateHelpIdle);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    break;
            }
        }

        public void StateHelpIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    // From here the input handlers act on the list; StayOnAnim is cleared so the
                    // items are no longer held on the intro animation.
                    m_currentState = HelpState.HelpIdle;
                    for (int i = 0; i < m_mainSelection.Items.Count; ++i)
                    {
                        AnimatedSelectionItem asi = (AnimatedSelectionItem)m_mainSelection.Items[i];
                        asi.StayOnAnim = false;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    m_helpOptionsTitle.Tick(i_gameTime);
                    m_mainSelection.Tick(i_gameTime);
                    break;
                case FSM.StateStep.SS_Destructor:
                    // Reset on exit, so no list input is handled once the outro has begun.
                    m_currentState = HelpState.Unhandled;
                    break;
            }
        }

        public void StateHelpDisappear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            // Outro for the list: animation 1 on the title and every item. When the title
            // finishes, the page turns; the list is hidden in the exit step, not before, so it
            // stays drawn for the whole outro.
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    m_helpOptionsTitle.CurrentAnimation = 1;
                    for (int i = 0; i < m_mainSelection.Items.Count; ++i)
                    {
                        AnimatedSelectionItem asi = (AnimatedSelectionItem)m_mainSelection.Items[i];
                        asi.StayOnAnim = true;
                        asi.Animator.CurrentAnimation = 1;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    m_helpOptionsTitle.Tick(i_gameTime);
                    m_mainSelection.Tick(i_gameTime);
                    if (m_helpOptionsTitle.Finished)
                    {
                        m_fsm.ChangeState(StateTurnPage);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    m_helpOptionsTitle.Visible = false;
                    m_mainSelection.Visible = false;
                    break;
            }
        }

        public void StateTurnPage(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            // Shared transition between screens. While the page animation plays, ActiveButtons is
            // None. When it finishes, localized assets are rebuilt if the language changed, and
            // m_destination picks the next appear state.
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    m_page.CurrentAnimation = 0;
                    ActiveButtons = Buttons.None;
                    break;
                case FSM.StateStep.SS_Tick:
                    m_page.Tick(i_gameTime);
                    if (m_page.Finished)
                    {
                        // Static info du language not updated at the right moment so I have to update the fonts after the page is turned
                        if (m_bLanguageChanged)
                        {
                            // Runs while the page has just finished turning and nothing localized
                            // is visible, so the rebuilt, hidden objects are shown fresh by the
                            // next appear state.
                            ReloadLanguage();
                        }

                        switch(m_destination)
                        {
                            case Destination.Controls:
                                m_fsm.ChangeState(StateControlsAppear);
                                break;
                            case Destination.HelpOptions:
                                m_fsm.ChangeState(StateHelpAppear);
                                break;
                            case Destination.Settings:
                                m_fsm.ChangeState(StateSettingsAppear);
                                break;
                            case Destination.Credits:
                                // Credits always open on the first page, whatever page was last
                                // reached.
                                m_iCreditPage = 0;
                                m_fsm.ChangeState(StateCreditsAppear);
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    m_page.Visible = false;
                    break;
            }
        }

        public void StateControlsAppear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            // Only B is active on this screen. The controller picture uses animations 0 and 1
            // unless the input type is IT_Controller1, which uses 2 and 3. The appear step here
            // and the disappear step in StateControlsDisappear must use the same pair.
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    ActiveButtons = Buttons.B;
                    m_controlsTitle.Visible = true;
                    m_controlsTitle.CurrentAnimation = 0;
                    m_controllerAnim.Visible = true;
                    if (m_controller.GetControllerType() != InputManager.InputType.IT_Controller1)
                    {
                        m_controllerAnim.CurrentAnimation = 0;
                    }
                    else
                    {
                        m_controllerAnim.CurrentAnimation = 2;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    m_controlsTitle.Tick(i_gameTime);
                    m_controllerAnim.Tick(i_gameTime);
                    if (m_controlsTitle.Finished)
                    {
                        m_fsm.ChangeState(StateControlsIdle);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    break;
            }
        }

        /// <summary>
        /// Marks the controls screen as idle, which is what lets Cancel leave it; it keeps both
        /// animations ticking and resets the marker on exit.
        /// </summary>
        public void StateControlsIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    m_currentState = HelpState.ControlsIdle;
                    break;
                case FSM.StateStep.SS_Tick:
                    m_controlsTitle.Tick(i_gameTime);
                    m_controllerAnim.Tick(i_gameTime);
                    break;
                case FSM.StateStep.SS_Destructor:
                    m_currentState = HelpState.Unhandled;
                    break;
            }
        }

        /// <summary>
        /// Plays the outro that matches the pair chosen on entry (1 or 3). Only the title's finish
        /// triggers the page turn, so a longer controller animation would be cut off.
        /// </summary>
        public void StateControlsDisappear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    m_controlsTitle.CurrentAnimation = 1;
                    if (m_controller.GetControllerType() != InputManager.InputType.IT_Controller1)
                    {
                        m_controllerAnim.CurrentAnimation = 1;
                    }
                    else
                    {
                        m_controllerAnim.CurrentAnimation = 3;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    m_controlsTitle.Tick(i_gameTime);
                    m_controllerAnim.Tick(i_gameTime);
                    if (m_controlsTitle.Finished)
                    {
                        m_fsm.ChangeState(StateTurnPage);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    m_controlsTitle.Visible = false;
                    m_controllerAnim.Visible = false;
                    break;
            }
        }

        public void StateSettingsAppear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            // Intro for the settings screen: animation 0 on the title and every row, all ticked
            // together, with the move to idle gated on the title alone. Row values are not loaded
            // yet; StateSettingsIdle does that.
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    ActiveButtons = Buttons.B;
                    m_settingsTitle.Visible = true;
                    m_settingsTitle.CurrentAnimation = 0;
                    for (int i = 0; i < (int)SettingsSelection.Count; ++i)
                    {
                        m_settingsControl[i].CurrentAnimation = 0;
                        m_settingsControl[i].Visible = true;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    m_settingsTitle.Tick(i_gameTime);
                    for (int i = 0; i < (int)SettingsSelection.Count; ++i)
                    {
                        m_settingsControl[i].Tick(i_gameTime);
                    }
                    if (m_settingsTitle.Finished)
                    {
                        m_fsm.ChangeState(StateSettingsIdle);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    break;
            }
        }

        public void StateSettingsIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    // Each visit starts on the Username row with values taken fresh from the
                    // engine; every row switches to animation 2, and only row 0 is selected.
                    m_iSettingsSelection = 0;
                    m_currentState = HelpState.SettingsIdle;
                    UpdateSettingValues();
                    for (int i = 0; i < (int)SettingsSelection.Count; ++i)
                    {
                        m_settingsControl[i].CurrentAnimation = 2;
                        if (i == m_iSettingsSelection)
                        {
                            m_settingsControl[i].Select();
                        }
                        else
                        {
                            m_settingsControl[i].Unselect();
                        }
                    }
                    m_singleCursorAnim.Visible = true;
                    // The cursor sits at the row origin plus a (2, 2) nudge; for row 0 that is
                    // (114, 58).
                    Vector2 pos = HELPOPTIONS_SETTINGS_POS + HELPOPTIONS_SINGLE_CURSOR_OFFSET;
                    pos.Y += HELPOPTIONS_SETTINGS_OFFSET_Y * m_iSettingsSelection;
                    m_singleCursorAnim.SetPosition(pos);
                    break;
                case FSM.StateStep.SS_Tick:
                    // Recomputed every tick so keyboard and mouse changes both move the cursor;
                    // for row 3 the Y is 56 + 2 + 18 * 3 = 112.
                    Vector2 cursorPos = HELPOPTIONS_SETTINGS_POS + HELPOPTIONS_SINGLE_CURSOR_OFFSET;
                    cursorPos.Y += HELPOPTIONS_SETTINGS_OFFSET_Y * m_iSettingsSelection;
                    m_singleCursorAnim.SetPosition(cursorPos);
                    m_settingsTitle.Tick(i_gameTime);
                    for (int i = 0; i < (int)SettingsSelection.Count; ++i)
                    {
                        m_settingsControl[i].Tick(i_gameTime);
                    }
                    m_singleCursorAnim.Tick(i_gameTime);

                    if (Renderer.Singleton.IsMouseVisible)
                    {
                        Vector2 mousePos = InputManager.Singleton.GetMousePosition();
                        float mouseDeltaMagnitude = InputManager.Singleton.GetMouseDeltaPosition().Length();
                        // Hover selection needs the mouse to have moved at least one pixel since
                        // the last update, so a still pointer resting on a row does not undo
                        // keyboard navigation.
                        if (mouseDeltaMagnitude >= 1f)
                        {
                            if (HELPOPTIONS_SETTINGS_ZONE.Contains((int)mousePos.X, (int)mousePos.Y))
                            {
                                // Each band is 108 / 6 = 18 pixels tall. A pointer at Y 130 gives
                                // (130 - 56) / 18 = 4.1, which truncates to 4, the Vibration row.
                                // Contains excludes the bottom edge, so the largest Y (163) gives
                                // 5.94, truncated to 5, and the index stays within the array.
                                int index = (int)((mousePos.Y - HELPOPTIONS_SETTINGS_ZONE.Y) / ((float)HELPOPTIONS_SETTINGS_ZONE.Height / (float)m_settingsControl.Length));
                                if (m_iSettingsSelection != index)
                                {
                                    m_settingsControl[m_iSettingsSelection].Unselect();
                                    m_iSettingsSelection = index;
                                    m_settingsControl[m_iSettingsSelection].Select();
                                }
                            }
                        }
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    // Hides the cursor and clears the idle marker, so the rows take no more input
                    // during the outro.
                    m_singleCursorAnim.Visible = false;
                    m_currentState = HelpState.Unhandled;
                    break;
            }
        }

        public void StateSettingsDisappear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            // Outro for settings. When the title finishes, the chosen language is committed, a
            // save is requested, and the page turns. The rows are hidden in the exit step.
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    m_settingsTitle.CurrentAnimation = 1;
                    for (int i = 0; i < (int)SettingsSelection.Count; ++i)
                    {
                        m_settingsControl[i].CurrentAnimation = 1;
                    }
                    break;
                case FSM.StateStep.SS_Tick:
                    m_settingsTitle.Tick(i_gameTime);
                    for (int i = 0; i < (int)SettingsSelection.Count; ++i)
                    {
                        m_settingsControl[i].Tick(i_gameTime);
                    }
                    if (m_settingsTitle.Finished)
                    {
                        // The comparison has to come before the assignment below, or the two
                        // languages would always match and assets would never reload.
                        m_bLanguageChanged = LocManager.Singleton.CurrentLanguage != m_iCurrentLanguage;
                        LocManager.Singleton.CurrentLanguage = m_iCurrentLanguage;

                        // One save request is made each time the settings screen closes, using the
                        // first player's controller to pick the player index.
                        SaveSystemBase.Singleton.RequestSave(GameInfo.Singleton.Save, GameInfo.Singleton.Players[0].m_controller.GetPlayerIndex());

                        m_fsm.ChangeState(StateTurnPage);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    m_settingsTitle.Visible = false;
                    for (int i = 0; i < (int)SettingsSelection.Count; ++i)
                    {
                        m_settingsControl[i].Visible = false;
                    }
                    break;
            }
        }

        public void StateCreditsAppear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    // Only B is active. Page n plays animation 2n on entry (page 0 uses 0, page 2
                    // uses 4), and the idle state starts once that animation finishes.
                    ActiveButtons = Buttons.B;
                    m_credits.Visible = true;
                    m_credits.CurrentAnimation = m_iCreditPage * 2;
                    break;
                case FSM.StateStep.SS_Tick:
                    m_credits.Tick(i_gameTime);
                    if (m_credits.Finished)
                    {
                        m_fsm.ChangeState(StateCreditsIdle);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    break;
            }
        }

        public void StateCreditsIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    m_currentState = HelpState.CreditsIdle;
                    // Each credits page starts with a full 10-second countdown; Cancel can end it
                    // early.
                    m_fCreditTimer = HELPOPTIONS_CREDITS_PAGE_DURATION;
                    break;
                case FSM.StateStep.SS_Tick:
                    m_credits.Tick(i_gameTime);

                    // Counts down using real elapsed seconds, so the timing does not depend on
                    // frame rate: at 60 updates per second, about 600 ticks pass before the page
                    // leaves.
                    m_fCreditTimer = m_fCreditTimer - (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_fCreditTimer <= 0)
                    {
                        m_fsm.ChangeState(StateCreditsDisappear);
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    m_currentState = HelpState.Unhandled;
                    break;
            }
        }

        public void StateCreditsDisappear(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                default:
                    break;
                case FSM.StateStep.SS_Constructor:
                    // Plays the leaving animation that pairs with the page's entry animation: 1, 3
                    // or 5 for pages 0, 1 and 2.
                    m_credits.CurrentAnimation = 1 + m_iCreditPage * 2;
                    break;
                case FSM.StateStep.SS_Tick:
                    m_credits.Tick(i_gameTime);
                    if (m_credits.Finished)
                    {
                        // Returns to the list after the last page, or earlier if Cancel set
                        // HelpOptions. For page 2, 2 + 1 = 3 reaches the page count and the page
                        // turns; for page 0 or 1, the next page appears.
                        if (m_iCreditPage + 1 >= HELPOPTIONS_NB_CREDITS_PAGE || m_destination == Destination.HelpOptions)
                        {
                            // Written here because a timed-out last page still holds Credits, and
                            // StateTurnPage would otherwise open credits again.
                            m_destination = Destination.HelpOptions;
                            m_fsm.ChangeState(StateTurnPage);
                        }
                        else
                        {
                            m_fsm.ChangeState(StateCreditsAppear);
                        }
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    m_credits.Visible = false;
                    // Incremented on exit, after the choice above, so the next StateCreditsAppear
                    // shows the following page; if the page turns instead, StateTurnPage resets
                    // the count when credits next open.
                    ++m_iCreditPage;
                    break;
            }
        }
        #endregion
    }
}
