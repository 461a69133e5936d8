/*
 * Shows a black screen with a loading animation and localized text while a background thread loads
 * content, then switches to the title screen once that thread stops. Load state is kept in static
 * fields so it outlives any one screen instance. Init starts the thread only when nothing is
 * loaded yet and no thread exists. Tick polls the thread each frame instead of blocking, so the
 * animation keeps playing.
 */
using System.Threading;	

using Microsoft.Xna.Framework;

using EasyPak;
using Paris.Game.Data;
using Paris.Game;
using Paris.Game.Menu;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Engine.System.Achievements;
using Paris.System.Input;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Menu
{
	public class LoadingScreen : MenuBase
	{
		static readonly Vector2 LOADINGSCREEN_LOADING_TEXT_POS = new Vector2(300.0f, 190.0f);
		static readonly Vector2 LOADINGSCREEN_ANIM_START_POS = new Vector2(60.0f, 190.0f);
		static readonly Vector2 LOADINGSCREEN_ANIM_END_POS = new Vector2(370.0f, 195.0f);

		private const string LOADINGSCREEN_ANIM = "Global\\Loading\\Loading";

		private static int ms_iLoadingFile = 0;

		private static Thread ms_loadingThread = null;

		private static bool ms_bLoaded = false;

		private AnimatedObject2d m_loadingAnim = new AnimatedObject2d();

		public LoadingScreen()
			: base(Buttons.None, "")
		{
		}

		public static bool Loaded
		{
			get { return ms_bLoaded; }
		}

		public override void Init()
		{
			base.Init();

			// Create a logo animation and set it in the game screen
			m_loadingAnim.AnimationSetPath = LOADINGSCREEN_ANIM;
			m_loadingAnim.AlignScreen = true;
			m_loadingAnim.SetPosition(LOADINGSCREEN_ANIM_END_POS);

			// This avoids starting a second loader if the screen is initialised again while
			// loading or after loading.
			if (!ms_bLoaded && (ms_loadingThread == null))
			{
				StartLoad();
			}
		}
		public override void Uninit()
		{
			base.Uninit();

			// Keeps uninitialising whichever scene is active until Scene2d.Active is null.
			while (Scene2d.Active != null)
			{
				Scene2d.Active.Uninit();
			}
		}
		public override void Tick(GameTime i_gameTime)
		{
			base.Tick(i_gameTime);

			m_loadingAnim.Tick(i_gameTime);

			// Have we loaded?
			if (ms_loadingThread.ThreadState == ThreadState.Stopped)
			{
				// The finished thread is dropped before switching, with a one-second fade through
				// black to the title screen.
				ms_loadingThread = null;

				// Swap to the title screen
				ContextManager.Singleton().SwitchToContext(typeof(TitleScreen).AssemblyQualifiedName, 1.0, Color.Black);
			}
		}
		public override void Render()
		{
			base.Render();

			// Clear the screen
			Renderer.Singleton.DrawBox(new Rectangle(0,
																			 0,
																			 (int)Constants.GAME_SCREENSIZE.X,
																			 (int)Constants.GAME_SCREENSIZE.Y), Color.Black);

			// DRAW LOADING MESSAGE
			m_loadingAnim.Render();
			Renderer.Singleton.DrawText((int)FontData.FontType.FontType_Game, LOADINGSCREEN_LOADING_TEXT_POS, LocManager.Singleton.GetString((int)LocID.mnuLoading), Color.White);
		}

		/// <summary>
		/// Resets the static progress state and starts LoadFiles on a new thread. Callers outside
		/// Init can use it to load again.
		/// </summary>
		public static void StartLoad()
		{
			ms_bLoaded = false;
			ms_iLoadingFile = 0;

			ms_loadingThread = new Thread(LoadFiles);

			ms_loadingThread.Start();
		}

		/// <summary>
		/// Runs on the worker thread. The bigfile pak and the achievement setup both happen only
		/// when USEBIGFILE is set.
		/// </summary>
		private static void LoadFiles()
		{
			ms_iLoadingFile = 0;

			// MURDERMODULE - LOAD ALL RESOURCES FROM THE BIGFILE
			if (Constants.USEBIGFILE)
			{
				ContextManager.Singleton().PakManager.Add(new PakContentManager(ContextManager.Singleton().Services, "Content/content.pak"));
			}


			// MURDERMODULE - INITIALIZE ACHIEVEMENTS
			if (Constants.USEBIGFILE)
			{
				AchievementManager.Singleton.Init((int)LocID.mnuAchievementUnlocked);
			}

			// MURDERMODULE: DO NOT REMOVE: tells the program that we have loaded everything
			ms_bLoaded = true;
		}
	}
}
