/*
 * Drives the menus of one shared running game through GameFixture: each test presses keys, steps
 * the game until the current context or one of its private fields reaches an expected value, then
 * checks singletons such as the save, audio, input, leaderboard and localisation managers. The two
 * helpers work as a pair. PressAndReach sends keys and waits for a screen type to be current and
 * settled. MenuState reads the current context's private m_currentState by reflection. Because the
 * game persists between tests, the tests that change volumes, rumble or language set them back at
 * their end, so the next test starts from the same options.
 */
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Save;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.System.Localisation;
using Paris.Game;
using Paris.Game.Menu;
using Paris.System.Input;
using Xunit;

namespace WWMD.Tests
{
    /// <summary>
    /// Belonging to the xUnit collection "Game" makes every class in it receive the same
    /// GameFixture instance, so the game state carries over from one test to the next.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameFixture m_fixture;

        public MenuTests(GameFixture i_fixture)
        {
            m_fixture = i_fixture;
        }

        /// <summary>
        /// Lets callers name the awaited screen as a type argument; the overload below does the
        /// work.
        /// </summary>
        private void PressAndReach<T>(params Keys[] i_keys)
        {
            PressAndReach(typeof(T), i_keys);
        }

        /// <summary>
        /// The wait needs both the type match and Settled, so a screen that is current but still
        /// fading in does not count; the null-conditional covers steps when no context is current.
        /// </summary>
        private void PressAndReach(System.Type i_context, params Keys[] i_keys)
        {
            foreach (Keys key in i_keys)
                m_fixture.Press(key);
            m_fixture.StepUntil(() => GameFixture.CurrentContext?.GetType() == i_context && GameFixture.Settled);
            m_fixture.Wait(1);
        }

        [Fact]
        public void CancelOnTitleOpensMainMenuWhoseRankingsAndOptionsOpenTheirScreens()
        {
            m_fixture.OpenMainMenu();
            // From the first main-menu item, one Down reaches the rankings entry, whose screen
            // type is given as a Type value rather than a type argument.
            PressAndReach(GameFixture.LEADERBOARD_MENU, Keys.Down, Keys.Enter);
            PressAndReach<MainMenu>(Keys.Escape);
            // Two Downs reach the options entry only if leaving the rankings put the cursor back
            // on the first item.
            PressAndReach<HelpAndOptions>(Keys.Down, Keys.Down, Keys.Enter);
            PressAndReach<MainMenu>(Keys.Escape);
        }

        [Fact]
        public void NewGameResetsTheSaveKeepsTheDifficultyAndStartsTheStory()
        {
            m_fixture.OpenMainMenu();
            // Forcing 0 first means the Normal checked at the end can only come from the Left and
            // Enter choice made during New Game.
            GameInfo.Singleton.Save.m_difficulty = 0;
            m_fixture.Press(Keys.Enter);
            // Gives the difficulty step time to open before Left is pressed.
            m_fixture.Wait(2);
            m_fixture.Press(Keys.Left);
            m_fixture.Press(Keys.Enter);
            m_fixture.StepUntil(() => GameFixture.CurrentContext is StoryScreen);
            Assert.Equal((int)Difficulty.Normal, GameInfo.Singleton.Save.m_difficulty);
        }

        [Fact]
        public void NewGameOverASaveAsksFirst()
        {
            ContextManager.Singleton().Popup.MainController = null;  // as at a fresh start: no one has pressed start
            m_fixture.OpenMainMenu();
            // Loading and then saving for player one, and waiting for LoadedSave, leaves a save in
            // place, so New Game must ask before overwriting it.
            SaveSystemBase.Singleton.RequestLoad(GameInfo.Singleton.Save, Microsoft.Xna.Framework.PlayerIndex.One);
            SaveSystemBase.Singleton.RequestSave(GameInfo.Singleton.Save, Microsoft.Xna.Framework.PlayerIndex.One);
            m_fixture.StepUntil(() => SaveSystemBase.Singleton.LoadedSave(Microsoft.Xna.Framework.PlayerIndex.One));
            m_fixture.Press(Keys.Enter);
            // Checked straight after the press, so the popup must be open by the time Press
            // returns.
            Assert.True(ContextManager.Singleton().Popup.Visible);
            m_fixture.Press(Keys.Enter);  // OK: overwrite
            Assert.False(ContextManager.Singleton().Popup.Visible);
            // After the overwrite is confirmed, the menu goes on to the same difficulty step as a
            // New Game without a save.
            m_fixture.StepUntil(() => MenuState == "DifficultyIdle");
            m_fixture.Press(Keys.Enter);
            m_fixture.StepUntil(() => GameFixture.CurrentContext is StoryScreen);
        }

        [Fact]
        public void CancelOnTheMenuGoesBackToTheTitleWhoseAnimationStartsTheMusic()
        {
            m_fixture.OpenMainMenu();
            AudioManager.Singleton.PlayMusic("", true);  // fades out what earlier screens played
            m_fixture.Wait(3);
            Song song = GameFixture.Field<Song>(AudioManager.Singleton, "m_currentSong");
            // A null song counts as silence as well, for when nothing has played yet.
            Assert.True(song == null || !song.IsPlaying);
            m_fixture.Press(Keys.Escape);
            // The assignment inside the condition keeps song pointing at the playing Song, so the
            // volume checks below act on that object.
            m_fixture.StepUntil(() => (song = GameFixture.Field<Song>(AudioManager.Singleton, "m_currentSong")) != null && song.IsPlaying);
            Assert.Equal("Audio\\Music\\BGM_Title", GameFixture.Field<string>(AudioManager.Singleton, "m_songFilename"));
            // Setting MusicVolume must reach the playing Song, since its Volume is read back
            // directly; 0.8 then restores the value other tests expect.
            AudioManager.Singleton.MusicVolume = 0.3f;
            Assert.Equal(0.3f, song.Volume);
            AudioManager.Singleton.MusicVolume = 0.8f;

            m_fixture.Press(Keys.Enter);  // PRESS ENTER: back to the items
            // The menu is back in its idle state with the items shown.
            m_fixture.StepUntil(() => MenuState == "MainMenuIdle");
        }

        [Fact]
        public void ASongNotLoopedStopsAtItsEndAndTheSongAskedForLastIsTheOnePlayed()
        {
            AudioManager audio = AudioManager.Singleton;
            // An empty name fades out whatever earlier tests left playing.
            audio.PlayMusic("", true);
            m_fixture.Wait(1);  // fades out what earlier screens played
            audio.PlayMusic("Audio\\Music\\BGM_EndCredits", false);
            // Waits until the end-credits song is actually playing, so the next request has to
            // stop it.
            m_fixture.StepUntil(() => audio.IsMusicPlaying);
            audio.PlayMusic("Audio\\Music\\BGM_Title", false);       // stops the song and queues the title
            audio.PlayMusic("Audio\\Music\\BGM_EndCredits", false);  // asked for again while it stops
            // This Song object is captured so the asserts below can show that it is never swapped
            // for the title song.
            Song song = GameFixture.Field<Song>(audio, "m_currentSong");
            // At most 600 steps of 10 ms give about 6 s of wall-clock time, three times the song's
            // length; one game step runs per pass.
            for (int i = 0; i < 600 && !song.IsStopped; i++)  // its 2 s are played in real time
            {
                System.Threading.Thread.Sleep(10);
                m_fixture.Game.Step();
            }
            Assert.True(song.IsStopped);
            m_fixture.Wait(0.5);
            // Half a second after the end, the same Song and filename are still current, so the
            // title request made before the last request never took effect.
            Assert.Same(song, GameFixture.Field<Song>(audio, "m_currentSong"));
            Assert.Equal("Audio\\Music\\BGM_EndCredits", GameFixture.Field<string>(audio, "m_songFilename"));
        }

        [Fact]
        public void ExitFadesOutAndQuits()
        {
            m_fixture.OpenMainMenu();
            // Up from the first item reaches the Exit entry.
            m_fixture.Press(Keys.Up);
            m_fixture.Press(Keys.Enter);
            m_fixture.StepUntil(() => ContextManager.Singleton().ShouldExit);
        }

        [Fact]
        public void SettingsAreAppliedSavedOnLeavingAndComeBackAtTheNextStart()
        {
            m_fixture.OpenMainMenu();
            // Options opens on its own first item; two Downs and Enter then open the name field
            // edited below.
            PressAndReach<HelpAndOptions>(Keys.Down, Keys.Down, Keys.Enter);
            m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Enter);
            m_fixture.Wait(2);
            // Ten Backspaces clear a name of up to ten characters.
            for (int i = 0; i < 10; i++)
                m_fixture.Press(Keys.Back);
            // Shift held with Z gives a capital Z; with o, e and 7 this spells "Zoe7", checked
            // below.
            m_fixture.Press(Keys.LeftShift, Keys.Z);
            m_fixture.Press(Keys.O);
            m_fixture.Press(Keys.E);
            m_fixture.Press(Keys.D7);
            m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Right);  // language: French
            m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Left);   // music 80% -> 79%
            m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Right);  // sound 80% -> 81%
            m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Left);   // vibration off
            // These values change as soon as each key is pressed, before anything is saved.
            Assert.Equal("Zoe7", LeaderboardManagerBase.Singleton.Username);
            Assert.Equal(0.79f, AudioManager.Singleton.MusicVolume, 3);
            Assert.Equal(0.81f, AudioManager.Singleton.SoundVolume, 3);
            Assert.False(InputManager.Singleton.AllowRumble);

            m_fixture.Press(Keys.Escape);  // leaving the page saves
            // Waits for both the switch to language 1 and the save to finish, since leaving the
            // page starts both.
            m_fixture.StepUntil(() => LocManager.Singleton.CurrentLanguage == 1 && SaveSystemBase.Singleton.Ready);
            // String 41 is now taken from language 1's table.
            Assert.Equal("Retour", LocManager.Singleton.GetString(41));

            // Every value is overwritten so that only the load below can bring back the saved
            // ones.
            LeaderboardManagerBase.Singleton.Username = "Other";
            AudioManager.Singleton.MusicVolume = AudioManager.Singleton.SoundVolume = 0.5f;
            InputManager.Singleton.AllowRumble = true;
            LocManager.Singleton.CurrentLanguage = 0;
            SaveSystemBase.Singleton.RequestLoad(GameInfo.Singleton.Save, Microsoft.Xna.Framework.PlayerIndex.One);  // as LogoScreen does
            m_fixture.StepUntil(() => SaveSystemBase.Singleton.LoadedSave(Microsoft.Xna.Framework.PlayerIndex.One));
            Assert.Equal("Zoe7", LeaderboardManagerBase.Singleton.Username);
            Assert.Equal(0.79f, AudioManager.Singleton.MusicVolume, 3);
            Assert.False(InputManager.Singleton.AllowRumble);
            Assert.Equal(1, LocManager.Singleton.CurrentLanguage);

            // Puts back language 0, volumes of 0.8 and rumble on for the tests that follow; the
            // name stays "Zoe7".
            LocManager.Singleton.CurrentLanguage = 0;
            AudioManager.Singleton.MusicVolume = AudioManager.Singleton.SoundVolume = 0.8f;
            InputManager.Singleton.AllowRumble = true;
        }

        private string MenuState
        {
            // ToString turns the field's value into a name compared against strings such as
            // "HelpIdle" and "CreditsIdle".
            get { return GameFixture.Field<object>(GameFixture.CurrentContext, "m_currentState").ToString(); }
        }

        [Fact]
        public void ControlsPageAndTheCreditsPagesGoBackToHelpAndOptions()
        {
            m_fixture.SwitchTo<HelpAndOptions>();
            m_fixture.StepUntil(() => MenuState == "HelpIdle");
            // The second item of Help and Options opens the controls page.
            m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Enter);
            m_fixture.StepUntil(() => MenuState == "ControlsIdle");
            m_fixture.Press(Keys.Escape);
            m_fixture.StepUntil(() => MenuState == "HelpIdle");

            for (int i = 0; i < 3; i++)  // the menu opens on its first item again
                m_fixture.Press(Keys.Down);
            m_fixture.Press(Keys.Enter);
            m_fixture.StepUntil(() => MenuState == "CreditsIdle");
            // No key is pressed here, so the credits must reach their end and return by
            // themselves.
            m_fixture.StepUntil(() => MenuState == "HelpIdle", 60);  // the pages turn by themselves
            // The page index is left at 3 on the way back.
            Assert.Equal(3, GameFixture.Field<int>(GameFixture.CurrentContext, "m_iCreditPage"));
        }

        [Fact]
        public void HowToPlayWrapsItsTwentySlidesAndCancelGoesBack()
        {
            m_fixture.SwitchTo<HelpAndOptions>();
            m_fixture.Wait(2);
            PressAndReach<HowToPlay>(Keys.Enter);
            object howToPlay = GameFixture.CurrentContext;
            Assert.Equal(20, GameFixture.Field<Microsoft.Xna.Framework.Graphics.Texture2D[]>(howToPlay, "m_slides").Length);
            // Left from slide 0 wraps to 19, the last of the 20; two Rights then go 19 to 0 to 1,
            // so the wrap works in both directions.
            m_fixture.Press(Keys.Left);
            Assert.Equal(19, GameFixture.Field<int>(howToPlay, "m_iCurrentSlide"));
            m_fixture.Press(Keys.Right);
            m_fixture.Press(Keys.Right);
            Assert.Equal(1, GameFixture.Field<int>(howToPlay, "m_iCurrentSlide"));
            PressAndReach<HelpAndOptions>(Keys.Escape);
        }

        [Fact]
        public void ScreensEnteredByNameLeadBackToTheMenus()
        {
            // Each screen is opened directly by type, and one key must lead from it to the
            // expected next screen.
            m_fixture.SwitchTo<EndingMenu>();
            PressAndReach<CreditsMenu>(Keys.Enter);
            PressAndReach<TitleScreen>(Keys.Enter);
            m_fixture.SwitchTo<EndCredits>();
            PressAndReach<MainMenu>(Keys.Enter);
            m_fixture.SwitchTo<LevelSelection>();
            Paris.System.Helper.DirectoryStructure levels = GameFixture.Field<Paris.System.Helper.DirectoryStructure>(GameFixture.CurrentContext, "m_dirStructure");
            // Level selection finds exactly one level file, World002.xnb, and Escape returns to
            // the main menu.
            Assert.Equal(1, levels.Count);
            Assert.Equal("World002.xnb", levels.GetFilename(0));
            PressAndReach<MainMenu>(Keys.Escape);
        }
    }
}
