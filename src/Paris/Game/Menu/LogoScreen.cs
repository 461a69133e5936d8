/*
 * Shows a sequence of splash logos from a static table before the game menus. Init loads the first
 * logo and requests a fade-in. While the screen is fully faded in, Tick plays the logo's sound
 * once, advances its animation and counts down its duration. When the time runs out or any input
 * arrives, Tick requests a fade-out if more logos remain, and the faded-out branch then loads the
 * next logo and fades back in. After the last logo it switches to the loading or title screen.
 * Init also starts loading player one's save while the logos show.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.System.Input;
using Paris.Engine.System;
using Paris.Game.Controller;
using Paris;
using Paris.Engine.Save;

namespace Paris.Game.Menu
{
    public class LogoScreen : Context
    {
        private const float LOGOSCREEN_SFX_VOLUME = 0.8f;

        /// <summary>
        /// One table entry. An animated entry drives the AnimatedObject2d, and a static entry is
        /// drawn as a texture. The sound path is compared with the empty string to decide whether a
        /// sound is loaded. The duration is in seconds.
        /// </summary>
        private struct LogoInfo
        {
            public String    m_sPath;
            public Boolean   m_bAnimated;
            public String    m_sSfx;
            public Vector2   m_vPosition;
            public float     m_fDuration;
            public Color     m_clearColor;
            public LogoInfo(String i_sPath, Boolean i_bAnimated, String i_sSfx, Vector2 i_vPos, float i_fDuration, Color i_clearColor)
            {
                m_sPath = i_sPath;
                m_bAnimated = i_bAnimated;
                m_vPosition = i_vPos;
                m_fDuration = i_fDuration;
                m_clearColor = i_clearColor;
                m_sSfx = i_sSfx;
            }
        }

        /// <summary>
        /// With this single entry, HasNextLogo is already false once Init has loaded it. The end of
        /// that logo therefore switches context directly, with no fade-out between logos.
        /// </summary>
        private static LogoInfo[] ms_logos = new LogoInfo[]
        {
            new LogoInfo("Global\\Tribute\\Tribute", true, "Global\\TributeLogoSFX", new Vector2(64, 67), 5.0f, new Color(255,255,255))
        };


        private Texture2D                       m_currentLogo;
        private AnimatedObject2d                m_animatedLogo = new AnimatedObject2d();
        private Vector2                         m_vLogoPos = Vector2.Zero;
        /// <summary>
        /// Points one past the logo on screen, because LoadNextLogo increments it after loading.
        /// </summary>
        private int                             m_iNextLogoID = 0;
        private float                           m_fLogoTimer;
        private Color                           m_clearColor = Color.Black;
        SoundEffectInstance                     m_sfx;
        /// <summary>
        /// Makes the sound start only once per logo, and only after the fade-in has finished.
        /// LoadNextLogo resets it.
        /// </summary>
        private Boolean                         m_bStartedSfx = false;



        private bool HasNextLogo
        {
            get { return m_iNextLogoID < ms_logos.Length; }
        }

        public override Color ClearColor
        {
            get { return m_clearColor; }
        }

        public LogoScreen()
        {
        }

        public override void Init()
        {
            base.Init();
            m_iNextLogoID = 0;
            LoadNextLogo();
            ContextManager.Singleton().RequestFadeIn(1.0f);
            
            SaveSystemBase.Singleton.RequestLoad(GameInfo.Singleton.Save, Microsoft.Xna.Framework.PlayerIndex.One);
            
        }

        public override void Tick(GameTime i_gameTime)
        {
            base.Tick(i_gameTime);
            ContextManager ctxMgr = ContextManager.Singleton();

            // Nothing advances during a fade, so the timer does not run down while the logo is
            // fading in.
            if (ctxMgr.Fadestate == ContextManager.FadeState.FS_FadedIn)
            {
                if (!m_bStartedSfx && m_sfx != null)
                {
                    m_sfx.Play();
                    m_sfx.Volume = LOGOSCREEN_SFX_VOLUME;
                    m_bStartedSfx = true;
                }

                m_animatedLogo.Tick(i_gameTime);

                if (m_fLogoTimer > 0)
                {
                    // Subtracts elapsed seconds. For example, 5.0 falls to 0 after five seconds of
                    // fully faded-in ticks.
                    m_fLogoTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                }

                // Any input skips the rest of the current logo.
                if (m_fLogoTimer <= 0 || InputManager.Singleton.SomeonePressedSomething())
                {
                    if (m_sfx != null && m_sfx.State == SoundState.Playing)
                    {
                        m_sfx.Stop();
                    }

                    if (HasNextLogo)
                    {
                        ctxMgr.RequestFadeOut(1.0, Color.Black);
                    }
                    else 
                    {
                        // With the big data file, the loading screen runs before the title screen.
                        if (Constants.USEBIGFILE)
                        {
                            ctxMgr.SwitchToContext(typeof(LoadingScreen).AssemblyQualifiedName, 1.0, Color.Black);
                        }
                        else
                        {
                            ctxMgr.SwitchToContext(typeof(TitleScreen).AssemblyQualifiedName, 1.0, Color.Black);
                        }
                    }
                }

            }
            else
            {
                // This is reached after the fade-out requested above. The next logo loads while
                // the screen is black, and then a fade-in starts.
                if (ctxMgr.Fadestate == ContextManager.FadeState.FS_FadedOut)
                {
                    LoadNextLogo();
                    ctxMgr.RequestFadeIn(1.0);
                }
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            if (m_sfx != null)
            {
                m_sfx.Dispose();
                m_sfx = null;
            }
        }

        public override void Render()
        {
            base.Render();
            // A static logo hides the animated object in LoadNextLogo, so this branch chooses the
            // texture for such a logo.
            if (m_animatedLogo.Visible)
            {
                m_animatedLogo.Render();
            }
            else if (m_currentLogo != null)
            {


                Renderer renderer = Renderer.Singleton;
                renderer.DrawTexture(m_currentLogo, Vector2.Zero, Vector2.Zero, m_vLogoPos, Vector2.Zero, Color.White);
            }
        }

        public void LoadNextLogo()
        {
            // Cleared first so that a static texture from the previous logo is not drawn under an
            // animated one.
            m_currentLogo = null;
            if (HasNextLogo)
            {
                ContextManager ctxMgr = ContextManager.Singleton();

                m_vLogoPos = ms_logos[m_iNextLogoID].m_vPosition;

                if (ms_logos[m_iNextLogoID].m_bAnimated)
                {
                    m_animatedLogo.AnimationSetPath = ms_logos[m_iNextLogoID].m_sPath;
                    m_animatedLogo.CurrentAnimation = 0;
                    m_animatedLogo.SetPosition(m_vLogoPos);
                }
                else
                {
                    m_currentLogo = ctxMgr.LoadContent<Texture2D>(ms_logos[m_iNextLogoID].m_sPath);
                    m_animatedLogo.Visible = false;
                }

                // The previous sound instance is disposed before it is replaced, and the play
                // guard is re-armed for the new logo.
                if (m_sfx != null)
                {
                    m_sfx.Dispose();
                }
                m_sfx = null;
                m_bStartedSfx = false;

                if (ms_logos[m_iNextLogoID].m_sSfx != "")
                {
                    SoundEffect sfx = ctxMgr.LoadContent<SoundEffect>(ms_logos[m_iNextLogoID].m_sSfx);
                    m_sfx = sfx.CreateInstance();
                }

                m_fLogoTimer = ms_logos[m_iNextLogoID].m_fDuration;
                m_clearColor = ms_logos[m_iNextLogoID].m_clearColor;
                ++m_iNextLogoID;
            }
        }
    }
}
