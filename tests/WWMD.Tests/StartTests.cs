using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Game.Menu;
using Xunit;

namespace WWMD.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture m_fixture;

        public StartTests(GameFixture i_fixture)
        {
            m_fixture = i_fixture;
        }

        [Fact]
        public void StartShowsLogoThenLoadingThenTitle()
        {
            Assert.Equal(new[] { typeof(LogoScreen), typeof(LoadingScreen), typeof(TitleScreen) }, m_fixture.StartSequence);
        }

        [Fact]
        public void EnterOnTheTitleMovesOnToTheStory()
        {
            m_fixture.SwitchTo<TitleScreen>();
            m_fixture.Wait(3);  // the title animation plays before PRESS START
            m_fixture.Press(Keys.Enter);
            m_fixture.StepUntil(() => GameFixture.CurrentContext is StoryScreen);
        }

        [Fact]
        public void PakServesTheBuiltAssets()
        {
            var pak = Assert.Single(ContextManager.Singleton().PakManager);
            Assert.True(pak.Contains("Global\\pixel"));
            Assert.False(pak.Contains("Global\\nothing"));
            Assert.Equal(1, pak.Load<Texture2D>("Global\\pixel").Width);
        }

        [Fact]
        public void GameFontMeasuresGlyphsSpacingAndSpaces()
        {
            var font = ((Paris.Engine.Graphics.Font.GameFontInfo)Renderer.Singleton.Fontmanager.GetFontInfo(1)).Font;
            float a = font.Characters['A' - 32].Width, b = font.Characters['B' - 32].Width;
            Assert.Equal(a + font.CharacterSpacing + b, Renderer.Singleton.MeasureString(1, "AB").X);
            Assert.Equal(a + font.SpaceSize, Renderer.Singleton.MeasureString(1, "A ").X);
        }
    }
}
