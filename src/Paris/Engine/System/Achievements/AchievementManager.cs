/*
 * Holds the list of achievements, unlocks them by list index or through their test callbacks,
 * saves and loads their states, and shows a sliding notification box for each new unlock.
 * Achievements are registered with Add, then Init loads their icons and the box texture. Tick
 * drives a four-state FSM: idle looks for a JustUnlocked achievement that has an icon, show slides
 * the box down from above the screen, achievement idle holds it for a fixed time and marks the
 * achievement Unlocked, and hide slides it back up before idle resumes. Render draws only while
 * the FSM is outside idle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.System.Localisation;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.System.FSM;

namespace Paris.Engine.System.Achievements
{
	public class AchievementManager
	{
		public AchievementManager()
		{
            // Every construction replaces the singleton, so creating a second manager takes over
            // Singleton from the first.
            ms_singleton = this;
			m_fsm.SetState(new FSM.State(StateIdle));
		}

        public static AchievementManager Singleton
        {
            get
            {
                if (ms_singleton == null)
                {
                    // The result is discarded because the constructor itself stores the new
                    // instance in ms_singleton.
                    new AchievementManager();
                }

                return ms_singleton;
            }
        }

        public List<Achievement> Achievements
        {
            get
            {
                return m_achievementList;
            }
        }

        public void Add(int i_achivementName, int i_achivementDescription,
					    int i_points, string i_achivementTexture)
		{
            m_achievementList.Add(new Achievement(i_achivementName, i_achivementDescription, i_points, i_achivementTexture));
        }

        /// <summary>
        /// Only the states are written, in list order, so Add must be called in the same order on
        /// every run for Load to match them up.
        /// </summary>
        public void Save(BinaryWriter i_writer)
        {
            i_writer.Write(m_achievementList.Count);
            foreach (Achievement achievement in m_achievementList)
            {
                i_writer.Write((int)(achievement.State));
            }
        }

        public void Load(BinaryReader i_reader)
        {
            int iCount = i_reader.ReadInt32();
            // States are matched by position and capped at both counts: a file holding 3 entries
            // for a list of 5 sets the first 3, and the last 2 keep their current state.
            for (int i = 0; i < iCount && i < m_achievementList.Count; i++)
            {
                m_achievementList[i].State = (Achievement.LockState)i_reader.ReadInt32();
            }
        }

        /// <summary>
        /// unlock achievement by acheivement id
        /// </summary>
        /// <param name="i_achivementID"></param>
		public void UnlockAchievement(int i_achivementID)
		{
            // The index is the position given by the order of Add calls; an index at or past the
            // end, or an achievement that is not Locked, is ignored.
            if (i_achivementID < m_achievementList.Count && m_achievementList[i_achivementID].State == Achievement.LockState.Locked)
            {
                 m_achievementList[i_achivementID].State = Achievement.LockState.JustUnlocked;
            }
        }

		/// <summary>
		/// initialize method
		/// </summary>
		/// <param name="i_achievementUnlockedID"></param>
		public void Init(int i_achievementUnlockedID)
		{
            // The ID is a localisation string ID for the heading drawn above the achievement name.
            m_iAchievementUnlockedTextID = i_achievementUnlockedID;

            // Only achievements already added get their icons, so all Add calls must come before
            // Init.
            foreach (Achievement achievement in m_achievementList)
            {
                achievement.Init();
            }
            
            m_textureBox = ContextManager.Singleton().LoadContent<Texture2D>(AM_BOX_TEXTURE, true);
        }

		/// <summary>
		/// reset method.
		/// </summary>
		public void Reset()
		{
		}

		/// <summary>
		/// the main update function for achievement
		/// check if any unlock to show
		/// </summary>
		/// <param name="i_gameTime"></param>
		public void Tick(GameTime i_gameTime)
		{
            // The FSM runs before the achievements are tested, so an achievement that becomes
            // JustUnlocked here is picked up by the idle state on the next Tick.
            m_fsm.Tick(i_gameTime);

            foreach (Achievement achivement in m_achievementList)
            {
                achivement.Tick(i_gameTime);
            }
        }

		/// <summary>
		/// render achievement if any to show
		/// </summary>
		public void Render()
		{
            // Set when the FSM leaves idle and cleared when it enters idle again, so
            // m_iCurrentUnlockedAchievement is valid whenever this is true.
            if (m_bRenderAchievement)
            {
                Renderer screen = Renderer.Singleton;

                // lets render
                screen.DrawTexture(m_textureBox,
                                   Vector2.Zero, Vector2.Zero,
                                   m_vAchievementPosition,
                                   Vector2.Zero, Color.White);


			    // achievement unlocked text
                screen.DrawText(m_vAchievementPosition + AM_BOX_UNLOCKTEXT_OFFSET, LocManager.Singleton.GetString(m_iAchievementUnlockedTextID),
					            Color.White);

                // achievement name
                screen.DrawText(m_vAchievementPosition + AM_BOX_NAME_OFFSET, m_achievementList[m_iCurrentUnlockedAchievement].Name, 
							    Color.White);

                // achievement icon
                screen.DrawTexture(m_achievementList[m_iCurrentUnlockedAchievement].Icon,
                                     Vector2.Zero, Vector2.Zero,
                                     m_vAchievementPosition + AM_BOX_ICON_OFFSET,
                                     Vector2.Zero, Color.White);
            }
        }

        /// <summary>
        /// State - waitng 
        /// </summary>
        /// <param name="i_stateStep"></param>
        /// <param name="i_gameTime"></param>
        public void StateIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                // Entering idle hides the box.
                case FSM.StateStep.SS_Constructor:
                    {
                        m_bRenderAchievement = false;
                    } break;

                case FSM.StateStep.SS_Tick:
                    {
                        // The loop does not stop at a match, so if several achievements qualify in
                        // one tick the last index wins; the others stay JustUnlocked and are
                        // picked up on later passes through idle. An achievement without an icon
                        // is never shown and stays JustUnlocked.
                        for (int iAchivement = 0; iAchivement < m_achievementList.Count; iAchivement++)
                        {
                            if (m_achievementList[iAchivement].State == Achievement.LockState.JustUnlocked &&
                                m_achievementList[iAchivement].Icon != null)
                            {
                                m_iCurrentUnlockedAchievement = iAchivement;

                                m_fsm.ChangeState(new FSM.State(StateShowAchievement));
                            }
                        }
                    } break;

                // Leaving idle turns rendering on for the whole show, hold and hide sequence.
                case FSM.StateStep.SS_Destructor:
                    {
                        m_bRenderAchievement = true;
                    } break;

                default:
                    break;
            }
        }


        /// <summary>
        /// State - show achievement box
        /// </summary>
        /// <param name="i_stateStep"></param>
        /// <param name="i_gameTime"></param>
        public void StateShowAchievement(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    {
                        // calculate position
                        Vector2 vScreen = Renderer.Singleton.ScreenSize;

                        // Centres the box horizontally and starts it just above the top edge: with
                        // a 1280-wide screen and a 400 by 40 box, X is 440 and Y is -40.
                        m_vAchievementPosition.X = ((vScreen.X - m_textureBox.Width) / 2.0f);
                        m_vAchievementPosition.Y = -m_textureBox.Height;
                    } break;

                case FSM.StateStep.SS_Tick:
                    {
                        // AM_BOX_SPEED is in pixels per second, so a 40-pixel-high box needs half
                        // a second to slide fully into view.
                        m_vAchievementPosition.Y += AM_BOX_SPEED * (float)i_gameTime.ElapsedGameTime.TotalSeconds;

                        if (m_vAchievementPosition.Y >= 0)
                        {
                            // Clamping keeps the box flush with the top edge even when a long
                            // frame overshoots.
                            m_vAchievementPosition.Y = 0;

                            m_fsm.ChangeState(new FSM.State(StateAchievementIdle));
                        }
                    } break;

                 default:
                    break;
            }
        }

        /// <summary>
        /// State - wait for certain time
        /// </summary>
        /// <param name="i_stateStep"></param>
        /// <param name="i_gameTime"></param>
        public void StateAchievementIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    {
                        // AM_BOX_DURATION is in seconds and counts down from the moment the box is
                        // fully in view.
                        m_fLocalTimer = AM_BOX_DURATION;
                    } break;

                case FSM.StateStep.SS_Tick:
                    {
                        m_fLocalTimer -= (float)(i_gameTime.ElapsedGameTime.TotalSeconds);

                        if (m_fLocalTimer <= 0)
                        {
                            // The achievement only becomes Unlocked here, so a Save made while the
                            // box is sliding in or being held still stores JustUnlocked.
                            m_achievementList[m_iCurrentUnlockedAchievement].State = Achievement.LockState.Unlocked;

                            m_fsm.ChangeState(new FSM.State(StateHideAchievement));
                        }
                    } break;

                default:
                    break;
            }
        }

        /// <summary>
        /// State - hide achievement box
        /// </summary>
        /// <param name="i_stateStep"></param>
        /// <param name="i_gameTime"></param>
        public void StateHideAchievement(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:     
                    {
                    } break;

                case FSM.StateStep.SS_Tick:
                    {
                        m_vAchievementPosition.Y -= AM_BOX_SPEED * (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                        
                        // Returning to idle resets m_bRenderAchievement there, which stops the box
                        // being drawn.
                        if (m_vAchievementPosition.Y <= -m_textureBox.Height)
                        {
                            m_vAchievementPosition.Y = -m_textureBox.Height;

                            m_fsm.ChangeState(new FSM.State(StateIdle));
                        }
                    } break;

                default:
                    break;
            }
        }


   
        private static readonly string          AM_BOX_TEXTURE              = @"2d\Achievements\AchievementBox";
        private static readonly Vector2         AM_BOX_UNLOCKTEXT_OFFSET    = new Vector2(35f, 8f);
        private static readonly Vector2         AM_BOX_NAME_OFFSET          = new Vector2(35f, 18f);
        private static readonly Vector2         AM_BOX_ICON_OFFSET          = new Vector2(1f, 0);
        private const float                     AM_BOX_SPEED                = 80f;
        private const float                     AM_BOX_DURATION             = 5f;

        /// <summary>
        /// Positions in this list are the IDs used by UnlockAchievement, Save and Load.
        /// </summary>
        private List<Achievement>               m_achievementList   = new List<Achievement>();
        
        private Texture2D                       m_textureBox;
        private bool                            m_bRenderAchievement;

        private Vector2                         m_vAchievementPosition      = Vector2.Zero;
        private int                             m_iAchievementUnlockedTextID;

        private FSM                             m_fsm                       = new FSM();
        private float                           m_fLocalTimer;
        /// <summary>
        /// Index of the achievement being shown, set by the idle state and read by Render and the
        /// achievement idle state.
        /// </summary>
        private int                             m_iCurrentUnlockedAchievement;


        private static AchievementManager       ms_singleton = null;
    }
}
