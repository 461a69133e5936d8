/*
 * Lists one folder's subdirectories and files for a browser drawn in the game font. SetPath
 * rebuilds the list: it adds a '...' entry when below the starting folder, skips hidden entries,
 * removes files matching the filter, then measures the row height and the widest name.
 * GetSelection and Render both step by that row height, so the rows that are hit line up with the
 * rows that are drawn. MoveTo goes into a folder, or through entry 0 up to the parent, and tracks
 * depth so it never climbs above the starting folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;

using Paris.System.Input;
using Paris.System.Utilities;

using Paris.Engine.Graphics;

namespace Paris.System.Helper
{
    public class DirectoryStructure
    {
        /// <summary>
        /// One row of the listing. filename holds only the name, not the full path.
        /// </summary>
        public struct DirInfo
        {
            public bool isDirectory;
            public string filename;
        
            public DirInfo(string i_sFilename, bool i_bDirectory)
            {
                filename = i_sFilename;
                isDirectory = i_bDirectory;
            }
        }

        List<DirInfo> m_directoryList = new List<DirInfo>();
        private string m_sFilter = "";

        public string Filter
        {
            get { return m_sFilter; }
            set { m_sFilter = value; }
        }
        /// <summary>
        /// Number of MoveTo steps below the starting folder. When it is above zero, the '...' entry
        /// sits at index 0.
        /// </summary>
        private int m_depth;
        private int m_iWidthMax;
        private int m_iStringHeight;

        protected string m_sCurrentPath;

        /// <summary>
        /// Row height in pixels from the scaled font, so row i starts at y + i * SelectionOffset.
        /// </summary>
        public int SelectionOffset { get { return m_iStringHeight; } }

        float m_fScale = 1f;

        public float Scale
        {
            get { return m_fScale; }
            set { m_fScale = value; }
        }

        public int Count
        {
            get { return m_directoryList.Count; }
        }

        public string CurrentPath
        {
            get { return m_sCurrentPath; }
        }

        public DirectoryStructure(string i_sPath)
        {
            SetPath(i_sPath);
        }

        private void ApplyFilter()
        {
            // Walks backwards so that RemoveAt does not shift entries still to be checked. Only
            // files whose name ends with Filter are removed: with '.xnb', 'a.xnb' is removed but
            // 'a.xnb.bak' stays.
            if (Filter != "")
            {
                for(int i = Count-1; i >= 0; --i)
                {
                    int iFoundAtIndex = m_directoryList[i].filename.LastIndexOf(Filter);
                    if (!m_directoryList[i].isDirectory && 
                        iFoundAtIndex != -1 &&
                        iFoundAtIndex == m_directoryList[i].filename.Length - Filter.Length)
                    {
                        m_directoryList.RemoveAt(i);
                    }
                }
            }
        }

        public void SetPath(string i_sPath)
        {
            m_directoryList.Clear();
            // The stored path keeps its backslashes. Only the directory lookup uses the platform
            // separator.
            DirectoryInfo di = new DirectoryInfo(PathManager.NormalizePath(i_sPath));
            m_sCurrentPath = i_sPath;

            // MoveTo changes depth before it calls SetPath, so this entry reflects the new level.
            if (m_depth > 0)
            {
                m_directoryList.Add(new DirInfo("...", true));
            }

            if (di.Exists)
            {
                // Xbox has different order with the directories than PC. We need to sort
                for (int i = 0; i < di.GetDirectories().Length; i++)
                {
                    // Entries are read from last to first, which reverses the order the runtime
                    // returns them, and all directories are listed before any file.
                    if ((di.GetDirectories()[di.GetDirectories().Length - i -1].Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        m_directoryList.Add(new DirInfo(di.GetDirectories()[di.GetDirectories().Length - i - 1].Name, true));
                    }
                }

                // Xbox has different order with the files than PC. We need to sort
                for (int i = 0; i < di.GetFiles().Length; i++)
                {
                    if ((di.GetFiles()[di.GetFiles().Length - i - 1].Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                        m_directoryList.Add(new DirInfo(di.GetFiles()[di.GetFiles().Length - i - 1].Name, false));
                }


            }

            // The filter is applied here, so a change to Filter takes effect on the next SetPath.
            ApplyFilter();

            // Row height is the scaled height of a one-character string.
            m_iStringHeight = (int)(Renderer.Singleton.MeasureString((int)FontData.FontType.FontType_Game, "1").Y * Scale);

            // The widest scaled name sets the width of every hit rectangle in GetSelection.
            m_iWidthMax = 0;
            for (int i = 0; i < Count; i++)
            {
                int iWidth =
                    (int)(Renderer.Singleton.MeasureString((int)FontData.FontType.FontType_Game,
                        m_directoryList[i].filename).X * Scale);
                if (m_iWidthMax < iWidth)
                {
                    m_iWidthMax = iWidth;
                }
            }
        }

        public void MoveTo(int i_folderId)
        {
            // Above depth zero, index 0 is the '...' entry and goes up one level. Otherwise only
            // directory entries go down a level. Files and ids out of range do nothing.
            if ((m_depth > 0) && (i_folderId == 0))
            {
                m_depth--;
                SetPath(GetParentDirectory());
            }
            else if ((i_folderId >= 0) && (i_folderId < Count))
            {
                if (IsDirectory(i_folderId))
                {
                    m_depth++;
                    SetPath(GetSelectionDirPath(i_folderId));
                }
            }
        }

        public int GetSelection(Vector2 l_vPos)
        {
            Rectangle rect =
                new Rectangle(
                   (int)l_vPos.X, (int)l_vPos.Y,
                    m_iWidthMax, SelectionOffset);

            int iSelection = -1;

            Point p = new Point((int)InputManager.Singleton.GetMousePosition().X, (int)InputManager.Singleton.GetMousePosition().Y);

            // Tests each row rectangle against the mouse, moving the rectangle down one row each
            // time. Returns the row under the mouse, or -1 if there is none. For example, with
            // 12-pixel rows starting at y=100, a mouse at y=130 hits row 2.
            for (int i = 0; i < Count; i++)
            {
                if (rect.Contains(p))
                {
                    iSelection = i;
                }

                rect.Y += SelectionOffset;
            }

            return iSelection;
        }

        public string GetFilename(int i_fileId)
        {
            return m_directoryList[i_fileId].filename;
        }

        public string GetFullPath(int i_fileId)
        {
            Assert.Throw(i_fileId >= 0 && i_fileId < Count, "Invalid selection");
            return CurrentPath + "\\" + m_directoryList[i_fileId].filename;
        }

        public bool IsDirectory(int i_fileId)
        {
            // Returns false for an id out of range instead of throwing, so MoveTo can pass any id.
            return (i_fileId >= 0 && i_fileId < Count) && m_directoryList[i_fileId].isDirectory;
        }
        private string GetSelectionDirPath(int i_fileId)
        {
            Assert.Throw(i_fileId >= 0 && i_fileId < Count, "Invalid directory selection");

            return m_sCurrentPath + "\\" + m_directoryList[i_fileId].filename;
        }

        private string GetParentDirectory()
        {
            // Reached only when depth is above zero, so GetSelectionDirPath has added at least one
            // backslash to the path. For example, 'Maps\Town' gives 'Maps'.
            return m_sCurrentPath.Substring(0, m_sCurrentPath.LastIndexOf("\\"));
        }

        /// <summary>
        /// Unlike SetPath, this measures with the renderer's default font overload and does not
        /// apply Scale. It adds up the row heights and takes the widest name.
        /// </summary>
        public Vector2 GetSize()
        {
            Renderer l_renderer = Renderer.Singleton;
            Vector2 l_vSize = Vector2.Zero;
            for (int i = 0; i < Count; i++)
            {
                Vector2 l_vStringSize = l_renderer.MeasureString(m_directoryList[i].filename);
                l_vSize.Y += l_vStringSize.Y;
                if (l_vStringSize.X > l_vSize.X)
                {
                    l_vSize.X = l_vStringSize.X;
                }
            }

            return l_vSize;
        }

        public void Render(int i_iSelection, Vector2 i_vPos)
        {
            for (int i = 0; i < Count; i++)
            {
                Color l_color;
                // The selected row is red, directories are black and files are gray.
                if (i == i_iSelection)
                {
                    l_color = Color.Red;
                }
                else if (IsDirectory(i))
                {
                    l_color = Color.Black;
                }
                else
                {
                    l_color = Color.Gray;
                }
                
                Renderer.Singleton.DrawText((int)FontData.FontType.FontType_Game,
                        i_vPos, m_directoryList[i].filename, l_color, Scale);

                i_vPos.Y += SelectionOffset;
            }
        }
    }
}
