/*
 * Central 2D renderer built on XNA's GraphicsDeviceManager and SpriteBatch, usually reached
 * through a static singleton. SetBackBuffer sizes the window or screen from the game's logical
 * screen size and scale. A device reset then letterboxes the viewport to the game's aspect ratio.
 * Init must run before drawing, because it creates the SpriteBatch and the one-pixel texture. Each
 * frame, draw calls go between Begin, which builds a camera matrix from Position, Angle and Scale
 * × GameScale, and End. Draw helpers add Offset and round positions to whole pixels, and text is
 * passed to the FontManager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;

namespace Paris.Engine.Graphics
{
    public class Renderer
    { 
        public enum Alignement
        {
            Left,
            Right,
            Centered
        };

        /// <summary>
        /// Set by CreateSingleton, or by the device constructor when asked. The game constructor
        /// alone leaves it unset.
        /// </summary>
        private static Renderer ms_instance = null;

        /// <summary>
        /// Only set by the device constructor. When it is null, the GraphicsDevice property falls
        /// back to the one owned by m_graphics.
        /// </summary>
        private GraphicsDevice              m_graphicsDevice    = null;
        private GraphicsDeviceManager       m_graphics          = null;
        /// <summary>
        /// Tells SetBackBuffer to size the back buffer to the whole display instead of a window
        /// that fits on it.
        /// </summary>
        private bool                        m_bGoingFullscreen  = false;

        protected SpriteBatch               m_spriteBatch   = null;
        private Color						m_clearColor    = Color.Black;

        private FontManager			        m_fontManager   = new FontManager();
        private Vector2				        m_vOffset = Vector2.Zero;               // Used for camera
        /// <summary>
        /// Overrides Constants.SOFT_SCALE when it is not zero. The renderer constructor and
        /// SetBackBuffer read it, so it must be set before either of them runs.
        /// </summary>
        private static float 		        ms_fForcedScale = 0.0f;                 // If not 0, 
        private float 				        m_fScale = 1.0f;                        //scale applied to all
        /// <summary>
        /// Multiplied with m_fScale in TotalScale. SetBackBuffer recomputes it from the chosen back
        /// buffer width.
        /// </summary>
        private float 				        m_fGameScale = 1.0f;

        private float						m_fAngle        = 0.0f;

        private Vector2						m_vPosition     = Vector2.Zero;

        /// <summary>
        /// Stays at zero width until SetViewport runs, and Begin leaves the device viewport
        /// unchanged until then.
        /// </summary>
        private Viewport					m_viewPort;
        private Microsoft.Xna.Framework.Game						m_game          = null;
        private bool						m_bMouseVisible = false;
        private Animations.AnimatedObject2d m_mouseCursor   = null;
        private bool						m_bHasNoMouse   = true;

        /// <summary>
        /// One-pixel texture stretched by the debug line and box helpers; it stays null until Init
        /// or CreatePixelTexture.
        /// </summary>
        private Texture2D m_pixel = null;
        private bool m_bResize = false;


        /// <summary>
        /// Does nothing for a renderer built from a bare GraphicsDevice, because GraphicsMgr is
        /// null then.
        /// </summary>
        public void SetBackBuffer()
        {
            if ( GraphicsMgr != null )
            {
                 
                float fGameScale = ms_fForcedScale == 0 ? Constants.SOFT_SCALE: ms_fForcedScale; 
                Vector2 v =  Constants.GAME_SCREENSIZE * fGameScale;

                if(m_bGoingFullscreen == true)
                {
                    v = GetDisplaySize();
                }
                else
                {
                    // In windowed mode only whole scale steps are tried after the first size,
                    // which uses the full scale.
                    int iGameScale = (int)( fGameScale );

                    Vector2 vDisplaySize = GetDisplaySize();
                    // Leaves 40 pixels of the display height free, so the window fits with room to
                    // spare.
                    vDisplaySize.Y = vDisplaySize.Y - 40;

                    // Steps the integer scale down until the window fits, but never below 1. For
                    // example, a 320×180 game at scale 4 needs 1280×720. On a 1280×720 display the
                    // limit is 1280×680, so the scale drops to 3, giving 960×540.
                    while((v.X > vDisplaySize.X|| v.Y > vDisplaySize.Y) && iGameScale > 1)
                    {
                        iGameScale--;
                        v = Constants.GAME_SCREENSIZE * iGameScale;
                    }
                }
                

                // Derived from width alone; in fullscreen this can be a fractional scale whose
                // height does not match the display's aspect ratio.
                GameScale = v.X / Constants.GAME_SCREENSIZE.X;

                GraphicsMgr.PreferredBackBufferWidth = (int) v.X;
                GraphicsMgr.PreferredBackBufferHeight = (int) v.Y;
                GraphicsMgr.SupportedOrientations = DisplayOrientation.LandscapeLeft;
                GraphicsMgr.ApplyChanges();
            }
            
        }
        Vector2 GetDisplaySize()
        {
            Vector2 v = new Vector2(GraphicsMgr.GraphicsDevice.Adapter.CurrentDisplayMode.Width, GraphicsMgr.GraphicsDevice.Adapter.CurrentDisplayMode.Height);

            return v;
        }
        /// <summary>
        /// Letterboxes: the viewport spans the full back buffer width, takes its height from the
        /// game's aspect ratio, and is centred vertically. For example, a 1920×1200 buffer with a
        /// 320×180 game gives a height of 1080 and a top of (1200 − 1080) / 2 = 60.
        /// </summary>
        private void SetViewport()
        {
            if ( GraphicsMgr != null )
            {
                float fRatio = Constants.GAME_SCREENSIZE.Y/Constants.GAME_SCREENSIZE.X;

                int iHeight = (int) (GraphicsMgr.PreferredBackBufferWidth * fRatio);
                int iPos  = (GraphicsMgr.PreferredBackBufferHeight - iHeight) / 2;

                m_viewPort = new Viewport(0,iPos,GraphicsMgr.PreferredBackBufferWidth,iHeight);
            }
        }

        public Renderer(Microsoft.Xna.Framework.Game game, bool i_bStartWindowed) 
        { 
            m_game = game;
            m_graphics = new GraphicsDeviceManager(game);
            // The viewport is only recomputed when the device resets, through this handler.
            m_graphics.DeviceReset += new EventHandler<EventArgs>(GraphicsDeviceReset);

            if (i_bStartWindowed)
            {
                m_graphics.IsFullScreen = false;
            }
            else
            {
                // A windowed start overrides the configured fullscreen setting; otherwise the
                // constant decides.
                m_graphics.IsFullScreen = Constants.FULLSCREEN;
            }
            
            m_graphics.PreferMultiSampling = false;

            if ( ms_fForcedScale == 0 )
            {
                GameScale = Constants.SOFT_SCALE;
            }
            else
            {
                GameScale = ms_fForcedScale;
            }
        }

        /// <summary>
        /// Builds a renderer around an existing device with no GraphicsDeviceManager.
        /// SetBackBuffer, SetViewport and Fullscreen then do nothing, and neither does Tick, since
        /// no game is set.
        /// </summary>
        public Renderer(  GraphicsDevice l_graphicsDevice
                        , bool i_bCreateSingleton
        )
        {
            if ( i_bCreateSingleton )
            {
                ms_instance = this;
            }
            
            m_graphicsDevice = l_graphicsDevice;

            GameScale = Constants.SOFT_SCALE;
        }

        public GraphicsDevice GraphicsDevice { get { return (m_graphicsDevice != null) ? m_graphicsDevice : m_graphics.GraphicsDevice; } }

        public Vector2 Offset 
        { 
            get{ return m_vOffset; } 
            set{ m_vOffset = value; } 
        }

        public static float ForcedScale { set { ms_fForcedScale = value;} }  

        public float Scale
        { 
            get { return m_fScale; } 
            set{ m_fScale = value; } 
        }

        public float GameScale	
        { 
            get { return m_fGameScale; } 
            set { m_fGameScale = value; } 
        }

        /// <summary>
        /// Combined zoom used in the render matrix: the camera or user Scale times the
        /// display-derived GameScale.
        /// </summary>
        private float TotalScale	
        { 
            get { return Scale * GameScale; } 
        }

        public Vector2 Position		
        { 
            get { return m_vPosition; } 
            set { m_vPosition = value; } 
        }

        public float Angle			
        { 
            get { return m_fAngle; } 
            set { m_fAngle = value; } 
        }

        public bool HasNoMouse		
        { 
            get { return m_bHasNoMouse; } 
            set { m_bHasNoMouse = value; } 
        }

        public bool IsMouseVisible	
        { 
            // Visible only when it has been asked for and the renderer has not been told there is
            // no mouse.
            get { return m_bMouseVisible && !m_bHasNoMouse; } 
            set { m_bMouseVisible = value; } 
        }

        public FontManager Fontmanager	
        { 
            get { return m_fontManager; } 
        }

        public Color ClearColor	
        { 
            get { return m_clearColor; } 
            set { m_clearColor = value; } 
        }

        public SpriteBatch SpriteBatch	
        { 
            get { return m_spriteBatch; } 
        }

        public GraphicsDeviceManager GraphicsMgr { get { return m_graphics; } }

        /// <summary>
        /// Always the logical game size, not the back buffer size.
        /// </summary>
        public Vector2 ScreenSize { get { return Constants.GAME_SCREENSIZE; } }


        /// <summary>
        /// Setting this records the target mode for SetBackBuffer and resizes the back buffer right
        /// away. It has no effect when there is no GraphicsDeviceManager.
        /// </summary>
        public bool Fullscreen { get { return GraphicsMgr != null && GraphicsMgr.IsFullScreen; } 
                                 set
                                 { 
                                    if ( GraphicsMgr != null )                                 
                                    {
                                        m_bGoingFullscreen = value;
                                        GraphicsMgr.IsFullScreen = value;
                                        SetBackBuffer();
                                    }
                                 }
        }

        public static Renderer Singleton { get { return ms_instance; } }

        /// <summary>
        /// Only the first call creates the renderer; later calls return it and ignore their
        /// arguments.
        /// </summary>
        public static Renderer CreateSingleton(Microsoft.Xna.Framework.Game game, bool i_bStartWindowed)
        {
            if ( ms_instance == null )
            {
                ms_instance = new Renderer(game, i_bStartWindowed);
            }

            return ms_instance;
        }

        private void GraphicsDeviceReset(object sender, EventArgs e)
        {
            SetViewport();
        }

        private void WindowResize(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Must run after the graphics device exists and before any Begin or draw call. It loads
        /// the pixel texture, creates the SpriteBatch, and sizes the back buffer for the current
        /// fullscreen state.
        /// </summary>
        public virtual void Init()
        {
            CreatePixelTexture();

            m_spriteBatch = new SpriteBatch(GraphicsDevice);
            m_bGoingFullscreen = Fullscreen;
            SetBackBuffer();
        }

        public void LoadFonts(string[] i_fontList)
        {
            m_fontManager.LoadFonts(i_fontList);
        }

        public virtual  void Tick(GameTime i_gameTime) 
        {	
            m_bResize = false;
          
            if(m_game != null)
            {
                // The system cursor is shown only when no animated cursor is set, so the two are
                // never shown together.
                bool bVisible = (m_mouseCursor == null) && IsMouseVisible;

                if(m_game.IsMouseVisible != bVisible)
                {
                    m_game.IsMouseVisible = bVisible;
                }
      
                if(m_mouseCursor != null)
                {
                    m_mouseCursor.Tick(i_gameTime);
                }
            }
        }

        public virtual void Uninit()
        {

        }

        /// <summary>
        /// Moves the screen centre to the origin, scales by TotalScale, rotates by Angle around
        /// that centre, then moves to the camera point. The camera point is rounded in game pixels
        /// before scaling so the view snaps to whole game pixels. For example, Position.X 10.4,
        /// half width 160 and TotalScale 2 give round(170.4) × 2 = 340.
        /// </summary>
        private Matrix CalculateRenderMatrix(Vector2 i_vPos)
        {
            Vector2 vScreenSize = ScreenSize / 2;
            float fAngle = ParisMath.DegreeToRadian(Angle);

            Vector2 vPos = new Vector2(    (float)Math.Round(Position.X + i_vPos.X + vScreenSize.X) * TotalScale
                                         , (float)Math.Round(Position.Y + i_vPos.Y + vScreenSize.Y) * TotalScale);
	
            return      Matrix.CreateTranslation(-vScreenSize.X, -vScreenSize.Y, 0)
                    *   Matrix.CreateScale(TotalScale, TotalScale, 0)
                    *   Matrix.CreateRotationZ(fAngle)
                    *	Matrix.CreateTranslation(vPos.X, vPos.Y, 0);
        }

        /// <summary>
        /// Defaults to deferred sorting, so sprites appear in the order they are drawn.
        /// </summary>
        public void Begin(bool i_bDoClear, Vector2 i_vPos)
        {
            Begin(i_bDoClear, i_vPos, SpriteSortMode.Deferred);
        }

        public void Begin(bool i_bDoClear, Vector2 i_vPos, SpriteSortMode i_sortMode)
        {
            if ( i_bDoClear )
            {
                GraphicsDevice.Clear ( m_clearColor );
            }

            if ( m_viewPort.Width > 0 )
            {
                GraphicsDevice.Viewport = m_viewPort;
            }
            // Non-premultiplied blending matches textures whose alpha is not premultiplied, and
            // point clamp sampling keeps scaled pixel art sharp. Every Begin must be matched by
            // End before the next Begin.
            m_spriteBatch.Begin
            (
                i_sortMode,
                BlendState.NonPremultiplied,
                SamplerState.PointClamp,
                DepthStencilState.None,
                GraphicsDevice.RasterizerState,
                null,
                CalculateRenderMatrix(i_vPos) 
            ); 
        }
        public void End()
        {
            m_spriteBatch.End();
        }

        /// <summary>
        /// The cursor object is created on the first call and then reused, so later calls only
        /// change its animation path.
        /// </summary>
        public void SetCursorPath(string i_sFilename)
        {
            if(m_mouseCursor == null)
            {
                m_mouseCursor = new AnimatedObject2d();
            }

            m_mouseCursor.AnimationSetPath = i_sFilename;
        }

        public void RenderCursor()
        {
            // Uses the same visibility rules as IsMouseVisible, and also needs an animated cursor
            // to have been set.
            if( !m_bHasNoMouse && m_bMouseVisible && m_mouseCursor != null )
            {
                m_mouseCursor.SetPosition( global::Paris.System.Input.InputManager.Singleton.GetMousePosition() );
                m_mouseCursor.Render();
            }
        }

        public void CreatePixelTexture()
        {
            m_pixel = global::Paris.Engine.Context.ContextManager.Singleton().LoadContent<Texture2D>("Global\\pixel");
        }

        /// <summary>
        /// Draws with no rotation, no origin, no flip and layer depth 0.
        /// </summary>
        public void DrawTexture(    Texture2D i_texture
                                    , Vector2 i_vSourceTopLeftCorner
                                    , Vector2 i_vSourceSize
                                    , Vector2 i_vDestTopLeftCorner
                                    , Vector2 i_vDestSize
                                    , Color i_color)
        {
            DrawTexture(    i_texture   
                            ,i_vSourceTopLeftCorner 
                            ,i_vSourceSize
                            ,i_vDestTopLeftCorner
                            ,i_vDestSize 
                            ,0.0f
                            ,Vector2.Zero
                            ,SpriteEffects.None
                            ,i_color
                            ,0.0f);
        }

        public void DrawTexture(Texture2D i_texture
                                , Vector2 i_vSourceTopLeftCorner
                                , Vector2 i_vSourceSize
                                , Vector2 i_vDestTopLeftCorner
                                , Vector2 i_vDestSize
                                , float	i_fRotation
                                , Vector2 i_origin
                                , SpriteEffects i_effects
                                , Color i_color
                                , float i_fPriority)
        {
            Vector2 vSourceTopLeftCorner = i_vSourceTopLeftCorner;
            Vector2 vSourceSize;

            // A zero source size means the whole texture.
            if ( i_vSourceSize == Vector2.Zero )
            {
                vSourceSize.X = i_texture.Width;
                vSourceSize.Y = i_texture.Height;
            }
            else
            {
                vSourceSize = i_vSourceSize;
            }

            // Offset is added here, in screen space before the batch transform, in addition to the
            // camera Position that the render matrix applies.
            Vector2 vDestTopLeftCorner = i_vDestTopLeftCorner + Offset;
            Vector2 vDestSize;
            // A zero destination size means the texture's own size, so it is drawn unscaled apart
            // from the batch transform.
            if ( i_vDestSize == Vector2.Zero )
            {
                vDestSize.X = i_texture.Width;
                vDestSize.Y = i_texture.Height;
            }
            else
            {
                vDestSize = i_vDestSize;
            }

            // The destination position is rounded to whole pixels, while sizes and the source
            // rectangle are truncated.
            m_spriteBatch.Draw    (	i_texture
                                    ,new Rectangle( (int)Math.Round(vDestTopLeftCorner.X), (int)Math.Round(vDestTopLeftCorner.Y), (int)vDestSize.X, (int)vDestSize.Y)
                                    ,new Rectangle( (int)vSourceTopLeftCorner.X,(int)vSourceTopLeftCorner.Y, (int)vSourceSize.X, (int)vSourceSize.Y)
                                    ,i_color
                                    ,i_fRotation
                                    ,i_origin
                                    ,i_effects
                                    ,i_fPriority
                                    );
        }

    ////////////// DEBUG ///////////////////////

        public void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            DrawLine(start, end, 1, color);
        }

        /// <summary>
        /// Draws the line as the pixel texture stretched to the line's length and width, then
        /// rotated by atan2 around its start. For example, (0,0) to (3,4) gives length 5. The
        /// length is truncated, and nothing is drawn before the pixel texture is loaded.
        /// </summary>
        public void DrawLine(Vector2 start, Vector2 end, int i_iWidth, Color color)
        {   
            start += Offset;
            end += Offset;

            start.X = (int)Math.Round(start.X);
            start.Y = (int)Math.Round(start.Y);

            end.X = (int)Math.Round(end.X);
            end.Y = (int)Math.Round(end.Y);

            int width = i_iWidth;
            int length = (int)Vector2.Distance(start, end);
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X);

            if ( m_pixel != null )
            {
                m_spriteBatch.Draw(m_pixel, new Rectangle((int)start.X, (int)start.Y, length, width), null, color, angle, Vector2.Zero, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Unlike DrawLine, this does not add Offset, so the box is placed only by the batch
        /// transform.
        /// </summary>
        public void DrawBox(Rectangle box, Color color) 
        {
            if ( m_pixel != null )
            {
                m_spriteBatch.Draw(m_pixel, box, null, color, 0.0f, Vector2.Zero, SpriteEffects.None, 0.0f);
            }
        }

        /// <summary>
        /// Built from four DrawLine calls, going clockwise from the top-left corner, so Offset is
        /// applied here, unlike in DrawBox.
        /// </summary>
        public void DrawRectangle( Rectangle box, Color color )
        {
            DrawLine(new Vector2(box.X                          ,box.Y), new Vector2(box.X+box.Width,box.Y), color );
            DrawLine(new Vector2(box.X+box.Width,box.Y          ), new Vector2(box.X+box.Width,box.Y+box.Height), color );
            DrawLine(new Vector2(box.X+box.Width,box.Y+box.Height), new Vector2(box.X,box.Y+box.Height), color );
            DrawLine(new Vector2(box.X,box.Y+box.Height         ), new Vector2(box.X,box.Y), color );
        }

        /// <summary>
        /// Adds Offset and rounds to whole pixels before the font draws. Layer depth is always 1.0.
        /// </summary>
        public void DrawText( int i_fontID, Vector2 pos, string text, Color color, float i_fScale) 
        {
            Vector2 vPos = pos + Offset;
            vPos.X = (int)Math.Round(vPos.X);
            vPos.Y = (int)Math.Round(vPos.Y);

            m_fontManager.DrawText(i_fontID, vPos, text, color, i_fScale, 1.0f);
        }

        public void DrawText(int i_fontID, Vector2 pos, string text, Color color)  { DrawText(i_fontID, pos, text, color, 1.0f);}
        public void DrawText(int i_fontID, Vector2 pos, string text)				{ DrawText(i_fontID, pos, text, Color.Black); }
        /// <summary>
        /// Font 0 is the default font for the overloads without a font ID, and black is the default
        /// colour.
        /// </summary>
        public void DrawText(Vector2 pos, string text, Color color)				{ DrawText(0, pos, text, color); }
        public void DrawText(Vector2 pos, string text)								{ DrawText(pos, text, Color.Black); }

        /// <summary>
        /// Alignment shifts X by the unscaled measured width, or by half of it when centred, and
        /// then draws at scale 1. Offset is added afterwards by DrawText.
        /// </summary>
        public void DrawTextAligned(int i_fontID, Vector2 pos, string text, Color color, Alignement i_alignement)
        {
            Vector2 vPos = pos;
            if(i_alignement == Alignement.Centered)
            {
                vPos.X = vPos.X - MeasureString(i_fontID, text).X *0.5f;
            }
            else if(i_alignement == Alignement.Right)
            {
                vPos.X = vPos.X - MeasureString(i_fontID, text).X;
            }
            DrawText(i_fontID, vPos, text, color, 1.0f);
        }
        /// <summary>
        /// Draws a polygon from one segment for each i_degreeIncrement degrees. The segment that
        /// reaches 360 closes back to the point at angle 0. The increment must be positive, or the
        /// loop never ends.
        /// </summary>
        public void DrawCircle(Vector2 i_vPos, float i_fRadius, int i_degreeIncrement, Color i_color )
        {
            for(int i = 0; i <= 360; i+= i_degreeIncrement)
            {
                float current = i + i_degreeIncrement;

                Vector2 v1 =   new Vector2(i_fRadius * (float)(Math.Cos(MathHelper.ToRadians(i))), i_fRadius * (float)(Math.Sin(MathHelper.ToRadians(i))) ) +i_vPos;
                Vector2 v2 =   current < 360 ? 
                        new Vector2(i_fRadius * (float)(Math.Cos(MathHelper.ToRadians(current))), i_fRadius * (float)(Math.Sin(MathHelper.ToRadians(current))) ) +i_vPos : 
                        new Vector2(i_fRadius * (float)(Math.Cos(MathHelper.ToRadians(0))), i_fRadius * (float)(Math.Sin(MathHelper.ToRadians(0))) ) +i_vPos;

                DrawLine(v1, v2, i_color);
             }
        }

        public void DrawCircle(Vector2 i_vPos, float i_fRadius, Color i_color )
        {
            DrawCircle(i_vPos, i_fRadius, Constants.RENDERER_CIRCLE_DEGREE_INCREMENT, i_color);
        }
        /// <summary>
        /// Darkens, with translucent black (alpha 120), the areas below and to the right of the
        /// game screen, up to ScreenSize.
        /// </summary>
        public void DebugDrawScreenFocus()
        {
            Rectangle box = new Rectangle(0, (int)(Constants.GAME_SCREENSIZE.Y), (int)(Constants.GAME_SCREENSIZE.X), (int)ScreenSize.Y - (int)Constants.GAME_SCREENSIZE.Y );
            Color color = Color.Black;
            color.A = 120;
            DrawBox(box, color);

            box.X = (int)Constants.GAME_SCREENSIZE.X;
            box.Y = 0;
            box.Width = (int)ScreenSize.X - (int)Constants.GAME_SCREENSIZE.X;
            box.Height = (int)ScreenSize.Y;

            DrawBox(box, color);

        }

        /// <summary>
        /// Measures with font 0 and no scaling, through the FontManager.
        /// </summary>
        public Vector2 MeasureString(string i_sString)
        {
            return MeasureString(0, i_sString);
        }
    
        public Vector2 MeasureString(int i_fontType, string i_sString)
        {
            return m_fontManager.MeasureString(i_fontType, i_sString);
        }
    }
}
