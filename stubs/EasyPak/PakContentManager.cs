/*
 * Stand-in for EasyPak's PakContentManager, which is not to be had: a ContentManager that serves
 * the built .xnb assets from one pak file. Here the pak is a zip archive of the built content
 * folder, written by the build (WWMD.csproj, target PackContent).
 */
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Xna.Framework.Content;

namespace EasyPak
{
    public class PakContentManager : ContentManager
    {
        private readonly ZipArchive m_pak;

        public PakContentManager(IServiceProvider i_services, string i_sPakPath)
            : base(i_services, "")
        {
            m_pak = ZipFile.OpenRead(i_sPakPath);
        }

        private static string EntryName(string i_sAssetName)
        {
            return i_sAssetName.Replace('\\', '/') + ".xnb";
        }

        public bool Contains(string i_sAssetName)
        {
            return m_pak.GetEntry(EntryName(i_sAssetName)) != null;
        }

        protected override Stream OpenStream(string i_sAssetName)
        {
            ZipArchiveEntry entry = m_pak.GetEntry(EntryName(i_sAssetName));
            if (entry == null)
                throw new ContentLoadException("Asset not in the pak: " + i_sAssetName);
            MemoryStream stream = new MemoryStream();
            using (Stream packed = entry.Open())
                packed.CopyTo(stream);
            stream.Position = 0;
            return stream;
        }
    }
}
