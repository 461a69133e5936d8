/*
 * Gathers fixed values shared across the game: full type names of menu screens, content paths for
 * the drapes and cursor, the save file name and the dialog timing.
 */
namespace Paris
{
    public class GameConstants
    {
        public const string PROJECT_LOGO_MENU = "Paris.Game.Menu.LogoScreen";
        public const string PROJECT_MAIN_MENU = "Paris.Game.Menu.MainMenu";   
        /// <summary>
        /// The game starts on the same logo screen as PROJECT_LOGO_MENU.
        /// </summary>
        public const string PROJECT_ENTRY = "Paris.Game.Menu.LogoScreen";   
        public const string PROJECT_NAME = "WWMD";
        public const string COMPANY_NAME = "Example Studio";	
        public const string SAVE_FILENAME = "GameSave.sav";
        public const string CONTEXTMANAGER_LEFT_DRAPE = "Global\\DoorLeft";
        public const string CONTEXTMANAGER_RIGHT_DRAPE = "Global\\DoorRight";
        public const string GAME_CURSOR = "2d\\Animations\\HUD\\Cursor\\Cursor";
        public const string LEADERBOARD_MOGADE_GAME_KEY    = "YOUR_MOGADE_GAME_KEY";
	    public const string LEADERBOARD_MOGADE_GAME_SECRET = "YOUR_MOGADE_GAME_SECRET";
        /// <summary>
        /// Seconds that TriggerDialog passes to DialogBox.Play with each line it shows.
        /// </summary>
        public const float DIALOG_AUTO_CONTINUE_DELAY = 5.0f;
    }
}
