/*
 * String helpers that turn work-file paths into content-manager asset names, using backslash as
 * the separator. GetContentManagerRelativePath splits a path into its folder and a filename
 * without extension. It then strips the folder through the last 'Content\' and through the last
 * '\Data\' before joining the two again. For example, 'C:\Game\Content\Maps\Level1.xnb' gives the
 * filename 'Level1' and the folder 'Maps\', which join to 'Maps\Level1'.
 */
using System;
using System.Collections.Generic;

namespace Paris.System.Helper
{
    public static class PathManager
    {
        public static string GetContentManagerRelativePath(string i_sPath)
        {
            string filename = GetFilename(i_sPath, true);
            string folder = GetFolder(i_sPath);
            folder = RemoveContentManagerPath(folder);
            folder = RemoveWorkFilesPath(folder);
            return folder + filename;
        }

        public static string GetFilename(string i_sPath, bool i_bRemoveExtension)
        {
            string sPath = i_sPath;
            int iPos = sPath.LastIndexOf(@"\");
            if (iPos != -1)
            {
                // Drops everything up to and including the last backslash. A name with no
                // backslash is kept whole.
                sPath = sPath.Remove(0, iPos + 1);
            }

            if (i_bRemoveExtension)
            {
                // Only the last dot counts, so 'map.tmx.xnb' becomes 'map.tmx'.
                int iExtensionPos = sPath.LastIndexOf(".");
                if (iExtensionPos != -1)
                {
                    sPath = sPath.Substring(0, iExtensionPos);
                }
            }

            return sPath;
        }

        public static string GetFolder(string i_sPath)
        {
            string sPath = i_sPath;
            int iPos = sPath.LastIndexOf(@"\");
            if (iPos != -1)
            {
                // Keeps the trailing backslash so the folder can be joined directly to a filename.
                // A path with no backslash is returned unchanged.
                sPath = sPath.Substring(0, iPos + 1);
            }

            return sPath;
        }

        public static string RemoveFileExtension(string i_sPath)
        {
            // The last dot anywhere in the path counts, so a dot in a folder name is cut when the
            // file itself has no extension.
            int iPos = i_sPath.LastIndexOf(".");
            if (iPos != -1)
            {
                return i_sPath.Substring(0, iPos);
            }

            return i_sPath;
        }

        public static string RemoveWorkFilesPath(string path)
        {
            string sPath = path;
            string sFolderKeyWord = @"\Data\";
            int iPos = sPath.LastIndexOf(sFolderKeyWord);
            if (iPos != -1)
            {
                // Removes everything through the last '\Data\', including the keyword itself.
                sPath = sPath.Remove(0, iPos + sFolderKeyWord.Length);
            }

            return sPath;
        }

        public static string RemoveContentManagerPath(string path) 
        {
            string sPath = path;
            string sFolderKeyWord = @"Content\";
            int iPos = sPath.LastIndexOf(sFolderKeyWord);
            if (iPos != -1)
            {
                sPath = sPath.Remove(0, iPos + sFolderKeyWord.Length);
            }

            return sPath;
        }

        public static string AddContentManagerPath(string i_sPath)
        {
            // Joins the path onto the content manager's root directory with a backslash.
            return Engine.Context.ContextManager.Singleton().ContentManager.RootDirectory + "\\" + i_sPath;
        }

        public static string NormalizePath(string i_sPath)
        {
            // Swaps backslashes for the platform's separator so stored paths work with System.IO.
            return i_sPath.Replace('\\', global::System.IO.Path.DirectorySeparatorChar);
        }
    }
}
