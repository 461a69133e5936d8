/*
 * Holds one language's list of translated strings, loaded through the context manager's content
 * loader from a file under the loc root path named by the chosen language. Init stores the
 * language file names and selects index 0, which triggers the first load, and later changes to
 * CurrentLanguage reload the list. Strings are fetched by index, and a static helper prints a font
 * character region block for each distinct character of a text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Engine.System.Localisation
{
    public class LocManager
    {
        public static String LOCMANAGER_ROOT_PATH = "Global\\Loc\\";

        private string[] m_languages;

        private List<String> m_strings = new List<String>();

        private int m_iCurrentLanguage = -1;

        public int CurrentLanguage
        {
            get { return m_iCurrentLanguage; }
            set
            {
                // Only a new index below the language count causes a reload; setting the current
                // index again does nothing.
                if (m_languages != null && value != m_iCurrentLanguage && value < m_languages.Length)
                {
                    m_iCurrentLanguage = value;
                    Load(m_languages[value]);
                }
            }
        }

        public LocManager()
        {
            // Every construction replaces the shared instance, so Singleton returns the most
            // recently built manager.
            ms_singleton = this;
        }

        private static LocManager ms_singleton = null;
        public static LocManager Singleton
        {
            get
            {
                // The constructor stores itself in ms_singleton, so the new object needn't be kept
                // here.
                if (ms_singleton == null) new LocManager();
                return ms_singleton;
            }
        }

        public void Init(String[] l_languages)
        {
            m_languages = l_languages;
            // The index starts at -1, so setting 0 differs from it and the setter performs the
            // first load.
            CurrentLanguage = 0;
        }

        private void Load(String i_sFilename)
        {
            m_strings = Context.ContextManager.Singleton().LoadContent<List<String>>(LOCMANAGER_ROOT_PATH + i_sFilename);
        }

        public String GetString(int i_stringID)
        {
            // Before any load the list is empty, so every ID gives the fallback text.
            if (i_stringID < m_strings.Count) return m_strings[i_stringID];
            return "INVALID STRING";
        }

        public static void HackOuputCharacters(String text)
        {
            // Dictionary to stop duplicates
            Dictionary<char, bool> glyphs = new Dictionary<char, bool>();

            foreach (char glyph in text)
            {
                // Each character is kept once, so "aab" yields two regions.
                if (!glyphs.ContainsKey(glyph))
                {
                    glyphs.Add(glyph, true);
                }
            }

            foreach (char glyph in glyphs.Keys)
            {
                Console.WriteLine("<CharacterRegion>");
                // Start and End are the same code point as an XML numeric character reference, so
                // each region covers one character.
                Console.WriteLine("    <Start>&#{0};</Start>", (int)glyph);
                Console.WriteLine("    <End>&#{0};</End>", (int)glyph);
                Console.WriteLine("</CharacterRegion>");
            }
        }
    }
}
