/*
 * Checks that a save followed by a load restores the options the game persists: music and sound
 * volume, rumble, leaderboard name, language and difficulty. One set of values is saved, a second
 * set is written over it, and the load must bring the first set back.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Save;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.System.Localisation;
using Paris.Game;
using Paris.System.Input;
using Xunit;

namespace WWMD.Tests
{
    [Collection("Game")]
    public class SaveTests
    {
        private readonly GameFixture m_fixture;

        public SaveTests(GameFixture i_fixture)
        {
            m_fixture = i_fixture;
        }

        /// <summary>
        /// Writes each option straight into the singleton that holds it, so a later load is the
        /// only way the earlier values can return.
        /// </summary>
        private static void SetOptions(float i_fMusic, float i_fSound, bool i_bRumble, string i_sName, int i_iLanguage, int i_iDifficulty)
        {
            AudioManager.Singleton.MusicVolume = i_fMusic;
            AudioManager.Singleton.SoundVolume = i_fSound;
            InputManager.Singleton.AllowRumble = i_bRumble;
            LeaderboardManagerBase.Singleton.Username = i_sName;
            LocManager.Singleton.CurrentLanguage = i_iLanguage;
            GameInfo.Singleton.Save.m_difficulty = i_iDifficulty;
        }

        [Fact]
        public void SavedOptionsComeBackWhenLoaded()
        {
            SaveSystemBase saves = SaveSystemBase.Singleton;
            SetOptions(0.25f, 0.5f, false, "Zoe", 1, 2);
            saves.RequestSave(GameInfo.Singleton.Save, PlayerIndex.One);
            // Ready signals that the requested save has finished, before the values are
            // overwritten.
            m_fixture.StepUntil(() => saves.Ready);

            SetOptions(0.9f, 0.1f, true, "Other", 0, 0);
            saves.RequestLoad(GameInfo.Singleton.Save, PlayerIndex.One);
            m_fixture.StepUntil(() => saves.LoadedSave(PlayerIndex.One));

            Assert.Equal(0.25f, AudioManager.Singleton.MusicVolume);
            Assert.Equal(0.5f, AudioManager.Singleton.SoundVolume);
            Assert.False(InputManager.Singleton.AllowRumble);
            Assert.Equal("Zoe", LeaderboardManagerBase.Singleton.Username);
            Assert.Equal(1, LocManager.Singleton.CurrentLanguage);
            Assert.Equal(2, GameInfo.Singleton.Save.m_difficulty);
            // Restores the defaults the other tests start from: volumes 0.8, rumble on, name
            // "Player", language 0, difficulty 1.
            SetOptions(0.8f, 0.8f, true, "Player", 0, 1);
        }
    }
}
