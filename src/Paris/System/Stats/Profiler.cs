/*
 * Profiler whose public methods are empty, so calls to them do nothing. The nested ProfileInfo
 * keeps timing data for one named section: total time, call count and longest call. Its Start and
 * Stop must alternate, which is enforced through Assert.Throw. Singleton returns the most recently
 * constructed Profiler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.System.Utilities;

namespace Paris.System.Stats
{
    public class Profiler
    {
        const bool PROFILER_DO_CLEAR = false;

        static readonly Vector2 PROFILER_POS = new Vector2(10, 10);
        static readonly Vector2 PROFILER_TIME_AVG_OFFSET = new Vector2(120, 0);
        static readonly Vector2 PROFILER_TIME_OFFSET = new Vector2(160, 0);
        static readonly Vector2 PROFILER_CALLS_OFFSET = new Vector2(200, 0);
        static readonly Vector2 PROFILER_LONGESTCALLS_OFFSET = new Vector2(240, 0);

        class ProfileInfo
        {
            /// <summary>
            /// Resets and then starts, so a new entry already counts its first call and is timing
            /// it.
            /// </summary>
            public ProfileInfo(string i_sName, Color i_color)
            {
                m_name = i_sName;
                m_color = i_color;
                Reset();
                Start();
            }
            public void Start()
            {
                // A second Start without a Stop in between is rejected, and each accepted Start
                // adds one to m_nbCalls.
                Assert.Throw(m_bStarted == false, "Need to stop profile before starting a new one");
                m_bStarted = true;
                m_timer.Start();
                ++m_nbCalls;
            }

            public void Stop()
            {
                Assert.Throw(m_bStarted, "Profile not started");
                // Elapsed is added to the total and compared with the longest call before the
                // timer stops. A call longer than 50 ms, for example 62 ms, also prints the
                // section name to the console.
                m_timeSpent += m_timer.Elapsed;
                if (m_timer.Elapsed > m_longestCall)
                {
                    m_longestCall = m_timer.Elapsed;
                }
                if (m_timer.Elapsed.TotalMilliseconds > 50)
                    Console.WriteLine(m_name);
                m_timer.Stop();
                // Resetting the stopwatch makes the next Start measure only that call, not the
                // running total.
                m_timer.Reset();
                m_bStarted = false;
            }

            /// <summary>
            /// Clears the total and the call count but keeps m_longestCall and the started flag.
            /// </summary>
            public void Reset()
            {
                m_timer.Reset();
                m_timeSpent = TimeSpan.Zero;
                m_nbCalls = 0;
            }


            public string m_name;
            public int m_nbCalls;
            public Color m_color;

            // Timer and time info
            bool m_bStarted = false;
            Stopwatch m_timer = new Stopwatch();
            public TimeSpan m_timeSpent = TimeSpan.Zero;
            public TimeSpan m_longestCall = TimeSpan.Zero;
        }

        /// <summary>
        /// Holds one entry per section name.
        /// </summary>
        Dictionary<string, ProfileInfo> m_profileInfo = new Dictionary<string, ProfileInfo>();

        /// <summary>
        /// Each construction replaces the instance that Singleton returns.
        /// </summary>
        public Profiler()
        {
            ms_profiler = this;
        }

        public static Profiler Singleton
        {
            get
            { return ms_profiler; }
        }

        public void StartProfileInfo(string i_sName, Color i_color)
        {
        }

        public void EndProfileInfo(string i_sName)
        {
        }


        public void StartFrame()
        {
        }
        public void Tick(GameTime gameTime)
        {
        }

        public void Render(int i_iFontType)
        {
        }

        static Profiler ms_profiler = null;
    }
}
