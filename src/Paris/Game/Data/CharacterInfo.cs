/*
 * Holds a static table that pairs each selectable character's actor template path with its
 * selection-screen icon path, in selection order.
 */
namespace Paris.Game.Data
{
    public class CharacterInfo
    {
        /// <summary>
        /// One entry: template path and icon path.
        /// </summary>
        public class Settings
        {
            public string m_sTemplateName;
            public string m_sCharacterSelectionIcon;

            public Settings( string l_sTemplateName, string l_sCharacterSelectionIcon )
            {
                m_sTemplateName = l_sTemplateName;
                m_sCharacterSelectionIcon = l_sCharacterSelectionIcon;
            }
        }
        public static Settings[] CHARACTERINFO_SELECTION = new Settings[]
        {
           new Settings( "2d\\Actor2d\\MainActor\\MainActor", "Menu\\CharacterSelection\\Characters\\Hero" ),
           new Settings( "2d\\Actor2d\\MainActor\\Hero2", "Menu\\CharacterSelection\\Characters\\Hero2" ),
           new Settings( "2d\\Actor2d\\MainActor\\Hero3", "Menu\\CharacterSelection\\Characters\\Hero3" ),
        };
    }
}
