/*
 * Keeps a stack of screens ("contexts"), each paired with the content manager it loads through,
 * and moves between them behind sliding drapes, colour fades and a background loading thread. A
 * switch request only records the next context name and an add flag. Tick waits for the drapes to
 * stop, the camera shake to end and any fade-out to expire, then SwitchToContext starts
 * LoadContext, which pushes, replaces or (for an empty name) pops. While that thread runs, neither
 * Tick nor Render touches the contexts. Only the top entry is ticked and rendered, and the newest
 * instance becomes the static singleton.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.Audio;
using Paris.Engine.System;
using Paris.Engine.System.Helper;
using Paris.Engine.Graphics.Animations;
using Paris.System;
using Paris.System.Helper;
using EasyPak;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Paris.System.Utilities;


namespace Paris.Engine.Context
{
    /// <summary>
    /// Singleton Class to Switch between different pages and deal with Resource management
    /// </summary>
    public class ContextManager
    {
        /// <summary>
        /// Pairs a context with the content manager made for it, so KillCurrentContext can unload
        /// that context's assets together with it; list order is stack order and the last entry is
        /// the active one.
        /// </summary>
        private class ContextInfo
        {
            public ContentManager m_content;
            public Context m_context;
        };

        /// <summary>
        /// Drape movement per second of game time in screen units; for example, at 60 frames per
        /// second each tick moves the drapes about 3.33 units.
        /// </summary>
        private const float CONTEXTMANAGER_DRAPE_SPEED = 200.0f;
        private const string CONTEXTMANAGER_LOADING_ANIMATION = @"Global\Loading\Loading";
        private static readonly Vector2 CONTEXTMANAGER_LOADING_POS = new Vector2(347f, 190f);
        /// <summary>
        /// FadedIn draws no overlay, FadedOut draws the fade colour fully opaque, and the two
        /// Fading states are transitions timed by m_dFadeTimer.
        /// </summary>
        public enum FadeState
            {
                FS_FadedIn = 0,
                FS_FadedOut = 1,
                FS_FadingIn = 2,
                FS_FadingOut = 3
            };

        private Microsoft.Xna.Framework.Game m_game;
        private IServiceProvider m_services;
        private List<ContextInfo> m_contextInfo = new List<ContextInfo>();
        private FadeState m_eFadeState = FadeState.FS_FadedIn;
        /// <summary>
        /// Duration and remaining time of the current fade in seconds; Render turns their ratio
        /// into the overlay alpha.
        /// </summary>
        private double m_dFadeDuration = 0.0f;
        private double m_dFadeTimer = 0.0f;
        private Color m_cFadeColor = Color.Black;
        private static string ms_sRawDataPath = "";
        private static ContextManager ms_singleton = null;

        /// <summary>
        /// Pending context name: empty means nothing pending or, once it reaches LoadContext, a
        /// pop; LoadContext clears it when done.
        /// </summary>
        private string m_sNextContext = "";
        /// <summary>
        /// True pushes the new context above the current one, which only loses focus, instead of
        /// killing the stack.
        /// </summary>
        private bool m_bAdd =false;
        /// <summary>
        /// Set by RequestFadeOut and Exit: a finished fade-out then stays faded without switching,
        /// and the active context keeps ticking during the fade.
        /// </summary>
        private bool m_bRequestFadeOut = false;

        Texture2D m_leftDrape = null;
        Texture2D m_rightDrape = null;
        int m_iDrapeSlideSoundID = -1;
        int m_iDrapeCloseSoundID = -1;
        /// <summary>
        /// Target drape position; m_fDrapePos is the current one and moves toward it in
        /// AnimatedDrapes. Half the screen width counts as closed.
        /// </summary>
        float m_fDesiredDrapePos = 0.0f;
        float m_fDrapePos = 0.0f;
        /// <summary>
        /// Stays true from the first animated frame until the drapes arrive and the camera stops
        /// shaking; Ready waits on it.
        /// </summary>
        bool m_animatingDrapes = false;
        bool m_bEditorMode = false;
        bool m_bExiting = false;
        bool m_bJustDoneLoading = false;

        AnimatedObject2d m_loadingAnimation = new AnimatedObject2d();
        /// <summary>
        /// Non-null while LoadContext runs on a worker thread; Tick clears it once the thread
        /// reports Stopped.
        /// </summary>
        Thread m_loadingThread = null;

        /// <summary>
        /// The per-context LoadContent falls back to this, so assets land in the top context's
        /// manager and go away when that context is killed; with an empty stack the global manager
        /// is used.
        /// </summary>
        public ContentManager ContentManager
        {
            get 
            {
                if (m_contextInfo.Count > 0)
                {
                    return m_contextInfo[m_contextInfo.Count-1].m_content;
                }
                else
                {
                    return GlobalContentManager;
                }
            }
        }

        public static string RawDataPath
        {
            get { return ms_sRawDataPath; }
            set { ms_sRawDataPath = value; }
        }

        /// <summary>
        /// True once no switch is pending, i.e. after LoadContext has cleared the pending name.
        /// </summary>
        public bool ContextLoaded
        {
            get { return (m_sNextContext == ""); }
        }

        Popup m_popup = new Popup();
        public Popup Popup
        {
            get { return m_popup; }
        }

        public bool EditorMode
        {
            get { return m_bEditorMode; }
            set { m_bEditorMode = value; }
        }

        ContentManager m_globalContentManager = null;
        public ContentManager GlobalContentManager
        {
            get { return m_globalContentManager; }
            set { m_globalContentManager = value; }
        }
            
        List<PakContentManager> m_pakManager = new List<PakContentManager>();
        public List<PakContentManager> PakManager
        {
            get { return m_pakManager; }
            set { m_pakManager = value; }
        }

        /// <summary>
        /// Exit requests a fade-out, so this turns true only after that fade fully reaches
        /// FadedOut.
        /// </summary>
        public bool ShouldExit
        {
            get { return (m_bExiting && (Fadestate == FadeState.FS_FadedOut)); }
        }

        public FadeState Fadestate
        {
            get { return m_eFadeState; }
        }

        public bool Ready
        {
            get { return (!m_animatingDrapes) && (m_eFadeState == FadeState.FS_FadedIn); }
        }

        /// <summary>
        /// Editor mode ignores new targets. While faded out the current position snaps to the
        /// target, so no drape animation or sound plays behind the opaque overlay.
        /// </summary>
        public float DrapePos
        {
            get { return m_fDesiredDrapePos; }
            set { 
                if (!EditorMode) 
                    m_fDesiredDrapePos = value; 

                if(Fadestate == FadeState.FS_FadedOut)
                    m_fDrapePos=m_fDesiredDrapePos; 
            }
        }

        /// <summary>
        /// Returns the most recently constructed instance, or null before any.
        /// </summary>
        public static ContextManager Singleton()
        {
            return ms_singleton;
        }

        public IServiceProvider Services
        {
            get { return m_services; }
        }

        public ContextManager(Microsoft.Xna.Framework.Game l_game)
        {
            ms_singleton = this;
            m_game = l_game;
            m_services = l_game.Services;
        }

        /// <summary>
        /// Leaves m_game null, so StartNewContentManager builds managers from these services
        /// instead.
        /// </summary>
        public ContextManager(IServiceProvider l_services)
        {
            ms_singleton = this;
            m_services = l_services;
        }

        private T LoadRawData<T>(string i_sPath)
        {
            return default(T);
        }

        /// <summary>
        /// Load content method with a global string
        /// </summary>
        /// <typeparam name="T">Object Type</typeparam>
        /// <param name="i_sPath">File Resource Path</param>
        /// <param name="i_bGlobal">Flag for global context</param>
        /// <returns>Loaded Content</returns>
        public T LoadContent<T>(string i_sPath, bool i_bGlobal)
        {
            T rawdata = LoadRawData<T>(i_sPath);
            if (rawdata != null)
                return rawdata;

            // Global loads go to the global manager so the asset outlives context teardown;
            // otherwise the per-context overload is used.
            if (i_bGlobal)
            {
                // Each pair of backslash characters becomes one before lookup; the first pak
                // manager in list order that contains the path wins, and it is given the
                // normalized form.
                string path = i_sPath.Replace(@"\\", @"\");
                foreach (PakContentManager pcm in PakManager)
                {
                    if(pcm.Contains(path))
                    {
                        return pcm.Load<T>(PathManager.NormalizePath(path));
                    }
                }
                return GlobalContentManager.Load<T>(PathManager.NormalizePath(path));
            }
            else
            {
                return LoadContent<T>(i_sPath);
            }
        }

        public T LoadContent<T>(string i_sPath)
        {
            T rawdata = LoadRawData<T>(i_sPath);
            if (rawdata!=null)
                return rawdata;

            // Same lookup order as the global overload, but the fallback is the top context's
            // manager from the ContentManager property.
            string path = i_sPath.Replace(@"\\", @"\");
            foreach(PakContentManager pcm in PakManager)
            {
                if (pcm.Contains(path))
                {
                    return pcm.Load<T>(PathManager.NormalizePath(path));
                }
            }
            return ContentManager.Load<T>(PathManager.NormalizePath(path));
        }


        /// <summary>
        /// Starts a new content manager.
        /// </summary>
        /// <returns>New content manager</returns>
        private ContentManager StartNewContentManager()
        {
            // With a single shared manager every context loads into the global one, and
            // KillCurrentContext then skips unloading it.
            if (Constants.ONECONTENTMANAGER)
            {
                return GlobalContentManager;
            }
            else if (m_game != null)
            {
                // Fresh managers are rooted at the "Content" folder.
                return new ContentManager(m_game.Services, "Content");
            }
            else
            {
                return new ContentManager(m_services, "Content");
            }
        }

        /// <summary>
        /// Forces the drape position
        /// </summary>
        /// <param name="i_drapePos">Drape position</param>
        public void QuickSetDrapePos(int i_drapePos)
        {
            // Setting both values makes Tick see no drape movement, so the slide sound, close
            // sound and camera shake are all skipped.
            m_fDesiredDrapePos = i_drapePos;
            m_fDrapePos = i_drapePos;
            m_animatingDrapes = false;
        }

        /// <summary>
        /// Snaps the drapes together
        /// </summary>
        public void CloseDrapes()
        {
            // Goes through the DrapePos setter, so editor mode ignores it and a faded-out screen
            // closes instantly; e.g. a width of 800 gives a target of 400.
            DrapePos = Constants.GAME_SCREENSIZE.X / 2f;
        }

        /// <summary>
        /// Must run before Tick and Render; the loading animation stays hidden until a load shows
        /// it.
        /// </summary>
        public virtual void Init()
        {
            m_popup.Init();

            m_loadingAnimation.AnimationSetPath = CONTEXTMANAGER_LOADING_ANIMATION;
            m_loadingAnimation.SetPosition(CONTEXTMANAGER_LOADING_POS);
            m_loadingAnimation.Visible = false;
        }

        /// <summary>
        /// Update context manager
        /// </summary>
        /// <param name="i_gameTime">Game time</param>
        public virtual void Tick(GameTime i_gameTime)
        {
            if (m_bJustDoneLoading)
            {
                m_bJustDoneLoading = false;
                return;
            }

            // The loading animation advances every frame, even while a load thread is running.
            m_loadingAnimation.Tick(i_gameTime);

            // While a load is in progress nothing else advances: drapes, fades, popup and context
            // all wait. The frame that sees the thread stopped still returns, so normal processing
            // resumes on the next tick.
            if (m_loadingThread != null)
            {
                if (m_loadingThread.ThreadState == ThreadState.Stopped)
                {
                    m_loadingThread = null;
                }
                return;
            }


            // Drapes take priority: fade timers are frozen until the drapes reach their target.
            if (m_animatingDrapes || m_fDesiredDrapePos != m_fDrapePos)
            {
                AnimatedDrapes(i_gameTime);
                return;
            }

            if (m_eFadeState != FadeState.FS_FadedIn)
            {
                // For example, a 0.5 second fade at 60 frames per second expires after about 30
                // ticks. An expired fade-out starts the pending switch (an empty name pops) unless
                // it was a plain fade-out request.
                if (m_dFadeTimer > 0.0f)
                {
                    m_dFadeTimer -= i_gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_dFadeTimer <= 0.0)
                    {
                        if (m_eFadeState == FadeState.FS_FadingOut)
                        {
                            m_eFadeState = FadeState.FS_FadedOut;
                            if (!m_bRequestFadeOut)
                            {
                                SwitchToContext(m_sNextContext, m_bAdd);
                            }
                        }
                        else
                        {
                            m_eFadeState = FadeState.FS_FadedIn;
                            // Clearing the request means the next completed fade-out will perform
                            // a switch again.
                            m_bRequestFadeOut = false;
                        }
                    }
                }

            }

            // The context runs only when fully faded in or during a requested fade-out, and is
            // frozen during switch fades; a visible popup is ticked in its place.
            if(m_eFadeState == FadeState.FS_FadedIn || m_bRequestFadeOut)
            {
                if (m_popup.Visible)
                {
                    // popups don't get to have their own popups on top of them!
                    m_popup.Tick(i_gameTime);
                }
                else if (m_contextInfo.Count > 0)
                {
                    m_contextInfo[m_contextInfo.Count-1].m_context.Tick(i_gameTime);
                }
            }
        }

        /// <summary>
        /// Rendering context manager
        /// </summary>
        public virtual void Render()
        {
            Renderer renderer = Renderer.Singleton;

            // While a load runs, no context is drawn; drapes, fade, popup, cursor and loading
            // animation still are.
            bool visible = (m_loadingThread == null);
            if (visible)
            {
                // active context should perform base renderer clear
                if (m_contextInfo.Count > 0)
                {
                    // A full-screen box in the context's ClearColor serves as the clear before the
                    // context draws itself.
                    renderer.DrawBox(new Rectangle(0, 0, (int)renderer.ScreenSize.X, (int)renderer.ScreenSize.Y), m_contextInfo[m_contextInfo.Count-1].m_context.ClearColor);
                    m_contextInfo[m_contextInfo.Count-1].m_context.Render();
                }
            }

            if (Scene2d.Active != null && Scene2d.Active.GameCamera != null)
            {
                // The camera shake offset applies only to the drapes; it is reset right after they
                // are drawn.
                renderer.Offset = Scene2d.Active.GameCamera.ShakeOffset;
            }

            // draw drapes
            if (m_fDrapePos > 0.0f && m_leftDrape != null && m_rightDrape != null)
            {
                float halfScreenSize = (Constants.GAME_SCREENSIZE.X * 0.5f);
                // With a width of 800 and a position of 200, the left drape is drawn at x = -200
                // and the right one at x = 600; at 400 they are at 0 and 400.
                Vector2 vLeftDrapePos = new Vector2(m_fDrapePos - halfScreenSize, 0.0f);
                Vector2 vRightDrapePos = new Vector2(Constants.GAME_SCREENSIZE.X - m_fDrapePos, 0.0f);

                // Full screen render
                renderer.DrawTexture(m_leftDrape, Vector2.Zero, Vector2.Zero, vLeftDrapePos, Vector2.Zero, Color.White);
                renderer.DrawTexture(m_rightDrape, Vector2.Zero, Vector2.Zero, vRightDrapePos, Vector2.Zero, Color.White);
            }

            renderer.Offset = Vector2.Zero;
            
            if (visible)
            {
                // top level context can choose to draw over the drapes
                if (m_contextInfo.Count > 0)
                {
                    // Drawn after the offset reset, so this layer is unaffected by the camera
                    // shake.
                    m_contextInfo[m_contextInfo.Count-1].m_context.RenderOverDrapes();
                }
            }

            if (m_eFadeState != FadeState.FS_FadedIn)
            {
                Vector2 vScreenExtents = Renderer.Singleton.ScreenSize;
                Color aColour = m_cFadeColor;
                switch (m_eFadeState)
                {
                    case FadeState.FS_FadingOut:
                        // Example with a duration of 1.0 and 0.25 left: fading out gives alpha 255
                        // - 63.75, rounded to 191, and fading in gives 63.75, rounded to 64. The
                        // Max keeps a timer that went below zero from yielding a negative ratio.
                        aColour.A = Convert.ToByte(255 - 255 * Math.Max(0.0f, m_dFadeTimer / m_dFadeDuration));
                        break;

                    case FadeState.FS_FadedOut:
                        aColour.A = 255;
                        break;

                    case FadeState.FS_FadingIn:
                    default:
                        aColour.A = Convert.ToByte(255 * Math.Max(0.0f, m_dFadeTimer / m_dFadeDuration));
                        break;
                }
                renderer.DrawBox(new Rectangle(0, 0, (int)vScreenExtents.X, (int)vScreenExtents.Y), aColour);
            }

            // Popup, cursor and loading animation are drawn last, above the fade overlay.
            m_popup.Render();

            renderer.RenderCursor();
            m_loadingAnimation.Render();
        }

        private void LoadContext()
        {
            // If the name doesn't resolve to a type, it is later loaded as a content asset, and
            // the loading animation is shown for that case.
            Type type = Helpers.GetType(m_sNextContext);
            if (type == null)
                m_loadingAnimation.Visible = true;

            // Example: with [Menu, Game], adding Options gives [Menu, Game, Options]; a pop gives
            // [Menu, Game] and Game regains focus; switching to Title without add kills the whole
            // stack, giving [Title]. A pop removes only the top entry.
            if (!m_bAdd)
                KillCurrentContext(m_sNextContext != "");
            else
                m_contextInfo[m_contextInfo.Count - 1].m_context.LoseFocus();

            if (m_sNextContext != "")
            {
                // The entry is pushed before Init and Load, so during Load the ContentManager
                // property already resolves to the new context's own manager.
                m_contextInfo.Add(new ContextInfo());
                m_contextInfo[m_contextInfo.Count - 1].m_content = StartNewContentManager();
                if (type != null)
                {
                    m_contextInfo[m_contextInfo.Count - 1].m_context = (Context)Activator.CreateInstance(type);
                }
                else
                {
                    m_contextInfo[m_contextInfo.Count - 1].m_context = LoadContent<Context>(m_sNextContext);
                }
                m_contextInfo[m_contextInfo.Count - 1].m_context.Init();
                m_contextInfo[m_contextInfo.Count - 1].m_context.Load();
            }
            else // reactivation context (popping context)
            {
                // A pop needs a context beneath the removed one, since this calls the new top
                // entry.
                m_contextInfo[m_contextInfo.Count - 1].m_context.RegainFocus();
            }

            if (!EditorMode)
            {
                // After each switch outside editor mode a full collection runs, and finalizers are
                // allowed to finish before the heap size is traced.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            // If we are on Fade out, set It to fade In 
            if (m_eFadeState == FadeState.FS_FadedOut)
                SetFadeOptions(m_dFadeDuration, m_cFadeColor, FadeState.FS_FadingIn);

            Trace.WriteLine("ContextManager - Heap: " + GC.GetTotalMemory(false) + " [" + m_sNextContext + "]");
            // Clearing the name makes ContextLoaded true and stops AnimatedDrapes from starting
            // the switch again.
            m_sNextContext = "";

            m_loadingAnimation.Visible = false;
        }

        private void AnimatedDrapes(GameTime i_gameTime)
        {
            m_animatingDrapes = true;

            // Once the drapes arrive, the active scene's camera is ticked here because the context
            // itself is not being ticked. When the shake ends, a pending non-empty switch starts
            // if the screen is faded in.
            if (m_fDesiredDrapePos == m_fDrapePos)
            {
                bool bCameraFinishedShaking = true;
                if (Scene2d.Active != null)
                {
                    Scene2d.Active.GameCamera.Tick(i_gameTime);
                    bCameraFinishedShaking = !Scene2d.Active.GameCamera.IsShaking;
                }

                if (bCameraFinishedShaking)
                {
                    if (m_eFadeState == FadeState.FS_FadedIn && m_sNextContext != "")
                    {
                        SwitchToContext(m_sNextContext, m_bAdd);
                    }
                    m_animatingDrapes = false;
                }
            }
            else
            {
                if (m_fDesiredDrapePos > m_fDrapePos)
                {
                    // Closing plays the slide sound, which LoadDrapes set to loop, unless the
                    // screen is faded out; it is started only if not already playing.
                    if (Fadestate != FadeState.FS_FadedOut)
                    {
                        if (m_iDrapeSlideSoundID != -1 && 
                            !AudioManager.Singleton.IsSoundPlaying(m_iDrapeSlideSoundID))
                        {
                            AudioManager.Singleton.PlaySound(m_iDrapeSlideSoundID);
                        }
                    }

                    // At 1/60 second per frame this adds about 3.33 per tick, and an overshoot is
                    // clamped to the target.
                    m_fDrapePos += (float)(i_gameTime.ElapsedGameTime.TotalSeconds) * CONTEXTMANAGER_DRAPE_SPEED;
                    if (m_fDrapePos >= m_fDesiredDrapePos)
                    {
                        m_fDrapePos = m_fDesiredDrapePos;
                        // Only arriving exactly at half the screen width counts as closing: the
                        // slide sound stops, and with an active scene the close sound plays and
                        // the camera shakes.
                        if (m_fDrapePos == (Constants.GAME_SCREENSIZE.X * 0.5f))
                        {
                            if (m_iDrapeSlideSoundID >= 0)
                            {
                                AudioManager.Singleton.StopSound(m_iDrapeSlideSoundID);
                            }
                            if (Scene2d.Active != null)
                            {
                                if (m_iDrapeCloseSoundID != -1)
                                {
                                    AudioManager.Singleton.PlaySound(m_iDrapeCloseSoundID);
                                }
                                Scene2d.Active.GameCamera.ApplyCameraShake(new Vector2(0.0f, 5.0f), 0.3f);
                            }
                        }
                    }
                }
                else
                {
                    // Opening moves at the same speed without sound and is clamped at the target.
                    m_fDrapePos -= (float)(i_gameTime.ElapsedGameTime.TotalSeconds) * CONTEXTMANAGER_DRAPE_SPEED;
                    if (m_fDrapePos < m_fDesiredDrapePos)
                    {
                        m_fDrapePos = m_fDesiredDrapePos;
                    }
                }
            }
        }

        /// <summary>
        /// A plain fade-out that performs no switch; ShouldExit turns true once the fade completes.
        /// </summary>
        public void Exit(double l_dFadeDuration, Color l_cFadeColor)
        {
            RequestFadeOut(l_dFadeDuration, l_cFadeColor);
            m_bExiting = true;
        }

        /// <summary>
        /// Loads the drapes into the context
        /// </summary>
        /// <param name="i_sLeftDrape">Left drape to be used</param>
        /// <param name="i_sRightDrape">Right drape to be used</param>
        /// <param name="i_drapeSlideID">Drape slide sound effect</param>
        /// <param name="i_drapeCloseID">Drape close sound effect</param>
        public void LoadDrapes(string i_sLeftDrape, string i_sRightDrape, int i_drapeSlideID, int i_drapeCloseID)
        {
            // The textures load through the current top manager, so their lifetime follows that
            // manager unless they come from a pak or the shared global manager.
            m_leftDrape = LoadContent<Texture2D>(i_sLeftDrape);
            m_rightDrape = LoadContent<Texture2D>(i_sRightDrape);

            m_iDrapeSlideSoundID = i_drapeSlideID;
            m_iDrapeCloseSoundID = i_drapeCloseID;

            // A sound ID of -1 means no sound; the slide sound is set to loop so it keeps playing
            // until the drapes close.
            if(m_iDrapeSlideSoundID != -1)
                AudioManager.Singleton.SetSoundLooped(m_iDrapeSlideSoundID);     
        }

        public void RequestFadeOut(double l_dFadeDuration, Color l_cFadeColor)
        {
            // The flag makes the finished fade stay at FadedOut without switching, while the
            // active context keeps ticking during the fade.
            SetFadeOptions(l_dFadeDuration, l_cFadeColor, FadeState.FS_FadingOut);
            m_bRequestFadeOut = true;
        }

        public void RequestFadeIn(double l_dFadeDuration)
        {
            // Reuses the colour of the previous fade.
            SetFadeOptions(l_dFadeDuration, m_cFadeColor, FadeState.FS_FadingIn);
        }

        public void PopContext()
        {
            // An empty name tells LoadContext to pop instead of creating a context.
            SwitchToContext("");
        }

        public void PopContext(double l_dFadeDuration, Color l_cFadeColor)
        {
            SwitchToContext("", l_dFadeDuration, l_cFadeColor);
        }

        public void SwitchToContext(string i_sNewContext)
        {
            SwitchToContext(i_sNewContext, false);
        }

        public void SwitchToContext(string i_sNewContext, bool i_bAdd)
        {
            // With the drapes at rest the load starts now, on a thread or inline in editor mode;
            // otherwise it is only recorded, and AnimatedDrapes starts it when the drapes arrive.
            if (m_fDrapePos == m_fDesiredDrapePos)
            {
                m_sNextContext = i_sNewContext;
                m_bAdd = i_bAdd;

                if (!EditorMode)
                {
                    m_loadingThread = new Thread(LoadContext);
                    m_loadingThread.Start();
                }
                else
                {
                    // do it inline
                    LoadContext();
                }
            }
            else
            {
                m_bAdd = i_bAdd;
                m_sNextContext = i_sNewContext;
            }
        }

        public void SwitchToContext(string l_sNewContext, double l_dFadeDuration, Color l_cFadeColor)
        {
            SwitchToContext(l_sNewContext, l_dFadeDuration, l_cFadeColor, false);
        }

        public void SwitchToContext(string l_sNewContext, double l_dFadeDuration, Color l_cFadeColor, bool l_bAdd)
        {
            // Only records the request and starts a fade-out; Tick begins the actual switch when
            // the fade timer expires.
            SetFadeOptions(l_dFadeDuration, l_cFadeColor, FadeState.FS_FadingOut);
            m_bAdd = l_bAdd;
            m_sNextContext = l_sNewContext;
        }


        private void KillCurrentContext(bool i_bKillAllActive)
        {
            // Removes entries from the top; true clears the whole stack, otherwise only one entry
            // is removed.
            int contextsToKill = (i_bKillAllActive) ? m_contextInfo.Count : 1;
            for(int cnt=0; cnt< contextsToKill; cnt++)
            {
                int index = m_contextInfo.Count-1;
                m_contextInfo[index].m_context.Uninit();
                // Each context is uninitialised before its assets are unloaded, and a shared
                // global manager is never unloaded here.
                if (m_contextInfo[index].m_content != null && !Constants.ONECONTENTMANAGER)
                {
                    m_contextInfo[index].m_content.Unload();
                    m_contextInfo[index].m_content.Dispose();
                    m_contextInfo[index].m_content = null;
                }
                m_contextInfo.RemoveAt(index);
            }
        }

        /// <summary>
        /// Resets FadeTimers and color
        /// </summary>
        /// <param name="l_dFadeDuration">Duration of fade period</param>
        /// <param name="l_cFadeColor">Color of fade</param>
        /// <param name="l_eState">Fade state</param>
        private void SetFadeOptions(double l_dFadeDuration, Color l_cFadeColor, FadeState l_eState)
        {
            // The timer restarts at the full duration, so Render's timer-to-duration ratio begins
            // at 1.
            m_dFadeDuration = l_dFadeDuration;
            m_dFadeTimer = l_dFadeDuration;
            m_cFadeColor = l_cFadeColor;
            m_eFadeState = l_eState;
        }
    }
}
