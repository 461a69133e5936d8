/*
 * Queues save and load requests and carries them out later in Tick, one per call, with a save
 * going before a load. Ready reports that nothing is pending or that the player opted out of
 * saving. Init must be given a non-empty filename before Tick runs. The base Save and Load only
 * copy the request's data into the loaded-game slot; subclasses replace them and can hold work
 * back through CanSave and CanLoad.
 */
using Microsoft.Xna.Framework;
using Paris.System.Utilities;

namespace Paris.Engine.Save
{
    public class SaveSystemBase
    {
        #region Private Fields
        const string SAVESYSTEM_FILENAME="gamesave.sav";
        /// <summary>
        /// The constructor overwrites this field, so the most recently constructed instance is the
        /// one Singleton returns.
        /// </summary>
        static SaveSystemBase ms_singleton; //this system can only have one instance

        bool m_bPlayerWontSave;
        SaveBase m_savedGame;

        bool m_bRequestedSave;
        bool m_bRequestedLoad;
        
        string m_sFilename = "";
        string m_sGameName = "";
        string m_sCompanyName = "";

        protected SaveBase m_saveData;
        protected PlayerIndex m_playerIndex;

        #endregion
        #region Public Properties
        public SaveSystemBase()
        {
            ms_singleton = this;
        }


        public static SaveSystemBase Singleton
        {
            get
            {
                if (ms_singleton == null)
                {
                    // Creates a SaveSystem the first time Singleton is read when no instance has
                    // been constructed yet.
                    ms_singleton = new SaveSystem();
                }
                return ms_singleton;
            }
        }

        #endregion

        public virtual bool Ready
        {
            get
            {
                // Opting out always counts as ready; otherwise a pending save or load makes this
                // false.
                return PlayerWontSave || (!m_bRequestedSave && !m_bRequestedLoad);
            }

        }

        public bool PlayerWontSave
        {
            get { return m_bPlayerWontSave; }
            set
            {
                m_bPlayerWontSave = value;

                // Opting out cancels pending requests and drops the loaded game; opting back in
                // restores neither.
                if (m_bPlayerWontSave)
                {
                    m_bRequestedLoad = false;
                    m_bRequestedSave = false;
                    m_savedGame = null;
                }
            }
        }

        protected virtual bool CanSave
        {
            get { return true; }
        }

        protected virtual bool CanLoad
        {
            get { return true; }
        }

        protected string Filename
        {
            get { return m_sFilename; }
        }

        protected string GameName
        {
            get { return m_sGameName; }
        }

        protected string CompanyName
        {
            get { return m_sCompanyName; }
        }

        public virtual bool HasStorage(PlayerIndex i_playerIndex)
        {
            // Only the player index given in the last request has storage; until a request is
            // made, the field holds PlayerIndex.One, the enum's default.
            return (m_playerIndex==i_playerIndex); 
        }

        public bool LoadedSave(PlayerIndex i_playerIndex)
        {
            return (m_savedGame!=null && m_playerIndex==i_playerIndex );
        }
        #region Public Fuctions
        public void Init(string i_sCompanyName, string i_sGameName, string i_sFilename)
        {
            m_sFilename = i_sFilename;
            m_sGameName = i_sGameName;
            m_sCompanyName = i_sCompanyName;
        }

        public virtual void Tick()
        {
            // An empty filename means Init was never called with a name.
            Assert.Throw(Filename != "", "SaveSystem not properly initialized.");

            // When both are pending, the save runs now and the load waits for the next Tick.
            if (CanSave && m_bRequestedSave)
            {
                m_bRequestedSave = false;
                Save();
                return;
            }

            if (CanLoad && m_bRequestedLoad)
            {
                m_bRequestedLoad = false;
                // Cleared first, so LoadedSave is false unless Load sets the slot again.
                m_savedGame = null;
                Load();
                return;
            }

        }


        public virtual void RequestSave(SaveBase i_saveData,PlayerIndex i_index)
        {

            // Ignored while opted out; a newer request replaces the data and player index of a
            // pending one.
            if (!PlayerWontSave)
            {
                m_bRequestedSave = true;
                m_playerIndex = i_index;
                m_saveData = i_saveData;
            
            }
        }

        public virtual void RequestLoad(SaveBase i_saveData, PlayerIndex i_index)
        {

            // The loaded game is cleared even while opted out.
            m_savedGame = null;
            if (!PlayerWontSave)
            {
                m_bRequestedLoad = true;
                m_playerIndex = i_index;
                m_saveData = i_saveData;
              
            }
        }

        protected virtual void Save()
        {

            m_savedGame = m_saveData;

        }

        protected virtual void Load()
        {
            m_savedGame = m_saveData;

        }
        #endregion
    }
}
