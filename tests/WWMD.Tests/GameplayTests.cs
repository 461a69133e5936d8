/*
 * Exercises the game's actors, triggers, messaging, physics and camera in scenes built in memory
 * and driven outside the game's own loop. A test adds its objects with Add or AddActor, calls
 * Start to init and load the scene, then advances it with Tick while holding keys, and checks
 * positions, battery levels, dialog lines or private flags. Tick steps only the input manager and
 * the scene, with its own clock in m_total, never the fixture's Game.Step. GameInfo, the dialog
 * box, the message system and the keyboard are singletons shared across the "Game" collection, so
 * the constructor and Dispose reset the parts these tests change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Paris.Engine;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Helper;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Actor.Objects;
using Paris.Game.Trigger;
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
        private const string SPRITE = "2d\\Animations\\Menus\\Cursor\\Cursor";  // 16x16 frames
        private const int GROUND_ROW = 6;  // tiles of 32: the ground's top is at y 192

        private readonly GameFixture m_fixture;
        private Scene2d m_scene;
        /// <summary>
        /// Simulated total time for this test's frames; it keeps growing across Tick calls so every
        /// GameTime carries a rising total.
        /// </summary>
        private TimeSpan m_total = TimeSpan.Zero;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every one: player 0 goes
        /// back to the keyboard and both batteries go back to 100, because earlier tests drain or
        /// change them on the shared GameInfo.
        /// </summary>
        public GameplayTests(GameFixture i_fixture)
        {
            m_fixture = i_fixture;
            GameInfo.Singleton.Players[0] = new GameInfo.PlayerInfo(InputManager.InputType.IT_Keyboard);
            GameInfo.Singleton.RemoteBatteryLevel = GameInfo.Singleton.ChoppyBatteryLevel = 100;
            m_scene = new Scene2d { PlayfieldPath = "" };
            TileLayer collision = m_scene.Playfield.CollisionLayer;
            // 40 by 8 tiles of 32 px make a level of 1280 by 256 px, the bounds the spawner test
            // checks against.
            collision.Size = new Vector2(40, 8);
            // Only row 6 is solid, with tile 1 in each of the 40 columns; everything above is
            // open, so a dropped actor falls until its box reaches y 192.
            for (int x = 0; x < 40; x++)
                collision.TileMap[x][GROUND_ROW] = new Tile(1);
            // Every scene gets a camera at the origin; the gull, meteor and camera tests depend on
            // what it sees.
            Add<GameCamera2d>(Vector2.Zero);
        }

        /// <summary>
        /// Uninits this test's scene and releases every key, so the next test in the collection
        /// starts with nothing held.
        /// </summary>
        public void Dispose()
        {
            m_scene.Uninit();
            GameFixture.SetKeys();
        }

        /// <summary>
        /// Follows how a level is read: the type is found by its full name, GameObjectData holds
        /// the object made for it, the name/value pairs become PropertyData given to
        /// InitProperties, and the object is placed and appended to the scene's list. Properties
        /// are applied here, before Start inits the scene; the returned object lets the test
        /// inspect it afterwards.
        /// </summary>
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
            // Caller properties come first, then the cursor sprite and a 16x16 box spanning x -8
            // to 8 and y -16 to 0, so an actor's position is the middle of its bottom edge: a Kid
            // at y 176 stands 16 px above the ground's top at 192.
            return Add<T>(i_vPos, i_properties.Concat(new (string, object)[] { ("AnimationSet", SPRITE), ("CollisionBox", new Rectangle(-8, -16, 16, 16)) }).ToArray());
        }

        /// <summary>
        /// Called once, after every object is added, since Add only appends to the list that Init
        /// and Load go through.
        /// </summary>
        private void Start()
        {
            m_scene.Init();
            m_scene.Load();
        }

        /// <summary>
        /// Holds the keys for the whole span and advances in fixed 1/60 s frames, about 60 per
        /// second given (float steps can add one). Input is ticked before the scene each frame so
        /// actors read that frame's keys; keys are released at the end.
        /// </summary>
        private void Tick(double i_fSeconds, params Keys[] i_held)
        {
            GameFixture.SetKeys(i_held);
            for (double t = 0; t < i_fSeconds; t += 1.0 / 60.0)
            {
                TimeSpan elapsed = TimeSpan.FromSeconds(1.0 / 60.0);
                m_total += elapsed;
                GameTime time = new GameTime(m_total, elapsed);
                InputManager.Singleton.Tick(time);
                m_scene.Tick(time);
            }
            GameFixture.SetKeys();
        }

        [Fact]
        public void KidWalksAndJumpsWithTheJumpSound()
        {
            // Dropped from y 150, 42 px above the ground, with two seconds to land.
            Kid kid = AddActor<Kid>(new Vector2(100, 150));
            Start();
            Tick(2);
            float groundY = kid.Position.Y;
            Assert.InRange(groundY, 180, 192);  // fell onto the ground

            // A second holding Right must carry Kid more than 5 px from x 100.
            Tick(1, Keys.Right);
            Assert.True(kid.Position.X > 105);

            Tick(2.0 / 60, Keys.J);  // the state changes on the next frame
            // Y grows downwards, so a negative vertical speed means Kid is rising.
            Assert.True(kid.BodyComponent.Displacement.Speed.Y < 0);
            Assert.True(Paris.Engine.Audio.AudioManager.Singleton.IsSoundPlaying((int)Paris.Game.Data.SFXHeader.SoundType.Jump));
            Tick(0.3);
            Assert.True(kid.Position.Y < groundY - 5);
            Tick(3);
            // Back on the ground after three seconds, at the same height to one decimal place.
            Assert.Equal(groundY, kid.Position.Y, 1);
        }

        /// <summary>
        /// Reads the dialog box's private line list: null when no line is shown, else its last
        /// line.
        /// </summary>
        private static string LastLine()
        {
            List<string> lines = GameFixture.Field<List<string>>(Scene2d.Active.DialogBox, "m_sDialog");
            return lines.Count > 0 ? lines[^1] : null;
        }

        [Fact]
        public void KidsRemoteDrainsAndAChoppieOutOfRangeGetsKidsLine()
        {
            // Kid stands on the ground; Choppie starts 3000 px up and far right, out of range for
            // the whole test.
            AddActor<Kid>(new Vector2(100, 176));
            Choppie choppie = AddActor<Choppie>(new Vector2(600, -3000));  // far up: falls for long
            Start();
            Tick(1);
            // One second from the constructor's 100 must leave the remote between 97 and 98.5.
            Assert.InRange(GameInfo.Singleton.RemoteBatteryLevel, 97, 98.5f);
            Assert.Null(LastLine());
            Tick(1.5);
            // After about 2.5 s with Choppie out of range, Kid says his line, and Choppie stays
            // active.
            Assert.Equal("Choppy you piece of shit!", LastLine());
            Assert.True(choppie.Active);
        }

        [Fact]
        public void ChoppieFliesByTheRightDirectionAndDrainsItsBattery()
        {
            AddActor<Kid>(new Vector2(100, 176));
            Choppie choppie = AddActor<Choppie>(new Vector2(120, 100));
            Start();
            Tick(0.5);
            // Choppie starts 20 px right of Kid and keeps its x while no key is held.
            Assert.Equal(120, choppie.Position.X, 1);  // hovers while in range
            Tick(1, Keys.H);
            Assert.True(choppie.Position.X > 150);
            Tick(0.5, Keys.T);
            Assert.True(choppie.Position.Y < 90);
            // Two seconds from 100, flying for the last 1.5 of them, leave between 95 and 96.
            Assert.InRange(GameInfo.Singleton.ChoppyBatteryLevel, 95, 96);
        }

        [Fact]
        public void ChoppieDiesOnABlockingTileAndSendsGameOver()
        {
            Kid kid = AddActor<Kid>(new Vector2(100, 176));
            Choppie choppie = AddActor<Choppie>(new Vector2(120, 150));
            Start();
            // G is held for two seconds; Choppie, 42 px above the ground, must meet it and go
            // inactive, and Kid's m_bDontLookForRange is checked as the sign that game over
            // reached it.
            Tick(2, Keys.G);
            Assert.False(choppie.Active);
            Assert.True(GameFixture.Field<bool>(kid, "m_bDontLookForRange"));
        }

        [Fact]
        public void ChoppieDiesOnAHole()
        {
            AddActor<Kid>(new Vector2(100, 176));
            Choppie choppie = AddActor<Choppie>(new Vector2(120, 100));
            GameObject2d hole = Add<GameObject2d>(new Vector2(160, 100));
            Start();
            // The hole is a bare object given a body with the HOLE mask after Start, at x 160: 40
            // px right of Choppie, on the path H flies it along.
            RigidBody holeBody = new RigidBody(hole, new Rectangle(-8, -16, 16, 16)) { CollisionType = CollisionMask.HOLE, Position = hole.Position };
            Tick(0.5);
            Assert.True(choppie.Active);
            Tick(1, Keys.H);
            Assert.False(choppie.Active);
        }

        [Fact]
        public void TriggerSendsWinToTheActorsInItsZoneAndChoppieLands()
        {
            AddActor<Kid>(new Vector2(100, 176));
            Choppie choppie = AddActor<Choppie>(new Vector2(120, 100));
            // The zone spans x 180 to 220 and y 60 to 140, so Choppie flying right at y 100 enters
            // it.
            Add<Trigger>(new Vector2(200, 100), ("Zone", new Rectangle(-20, -40, 40, 80)));
            Start();
            // Set after Start so the refill to 100 on winning is visible.
            GameInfo.Singleton.ChoppyBatteryLevel = 10;
            Tick(0.5);
            Assert.True(choppie.BodyComponent.Enabled);
            Tick(1.5, Keys.H);
            // Choppie has landed: its body is off.
            Assert.False(choppie.BodyComponent.Enabled);
            Assert.Equal(100, GameInfo.Singleton.ChoppyBatteryLevel);
        }

        [Fact]
        public void TriggerDialogPlaysItsTextOnceForTheActorItNames()
        {
            Kid kid = AddActor<Kid>(new Vector2(100, 176));
            AddActor<Choppie>(new Vector2(120, 100));
            // The zone spans x 70 to 130 and y 146 to 206 around Kid, but the line is set to play
            // only for Choppie.
            Add<TriggerDialog>(new Vector2(100, 176), ("Zone", new Rectangle(-30, -30, 60, 60)), ("DialogText", "Hello"), ("TriggerWith", (int)TriggerDialog.CollideWith.Choppy));
            Start();
            Tick(0.5);
            Assert.Null(LastLine());  // Kid is in the zone, but the line is Choppie's
            // Holding G brings Choppie down into the zone.
            Tick(1, Keys.G);
            Assert.Equal("Hello", LastLine());
            Scene2d.Active.DialogBox.Stop();
            // T flies Choppie back out, G brings it in again: the line has already played.
            Tick(1, Keys.T);
            Tick(1, Keys.G);
            Assert.Null(LastLine());  // once only

            Scene2d.Active.DialogBox.Play("Bye\n", 0.5f);  // a text that ends on a line break, shown to its end
            // Two seconds are enough for the half-second text to run out and the box to empty.
            Tick(2);
            Assert.Null(LastLine());
        }

        [Fact]
        public void PickupFallsIsCarriedByChoppieAndRefillsTheRemoteWhenKidTakesIt()
        {
            AddActor<Kid>(new Vector2(172, 176));
            AddActor<Choppie>(new Vector2(200, 100));
            // The battery starts 10 px above Choppie, which is 28 px right of Kid.
            Pickup battery = AddActor<Pickup>(new Vector2(200, 90));
            Start();
            // Half drained, so the refill to full is visible.
            GameInfo.Singleton.RemoteBatteryLevel = 50;
            Tick(0.5, Keys.F);  // Choppie heads left under the falling battery and pushes it along
            Assert.True(battery.Position.Y > 95);
            Assert.True(battery.Position.X < 199);
            Tick(2.5);          // it lands on Kid: full, then draining again
            Assert.InRange(GameInfo.Singleton.RemoteBatteryLevel, 95, 100);
            Assert.False(battery.Active);
            Assert.Equal("Thanks Choppy! You're the greatest!", LastLine());
        }

        [Fact]
        public void GullFliesOnceOnScreenAndFallsOnDie()
        {
            Gull away = AddActor<Gull>(new Vector2(2000, 50));
            // One gull sits 2000 px right, far off screen; the other is at x 300, on it.
            Gull gull = AddActor<Gull>(new Vector2(300, 50));
            Start();
            Tick(0.5);
            Assert.Equal(2000, away.Position.X, 1);
            // The one on screen has flown more than 40 px left in half a second, while the far one
            // has not moved.
            Assert.True(gull.Position.X < 260);
            // Die is given straight to the gull, with no sender and no extra info.
            gull.ProcessMessage(null, (int)MessageType.Die, null);
            Tick(0.5);
            // Half a second later the gull has dropped below its starting y of 50.
            Assert.True(gull.Position.Y > 55);
        }

        [Fact]
        public void MeteorLaunchesAsTheCameraNearsAndBounces()
        {
            Meteor far = AddActor<Meteor>(new Vector2(1000, 100));
            Meteor meteor = AddActor<Meteor>(new Vector2(390, 100));  // just past the screen's right edge
            Start();
            Tick(0.1);
            // 610 px further right, this meteor is not launched.
            Assert.Equal(1000, far.Position.X, 1);
            bool bounced = false;
            // Up to 180 frames, three seconds, watching for the upward speed of a bounce off the
            // ground.
            for (int i = 0; i < 180 && !bounced; i++)
            {
                Tick(1.0 / 60);
                bounced = meteor.BodyComponent.Displacement.Speed.Y < 0;
            }
            Assert.True(bounced);
            // A launched meteor travels left from where it was placed.
            Assert.True(meteor.Position.X < 390);
        }

        [Fact]
        public void ScientistChangesAnimationOnDie()
        {
            // No collision box is given: the scientist only needs an animator.
            Scientist scientist = Add<Scientist>(new Vector2(100, 100), ("AnimationSet", SPRITE));
            Start();
            Tick(0.1);
            Paris.Engine.Graphics.Animations.AnimatedObject2d animator = GameFixture.Property<Paris.Engine.Graphics.Animations.AnimatedObject2d>(scientist, "Animator");
            Assert.Equal(0, animator.CurrentAnimation);
            // Broadcast with no sender, and checked with no Tick between: the animation must
            // already have changed when SendMessage returns.
            MessageSystem.Singleton().SendMessage(null, (int)MessageType.Die, null);
            Assert.Equal(1, animator.CurrentAnimation);
        }

        /// <summary>
        /// Records who sent each Stop it receives and unlinks itself from Stop inside the handler,
        /// so a broadcast to two of them shows whether unlinking during delivery makes the next
        /// listener miss the message.
        /// </summary>
        private class Listener : ParisObject
        {
            public readonly List<ParisObject> Senders = new List<ParisObject>();

            public Listener()
            {
                LinkMessage((int)MessageType.Stop);
            }

            public override void ProcessMessage(ParisObject i_sender, int i_messageType, MessageExtraInfo i_param)
            {
                Senders.Add(i_sender);
                UnlinkMessage(i_messageType);  // as an object that goes away on the message
            }
        }

        [Fact]
        public void ABroadcastReachesEachListenerFromItsSenderThoughTheyUnlinkOnIt()
        {
            Listener first = new Listener(), second = new Listener();
            ParisObject sender = new ParisObject();
            MessageSystem.Singleton().SendMessage(sender, (int)MessageType.Stop, null);
            // Each listener gets exactly one call, and from the real sender.
            Assert.Same(sender, Assert.Single(first.Senders));
            Assert.Same(sender, Assert.Single(second.Senders));
        }

        [Fact]
        public void BodiesStopOnTheGroundAfterAShortStepAndAfterALongFrame()
        {
            GameObject2d box = Add<GameObject2d>(new Vector2(100, 100));
            Start();
            // The body is built by hand with its bottom edge at y 182, 10 px above the ground.
            RigidBody body = new RigidBody(box, new Rectangle(-8, -16, 16, 16)) { Position = new Vector3(100, 182, 0) };
            // At 480 px/s a 1/60 s frame moves 8 px: 182 + 8 = 190, not yet at the ground.
            body.Displacement.MaxSpeed = new Vector3(0, 480, 0);
            Tick(1.0 / 60);
            Assert.Equal(190, body.Position.Y, 1);  // 2 short of the ground: not held back
            // The next 8 px would reach 198; the body must stop at 192.
            Tick(1.0 / 60);
            Assert.Equal(192, body.Position.Y, 1);

            body.Position = new Vector3(100, 100, 0);
            // 560 px/s over 0.25 s is 140 px: 100 + 140 = 240, which must still end at 192.
            body.Displacement.MaxSpeed = new Vector3(0, 560, 0);
            m_scene.Tick(new GameTime(m_total, TimeSpan.FromSeconds(0.25)));  // a long frame: 140 px, past the ground's first row
            Assert.Equal(192, body.Position.Y, 1);
        }

        [Fact]
        public void ProjectileMovesOnceSpawned()
        {
            // 60 px/s to the left for 0.5 s is 30 px: 100 - 30 = 70, with a pixel either way for
            // frame rounding.
            Paris.Game.Actor.Projectiles.Projectile projectile = Add<Paris.Game.Actor.Projectiles.Projectile>(new Vector2(100, 100), ("AnimationSet", SPRITE), ("Speed", 60f));
            Start();
            projectile.Direction = new Vector2(-1, 0);
            Tick(0.5);
            Assert.InRange(projectile.Position.X, 69, 71);
        }

        [Fact]
        public void ConditionnalObjectShowsByInputTypeOrLanguage()
        {
            // Language 0, with the keyboard player from the constructor: the keyboard-only object
            // shows and the French-only one is hidden.
            Paris.Engine.System.Localisation.LocManager.Singleton.CurrentLanguage = 0;
            ConditionnalObject keyboardOnly = Add<ConditionnalObject>(Vector2.Zero, ("AnimationSet", SPRITE), ("VisibilityCondition", (int)ConditionnalObject.VisibleCondition.OnlyKeyboard));
            ConditionnalObject frenchOnly = Add<ConditionnalObject>(Vector2.Zero, ("AnimationSet", SPRITE), ("VisibilityCondition", (int)ConditionnalObject.VisibleCondition.OnlyFrench));
            Start();
            Assert.True(GameFixture.Property<Paris.Engine.Graphics.Animations.AnimatedObject2d>(keyboardOnly, "Animator").Visible);
            Assert.False(GameFixture.Property<Paris.Engine.Graphics.Animations.AnimatedObject2d>(frenchOnly, "Animator").Visible);
            // Player 0 switches to a controller and language 1, the one the French-only object
            // shows for, before each object resets.
            GameInfo.Singleton.Players[0] = new GameInfo.PlayerInfo(InputManager.InputType.IT_Controller2);
            Paris.Engine.System.Localisation.LocManager.Singleton.CurrentLanguage = 1;
            keyboardOnly.Reset();
            frenchOnly.Reset();
            // Language goes back to 0 before the checks, so they show visibility was decided at
            // Reset rather than read each time.
            Paris.Engine.System.Localisation.LocManager.Singleton.CurrentLanguage = 0;
            Assert.False(GameFixture.Property<Paris.Engine.Graphics.Animations.AnimatedObject2d>(keyboardOnly, "Animator").Visible);
            Assert.True(GameFixture.Property<Paris.Engine.Graphics.Animations.AnimatedObject2d>(frenchOnly, "Animator").Visible);
        }

        [Fact]
        public void NpcSpawnerPlacesItsNpcsInTheLevel()
        {
            Add<Paris.Game.Spawner.NPCSpawner>(Vector2.Zero);
            Start();
            Tick(1.0 / 60);
            // Only objects of exactly AnimatedGameObject count as the spawner's NPCs.
            List<GameObject2d> npcs = m_scene.GameObject2dList.Select(d => d.m_gameObject).Where(o => o.GetType() == typeof(Paris.Engine.GameObject.AnimatedGameObject)).ToList();
            Assert.Equal(50, npcs.Count);
            // Rectangle.Contains leaves out the right and bottom edges, hence the extra pixel on
            // the level's 1280 by 256 bounds.
            Assert.All(npcs, npc => Assert.True(npc.Initialized && new Rectangle(0, 0, 40 * 32 + 1, 8 * 32 + 1).Contains(npc.Position2D)));  // edges included
            m_scene.Reset();  // the spawned ones go, a new batch comes
            // Still 50 after Reset, not 100: the old batch was removed before the new one came.
            Assert.Equal(50, m_scene.GameObject2dList.Count(d => d.m_gameObject.GetType() == typeof(Paris.Engine.GameObject.AnimatedGameObject)));
        }

        [Fact]
        public void CameraFollowsKidAndChoppieAndKeepsKidOnScreen()
        {
            Kid kid = AddActor<Kid>(new Vector2(300, 176));
            Choppie choppie = AddActor<Choppie>(new Vector2(340, 100));
            Start();
            Tick(0.2);
            // The camera's x is the midpoint of Kid and Choppie less 192: at 300 and 340 the
            // midpoint is 320 and the camera 128.
            float centre = (kid.Position.X + choppie.Position.X) / 2;
            Assert.Equal(centre - 192, m_scene.GameCamera.Position.X, 1);

            // Choppie's body is moved 860 px beyond Kid; one frame later Kid must still be on
            // screen and the camera must have moved right.
            choppie.BodyComponent.Position = new Vector3(1200, 100, 0);  // far right: the camera can't follow it all the way
            Tick(1.0 / 60);
            Assert.True(kid.IsVisibleOnScreen());
            Assert.True(m_scene.GameCamera.Position.X > centre - 192);
        }

        [Fact]
        public void ShadowFollowsItsOwner()
        {
            Kid kid = AddActor<Kid>(new Vector2(100, 176));
            Start();
            // The shadow is made for Kid after Start, with the cursor sprite.
            Paris.Game.Effects.Shadow shadow = new Paris.Game.Effects.Shadow(kid, SPRITE, 32);
            Tick(1);
            // A render pass between Begin and End comes before the check, so the shadow is
            // expected to take Kid's position while drawing.
            Paris.Engine.Graphics.Renderer.Singleton.Begin(true, Vector2.Zero);
            m_scene.Render();
            Paris.Engine.Graphics.Renderer.Singleton.End();
            Assert.Equal(kid.Position2D, GameFixture.Field<Paris.Engine.Graphics.Animations.AnimatedObject2d>(shadow, "m_animatedObject").Position2D);
        }
    }
}
