using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Paris.Game.Controller;
using Paris.System.Input;

namespace Paris.Game
{
    /// <summary>
    /// Game-wide state shared by the menus and the actors: the players and their controllers,
    /// the save, the two battery levels and the clock of the current frame.
    /// </summary>
    public class GameInfo
    {
        public const float GAMEINFO_FULL_BATTERY = 100.0f;

        /// <summary>
        /// One player: the input device it was bound to and the controller reading it
        /// </summary>
        public class PlayerInfo
        {
            public InputManager.InputType m_inputType;
            public PlayerController m_controller;

            public PlayerInfo(InputManager.InputType i_inputType)
            {
                m_inputType = i_inputType;
                m_controller = new PlayerController(i_inputType);
            }
        }

        private static GameInfo ms_singleton = new GameInfo();

        // Player 1 plays with the keyboard until the title screen binds the device that pressed start
        private List<PlayerInfo> m_players = new List<PlayerInfo> { new PlayerInfo(InputManager.InputType.IT_Keyboard) };
        private SaveGame m_save = new SaveGame();
        private float m_fChoppyBatteryLevel = GAMEINFO_FULL_BATTERY;
        private float m_fRemoteBatteryLevel = GAMEINFO_FULL_BATTERY;
        private GameTime m_gameClock = new GameTime();

        public static GameInfo Singleton
        {
            get { return ms_singleton; }
        }

        public List<PlayerInfo> Players
        {
            get { return m_players; }
        }

        public SaveGame Save
        {
            get { return m_save; }
        }

        public float ChoppyBatteryLevel
        {
            get { return m_fChoppyBatteryLevel; }
            set { m_fChoppyBatteryLevel = value; }
        }

        public float RemoteBatteryLevel
        {
            get { return m_fRemoteBatteryLevel; }
            set { m_fRemoteBatteryLevel = value; }
        }

        public GameTime GameClock
        {
            get { return m_gameClock; }
            set { m_gameClock = value; }
        }
    }
}
