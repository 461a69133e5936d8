/*
 * Names of the supported languages.
 */
namespace Paris.Game.Data
{
    public class LocData
    {
        public static string[] LANGUAGES = { "English", "French" };
    }
}
