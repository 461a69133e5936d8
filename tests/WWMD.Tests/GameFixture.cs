using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Paris.Engine.Context;
using Xunit;

namespace WWMD.Tests
{
    /// <summary>
    /// The game as Program starts it, stepped with a simulated clock instead of the real one.
    /// </summary>
    public class TestGame : global::Paris.Paris
    {
        private static readonly MethodInfo ms_runQueuedWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
        private TimeSpan m_total = TimeSpan.Zero;
        private readonly int m_iThread = Environment.CurrentManagedThreadId;

        public void Step(double i_fSeconds = 1.0 / 60.0)
        {
            Assert.Equal(m_iThread, Environment.CurrentManagedThreadId);
            TimeSpan elapsed = TimeSpan.FromSeconds(i_fSeconds);
            m_total += elapsed;
            GameTime time = new GameTime(m_total, elapsed);
            // The window's run loop also runs the graphics work that loading threads queue for it.
            ms_runQueuedWork.Invoke(null, null);
            FrameworkDispatcher.Update();  // as the run loop does before each Update: streamed sound takes its buffers back
            Update(time);
            if (BeginDraw())
            {
                Draw(time);
                EndDraw();
            }
        }
    }

    public class GameFixture : IDisposable
    {
        public readonly TestGame Game;
        public readonly List<Type> StartSequence = new List<Type>();

        public GameFixture()
        {
            // The save goes under the user's Personal folder: keep it out of the real one.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("wwmd-home").FullName);
            Assert.NotNull(StandIn.Url);
            Game = new TestGame();
            Game.RunOneFrame();
            StepUntil(() =>
            {
                Context current = CurrentContext;
                if (current != null && (StartSequence.Count == 0 || StartSequence[^1] != current.GetType()))
                    StartSequence.Add(current.GetType());
                return current is global::Paris.Game.Menu.TitleScreen && Settled;
            }, 60);
        }

        public static Context CurrentContext
        {
            get
            {
                IList infos = (IList)typeof(ContextManager).GetField("m_contextInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ContextManager.Singleton());
                if (infos.Count == 0) return null;
                object info = infos[infos.Count - 1];
                return (Context)info.GetType().GetField("m_context").GetValue(info);
            }
        }

        public static bool Loading
        {
            get { return Field<global::System.Threading.Thread>(ContextManager.Singleton(), "m_loadingThread") != null; }
        }

        /// <summary>
        /// No context loading on its thread, no fade, no drapes moving.
        /// </summary>
        public static bool Settled
        {
            get { return !Loading && ContextManager.Singleton().Ready; }
        }

        /// <summary>
        /// Steps frames until the condition holds, failing after the given simulated seconds.
        /// </summary>
        public void StepUntil(Func<bool> i_condition, double i_fMaxSeconds = 20)
        {
            for (double t = 0; t < i_fMaxSeconds; t += 1.0 / 60.0)
            {
                if (i_condition()) return;
                Game.Step();
            }
            Assert.True(i_condition(), "not reached in " + i_fMaxSeconds + " s; current context: " + CurrentContext);
        }

        public void Wait(double i_fSeconds)
        {
            for (double t = 0; t < i_fSeconds; t += 1.0 / 60.0) Game.Step();
        }

        // LeaderboardMenu is internal to the game.
        public static readonly Type LEADERBOARD_MENU = typeof(global::Paris.Game.Menu.MainMenu).Assembly.GetType("Paris.Game.Menu.LeaderboardMenu");

        public void SwitchTo<T>()
        {
            SwitchTo(typeof(T));
        }

        public void SwitchTo(Type i_context)
        {
            StepUntil(() => !Loading);  // a load still running would race this one
            ContextManager.Singleton().SwitchToContext(i_context.AssemblyQualifiedName);
            StepUntil(() => CurrentContext?.GetType() == i_context && Settled);
            Wait(0.1);  // the frame after a load is skipped
        }

        public static T Field<T>(object i_owner, string i_sName)
        {
            return (T)i_owner.GetType().GetField(i_sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(i_owner);
        }

        public static T Property<T>(object i_owner, string i_sName)
        {
            return (T)i_owner.GetType().GetProperty(i_sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(i_owner);
        }

        /// <summary>
        /// Title screen, then Cancel: the main menu straight at its items, with no save loaded.
        /// </summary>
        public void OpenMainMenu()
        {
            global::Paris.Engine.Save.SaveSystemBase.Singleton.PlayerWontSave = true;
            global::Paris.Engine.Save.SaveSystemBase.Singleton.PlayerWontSave = false;
            SwitchTo<global::Paris.Game.Menu.TitleScreen>();
            Press(Keys.Escape);
            StepUntil(() => CurrentContext is global::Paris.Game.Menu.MainMenu && Settled);
            Wait(1);
        }

        /// <summary>
        /// Holds the keys down for a frame, as the window's keyboard events would, then lets go.
        /// </summary>
        public void Press(params Keys[] i_keys)
        {
            SetKeys(i_keys);
            Game.Step();
            SetKeys();
            Game.Step();
        }

        public static void SetKeys(params Keys[] i_keys)
        {
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new List<Keys>(i_keys) });
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
