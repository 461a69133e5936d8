#region Using Statements
using System;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.System.Localisation;
using Paris.Game.Data;
using Paris.System.Input;
using Paris.Game;
using Paris.System.Stats;
using Paris.Engine.Save;

using Paris.Engine.Graphics;
using Paris.Engine.System;
using Paris.Engine.Context;
using Paris.Engine.Audio;
using Paris.Engine.System.Achievements;
using Paris.Engine.System.Helper;
using Paris.Game.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Runtime.InteropServices;
#endregion

namespace Paris
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Paris : Microsoft.Xna.Framework.Game
    {
        bool m_bInitialized;
        private ContentManager m_content;
        private ContextManager m_contextManager;
        private Renderer m_renderer;
        private InputManager m_inputManager;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        public Paris()
        {
            m_content = new ContentManager(this.Services, "Content");
            m_contextManager = new ContextManager(this);
            m_renderer = Renderer.CreateSingleton(this, StartWindowed);
            m_inputManager = new InputManager(this);
            m_renderer.IsMouseVisible = false;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            IsFixedTimeStep = false;

            Init();
        }

        private void InitPlatform()
        {
        }

        private void InitLeaderboards()
        {
            LeaderboardManager leaderboardManager = new LeaderboardManager();
            leaderboardManager.Init("YOUR_LEADERBOARD_APP_ID", "YOUR_LEADERBOARD_SECRET");
            for (int i = 0; i <= (int)LeaderboardData.LeaderboardType.Total; i++)
            {
                leaderboardManager.Add(new Leaderboard(LeaderboardData.LEADERBOARDINFO[i].m_iName, LeaderboardData.LEADERBOARDINFO[i].m_sKey));
            }
        }

        private void UninitPlatform()
        {
        }

        private void UpdatePlatform(GameTime i_gameTime)
        {
            UpdateFullScreenToggle();
            LeaderboardManagerBase.Singleton.Tick();
        }

        private void RenderPlatform()
        {
        }

        private void UpdateFullScreenToggle()
        {
            if (m_inputManager.IsKeyJustPressed(Keys.Enter))
            {
                if (m_inputManager.IsKeyPressed(Keys.LeftAlt) || m_inputManager.IsKeyPressed(Keys.RightAlt))
                {
                    if (m_renderer.GraphicsMgr != null)
                    {
                        m_renderer.Fullscreen = !m_renderer.Fullscreen;
                        m_renderer.SetBackBuffer();
                    }
                }
            }
        }

        private void ShowMessage(Exception ex)
        {
        }

        private void Init()
        {
            Helpers.PROJECT_NAME = GameConstants.PROJECT_NAME;


            SaveSystemBase.Singleton.Init("Acme Studio", GameConstants.PROJECT_NAME, GameConstants.SAVE_FILENAME);

            m_contextManager.GlobalContentManager = m_content;
            m_contextManager.Init();
            m_contextManager.Popup.FontType = (int)FontData.FontType.FontType_Menu;

            LocManager.Singleton.Init(LocData.LANGUAGES);

            Stats.Init(m_content);

            // Setup Platform options

            m_renderer.Init();
            InitPlatform();

            AudioManager.Singleton.Init(SFXHeader.Sounds);

            if (!Constants.USEBIGFILE)
            {
                m_renderer.SetCursorPath(GameConstants.GAME_CURSOR);
                AchievementManager.Singleton.Init((int)LocID.mnuAchievementUnlocked);
            }

            m_renderer.LoadFonts(FontData.RENDERER_FONT_LIST);

            ParisMath.Randomize((int)DateTime.Now.Ticks);

            m_contextManager.SwitchToContext(GameConstants.PROJECT_ENTRY);
            InitLeaderboards();
            m_bInitialized = true;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            GameInfo.Singleton.GameClock = gameTime;
            if (!m_bInitialized)
            {
                Init();
                return;
            }


            m_renderer.Tick(gameTime);
            UpdatePlatform(gameTime);

            Stats.Tick(gameTime);
            SaveSystemBase.Singleton.Tick();

            if (IsActive)
            {
                m_inputManager.Tick(gameTime);
                m_contextManager.Tick(gameTime);
            }


            AchievementManager.Singleton.Tick(gameTime);

            AudioManager.Singleton.Tick(gameTime);

            base.Update(gameTime);

            if (m_contextManager.ShouldExit)
            {
                UninitPlatform();
                Exit();
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            m_renderer.Begin(true, Vector2.Zero);

            m_contextManager.Render();
            RenderPlatform();

            AchievementManager.Singleton.Render();

            m_renderer.End();

            base.Draw(gameTime);
        }

        public static bool StartWindowed = false;

    }
}
