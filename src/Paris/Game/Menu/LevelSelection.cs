/*
 * A menu for browsing the level folder tree under the content root with DirectoryStructure. Up and
 * down wrap through the entries, and the list scrolls so the selected entry stays at the same
 * height. A mouse click picks the entry under the cursor. Accepting an entry opens it if it is a
 * directory, or otherwise loads it as a level. Cancel goes back to the main menu, and the mouse
 * cursor is shown from Init until Uninit.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.System.FSM;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.System.Input;
using Paris.Engine.Graphics;
using Paris.Engine.System.Localisation;
using Paris.System.Helper;
using Paris.Game.Controller;
using Paris.Game.Actor;
using Paris.Game.Menu.Control;
using Paris.Engine.Graphics.Animations;
using Paris.Game.Effects;
using Paris.Engine.Save;

namespace Paris.Game.Menu
{
    public class LevelSelection : MenuBase
    {              
        private const string LEVELSELECTION_LOGO = "Menu\\MainMenu\\wizorb_titlescreen";
        /// <summary>
        /// The on-screen origin of the list when the first entry is selected.
        /// </summary>
        private static readonly Vector2 LEVELSELECTION_BASE_POS = new Vector2(8f, 24f);

        #region Constructors
        public LevelSelection() 
            : base(Buttons.A|Buttons.B, "")
        { }
        #endregion

        #region ContextBase methods overriden
        public override void Init()
        {
            base.Init();
            Renderer.Singleton.IsMouseVisible = true;
            m_dirStructure = new DirectoryStructure(ContextManager.Singleton().ContentManager.RootDirectory+"\\2d\\Level\\Scene2d");                   
        }

        public override void Load()
        {
            base.Load();
            ContextManager.Singleton().DrapePos = 0f;              
        }

        public override void Tick(GameTime gameTime)
        {
            base.Tick(gameTime);

            // The list moves up by SelectionOffset for each index, so with an offset of 10 and
            // selection 3, Y is 24 - 30 = -6.
            m_levelSelectionPos.Y = LEVELSELECTION_BASE_POS.Y - m_iSelection * m_dirStructure.SelectionOffset;       
                     
            // Mouse picking only happens for keyboard or mouse players, and it uses the current
            // scrolled list position to map the click to an entry.
            switch(GameInfo.Singleton.Players[0].m_inputType)
            {
                case InputManager.InputType.IT_Keyboard:
                case InputManager.InputType.IT_Mouse:
                    //do mouse
                    if(InputManager.Singleton.IsMouseLeftJustClicked())
                        m_iSelection = m_dirStructure.GetSelection(m_levelSelectionPos);
                    break;
                default:
                    break;
            }            
        }
        
        protected override void PressedUp()
        {
            base.PressedUp();
            // Moving up from the first entry wraps to the last, Count - 1, and moving down from
            // the last wraps to 0.
            --m_iSelection;
            if (m_iSelection < 0)
                m_iSelection = m_dirStructure.Count-1;
        }

        protected override void PressedDown()
        {
            base.PressedDown();
            ++m_iSelection;
            if (m_iSelection >= m_dirStructure.Count)
                m_iSelection = 0;
        }

        protected override void Accept(bool i_bMouseClick)
        {                        
            base.Accept(i_bMouseClick);
            DoSelect();            
        }

        protected override void Cancel()
        {
            base.Cancel();
            ContextManager.Singleton().SwitchToContext(typeof(MainMenu).AssemblyQualifiedName, 1d, Color.Black);
        }

        public override void Uninit()
        {
            Renderer.Singleton.IsMouseVisible = false;
            base.Uninit();
        }

        public override void Render()
        {
            base.Render();
            m_dirStructure.Render(m_iSelection, m_levelSelectionPos);
        }
        #endregion

        private void DoSelect()
        {
            // A selection of -1 is ignored.
            if (m_iSelection != -1)
            {
                if (m_dirStructure.IsDirectory(m_iSelection))
                {
                    m_dirStructure.MoveTo(m_iSelection);
                    // After entering a directory the selection goes back to its first entry.
                    m_iSelection = 0;
                }
                else
                {
                    if (m_iSelection != -1)
                        LoadLevel(m_dirStructure.GetFullPath(m_iSelection));
                }
            }
        }

        private void LoadLevel(string i_sLevelName)
        {
            // Saving is turned off for the player and the save data is reset before the drapes
            // close and the context switches to the level. The level path is made relative to the
            // content manager first.
            SaveSystemBase.Singleton.PlayerWontSave = true;
            GameInfo.Singleton.Save.Reset();

            ContextManager.Singleton().CloseDrapes();
            ContextManager.Singleton().SwitchToContext(PathManager.GetContentManagerRelativePath(i_sLevelName));
        }
 
        #region Fields
        private DirectoryStructure m_dirStructure;
        private int m_iSelection = 0;
        private Vector2 m_levelSelectionPos = LEVELSELECTION_BASE_POS;
        #endregion
    }
}
