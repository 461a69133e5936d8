/*
 * Checks the start of the game in the shared game instance: the screen order at launch, leaving
 * the title, loading the story's level with its actors and letting Kid fall and walk, reading
 * assets from the single pak, and measuring text with a game font.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Game.Actor;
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
            // The fixture records the contexts seen during launch, and they must come in exactly
            // this order.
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
        public void TheStorysLevelLoadsWithKidAndChoppieAndKidLandsAndWalks()
        {
            m_fixture.StepUntil(() => !GameFixture.Loading);  // a load still running would race this one, as in SwitchTo
            ContextManager.Singleton().SwitchToContext("2d\\Level\\Scene2d\\World002", 1.0, Color.Black);  // as StoryScreen does
            // Settled is awaited as well, so the level has finished its switch before its objects
            // are read.
            m_fixture.StepUntil(() => GameFixture.CurrentContext is Scene2d && GameFixture.Settled);
            Scene2d scene = (Scene2d)GameFixture.CurrentContext;
            Assert.Same(scene, Scene2d.Active);
            // The scene must contain exactly one Kid and one Choppie.
            GameObject2d[] objects = scene.GameObject2dList.Select(d => d.m_gameObject).ToArray();
            Kid kid = Assert.Single(objects.OfType<Kid>());
            Assert.Single(objects.OfType<Choppie>());

            Assert.True(kid.Position.Y < 170);  // placed above the ground
            m_fixture.Wait(2);
            // Precision 0 compares the Y values rounded to whole pixels, so Kid has fallen from
            // above 170 to 192.
            Assert.Equal(192, kid.Position.Y, 0);  // on the ground's top

            float startX = kid.Position.X;
            // SetKeys keeps Right down through the one-second wait, and the call with no keys
            // releases it; Kid must move more than 5 units.
            GameFixture.SetKeys(Keys.Right);
            m_fixture.Wait(1);
            GameFixture.SetKeys();
            Assert.True(kid.Position.X > startX + 5);
        }

        [Fact]
        public void PakServesTheBuiltAssets()
        {
            // Exactly one pak is loaded; a name is found only if the pak holds it, and the pixel
            // texture loads 1 wide.
            var pak = Assert.Single(ContextManager.Singleton().PakManager);
            Assert.True(pak.Contains("Global\\pixel"));
            Assert.False(pak.Contains("Global\\nothing"));
            Assert.Equal(1, pak.Load<Texture2D>("Global\\pixel").Width);
        }

        [Fact]
        public void GameFontMeasuresGlyphsSpacingAndSpaces()
        {
            var font = ((Paris.Engine.Graphics.Font.GameFontInfo)Renderer.Singleton.Fontmanager.GetFontInfo(1)).Font;
            // The glyph table starts at the space character, so 'A' - 32 gives index 33.
            float a = font.Characters['A' - 32].Width, b = font.Characters['B' - 32].Width;
            // "AB" is A's width plus one CharacterSpacing plus B's width, so the spacing goes
            // between glyphs only; "A " adds SpaceSize with no spacing before it.
            Assert.Equal(a + font.CharacterSpacing + b, Renderer.Singleton.MeasureString(1, "AB").X);
            Assert.Equal(a + font.SpaceSize, Renderer.Singleton.MeasureString(1, "A ").X);
        }
    }
}
