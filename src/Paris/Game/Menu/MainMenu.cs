/*
 * Runs the title screen and main menu as a finite state machine whose state methods each handle a
 * constructor, tick and destructor step. Init loads the background layers, builds the selection
 * list and difficulty chooser, then starts either at the title animation or, when the static flag
 * is set, directly at the menu with the camera already slid across. From the title, a start press
 * binds player one to the pressing device, plays the title exit, loads the save and slides the
 * camera over the layers to reveal the menu. m_currentState gates the input overrides so up, down,
 * accept and cancel only act while the menu or the difficulty chooser is idle. Choosing a new
 * quest shows the difficulty chooser, whose accept resets the save and switches to the story
 * screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System;
using Paris.Engine.System.Leaderboards;
using Paris.Game.Data;
using Paris.Game.Menu.Control;
using Paris.System.FSM;
using Paris.Engine.System.Localisation;
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Audio;
using Paris.Engine.Save;
using Paris.System.Input;
using Paris.System.Utilities;
using static Paris.Engine.System.Popup;

namespace Paris.Game.Menu
{
	public class MainMenu : MenuBase
	{
		private static readonly Color MAINMENU_BACKGROUND_COLOR	= new Color(0, 206, 255);
		private const string MAINMENU_MUSIC						= "Audio\\Music\\BGM_Title";
		/// <summary>
		/// Seconds counted down by StateTitleScreenIdle, restarted each time that state is entered.
		/// </summary>
		private const float MAINMENU_ATTRACTMODE_DELAY			= 21.0f;
		private readonly Vector2 MAINMENU_PRESSSTART_POS			= new Vector2(192.0f, 151.0f);
		private const string MAINMENU_TITLE						= "2d\\Animations\\Menus\\Main\\Title\\Title";
		private const int MAINMENU_TITLE_HIT_FRAME				= 15;
		private const int MAINMENU_TITLE_IMPACT_FRAME			= 17;
		/// <summary>
		/// Seconds per blink phase: the press-start text flips between shown and hidden each time
		/// this runs out, so one full on/off cycle takes two seconds.
		/// </summary>
		private const float MAINMENU_PRESSSTART_BLINK_DURATION	= 1.0f;
		private const float MAINMENU_CAMERA_SPEED				= 1.0f;
		/// <summary>
		/// Top item of the menu; each following item sits MAINMENU_SELECTION_OFFSET lower. The
		/// difficulty title uses this spot and its chooser sits one offset below, at (192, 97).
		/// </summary>
		private static readonly Vector2 MAINMENU_SELECTION_START_POS	= new Vector2(192.0f, 76.0f);
		private static readonly Vector2 MAINMENU_SELECTION_OFFSET		= new Vector2(0.0f, 21.0f);
		private const string MAINMENU_CURSOR							= "2d\\Animations\\Menus\\Cursor\\Cursor";
		/// <summary>
		/// Text IDs for the chooser's choices; a choice's index here is the setting's Value that
		/// Accept writes into the save's m_difficulty.
		/// </summary>
		private static readonly int[] MAINMENU_DIFFICULTY_LEVELS = new int[] { (int)LocID.mnuDifficultyEasy, (int)LocID.mnuDifficultyNormal, (int)LocID.mnuDifficultyHard };
		private const int MAINMENU_DIFFICULTY_WIDTH = 54;

		/// <summary>
		/// One background layer: its texture and its top-left position when the camera is at 0
		/// (title view) and at 1 (menu view).
		/// </summary>
		private struct LayerInfo
		{
			public string			m_sTexture;
			public Vector2	m_vMinPos;
			public Vector2	m_vMaxPos;

			public LayerInfo(string i_texture, Vector2 i_vMinPos, Vector2 i_vMaxPos)
			{
				m_sTexture	= i_texture;
				m_vMinPos	= i_vMinPos;
				m_vMaxPos	= i_vMaxPos;
			}
		};

		/// <summary>
		/// Layers are drawn in array order. Their travel differs, from 40 pixels for the clouds to
		/// 384 for the big clouds, so they scroll at different rates as the camera slides.
		/// </summary>
		private static readonly LayerInfo[] MAINMENU_LAYERINFO =
		{
			new LayerInfo("Menu\\MainMenu\\Layers\\layer1_clouds",		new Vector2(   0.0f,	70.0f), new Vector2(	   -40.0f,	70.0f)),
			new LayerInfo("Menu\\MainMenu\\Layers\\layer2_topclouds",	new Vector2( 137.0f,	11.0f), new Vector2(	   -15.0f,	11.0f)),
			new LayerInfo("Menu\\MainMenu\\Layers\\layer3_landscape",	new Vector2(  40.0f,	 1.0f), new Vector2(	  -192.0f,	 1.0f)),
			new LayerInfo("Menu\\MainMenu\\Layers\\layer4_bigclouds",	new Vector2(   0.0f,	20.0f), new Vector2(	  -384.0f,	20.0f)),
			new LayerInfo("Menu\\MainMenu\\Layers\\layer5_cyrus",		new Vector2( 595.0f,	41.0f), new Vector2(	   -38.0f,	41.0f)),
		};

		/// <summary>
		/// Menu text IDs in display order; Accept casts the control's Selection index to
		/// MenuSelection, so both orders must stay aligned.
		/// </summary>
		private static readonly int[] MAINMENU_SELECTION = new int[] 
		{
			(int)LocID.mnuMainButtonResume,
			(int)LocID.mnuMainButtonNewQuest,
			(int)LocID.mnuMainButtonRankings,
			(int)LocID.mnuMainButtonHelpOptions,
			(int)LocID.mnuMainButtonUnlockGame,
			(int)LocID.mnuMainButtonExit
		};

		enum MenuSelection	// MUST be the same order as MAINMENU_SELECTION
		{
			ContinueQuest = 0,
			NewQuest,
			Rankings,
			HelpOptions,
			BuyGame,
			Exit,

			Count
		};

		/// <summary>
		/// Which input the overrides act on; in Unhandled, up, down, accept and cancel reach only
		/// the base class.
		/// </summary>
		enum MainMenuState
		{
			Unhandled,
			DifficultyIdle,
			MainMenuIdle,
		}


		/// <summary>
		/// Static, so a caller can set it before this menu is created; Init reads it once and
		/// clears it.
		/// </summary>
		private static bool ms_goStraightToMainMenu = false;

		/// <summary>
		/// Slide progress from 0 to 1, moved by elapsed seconds, so a full slide takes one second.
		/// </summary>
		private float									m_fInterpolation									= 0.0f;
		/// <summary>
		/// Eased camera fraction fed to GetLayerPosition: 0 shows the title layout, 1 the menu
		/// layout.
		/// </summary>
		private float									m_fCameraPos;
		AnimatedObject2d								m_titleAnim											= new AnimatedObject2d();
		SelectionMenuControl							m_mainMenuSelectionControl							= new SelectionMenuControl();

		MainMenuState									m_currentState										= MainMenuState.Unhandled;
		AnimatedObject2d								m_difficultyAnim									= new AnimatedObject2d();
		SettingsControlValue							m_difficultySetting									= new SettingsControlValue();

		List<Texture2D>									m_layers											= new List<Texture2D>();
		/// <summary>
		/// True hides the press-start text; only StateTitleScreenIdle clears it.
		/// </summary>
		bool											m_bBlinkedOut;
		float											m_fLocalTimer;
		float											m_fAttractModeDelay;
		/// <summary>
		/// Tells StateHideMainMenu where to go once the items have hidden: the difficulty chooser
		/// when true, back to the title when false.
		/// </summary>
		bool											m_bGotoSelectDifficulty;

		/// <summary>
		/// Starts with no active buttons; the idle states enable A and B and their destructors
		/// disable them again.
		/// </summary>
		public MainMenu()
			: base(MenuBase.Buttons.None, "")
		{
		}

		public static bool GoStraightToMainMenu
		{
			get { return ms_goStraightToMainMenu; }
			set { ms_goStraightToMainMenu = value; }
		}


		public override Color ClearColor
		{
			get { return MAINMENU_BACKGROUND_COLOR; }
		}

		public override void Init()
		{
			ContextManager contextManager	= ContextManager.Singleton();

			base.Init();

			// The state machine is initialised before the layers and controls, and SetState below
			// picks the first state only after everything it uses exists.
			m_fsm.Init();
			
			m_titleAnim.Init();
			m_titleAnim.AnimationSetPath	= MAINMENU_TITLE;
			m_titleAnim.Visible				= false;

			for (int i = 0; i < MAINMENU_LAYERINFO.Length; ++i)
				m_layers.Add(contextManager.LoadContent<Texture2D>(MAINMENU_LAYERINFO[i].m_sTexture));

			// Clearing first keeps the control at one item per MAINMENU_SELECTION entry even if it
			// already held items.
			m_mainMenuSelectionControl.Items.Clear();
			for (int i = 0; i < MAINMENU_SELECTION.Length; ++i)
				m_mainMenuSelectionControl.Add(new AnimatedSelectionItem(LocManager.Singleton.GetString(MAINMENU_SELECTION[i]), 3, 2, 0));

			m_mainMenuSelectionControl.Visible			= false;
			m_mainMenuSelectionControl.Position2D		= MAINMENU_SELECTION_START_POS;
			m_mainMenuSelectionControl.Offset			= MAINMENU_SELECTION_OFFSET;
			m_mainMenuSelectionControl.CursorAnim		= MAINMENU_CURSOR;

			m_difficultyAnim.Init();
			// The difficulty title's animation path is itself a localised string, so each language
			// can point at its own asset.
			m_difficultyAnim.AnimationSetPath = LocManager.Singleton.GetString((int)LocID.mnuDifficultyTitle);
			m_difficultyAnim.SetPosition(MAINMENU_SELECTION_START_POS);
			m_difficultyAnim.Visible = false;
			m_difficultySetting.Init("", MAINMENU_SELECTION_START_POS + MAINMENU_SELECTION_OFFSET, MAINMENU_DIFFICULTY_WIDTH);
			{
				GameFontInfo fontInfo = (GameFontInfo)Renderer.Singleton.Fontmanager.GetFontInfo((int)FontData.FontType.FontType_Menu);
				string[] difficultyTexts = new string[MAINMENU_DIFFICULTY_LEVELS.Length];
				for (int i = 0; i < MAINMENU_DIFFICULTY_LEVELS.Length; ++i)
					difficultyTexts[i] = LocManager.Singleton.GetString(MAINMENU_DIFFICULTY_LEVELS[i]);
				m_difficultySetting.Choices = difficultyTexts;
				m_difficultySetting.Visible = false;
				// Text is lined up against the menu font's baseline, raised by two pixels.
				m_difficultySetting.TextOffsetY = fontInfo.Font.Baseline - 2;
				m_difficultySetting.FontType = (int)FontData.FontType.FontType_Menu;
			}

			// Press-start text stays hidden until the title idle state starts blinking it.
			m_bBlinkedOut = true;

			m_currentState = MainMenuState.Unhandled;
			if (GoStraightToMainMenu)
			{
				// When skipping the title, a save already loaded for player one's pad is requested
				// again into GameInfo.Save before the menu shows.
				if (SaveSystemBase.Singleton.LoadedSave(GameInfo.Singleton.Players[0].m_controller.GetPlayerIndex()))
					SaveSystemBase.Singleton.RequestLoad(GameInfo.Singleton.Save, GameInfo.Singleton.Players[0].m_controller.GetPlayerIndex());
				m_fsm.SetState(StateInitMainMenu);	// Straight to main menu (proper save state)
			}
			else
				m_fsm.SetState(StateInit);	// title screen
			// One-shot: the next Init goes through the title screen unless a caller sets the flag
			// again.
			GoStraightToMainMenu = false;

			ContextManager.Singleton().QuickSetDrapePos(0);
		}

		public override void Tick(GameTime i_gameTime)
		{
			m_difficultySetting.Tick(i_gameTime);
			base.Tick(i_gameTime);

			m_titleAnim.Tick(i_gameTime);
			m_mainMenuSelectionControl.Tick(i_gameTime);
			m_difficultyAnim.Tick(i_gameTime);
		}

		public override void Uninit()
		{
			base.Uninit();

			m_titleAnim.Uninit();
			m_difficultyAnim.Uninit();
			m_fsm.Uninit();

			// The menu states turn the mouse cursor on, so it is turned off again when this menu
			// is torn down.
			Renderer.Singleton.IsMouseVisible = false;
		}

		protected override void PressedDown()
		{
			base.PressedDown();

			// Moving the cursor is ignored while menu items animate in or out, or while the
			// difficulty chooser is up.
			if (m_currentState == MainMenuState.MainMenuIdle)
				m_mainMenuSelectionControl.MoveDown();
		}

		protected override void PressedUp()
		{
			base.PressedUp();
			
			if (m_currentState == MainMenuState.MainMenuIdle)
				m_mainMenuSelectionControl.MoveUp();
		}


		protected override void Accept(bool i_bMouseClick)
		{
			base.Accept(i_bMouseClick);

			if (m_currentState == MainMenuState.MainMenuIdle)
			{
				// A mouse click counts only when it lands on an item; keyboard and pad accepts
				// always use the current selection.
				if (i_bMouseClick && !m_mainMenuSelectionControl.IsMouseOverAnItem())
					return; // Clicked out of an item.
				switch ((MenuSelection)m_mainMenuSelectionControl.Selection)
				{
					// These two entries do nothing when accepted; BuyGame is kept hidden by the
					// show and idle states.
					case MenuSelection.ContinueQuest:
					case MenuSelection.BuyGame:
						break;

					case MenuSelection.NewQuest:
						// With an existing save, a confirmation popup is shown and OverwriteSave
						// continues only if the player confirms; otherwise the menu hides and goes
						// straight to the difficulty chooser.
						if (SaveSystemBase.Singleton.LoadedSave(GameInfo.Singleton.Players[0].m_controller.GetPlayerIndex()))
							ContextManager.Singleton().Popup.Show(LocManager.Singleton.GetString((int)LocID.errOverwriteSave), PopupType.OkBack, OverwriteSave);
						else
						{
							m_fsm.ChangeState(StateHideMainMenu);
							m_bGotoSelectDifficulty = true;
						}
						break;

					case MenuSelection.Rankings:
						ContextManager.Singleton().SwitchToContext(typeof(LeaderboardMenu).AssemblyQualifiedName, 1, Color.Black);
						break;

					case MenuSelection.HelpOptions:
						ContextManager.Singleton().SwitchToContext(typeof(HelpAndOptions).AssemblyQualifiedName, 1, Color.Black);
						break;

					case MenuSelection.Exit:
						ContextManager.Singleton().Exit(1, Color.Black);
						break;
				}
			}
			else if (m_currentState == MainMenuState.DifficultyIdle)
			{
				// Accept is acted on only when the chooser did not change value this frame.
				if (!m_difficultySetting.JustChangedValue) // avoid press start
				{
					// Order matters: the difficulty is assigned after Reset, so whatever Reset
					// does to the save cannot replace the chosen value.
					GameInfo.Singleton.Save.Reset();
					GameInfo.Singleton.Save.m_difficulty = m_difficultySetting.Value;
					ContextManager.Singleton().SwitchToContext(typeof(StoryScreen).AssemblyQualifiedName, 1.0, Color.Black);
				}
			}
		}

		protected override void Cancel()
		{
			base.Cancel();

			// Backing out of the menu hides it and, with the flag false, slides the camera back to
			// the title.
			if (m_currentState == MainMenuState.MainMenuIdle)
			{
				m_fsm.ChangeState(StateHideMainMenu);
				m_bGotoSelectDifficulty = false;
			}
			else if (m_currentState == MainMenuState.DifficultyIdle)
				m_fsm.ChangeState(StateHideDifficulty);
		}

		public override void Render()
		{
			base.Render();

			Renderer	renderer	= Renderer.Singleton;

			// Every layer is drawn at the position for the current eased camera fraction.
			for (int i = 0; i < m_layers.Count; ++i)
				renderer.DrawTexture(m_layers[i], Vector2.Zero, Vector2.Zero, GetLayerPosition(i), Vector2.Zero, Color.White);

			m_titleAnim.Render();

			// The prompt names the Start button when a controller is plugged in and Enter
			// otherwise.
			if (!m_bBlinkedOut)
			{
				int font = (int)FontData.FontType.FontType_Menu;
				
				if (InputManager.Singleton.HasPluggedInController())
					renderer.DrawTextAligned(font, MAINMENU_PRESSSTART_POS, LocManager.Singleton.GetString((int)LocID.mnuPressStart), Color.White, Renderer.Alignement.Centered);
				else
					renderer.DrawTextAligned(font, MAINMENU_PRESSSTART_POS, LocManager.Singleton.GetString((int)LocID.mnuPressEnter), Color.White, Renderer.Alignement.Centered);
			}

			// The controls are drawn after the layers and title so they sit on top.
			m_mainMenuSelectionControl.Render();
			m_difficultyAnim.Render();
			m_difficultySetting.Render();
		}

		/// <summary>
		/// Advances or rewinds m_fInterpolation by elapsed seconds, clamped to 0..1, maps it to an
		/// angle from -90 to 90 degrees, and rescales the X of ParisMath.Vector2FromAngle from
		/// -1..1 to 0..1. Clamping holds the interpolation at its end once a slide has run about
		/// one second, so further ticks keep producing the same end position that the slide states
		/// wait for.
		/// </summary>
		private void CalculateCameraPos(GameTime i_gameTime, bool i_bIncrement)
		{
			float fInc				= i_bIncrement ? 1.0f : -1.0f;

			m_fInterpolation		= ParisMath.ClampValue(m_fInterpolation + (float)i_gameTime.ElapsedGameTime.TotalSeconds * fInc, 0.0f, 1.0f);

			// Stop at high/low.
			float fAngleInDeg		= (m_fInterpolation * 180.0f) - 90.0f;
			float fAngleInRad		= ParisMath.DegreeToRadian(fAngleInDeg);
			m_fCameraPos			= ((ParisMath.Vector2FromAngle( fAngleInRad ).X + 1.0f) * 0.5f);
		}

		/// <summary>
		/// Linear blend from a layer's min to max position by the camera fraction. Example: the
		/// landscape at camera 0.5 is at x = 40 + (-192 - 40) * 0.5 = -76, y = 1.
		/// </summary>
		private Vector2 GetLayerPosition(int i_layerID)
		{
			return MAINMENU_LAYERINFO[i_layerID].m_vMinPos + (MAINMENU_LAYERINFO[i_layerID].m_vMaxPos - MAINMENU_LAYERINFO[i_layerID].m_vMinPos) * m_fCameraPos;
		}

		/// <summary>
		/// Replaces player one with a PlayerInfo for the device that pressed start; the popup and
		/// this menu's m_controller then follow that device, and its player index is the one used
		/// for loading and saving.
		/// </summary>
		private void PressedStart(InputManager.InputType i_inputType)
		{
			GameInfo.Singleton.Players[0]									= new GameInfo.PlayerInfo(i_inputType);
			ContextManager.Singleton().Popup.MainController = GameInfo.Singleton.Players[0].m_controller;

			switch (i_inputType)
			{
				// Pads turn mouse handling off; the keyboard keeps the mouse usable.
				case InputManager.InputType.IT_Controller1:
				case InputManager.InputType.IT_Controller2:
				case InputManager.InputType.IT_Controller3:
					Renderer.Singleton.HasNoMouse = true;
					break;
				case InputManager.InputType.IT_Keyboard:
					Renderer.Singleton.HasNoMouse = false;
					break;
				default:
					Assert.Throw(false, "Controller doesn't implement mouseless control.");
					break;
			}

			m_fsm.ChangeState(StateHideTitleScreen);

			m_controller = GameInfo.Singleton.Players[0].m_controller;
			AudioManager.Singleton.PlayMusic("", true);		// Fade out
		}

		/// <summary>
		/// Pads 0 to 2 are checked in order and the first one to press Start wins; the cast relies
		/// on the IT_Controller values matching those indices. Enter or a left click counts as the
		/// keyboard, and IT_None means nobody pressed.
		/// </summary>
		private InputManager.InputType SomeonePressedStart()
		{
			// Button
			for (int i = 0; i < 3; ++i)
				if (InputManager.Singleton.IsButtonJustPressed(i, Microsoft.Xna.Framework.Input.Buttons.Start))
					return (InputManager.InputType)i;

			// Keyboard
			if (InputManager.Singleton.IsKeyJustPressed(Keys.Enter) || InputManager.Singleton.IsMouseLeftJustClicked())
				return InputManager.InputType.IT_Keyboard;

			return InputManager.InputType.IT_None;
		}

		/// <summary>
		/// Popup callback from StateLoadGame: continuing goes on without saving, while going back
		/// clears the flag and requests the load again.
		/// </summary>
		private void NoSaveConfirm(bool i_bContinue)
		{
			if (i_bContinue)
				m_fsm.ChangeState(StateSlideToMainMenu);
			else
			{
				SaveSystemBase.Singleton.PlayerWontSave	= false;		// Reset the variable.
				m_fsm.ChangeState(StateLoadGame);		// Retry
			}
		}

		/// <summary>
		/// Popup callback for a new quest over an existing save; going back leaves the menu idle as
		/// it was.
		/// </summary>
		private void OverwriteSave(bool i_bContinue)
		{
			if (i_bContinue)
			{
				m_fsm.ChangeState(StateHideMainMenu);
				m_bGotoSelectDifficulty = true;
			}
		}


		//////////
		//
		// FSM STATES
		//
		//////////
		
		public void StateInit(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Camera starts at the title layout; the first tick moves on to the title
					// animation.
					m_fCameraPos	= 0.0f;
					break;
				case FSM.StateStep.SS_Tick:
					m_fsm.ChangeState(StateShowTitleScreen);
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateInitMainMenu(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Camera starts at the menu layout, so the menu appears without a slide.
					m_fCameraPos	= 1.0f;
					break;
				case FSM.StateStep.SS_Tick:
					m_fsm.ChangeState(StateShowMainMenu);
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateShowTitleScreen(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Animation 0 is the title's entry. Music starts only after it finishes, and
					// sliding back from the menu re-enters this state, so the entry and music play
					// again.
					m_titleAnim.CurrentAnimation	= 0;
					break;
				case FSM.StateStep.SS_Tick:
					if (m_titleAnim.Finished)
					{
						AudioManager.Singleton.PlayMusic(MAINMENU_MUSIC, false);
						m_fsm.ChangeState(StateTitleScreenIdle);
					}
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateTitleScreenIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// The blink timer and attract countdown restart on every entry, and the prompt
					// becomes visible.
					m_fLocalTimer				= MAINMENU_PRESSSTART_BLINK_DURATION;
					m_bBlinkedOut				= false;
					m_fAttractModeDelay			= MAINMENU_ATTRACTMODE_DELAY;
					break;
				case FSM.StateStep.SS_Tick:
					m_fLocalTimer				-= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
					if (m_fLocalTimer <= 0.0f)
					{
						m_fLocalTimer = MAINMENU_PRESSSTART_BLINK_DURATION;
						m_bBlinkedOut = !m_bBlinkedOut;
					}

					m_fAttractModeDelay			-= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
					if (m_fAttractModeDelay <= 0.0f)
					{
						AudioManager.Singleton.PlayMusic("", true);		// Fade out
						ContextManager.Singleton();
					}

					// Start is polled every tick while idle; a press moves on to hiding the title.
					InputManager.InputType someoneSelected = SomeonePressedStart();
					if (someoneSelected != InputManager.InputType.IT_None)
						PressedStart(someoneSelected);
					break;
				case FSM.StateStep.SS_Destructor:
					// Hides the prompt so it does not linger during the later states.
					m_bBlinkedOut				= true;
					break;
			}
		}

		public void StateHideTitleScreen(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Animation 1 is the title's exit; the save load begins only once it has
					// finished.
					m_titleAnim.CurrentAnimation	= 1;
					break;
				case FSM.StateStep.SS_Tick:
					if (m_titleAnim.Finished)
						m_fsm.ChangeState(StateLoadGame);
					break;
				case FSM.StateStep.SS_Destructor:
					m_titleAnim.Visible				= false;
					break;
			}
		}

		public void StateLoadGame(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// One load is requested on entry for player one's index; the tick then waits
					// for the save system to report Ready.
					PlayerIndex playerIndex = GameInfo.Singleton.Players[0].m_controller.GetPlayerIndex();
					SaveSystemBase.Singleton.RequestLoad(GameInfo.Singleton.Save, playerIndex);
					break;
				case FSM.StateStep.SS_Tick:
					if (SaveSystemBase.Singleton.Ready)
					{
						if (SaveSystemBase.Singleton.PlayerWontSave)
							ContextManager.Singleton().Popup.Show(LocManager.Singleton.GetString((int)LocID.errPlayWithoutSave), PopupType.OkBack, NoSaveConfirm);
						else
							m_fsm.ChangeState(StateSlideToMainMenu);
					}
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateSlideToMainMenu(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Starting from 0 makes the slide run the full second from the title layout.
					m_fInterpolation			= 0.0f;
					break;
				case FSM.StateStep.SS_Tick:
					CalculateCameraPos(i_gameTime, true);
					if (m_fCameraPos == 1.0f)
						m_fsm.ChangeState(StateShowMainMenu);
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateShowMainMenu(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Continue shows only when a save is loaded for player one, BuyGame is always
					// hidden, and Rankings hides when there is no leaderboard manager. This is
					// recomputed on every entry, including the return from the difficulty chooser.
					m_mainMenuSelectionControl.Items[(int)MenuSelection.ContinueQuest].Hidden				= !SaveSystemBase.Singleton.LoadedSave(GameInfo.Singleton.Players[0].m_controller.GetPlayerIndex());
					m_mainMenuSelectionControl.Items[(int)MenuSelection.BuyGame].Hidden						= true;

					m_mainMenuSelectionControl.Items[(int)MenuSelection.Rankings].Hidden					= LeaderboardManagerBase.Singleton == null;

					// Every item plays show animation 0 and holds on it. RefreshPositioning runs
					// after the hidden flags are set, so only visible items are laid out.
					for (int i = 0; i < m_mainMenuSelectionControl.Items.Count; ++i)
					{
						AnimatedSelectionItem item = (AnimatedSelectionItem)m_mainMenuSelectionControl.Items[i];
						item.StayOnAnim = true;
						item.Animator.CurrentAnimation = 0;
					}
					m_mainMenuSelectionControl.RefreshPositioning();

					m_mainMenuSelectionControl.Visible = true;
					m_mainMenuSelectionControl.Reset();
					m_mainMenuSelectionControl.Ready = false;	// don't allow input until the show state is passed.
					Renderer.Singleton.IsMouseVisible = true;
					break;
				case FSM.StateStep.SS_Tick:
					// The first item's animation gates the move to idle, so all items are expected
					// to finish together.
					AnimatedSelectionItem lastSelectionOnAnim = (AnimatedSelectionItem)m_mainMenuSelectionControl.Items[0];
					if (lastSelectionOnAnim.Animator.Finished)
						m_fsm.ChangeState(StateMainMenuIdle);
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateMainMenuIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// m_currentState is set here and cleared in the destructor, so menu input acts
					// only while this state is current.
					m_currentState = MainMenuState.MainMenuIdle;
					for (int i = 0; i < m_mainMenuSelectionControl.Items.Count; ++i)
					{
						AnimatedSelectionItem item = (AnimatedSelectionItem)m_mainMenuSelectionControl.Items[i];
						item.StayOnAnim = false;
					}
					ActiveButtons = MenuBase.Buttons.A | MenuBase.Buttons.B;
					m_mainMenuSelectionControl.Ready = true;
					break;
				case FSM.StateStep.SS_Tick:
					// If BuyGame is shown while idle, the selection returns to the first item,
					// BuyGame is hidden again, Rankings is rechecked and the list is laid out
					// again.
					if (m_mainMenuSelectionControl.Items[(int)MenuSelection.BuyGame].Hidden == false)
					{
						m_mainMenuSelectionControl.Selection = 0;
						m_mainMenuSelectionControl.Items[(int)MenuSelection.BuyGame].Hidden = true;
						m_mainMenuSelectionControl.Items[(int)MenuSelection.Rankings].Hidden = LeaderboardManagerBase.Singleton == null;
						m_mainMenuSelectionControl.RefreshPositioning();
					}
					break;
				case FSM.StateStep.SS_Destructor:
					ActiveButtons = MenuBase.Buttons.None;
					m_mainMenuSelectionControl.Ready = false;
					m_currentState = MainMenuState.Unhandled;
					break;
			}
		}

		public void StateHideMainMenu(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Animation 1 plays each item's hide animation; the tick waits on the first
					// item as the show state does.
					for (int i = 0; i < m_mainMenuSelectionControl.Items.Count; ++i)
					{
						AnimatedSelectionItem item = (AnimatedSelectionItem)m_mainMenuSelectionControl.Items[i];
						item.StayOnAnim = true;
						item.Animator.CurrentAnimation = 1;
					}
					break;
				case FSM.StateStep.SS_Tick:
					AnimatedSelectionItem lastSelection = (AnimatedSelectionItem)m_mainMenuSelectionControl.Items[0];
					if (lastSelection.Animator.Finished)
					{
						if (m_bGotoSelectDifficulty)
							m_fsm.ChangeState(StateShowDifficulty);
						else
						{
							Renderer.Singleton.IsMouseVisible = false;
							m_fsm.ChangeState(StateSlideToTitleScreen);
						}
					}
					break;
				case FSM.StateStep.SS_Destructor:
					// The list is hidden once the hide animation is done, whichever way the state
					// exits.
					m_mainMenuSelectionControl.Visible = false;
					break;
			}
		}

		public void StateSlideToTitleScreen(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Starting from 1 and rewinding slides the camera back to the title layout
					// over about one second.
					m_fInterpolation			= 1.0f;
					break;
				case FSM.StateStep.SS_Tick:
					CalculateCameraPos(i_gameTime, false);
					if (m_fCameraPos == 0.0f)
						m_fsm.ChangeState(StateShowTitleScreen);
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateShowDifficulty(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// The title and chooser play their show animation 0; the tick waits for the
					// title to finish before allowing input.
					m_difficultyAnim.CurrentAnimation	= 0;
					m_difficultySetting.CurrentAnimation = 0;
					m_difficultySetting.Visible = true;
					break;
				case FSM.StateStep.SS_Tick:
					if (m_difficultyAnim.Finished)
						m_fsm.ChangeState(StateDifficultyIdle);
					break;
				case FSM.StateStep.SS_Destructor:
					break;
			}
		}

		public void StateDifficultyIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Animation 2 is the idle pose. The chooser is focused and set back to
					// Difficulty.Old_School on every entry, so a previous choice is not kept.
					m_difficultyAnim.CurrentAnimation = 2;
					m_difficultySetting.Select();
					m_difficultySetting.CurrentAnimation = 2;
					m_difficultySetting.Value = (int)Difficulty.Old_School;
					ActiveButtons = MenuBase.Buttons.A | MenuBase.Buttons.B;
					m_currentState = MainMenuState.DifficultyIdle;
					break;
				case FSM.StateStep.SS_Tick:
					break;
				case FSM.StateStep.SS_Destructor:
					ActiveButtons = MenuBase.Buttons.None;
					m_currentState = MainMenuState.Unhandled;
					break;
			}
		}

		public void StateHideDifficulty(FSM.StateStep i_stateStep, GameTime i_gameTime)
		{
			switch (i_stateStep)
			{
				case FSM.StateStep.SS_Constructor:
					// Animation 1 hides both; once the title finishes, the menu's show state runs
					// again and the two are made invisible on exit.
					m_difficultyAnim.CurrentAnimation = 1;
					m_difficultySetting.CurrentAnimation = 1;
					break;
				case FSM.StateStep.SS_Tick:
					if (m_difficultyAnim.Finished)
						m_fsm.ChangeState(StateShowMainMenu);
					break;
				case FSM.StateStep.SS_Destructor:
					m_difficultyAnim.Visible = false;
					m_difficultySetting.Visible = false;
					break;
			}
		}

	} // class MainMenu
} // namespace Paris.Game.Menu
