/*
 * Runs a 2D scene as a context. The scene owns the playfield, an optional HUD, the game camera,
 * the collision manager and the dialog box, and drives them through init, load, tick, render and
 * uninit. Each scene that is built or initialised joins a static list, and the last entry in that
 * list is Active. Uninit removes the scene from the list. Init has to run before Load and Render:
 * it builds an empty playfield if none was set, asks for a default camera when none exists, sets
 * up the dialog box and then resets the scene. SceneReader builds a scene from compiled content,
 * setting its properties in a fixed read order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene.HUD;

using Paris.Engine.System.Helper;

using Paris.System.Helper;
using Paris.System.Utilities;
using Paris.Engine.Physic;
using Paris.Engine.DialogSystem;

using Paris.System.Input;



namespace Paris.Engine.Scene
{
    public class Scene2d : Context.Context
    {
        #region Declaration

        public enum LevelType
        {
            None,
            Level,
            Boss,
            Bonus,
            Shop
        };

        /// <summary>
        /// Transparent black. A flash color with zero alpha means nothing is flashed.
        /// </summary>
        private static readonly Color SCENE2D_FLASH_OFF = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        private const string SCENE2D_DEFAULT_CAMERA = "2d\\Actor2d\\GameCamera\\GameCamera";
        private const string SCENE2D_DIALOG_BOX_PATH = "HUD\\TextBox";
        private const string SCENE2D_DIALOG_ARROW_PATH = "";
        /// <summary>
        /// Dialog box layout in screen pixels, passed to Dialog.Init. The box runs from x=32 to
        /// x=280 (32+248), and the arrow sits at that right edge.
        /// </summary>
        private static readonly Vector2 SCENE2D_DIALOG_POS = new Vector2(32.0f, 184.0f);
        private static readonly Vector2 SCENE2D_DIALOG_SIZE = new Vector2(248.0f, 32.0f);
        private static readonly Vector2 SCENE2D_DIALOG_TEXT_OFFSET = new Vector2(16.0f, 8.0f);
        private static readonly Vector2 SCENE2D_DIALOG_LINE_OFFSET = new Vector2(0.0f, 16.0f);
        private static readonly Vector2 SCENE2D_DIALOG_ARROW_POS = new Vector2(280.0f, 200.0f);

        string m_sPlayfieldPath = "";

        Playfield m_playfield;
        GameHUD m_hud;
        GameCamera2d m_gameCamera;
        CollisionManager m_collisionManager = new CollisionManager();

        Color m_backgroundColor = Color.Black;
        Color m_flashColor = SCENE2D_FLASH_OFF;

        /// <summary>
        /// The value -1 means the whole playfield is rendered. A value of zero or more is passed to
        /// Playfield.Render as a layer index.
        /// </summary>
        int m_transparencyLayer = -1;

        // Objects list
        List<GameObjectLayer.GameObjectData> m_gameobjects = new List<GameObjectLayer.GameObjectData>();

        LevelType m_levelType = LevelType.None;
        bool m_bUseEarClip = true;

        Dialog m_dialogBox = new Dialog();

        /// <summary>
        /// Screen inset. GetScreenZone subtracts it twice from the screen size, Render adds it to
        /// the renderer offset, the dialog box gets its negation, and Load uses its X for the drape
        /// position.
        /// </summary>
        Vector2 m_vOffset = new Vector2(0.0f, 0.0f);



        string m_musicFilename = "";

        #endregion

        public Scene2d()
        {
            // Registering in the constructor makes a new scene Active right away, even before
            // Init.
            ms_opennedScenes.Add(this);
        }

        #region Property

        [Description("Use earclip decomposer or bayazit decomposer to generate playfield collision.")]
        public bool UseEarclip
        {
            get { return m_bUseEarClip; }
            set { m_bUseEarClip = value; }
        }

        [Browsable(false)]
        public CollisionManager CollisionManager
        {
            get{return m_collisionManager;}
        }

        [Browsable(false)]
        public bool Paused
        {
            // With no HUD the scene is never paused, and setting Paused does nothing.
            get { return (m_hud != null) && m_hud.Paused; }
            set
            {
                if (m_hud != null)
                {
                    m_hud.Paused = value;
                }
            }
        }

        [Browsable(false)]
        public Playfield Playfield
        {
            get { return m_playfield; }
            set { m_playfield = value; }
        }

        [Browsable(false)]
        public GameHUD HUD
        {
            get { return m_hud; }
        }

        [Browsable(false)]
        public int TransparencyLayer
        {
            get { return m_transparencyLayer; }
            set { m_transparencyLayer = value; }
        }

        [Browsable(false)]
        public Color FlashColor
        {
            get { return m_flashColor; }
            set { m_flashColor = value; }
        }

        /// <summary>
        /// The frame is cleared to BackgroundColor.
        /// </summary>
        [Browsable(false)]
        public override Color ClearColor
        {
            get { return BackgroundColor; }
        }

        public Color BackgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        [Description("Type of level for intro and outro")]
        [Category("Info")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [EnumType(typeof(LevelType))]

        public int TypeOfLevel
        {
            // Exposed as an int for the editor's enum converter. An int outside LevelType is
            // stored as it is.
            get { return (int)m_levelType; }
            set { m_levelType = (LevelType)value; }
        }

        [TypeConverter(typeof(HUDTypeConverter))]
        public string HUDType
        {
            get 
            {
                // The assembly-qualified name is returned, so the same string can be passed back
                // to the setter.
                if (m_hud != null)
                {
                    return m_hud.GetType().AssemblyQualifiedName;
                }
                return "";
            }
            set 
            {
                // Any current HUD is uninitialised and dropped before a new one is built, even
                // when the same type is set again. An empty string leaves the scene with no HUD.
                if (m_hud != null)
                {
                    m_hud.Uninit();
                    m_hud = null;
                }

                if (value != "")
                {
                    // The type is resolved by name, created with its parameterless constructor and
                    // initialised at once. Because of that, Init later skips it.
                    Type type = Helpers.GetType(value);
                    m_hud = (GameHUD)Activator.CreateInstance(type);
                    m_hud.Init();
                }
            }
        }

        [Browsable(false)]
        public GameCamera2d GameCamera
        {
            get { return m_gameCamera;}
            set
            {
                // The old camera is removed from the game-object layer, which needs a playfield to
                // exist. This setter does not add the new camera to the layer.
                if (m_gameCamera != null)
                {
                    Playfield.GOLayer.RemoveGameObject(m_gameCamera);
                }

                m_gameCamera = value;
            }
        }

        public string PlayfieldPath
        {
            get { return m_sPlayfieldPath; }
            set 
            { 
                m_sPlayfieldPath = value;
                // Setting the path reloads the playfield immediately. SetPlayfieldPath, by
                // contrast, only stores the string.
                LoadPlayfield();
            }
        }

        [Browsable(false)]
        public List<GameObjectLayer.GameObjectData> GameObject2dList
        {
            get { return m_gameobjects; }
            set { m_gameobjects = value; }
        }

        public string SceneMusicCue
        {
            get { return m_musicFilename; }
            set { m_musicFilename = value; }
        }

        [Browsable(false)]
        public Dialog DialogBox
        {
            get { return m_dialogBox; }
        }

        public Vector2 Offset
        {
            get { return m_vOffset; }
            set { m_vOffset = value; }
        }

        #endregion

        #region Public Methods



        public override void Init()
        {
            // A scene that was uninitialised and then initialised again is registered again and
            // becomes Active.
            if (!ms_opennedScenes.Contains(this))
            {
                ms_opennedScenes.Add(this);
            }

            base.Init();

            CollisionManager.Init();

            // Assigning an empty path runs LoadPlayfield, which builds an empty playfield with its
            // layers set up.
            if (Playfield == null)
            {
                PlayfieldPath = "";
            }

            Playfield.Init();

            // Create game camera in every scene
            if (GameCamera == null)
            {
                // Asks the game-object layer to create the default camera object at the origin.
                Playfield.GOLayer.CreateObject(SCENE2D_DEFAULT_CAMERA, Vector2.Zero);
            }

            if ((m_hud != null) && (!m_hud.Initialized))
            {
                m_hud.Init();
            }

            m_dialogBox.Offset = -Offset;
            m_dialogBox.Init(SCENE2D_DIALOG_BOX_PATH, SCENE2D_DIALOG_POS, SCENE2D_DIALOG_SIZE, SCENE2D_DIALOG_TEXT_OFFSET, SCENE2D_DIALOG_LINE_OFFSET,
                "", SCENE2D_DIALOG_ARROW_POS);

            // Init ends with Reset, so a freshly initialised scene starts from its reset state.
            Reset();
        }

        public override void Load()
        {
            base.Load();

            Playfield.Load();

            if (m_hud != null)
            {
                m_hud.Load();
            }

            // When the screen is fully faded out, the drape is set in whole pixels through
            // QuickSetDrapePos; for example, an offset X of 16.7 becomes 16. Otherwise the value
            // is assigned to DrapePos.
            if (ContextManager.Singleton().Fadestate == ContextManager.FadeState.FS_FadedOut)
            {
                ContextManager.Singleton().QuickSetDrapePos((int)(m_vOffset.X));
            }
            else
            {
                ContextManager.Singleton().DrapePos = m_vOffset.X;
            }
        }

        public override void Reset()
        {
            base.Reset();
            m_dialogBox.Stop();

            m_playfield.Reset();

            if (m_hud != null)
            {
                m_hud.Reset();
            }
        }

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);

            // While paused, the playfield, collisions and dialog are not ticked, but the HUD is.
            // Paused is read from the HUD, so it can change between this check and the PostTick
            // check below.
            if (!Paused)
            {
                m_playfield.Tick(gameTime);   
                CollisionManager.Tick(gameTime);
                m_dialogBox.Tick(gameTime); 
            }

            if (m_hud != null)
            {
                m_hud.Tick(gameTime);
            }

            if (!Paused)
            {
                m_playfield.PostTick();       
            }
        }

        /// <summary>
        /// Empties the registry without uninitialising any scene, which leaves Active null.
        /// </summary>
        public static void FlushOpenScenes()
        {
            ms_opennedScenes.Clear();
        }

        public override void RegainFocus()
        {
            base.RegainFocus();
            // The listed objects are told first, then the HUD. After that, a PostTick pass runs on
            // the playfield even if the scene is paused.
            foreach (GameObjectLayer.GameObjectData goData in m_gameobjects)
            {
                goData.m_gameObject.RegainFocus();
            }

            if (m_hud != null)
            {
                m_hud.RegainFocus();
            }

            m_playfield.PostTick();
        }

        public override void LoseFocus()
        {
            base.LoseFocus();

            foreach (GameObjectLayer.GameObjectData goData in m_gameobjects)
            {
                goData.m_gameObject.LoseFocus();
            }

            if (m_hud != null)
            {
                m_hud.LoseFocus();
            }
        }

        public override void Uninit()
        {
            base.Uninit();

            if (m_hud != null)
            {
                m_hud.Uninit();
            }

            Playfield.Uninit();

            m_dialogBox.Uninit();

            // This check runs before the scene is removed, so the music call happens only when
            // this is the last registered scene.
            if (ms_opennedScenes.Count == 1)
            {
                AudioManager.Singleton.PlayMusic("", false);
            }

            CollisionManager.Uninit();

            // Removing this scene makes the scene registered before it Active again.
            ms_opennedScenes.Remove(this);
        }

        public void SetPlayfieldPath(string i_sNewPath)
        {
            m_sPlayfieldPath = i_sNewPath;
        }

        public Vector2 GetMousePosition()
        {
            Vector2 l_vMousePos = InputManager.Singleton.GetMousePosition();
            // Converts the screen mouse position into world space by adding the camera position.
            // With no camera, the screen position is returned unchanged.
            if (GameCamera != null)
            {
                l_vMousePos += GameCamera.Position2D;
            }

            return l_vMousePos;
        }

        public Rectangle GetScreenZone()
        {
            // Needs a camera. The width and height shrink by the offset on both sides; for
            // example, if the screen were 320x240 with offset (16,8), the zone would be 288x224 at
            // the camera position.
            return new Rectangle((int)GameCamera.Position.X, (int)GameCamera.Position.Y,
                                  (int)(Constants.GAME_SCREENSIZE.X - Offset.X * 2),
                                  (int)(Constants.GAME_SCREENSIZE.Y - Offset.Y * 2));
        }

        /// <summary>
        /// Linear search by name. It returns the first match, or null if none is found.
        /// </summary>
        public GameObject2d FindObject(string i_sName)
        {
            foreach (GameObjectLayer.GameObjectData data in GameObject2dList)
            {
                if (i_sName == data.m_gameObject.Name)
                {
                    return data.m_gameObject;
                }
            }

            return null;
        }

        private void LoadPlayfield()
        {
            // The current game-object layer is kept, so its objects survive a change of playfield.
            GameObjectLayer gameObjectLayer = null;

            if (Playfield != null)
            {
                gameObjectLayer = Playfield.GOLayer;
            }

            if (m_sPlayfieldPath == "")
            {
                Playfield = new Playfield();
                Playfield.InitLayers();
            }
            else
            {
                ContextManager context = ContextManager.Singleton();
                Playfield = context.LoadContent<Playfield>(m_sPlayfieldPath);
            }

            if (gameObjectLayer != null)
            {
                // Look for first GameObjectLayer in new playfield and replace it by the old one
                for (int i = 0; (i < Playfield.LayerList.Count) && (gameObjectLayer != null); ++i)
                {
                    // Only the first GameObjectLayer is replaced, because clearing the saved layer
                    // ends the loop. If the new playfield has no such layer, the old one is
                    // dropped.
                    if (Playfield.LayerList[i] is GameObjectLayer)
                    {
                        Playfield.LayerList[i] = gameObjectLayer;
                        gameObjectLayer = null;
                    }
                }
            }

            // InitLayers runs after any layer swap, so it sees the final layer list.
            Playfield.InitLayers();
        }

        public GameObject2d GetGameObject2d(int index)
        {
            // The index is not checked here, so an index out of range throws from the list.
            return GameObject2dList[index].m_gameObject;
        }

        public GameObject2d GetGameObject2dByName(string i_sName)
        {
            foreach (GameObjectLayer.GameObjectData obj in GameObject2dList)
            {
                if (obj.m_gameObject.Name == i_sName)
                {
                    return obj.m_gameObject;
                }
            }

            return null;
        }

 

        public override void Render()
        {
            base.Render();

            Renderer renderer = Renderer.Singleton;
            // The batch is closed and reopened with the negated camera position, so the playfield
            // scrolls with the camera. This needs GameCamera to be set.
            renderer.End();
            renderer.Begin(false, -GameCamera.Position2D);

            // In editor mode the scene offset and camera shake are not applied.
            if (!ContextManager.Singleton().EditorMode)
            {
                renderer.Offset = Offset + GameCamera.ShakeOffset;
            }

            // Check for transparent layer
            if (m_transparencyLayer >= 0)
            {
                m_playfield.Render(m_transparencyLayer);
            }
            else
            {
                m_playfield.Render();
            }

            // The second batch has no camera translation, so the dialog and the flash draw in
            // screen space. The renderer offset stays set until after the flash.
            renderer.End();
            renderer.Begin(false, Vector2.Zero);

            // Render dialog box
            m_dialogBox.Render();

            // A flash lasts a single frame. It fills the screen once, then FlashColor goes back to
            // transparent, so it has to be set again each frame to stay visible.
            if (FlashColor.A > 0)
            {
                renderer.DrawBox(new Rectangle(0, 0, (int)Constants.GAME_SCREENSIZE.X, (int)Constants.GAME_SCREENSIZE.Y), FlashColor);
                FlashColor = SCENE2D_FLASH_OFF;
            }

            // The offset is cleared before the HUD draws, so the HUD ignores the scene offset and
            // shake.
            renderer.Offset = Vector2.Zero;

            if (m_hud != null)
            {
                m_hud.Render();
            }
        }

        public override void RenderOverDrapes()
        {
            base.RenderOverDrapes();

            if (m_hud != null)
            {
                m_hud.RenderOverDrapes();
            }
        }

        public void RenderDebugInfo()
        {
            Renderer renderer = Renderer.Singleton;

            // Unlike Render, this offset step allows a missing camera. The text below, however,
            // reads the Active scene's camera.
            if (!ContextManager.Singleton().EditorMode && GameCamera != null)
            {
                renderer.Offset = Offset + GameCamera.ShakeOffset;
            }

            CollisionManager.RenderDebug();

            m_playfield.RenderDebug();

            // These values come from the Active scene, which may not be this one.
            renderer.DrawText(new Vector2(120, 4), "Mouse Pos" + Active.GetMousePosition().ToString(), Color.White);
            renderer.DrawText(new Vector2(120, 20), "Camera Pos" + Active.GameCamera.Position2D.ToString(), Color.White);

            renderer.Offset = Vector2.Zero;
        }

        public GameObjectLayer.GameObjectData CreateObject(string i_sFilename, Vector2 i_vPos)
        {
            // Needs a playfield. Returns null when the playfield has no game-object layer.
            GameObjectLayer GoLayer = Playfield.GOLayer;
            if (GoLayer != null)
            {
                return GoLayer.CreateObject(i_sFilename, i_vPos);
            }

            return null;
        }

        public void RemoveGameObject(GameObject2d i_pGameObject)
        {
            GameObjectLayer GoLayer = Playfield.GOLayer;
            if (GoLayer != null)
            {
                GoLayer.RemoveGameObject(i_pGameObject);
            }
        }

        #endregion

        #region Static declaration

        /// <summary>
        /// Works like a stack: the last entry is the Active scene.
        /// </summary>
        static List<Scene2d> ms_opennedScenes = new List<Scene2d>();

        [Browsable(false)]
        public static Scene2d Active
        {
            get
            {
                if (ms_opennedScenes.Count > 0)
                {
                    return ms_opennedScenes[ms_opennedScenes.Count - 1];
                }
                return null;
            }
        }

        [Browsable(false)]
        public bool IsActive
        {
            get
            {
                return (this == Active);
            }
        }

        [Browsable(false)]
        public static int OpennedScenes
        {
            get
            {
                return ms_opennedScenes.Count;
            }
        }

        #endregion
    }

    public class SceneReader : ContentTypeReader<Scene2d>
    {
        protected override Scene2d Read(ContentReader input, Scene2d existingInstance)
        {
            // Properties are set in initializer order, which matches the read order. This means
            // reading PlayfieldPath loads the playfield and reading HUDType creates the HUD while
            // the content is still being read.
            return new Scene2d()
            {
                PlayfieldPath = input.ReadString(),
                TypeOfLevel = input.ReadInt32(),
                Offset = input.ReadVector2(),
                BackgroundColor = input.ReadObject<Color>(),
                HUDType = input.ReadString(),
                SceneMusicCue = input.ReadString(),
                UseEarclip = input.ReadBoolean(),
                GameObject2dList = input.ReadObject<List<GameObjectLayer.GameObjectData>>()
            };
        }
    }

}
