/*
 * Represents one achievement: its localised name and description, its icon texture, and a lock
 * state. Tick moves the state from Locked to JustUnlocked when the test callback given through
 * Test returns true. Init must run before Icon is read, because it loads the texture from the base
 * folder path joined with the texture name. JustUnlocked is a hand-off to AchievementManager,
 * which shows a notification and then sets the state to Unlocked.
 */
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Paris.Engine.System.Localisation;
using Paris.Engine.Context;

namespace Paris.Engine.System.Achievements
{
    public class Achievement
    {
        /// <summary>
        /// JustUnlocked marks an unlock that has not been shown yet; the manager sets Unlocked once
        /// the notification has been displayed.
        /// </summary>
        public enum LockState
        {
            Locked,
            Unlocked,
            JustUnlocked
        };

        /// <summary>
        /// Polled by Tick only while the achievement is Locked; returning true unlocks it.
        /// </summary>
        public delegate bool TestAchivementCallback();


        public static readonly string ACHIEVEMENT_BASE_PATH               = @"2d\Achievements\";
        
        public LockState State
        {
            get
            {
                return m_state;
            }

            set
            {
                m_state = value;
            }
        }

        public TestAchivementCallback Test
        {
            set
            {
                m_testAchivementCallback = value;
            }
        }

        public string Name
        {
            get
            {
                // m_iName is a localisation string ID, so the text is looked up on every read
                // rather than stored.
                return LocManager.Singleton.GetString(m_iName);
            }
        }

        public string Description
        {
            get
            {
                return LocManager.Singleton.GetString(m_iDescription);
            }
        }

        public string ID
        {
            get
            {
                return m_sID;
            }
        }

        public Texture2D Icon
        {
            get
            {
                return m_icon;
            }
        }

        public Achievement(int i_achivementName, int i_achivementDescription,
                    int i_points, string i_achivementTexture)
        {
            m_iName = i_achivementName;
            m_iDescription = i_achivementDescription;
            m_iPoints = i_points;
            m_sTexture = i_achivementTexture;
        }

        public void Init()
        {
            // Icon stays null until this runs, and the manager's idle state never shows an
            // achievement whose Icon is null.
            m_icon = ContextManager.Singleton().LoadContent<Texture2D>(ACHIEVEMENT_BASE_PATH + m_sTexture, true);
        }

        public void Tick(GameTime i_gameTime)
        {
            // A JustUnlocked or Unlocked achievement is never tested again, and with a null
            // callback only an outside call such as UnlockAchievement can unlock it.
            if (State == LockState.Locked && m_testAchivementCallback != null && m_testAchivementCallback())
            {
                State = LockState.JustUnlocked;
            }
        }

        private LockState                   m_state;
        
        private int                         m_iName = -1;
        private int                         m_iDescription = -1;
        private string                      m_sTexture = "";
        private Texture2D                   m_icon;
        private int                         m_iPoints = 10;
        private string                      m_sID = "";

        private TestAchivementCallback      m_testAchivementCallback;
    }
}
