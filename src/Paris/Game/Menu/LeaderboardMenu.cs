/*
 * Shows a paged, scrollable leaderboard screen: one leaderboard type at a time, a window of up to
 * ten score rows, a filter label, and four arrow sprites that can be clicked. A small state
 * machine orders the work. StateInit refreshes the first board. StateIdle accepts input.
 * StateTurnPage asks for a full refresh, the next page or the previous page, then returns to idle
 * once the board stops refreshing. The press handlers and Render's row drawing act only while
 * m_bIdle is set, and StateIdle sets it on entry and clears it on exit. Because of this, presses
 * made during a fetch are ignored. m_showingLeaderBoard is the board drawn and bounds-checked, and
 * m_nextLeaderboard is the one being fetched; the two are brought back together when a page turn
 * ends.
 */
using System.Collections.Generic;
using Paris.Engine.Context;
using Paris.Engine.System.Achievements;
using Paris.Engine.System.Leaderboards;
using Paris.Engine.System.Localisation;
using Paris.Game.Data;
using Paris.System.FSM;
using Paris.System.Input;
using Paris.System.Stats;
using Paris.Engine.Graphics;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;

namespace Paris.Game.Menu
{
    class LeaderboardMenu : MenuBase
    {
         /// <summary>
         /// Render indexes this array with (int)CurrentFilter, so only filter values 0 and 1 have a
         /// label here.
         /// </summary>
         private static readonly int[] LEADERBOARD_FILTER_TEXT = { (int)LocID.mnuLeaderboardMyScore, (int)LocID.mnuLeaderboardOverall };
        private static readonly Vector2 LEADERBOARD_LEADERBOARD_FILTER_POS = new Vector2(150.0f, 56.0f);
        private static readonly Color LEADERBOARD_SELECTED_COLOR = new Color(0, 3, 81);
        private static readonly Color LEADERBOARD_HEADER_COLOR = new Color(255, 189, 64);
        /// <summary>
        /// The title is centred horizontally on the game screen width.
        /// </summary>
        private static readonly Vector2 LEADERBOARD_LEADERBOARD_TITLE = new Vector2(Constants.GAME_SCREENSIZE.X/2.0f, 46.0f);
        private static readonly Vector2 LEADERBOARD_LEADERBOARD_HEADER_RANK_POS = new Vector2(40.0f, 69.0f);
        private static readonly Vector2 LEADERBOARD_LEADERBOARD_HEADER_GAMERTAG_POS = new Vector2(60.0f, 69.0f);
        private static readonly Vector2 LEADERBOARD_LEADERBOARD_HEADER_SCORE_POS = new Vector2(356.0f, 69.0f);
        /// <summary>
        /// This is the mouse hover area over the score rows. Its 90-pixel height split into ten
        /// rows gives 9 pixels per row, the same as LEADERBOARD_HIGHSCORE_OFFSET.Y, so hover rows
        /// line up with drawn rows.
        /// </summary>
        private static readonly Rectangle LEADERBOARD_SCORE_ZONE = new Rectangle(24, 80, 338, 90);
        private static readonly Vector2 LEADERBOARD_HIGHSCORE_START_POS = new Vector2(40.0f, 79.0f);
        /// <summary>
        /// This is the vertical step between score rows. Render uses it both to advance each row
        /// and to place the selection bar.
        /// </summary>
        private static readonly Vector2 LEADERBOARD_HIGHSCORE_OFFSET = new Vector2(0.0f, 9.0f);
        private static readonly Vector2 LEADERBOARD_HIGHSCORE_GAMERTAG_OFFSET = new Vector2(20.0f, 0.0f);
        private static readonly Vector2 LEADERBOARD_HIGHSCORE_SCORE_OFFSET = new Vector2(316.0f, 0.0f);
        private static readonly Vector2 LEADERBOARD_SELECTION_BAR_POS = new Vector2(24.0f, 81.0f);
        private static readonly Vector2 LEADERBOARD_FILTER_BUTTON_POS = new Vector2(167.0f, 185.0f);
        private static readonly Vector2 LEADERBOARD_FILTER_TEXTOFFSET = new Vector2(1.0f, 12.0f);
        /// <summary>
        /// The order matches ArrowType and LEADERBOARD_ARROWS_POS. StateIdle uses one index i for
        /// m_arrow, these positions and the ArrowType cast, so all three lists must stay in step.
        /// </summary>
        private static readonly string[] LEADERBOARD_ARROWS = new string[]
        {
            "Menu\\Rankings\\arrow_up",
            "Menu\\Rankings\\arrow_down",
            "Menu\\Rankings\\arrow_left",
            "Menu\\Rankings\\arrow_right"
        };
        private static readonly Vector2[] LEADERBOARD_ARROWS_POS = new Vector2[]
        {
            new Vector2(189.0f, 73.0f),
            new Vector2(189.0f, 172.0f),
            new Vector2(164.0f, 48.0f),
            new Vector2(216.0f, 48.0f)
        };
        private const string LEADERBOARD_SELECTION_BAR = "Menu\\Rankings\\selector";
        private const string LEADERBOARD_FILTER_BUTTON = "Menu\\ButtonX";
        private const string LEADERBOARD_FILTER_KEY = "Menu\\KeyN";
        /// <summary>
        /// This is the board currently drawn, and the one the cursor moves check against. It
        /// changes only when StateTurnPage's destructor commits m_nextLeaderboard.
        /// </summary>
        private LeaderboardData.LeaderboardType m_showingLeaderBoard;
        /// <summary>
        /// This is the target of the left/right filter arrows. It differs from m_showingLeaderBoard
        /// only while a board switch is pending or being fetched.
        /// </summary>
        LeaderboardData.LeaderboardType m_nextLeaderboard;
        bool m_bIdle;
        private Texture2D m_filterButton;
        private Texture2D m_selectionBar;
        private List<Texture2D> m_arrow = new List<Texture2D>();
        private Vector2 m_vFilterTextPos = Vector2.Zero;
        /// <summary>
        /// m_iShowingStart is the HighScores index of the first visible row, and m_iSelection is
        /// the index of the selected row within the fetched page. Both index the current page, not
        /// absolute ranks.
        /// </summary>
        int m_iShowingStart;
        int m_iSelection;
        /// <summary>
        /// When set, StateTurnPage does a full refresh and reselects the user's row even though the
        /// board type is unchanged.
        /// </summary>
        bool m_bChangedFilter;
        /// <summary>
        /// StateTurnPage compares this with the board's FetchedBaseRank: a smaller value means
        /// fetch the previous page, otherwise the next page.
        /// </summary>
        int m_requestedBaseRank;
        /// <summary>
        /// These two fields remember the rank that was selected before a previous-page fetch. The
        /// selection can then be put back near that rank at the bottom of the new page.
        /// </summary>
        bool m_bMovedUp;
        int m_iPreviousRankSelection;

        /// <summary>
        /// Count bounds the click-test loop in StateIdle, which checks four arrow rectangles.
        /// </summary>
        private enum ArrowType { UpRanks = 0, DownRanks, LeftFilter, RightFilter, Count }

        public LeaderboardMenu()
            : base(Buttons.B, LocManager.Singleton.GetString((int)LocID.mnuRankingsBG))
        {
        }

        public override void Init()
        {
            base.Init();
            m_bIdle = false;
            m_bChangedFilter = false;
            m_bMovedUp = false;
            m_showingLeaderBoard = LeaderboardData.LeaderboardType.World1;
            m_nextLeaderboard = m_showingLeaderBoard;
            // Keyboard and mouse users get the key glyph for the filter prompt; every other
            // controller type gets the pad button glyph.
            switch (m_controller.GetControllerType())
            {
                case InputManager.InputType.IT_Keyboard:
                case InputManager.InputType.IT_Mouse:
                    m_filterButton = ContextManager.Singleton().LoadContent<Texture2D>(LEADERBOARD_FILTER_KEY);
                    break;
                default:
                    m_filterButton = ContextManager.Singleton().LoadContent<Texture2D>(LEADERBOARD_FILTER_BUTTON);
                    break;
            }

            // The filter label sits just right of the button texture. For example, a 16-pixel-wide
            // texture gives X = 167 + 1 + 16 = 184 and Y = 185 + 12 = 197.
            m_vFilterTextPos = LEADERBOARD_FILTER_BUTTON_POS + LEADERBOARD_FILTER_TEXTOFFSET;
            m_vFilterTextPos.X = m_vFilterTextPos.X + m_filterButton.Width;

            m_selectionBar = ContextManager.Singleton().LoadContent<Texture2D>(LEADERBOARD_SELECTION_BAR);
            // The arrows load in LEADERBOARD_ARROWS order, so m_arrow[i] is the sprite for
            // ArrowType i, which the click test depends on.
            for (int i = 0; i < LEADERBOARD_ARROWS.Length; i++)
            {
                m_arrow.Add(ContextManager.Singleton().LoadContent<Texture2D>(LEADERBOARD_ARROWS[i]));
            }
            // StateIdle reads mouse input only while the cursor is visible, and Uninit hides it
            // again when the menu closes.
            Renderer.Singleton.IsMouseVisible = true;
            // The menu starts in StateInit, whose constructor step asks for the first board's
            // refresh.
            m_fsm.SetState(new FSM.State(StateInit));
        }

        public override void Uninit()
        {
            base.Uninit();
            Renderer.Singleton.IsMouseVisible = false;
        }

        protected override void Cancel()
        {
            base.Cancel();
            // The flag is set before the context switch so the main menu sees it when it starts.
            MainMenu.GoStraightToMainMenu = true;
            ContextManager.Singleton().SwitchToContext(typeof(MainMenu).AssemblyQualifiedName, 1.0, Color.Black);
        }

        protected override void PressedLeft()
        {
            base.PressedLeft();
            if(m_bIdle)
            {
                // The enum can go below World1 here; UpdateFilter wraps it before it is used as an
                // index.
                m_nextLeaderboard--;
                UpdateFilter();
            }
        }

        protected override void PressedRight()
        {
            base.PressedRight();
            if(m_bIdle)
            {
                m_nextLeaderboard++;
                UpdateFilter();
            }
        }

        /// <summary>
        /// Wraps the pending board type at both ends. For example, decrementing from World1 gives
        /// Total, and incrementing past Total gives World1. It then starts a page turn, which does
        /// a full Refresh because the pending board now differs from the shown one.
        /// </summary>
        private void UpdateFilter()
        {
            if (m_nextLeaderboard < LeaderboardData.LeaderboardType.World1)
            {
                m_nextLeaderboard = LeaderboardData.LeaderboardType.Total;
            }
            else if (m_nextLeaderboard > LeaderboardData.LeaderboardType.Total)
            {
                m_nextLeaderboard = LeaderboardData.LeaderboardType.World1;
            }
            m_fsm.ChangeState(new FSM.State(StateTurnPage));
        }

        protected override void PressedDown()
        {
            base.PressedDown();
            if (m_bIdle)
            {
                MoveDownInRanks();
            }
        }

        /// <summary>
        /// At the last fetched row, this asks for the next page if one exists; otherwise it does
        /// nothing. Elsewhere it moves the selection down and scrolls the ten-row window so the
        /// selection stays visible.
        /// </summary>
        private void MoveDownInRanks()
        {
            LeaderboardManagerBase leaderboardManager = LeaderboardManagerBase.Singleton;
            if (m_iSelection + 1 >= leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].HighScores.Count)
            {
                // Fetch the next page
                if (leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].HasNextPage)
                {
                    // Setting a base rank above the current FetchedBaseRank makes StateTurnPage
                    // take the GetNextPage branch.
                    m_requestedBaseRank = leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].FetchedBaseRank + LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE;
                    m_fsm.ChangeState(new FSM.State(StateTurnPage));
                }
            }
            else
            {
                m_iSelection++;
                // The window scrolls only when the selection passes the tenth visible row. For
                // example, with start 0, moving from selection 9 to 10 gives 10 - 0 > 9, so start
                // becomes 1.
                if (m_iSelection - m_iShowingStart > 9)
                {
                    m_iShowingStart = m_iSelection - 9;
                }
            }
        }

        protected override void PressedUp()
        {
            base.PressedUp();
            if (m_bIdle)
            {
                MoveUpInRanks();
            }
        }

        /// <summary>
        /// At row 0, this asks for the previous page if one exists. Otherwise it moves the
        /// selection up and pulls the window's top row up to it when needed.
        /// </summary>
        private void MoveUpInRanks()
        {
            LeaderboardManagerBase leaderboardManager = LeaderboardManagerBase.Singleton;
            if (m_iSelection - 1 < 0)
            {
                // Fetch the previous page
                if (leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].HasPreviousPage)
                {
                    // A base rank below FetchedBaseRank makes StateTurnPage take the
                    // GetPreviousPage branch. Because this runs only at selection 0, the rank it
                    // saves is that of the page's first row.
                    m_requestedBaseRank = leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].FetchedBaseRank - LeaderboardManagerBase.LEADERBOARDMANAGER_NB_RANKS_TO_RETRIEVE;
                    m_fsm.ChangeState(new FSM.State(StateTurnPage));
                }
            }
            else
            {
                m_iSelection--;
                if (m_iShowingStart > m_iSelection)
                {
                    m_iShowingStart = m_iSelection;
                }
            }
        }

        /// <summary>
        /// The title, filter label, column headers and arrows are drawn every frame. The filter
        /// prompt and the rows appear only in the idle state. While a page turn or the initial load
        /// is running, the "refreshing" text is shown instead.
        /// </summary>
        public override void Render()
        {
            base.Render();
            Renderer renderer = Renderer.Singleton;
            renderer.DrawTextAligned((int)FontData.FontType.FontType_Game, LEADERBOARD_LEADERBOARD_TITLE, LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].Name, Color.White, Renderer.Alignement.Centered);
            renderer.DrawText((int)FontData.FontType.FontType_Game, LEADERBOARD_LEADERBOARD_FILTER_POS, LocManager.Singleton.GetString((int)LocID.mnuLeaderboardFilter) + ": " + LocManager.Singleton.GetString(LEADERBOARD_FILTER_TEXT[(int)LeaderboardManagerBase.Singleton.CurrentFilter]), LEADERBOARD_HEADER_COLOR);

            renderer.DrawTextAligned((int)FontData.FontType.FontType_Game, LEADERBOARD_LEADERBOARD_HEADER_RANK_POS, LocManager.Singleton.GetString((int)LocID.mnuLeaderboardRank), LEADERBOARD_HEADER_COLOR, Renderer.Alignement.Centered);
            renderer.DrawText((int)FontData.FontType.FontType_Game, LEADERBOARD_LEADERBOARD_HEADER_GAMERTAG_POS, LocManager.Singleton.GetString((int)LocID.mnuLeaderboardGamertag), LEADERBOARD_HEADER_COLOR);
            renderer.DrawTextAligned((int)FontData.FontType.FontType_Game, LEADERBOARD_LEADERBOARD_HEADER_SCORE_POS, LocManager.Singleton.GetString((int)LocID.mnuLeaderboardScore), LEADERBOARD_HEADER_COLOR, Renderer.Alignement.Right);

            for (int i = 0; i < m_arrow.Count; i++)
            {
                renderer.DrawTexture(m_arrow[i], Vector2.Zero, Vector2.Zero, LEADERBOARD_ARROWS_POS[i], Vector2.Zero, Color.White);
            }

            if (m_bIdle)
            {
                LeaderboardManagerBase leaderboardManager = LeaderboardManagerBase.Singleton;
                renderer.DrawTexture(m_filterButton, Vector2.Zero, Vector2.Zero, LEADERBOARD_FILTER_BUTTON_POS, Vector2.Zero, Color.White);
                renderer.DrawText((int)FontData.FontType.FontType_Menu, m_vFilterTextPos, LocManager.Singleton.GetString((int)LocID.mnuLeaderboardFilter));

                if (!leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].Refreshing)
                {
                    // The bar's Y position is 81 + 9 * (selection - start). For example, selection
                    // 12 with start 5 gives 81 + 63 = 144, which is the eighth visible row.
                    renderer.DrawTexture(m_selectionBar, Vector2.Zero, Vector2.Zero, LEADERBOARD_SELECTION_BAR_POS + LEADERBOARD_HIGHSCORE_OFFSET * (m_iSelection - m_iShowingStart), Vector2.Zero, Color.White);

                    Vector2 pos = LEADERBOARD_HIGHSCORE_START_POS;
                    // This draws at most ten rows starting at m_iShowingStart, and stops early if
                    // the page holds fewer scores.
                    for (int i = m_iShowingStart, n = global::System.Math.Min(leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].HighScores.Count, m_iShowingStart + 10); i < n; i++)
                    {
                        Color colorScore = Color.White;
                        if (i == m_iSelection)
                        {
                            colorScore = LEADERBOARD_SELECTED_COLOR;
                        }

                        // A negative m_iRank means the entry carries no rank of its own. Its shown
                        // rank is then worked out from its place in the page: base 20 and index 3
                        // show as 24.
                        if (LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].HighScores[i].m_iRank >= 0)
                        {
                            renderer.DrawTextAligned((int)FontData.FontType.FontType_Game, pos, LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].HighScores[i].m_iRank.ToString(), colorScore, Renderer.Alignement.Centered);
                        }
                        else
                        {
                            renderer.DrawTextAligned((int)FontData.FontType.FontType_Game, pos, (leaderboardManager.Leaderboards[(int)m_showingLeaderBoard].FetchedBaseRank + i + 1).ToString(), colorScore, Renderer.Alignement.Centered);
                        }

                        renderer.DrawText((int)FontData.FontType.FontType_Game, pos + LEADERBOARD_HIGHSCORE_GAMERTAG_OFFSET, LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].HighScores[i].m_sName, colorScore);
                        renderer.DrawTextAligned((int)FontData.FontType.FontType_Game, pos + LEADERBOARD_HIGHSCORE_SCORE_OFFSET, LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].HighScores[i].m_value.ToString(), colorScore, Renderer.Alignement.Right);
                        pos += LEADERBOARD_HIGHSCORE_OFFSET;
                    }
                }
            }
            else
            {
                renderer.DrawText(LEADERBOARD_HIGHSCORE_START_POS + LEADERBOARD_HIGHSCORE_GAMERTAG_OFFSET, LocManager.Singleton.GetString((int)LocID.mnuLeaderboardRefreshing), Color.White);
            }
        }

        /// <summary>
        /// Drops any pending board switch, moves to the next filter through the manager's property,
        /// and flags the page turn to refresh and reselect the user's row.
        /// </summary>
        private void ChangeFilter()
        {
            m_nextLeaderboard = m_showingLeaderBoard;
            LeaderboardManagerBase leaderboardManager = LeaderboardManagerBase.Singleton;
            leaderboardManager.CurrentFilter = leaderboardManager.CurrentFilter + 1;

            m_bChangedFilter = true;
            m_fsm.ChangeState(new FSM.State(StateTurnPage));
        }

        /// <summary>
        /// Only when the board's FetchType equals the FilterType default does this reset the view
        /// to the top. If the user's position lies inside the fetched range, it selects that row
        /// and shows it five rows down. For example, base 100, 50 scores and UserPosition 112 give
        /// selection 12 and start 7.
        /// </summary>
        private void SelectUserSelection()
        {
            LeaderboardBase leaderboard = LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard];
            if (leaderboard.FetchType == default(LeaderboardManagerBase.FilterType))
            {
                m_iSelection = 0;
                m_iShowingStart = 0;
                if (leaderboard.UserPosition >= leaderboard.FetchedBaseRank && leaderboard.UserPosition < leaderboard.FetchedBaseRank + leaderboard.HighScores.Count)
                {
                    m_iSelection = leaderboard.UserPosition - leaderboard.FetchedBaseRank;
                    m_iShowingStart = global::System.Math.Max(0, m_iSelection - 5);
                }
            }
        }

        #region States
        public void StateInit(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    // The constructor step asks for a refresh, and each tick polls until it is
                    // done.
                    LeaderboardManagerBase.Singleton.Refresh((int)m_showingLeaderBoard);
                    break;
                case FSM.StateStep.SS_Tick:
                    if (!LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].Refreshing)
                    {
                        // Everything refreshed, dump it off to the idle state
                        SelectUserSelection();
                        m_fsm.ChangeState(new FSM.State(StateIdle));
                    }
                    break;
            }
        }

        public void StateIdle(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    // Setting the flag here opens the press handlers and row drawing only after a
                    // fetch has finished.
                    m_bIdle = true;
                    break;
                case FSM.StateStep.SS_Tick:
                    if (Renderer.Singleton.IsMouseVisible)
                    {
                        Vector2 mousePos = InputManager.Singleton.GetMousePosition();
                        float movement = InputManager.Singleton.GetMouseDeltaPosition().Length();
                        // A click counts on release. It is tested against each arrow's rectangle,
                        // built from the arrow's position and texture size, and only the first hit
                        // is acted on.
                        if (InputManager.Singleton.IsMouseLeftJustReleased())
                        {
                            for (int i = 0; i < (int)ArrowType.Count; i++)
                            {
                                Rectangle clickArea = new Rectangle((int)LEADERBOARD_ARROWS_POS[i].X, (int)LEADERBOARD_ARROWS_POS[i].Y, m_arrow[i].Width, m_arrow[i].Height);
                                if (clickArea.Contains((int)mousePos.X, (int)mousePos.Y))
                                {
                                    // Mouse was on the button
                                    switch((ArrowType)i)
                                    {
                                        // Clicking the side arrows does the same as the left/right
                                        // presses, including the wrap in UpdateFilter.
                                        case ArrowType.LeftFilter:
                                            m_nextLeaderboard--;
                                            UpdateFilter();
                                            break;
                                        case ArrowType.RightFilter:
                                            m_nextLeaderboard++;
                                            UpdateFilter();
                                            break;
                                        case ArrowType.UpRanks:
                                            MoveUpInRanks();
                                            break;
                                        case ArrowType.DownRanks:
                                            MoveDownInRanks();
                                            break;
                                        default:
                                            break;
                                    }
                                    // This leaves the for loop, so one click can trigger at most
                                    // one arrow.
                                    break;
                                }
                            }

                        }
                        else if (movement > 1.0f)
                        {
                            // Hover selection updates only when the mouse has moved more than one
                            // pixel. A still cursor therefore does not undo selections made with
                            // the keyboard or pad.
                            if(LEADERBOARD_SCORE_ZONE.Contains((int)mousePos.X, (int)mousePos.Y))
                            {
                                // The row comes from the Y offset into the zone divided by 9-pixel
                                // rows. For example, mouse Y 125 gives (125 - 80) / 9 = 5, so the
                                // selection becomes start + 5.
                                m_iSelection = m_iShowingStart + (int)((mousePos.Y - LEADERBOARD_SCORE_ZONE.Y) / (LEADERBOARD_SCORE_ZONE.Height / 10.0f));
                                if(m_iSelection >= LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].HighScores.Count)
                                {
                                    // The selection is clamped to the last fetched row, and to 0
                                    // when the page is empty.
                                    m_iSelection = global::System.Math.Max(0, LeaderboardManagerBase.Singleton.Leaderboards[(int)m_showingLeaderBoard].HighScores.Count - 1);
                                }
                            }
                        }
                    }

                    // Key capture here since they should not capture while changing the filter
                    if (m_controller.PressedFilter())
                    {
                        // The filter press is read here rather than in a press handler, so it is
                        // only seen while idle.
                        ChangeFilter();
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    // Clearing the flag on exit blocks input and row drawing for the whole next
                    // state.
                    m_bIdle = false;
                    break;
            }
        }

        public void StateTurnPage(FSM.StateStep i_stateStep, GameTime i_gameTime)
        {
            switch (i_stateStep)
            {
                case FSM.StateStep.SS_Constructor:
                    m_bMovedUp = false;
                    // A board or filter change needs a full Refresh of the pending board.
                    // Otherwise the request is a page move, and its direction comes from
                    // m_requestedBaseRank.
                    if (m_bChangedFilter || m_showingLeaderBoard != m_nextLeaderboard)
                    {
                        LeaderboardManagerBase.Singleton.Refresh((int)m_nextLeaderboard);
                    }
                    else
                    {
                        // Fetch next page
                        if (m_requestedBaseRank < LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].FetchedBaseRank)
                        {
                            m_bMovedUp = true;
                            // The rank of the selected row is saved before the page is replaced,
                            // so the destructor can find the matching place in the new page.
                            m_iPreviousRankSelection = LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].HighScores[m_iSelection].m_iRank;
                            LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].GetPreviousPage();
                        }
                        else
                        {
                            LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].GetNextPage();
                        }
                    }
                    // The selection resets for every turn. The destructor then restores it for
                    // previous-page moves and for board changes via SelectUserSelection.
                    m_iSelection = 0;
                    m_iShowingStart = 0;
                    break;
                case FSM.StateStep.SS_Tick:
                    // The board polled is the pending one, because that is the board the
                    // constructor asked to refresh.
                    if (!LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].Refreshing)
                    {
                        m_fsm.ChangeState(new FSM.State(StateIdle));
                    }
                    break;
                case FSM.StateStep.SS_Destructor:
                    // After a previous-page fetch, this scans from the page's end for the last row
                    // whose rank is at or below the saved rank. For example, a saved rank of 51
                    // with new ranks 41 to 50 selects the row ranked 50. Without a saved rank, it
                    // selects the last row. The window then puts the selection at the bottom.
                    if(m_bMovedUp)
                    {
                        if (m_iPreviousRankSelection >= 0)
                        {
                            m_iSelection = LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].HighScores.Count - 1;
                            while(m_iSelection >= 0 && LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].HighScores[m_iSelection].m_iRank > m_iPreviousRankSelection)
                            {
                                m_iSelection--;
                            }
                        }
                        else
                        {
                            m_iSelection = LeaderboardManagerBase.Singleton.Leaderboards[(int)m_nextLeaderboard].HighScores.Count - 1;
                        }
                        m_iShowingStart = global::System.Math.Max(0, m_iSelection - 9);
                        m_bMovedUp = false;
                    }

                    // This commits the pending board only after its data has arrived, then picks
                    // the user's row in it and clears the filter flag.
                    if (m_bChangedFilter || m_showingLeaderBoard != m_nextLeaderboard)
                    {
                        m_showingLeaderBoard = m_nextLeaderboard;
                        SelectUserSelection();
                        m_bChangedFilter = false;
                    }
                    break;
            }
        }
        #endregion
    }
}
