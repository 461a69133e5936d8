using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Paris.Engine;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Helper;
using Paris.Game;
using Paris.Game.Actor;
using Paris.System.Input;
using Xunit;

namespace WWMD.Tests
{
    /// <summary>
    /// Levels are engine scenes that are not shipped, so each test builds one in code the way
    /// SceneReader does: the scene, its playfield, then its objects created from their type names.
    /// </summary>
    [Collection("Game")]
    public class GameplayTests : IDisposable
    {
        private const string SIX_ANIMATIONS = "2d\\Animations\\Menus\\Options\\Credits\\Credits";
        private const int GROUND_ROW = 6;  // tiles of 32: the ground's top is at y 192

        private readonly GameFixture m_fixture;
        private Scene2d m_scene;
        private TimeSpan m_total = TimeSpan.Zero;

        public GameplayTests(GameFixture i_fixture)
        {
            m_fixture = i_fixture;
            GameInfo.Singleton.Players[0] = new GameInfo.PlayerInfo(InputManager.InputType.IT_Keyboard);
            GameInfo.Singleton.RemoteBatteryLevel = GameInfo.Singleton.ChoppyBatteryLevel = 100;
            m_scene = new Scene2d { PlayfieldPath = "" };
            TileLayer collision = m_scene.Playfield.CollisionLayer;
            collision.Size = new Vector2(40, 8);
            for (int x = 0; x < 40; x++)
                collision.TileMap[x][GROUND_ROW] = new Tile(1);
            Add<GameCamera2d>(Vector2.Zero);
        }

        public void Dispose()
        {
            m_scene.Uninit();
            SetKeys();
        }

        private T Add<T>(Vector2 i_vPos, params (string, object)[] i_properties) where T : GameObject2d
        {
            Type type = Helpers.GetType(typeof(T).FullName);  // as the level's object list names it
            GameObjectLayer.GameObjectData data = new GameObjectLayer.GameObjectData(type);
            data.m_gameObject.InitProperties(i_properties.Select(p => new PropertyData(p.Item1, p.Item2)).ToList());
            data.m_gameObject.Position2D = i_vPos;
            m_scene.GameObject2dList.Add(data);
            return (T)data.m_gameObject;
        }

        private T AddActor<T>(Vector2 i_vPos, params (string, object)[] i_properties) where T : GameObject2d
        {
            return Add<T>(i_vPos, i_properties.Concat(new (string, object)[] { ("AnimationSet", SIX_ANIMATIONS), ("CollisionBox", new Rectangle(-8, -16, 16, 16)) }).ToArray());
        }

        private void Start()
        {
            m_scene.Init();
            m_scene.Load();
        }

        private static void SetKeys(params Keys[] i_keys)
        {
            typeof(Keyboard).GetMethod("SetKeys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(i_keys) });
        }

        private void Tick(double i_fSeconds, params Keys[] i_held)
        {
            SetKeys(i_held);
            for (double t = 0; t < i_fSeconds; t += 1.0 / 60.0)
            {
                TimeSpan elapsed = TimeSpan.FromSeconds(1.0 / 60.0);
                m_total += elapsed;
                GameTime time = new GameTime(m_total, elapsed);
                InputManager.Singleton.Tick(time);
                m_scene.Tick(time);
            }
            SetKeys();
        }

        [Fact]
        public void KidWalksAndJumpsWithTheJumpSound()
        {
            Kid kid = AddActor<Kid>(new Vector2(100, 150));
            Start();
            Tick(2);
            float groundY = kid.Position.Y;
            Assert.InRange(groundY, 180, 192);  // fell onto the ground

            Tick(1, Keys.Right);
            Assert.True(kid.Position.X > 105);

            Tick(2.0 / 60, Keys.J);  // the state changes on the next frame
            Assert.True(kid.BodyComponent.Displacement.Speed.Y < 0);
            Assert.True(Paris.Engine.Audio.AudioManager.Singleton.IsSoundPlaying((int)Paris.Game.Data.SFXHeader.SoundType.Jump));
            Tick(0.3);
            Assert.True(kid.Position.Y < groundY - 5);
            Tick(3);
            Assert.Equal(groundY, kid.Position.Y, 1);
        }
    }
}
