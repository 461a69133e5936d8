/*
 * Shows text in a box: it word-wraps the text into lines that fit the box width, reveals them
 * letter by letter, and pages through blocks of as many lines as the box holds. It can end on a
 * row of choices whose chosen index goes to a callback. Init must run first to set the box
 * geometry and the lines per box; a Play overload starts a dialog, Tick drives it every frame, and
 * Render draws the current block. Tick switches between a revealing phase and a waiting phase
 * through m_bWaitForNext. Both phases index the wrapped lines in m_sDialog by block and line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.AnimationData;
using Paris.Engine.Controller;
using Paris.Engine.Context; 
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.System.Input;
using Paris.System.Utilities;

namespace Paris.Engine.DialogSystem
{
    public class Dialog
    {
        /// <summary>
        /// Horizontal gap left between neighbouring choices when they are laid out from right to
        /// left.
        /// </summary>
        private const float DIALOG_CHOICE_CHOICE_OFFSET = 14f;
        /// <summary>
        /// Seconds between two revealed letters.
        /// </summary>
        private const float DIALOG_TEXT_SPEED = 0.025f;
        private const float DIALOG_CHOICE_OFFSET = 16f;
        /// <summary>
        /// Anchor for the choice row: the last choice ends at X 286, and every choice sits at Y
        /// 194. Offset is added at draw time.
        /// </summary>
        private static readonly Vector2 DIALOG_CHOICE_BASE_POS = new Vector2(286f, 194f);
        /// <summary>
        /// Subtracted from a choice's position to place the selection arrow 11 left of the text and
        /// 2 lower, since subtracting -2 in Y adds 2.
        /// </summary>
        private static readonly Vector2 DIALOG_CHOICE_ARROW_OFFSET = new Vector2(11f, -2f);

        /// <summary>
        /// Receives the index of the selected choice when Stop runs.
        /// </summary>
        public delegate void DialogChoiceCallback(int i_choiceSelected);

        public Dialog()
        {
        }

        /// <summary>
        /// Becomes true when Play gets non-empty text, and false after Stop, or when the text ends
        /// while ClearOnDone is false.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return !m_bDone;
            }
        }

        public bool Silent
        {
            get { return m_bSilent; }
            set { m_bSilent = value; }
        }

        public Vector2 Offset
        {
            get { return m_vOffset; }
            set { m_vOffset = value; }
        }

        public int FontType
        {
            set { m_iFontType = value; }
            get { return m_iFontType; }
        }

        public Color TextColor
        {
            private get { return m_cTextColor; }
            set { m_cTextColor = value; }
        }

        /// <summary>
        /// When set, Render still shows the more-text arrow while it waits on the last line. Play
        /// resets it to false, so set it after Play.
        /// </summary>
        public bool WillHaveMoreToAdd
        {
            private get { return m_bWillHaveMoreToAdd; }
            set { m_bWillHaveMoreToAdd = value; }
        }

        public Color DropShadowColor
        {
            private get { return m_cDropShadowColor; }
            set { m_cDropShadowColor = value; }
        }

        public Vector2 DropShadowOffset
        {
            private get { return m_vDropShadowOffset; }
            set { m_vDropShadowOffset = value; }
        }

        public bool CenterText
        {
            set { m_bCenterText = value; }
            get { return m_bCenterText; }
        }

        public bool ClearOnDone
        {
            set { m_bClearOnDone = value; }
            get { return m_bClearOnDone; }
        }

        public float AutoAdvanceTimer
        {
            set { m_fAutoAdvanceTimer = value; }
            get { return m_fAutoAdvanceTimer; }
        }

        private bool OnLastLineOfDialog
        {
            get { return m_iCurrentBlock * m_iNbLinesPerBox + m_iCurrentLine + 1 >= m_sDialog.Count; }
        }

        /// <summary>
        /// True when the current line is the bottom row of the box.
        /// </summary>
        private bool OnLastBlockLine
        {
            get { return m_iCurrentLine + 1 >= m_iNbLinesPerBox; }
        }

        public Vector2 Position
        {
            set { m_vPos = value; }
            get { return m_vPos; }
        }

        /// <summary>
        /// An empty texture name leaves the box without a texture, so Render draws no box. The
        /// arrow is placed using the current Offset, so set Offset before Init.
        /// </summary>
        public void Init(string i_sBoxTexture, Vector2 i_vBoxPos, Vector2 i_vBoxSize, Vector2 i_vTextOffset, Vector2 i_vLineOffset, string i_sArrow, Vector2 i_vArrowPos)
        {
            if (i_sBoxTexture != "")
            {
                m_boxTexture = ContextManager.Singleton().LoadContent<Texture2D>(i_sBoxTexture);
            }
            m_vPos = i_vBoxPos;
            m_vSize = i_vBoxSize;
            m_vTextOffset = i_vTextOffset;
            // Text may use the box width minus the text offset on both sides. For example, a width
            // of 200 with an X offset of 10 gives 180.
            m_fTextWidth = i_vBoxSize.X - i_vTextOffset.X * 2f;
            m_vLineOffset = i_vLineOffset;
            m_moreArrowAnim.AnimationSetPath = i_sArrow;
            m_moreArrowAnim.AlignScreen = true;
            m_moreArrowAnim.SetPosition(i_vArrowPos + Offset);
            m_vArrowPos = i_vArrowPos;

            m_iNbLinesPerBox = 1;
            if (m_vLineOffset.Y > 0f)
            {
                float fHeight = i_vBoxSize.Y - i_vTextOffset.Y * 2f;
                // Lines per box is the inner height divided by the line spacing, truncated. For
                // example, (60 - 2 * 6) / 16 = 3. If the line spacing is zero or less, one line
                // per box is kept.
                m_iNbLinesPerBox = (int)(fHeight / m_vLineOffset.Y);
                global::Paris.System.Utilities.Assert.Throw(m_iNbLinesPerBox >= 0, "Box size too small");
            }
        }

        /// <summary>
        /// The callback is dropped before Stop so it is not called, and ClearOnDone is forced so
        /// the lines are cleared.
        /// </summary>
        public void Uninit()
        {
            m_callback = null;
            ClearOnDone = true;
            Stop();
        }

        /// <summary>
        /// Timed variant with no controller: each full box waits i_fDuration seconds, then
        /// advances. The duration is set after the inner Play because that Play resets it to 0.
        /// </summary>
        public void Play(string i_sText, float i_fDuration)
        {
            Play(i_sText, (BaseController)null);
            m_fWaitForNextDuration = i_fDuration;
            m_fWaitForNextTimer = i_fDuration;
        }

        /// <summary>
        /// Empty text is ignored, and the previous dialog state is kept. Choices and the callback
        /// are reset here, so the choice overload sets them afterwards.
        /// </summary>
        public void Play(string i_sText, BaseController i_baseController)
        {
            m_fWaitForNextDuration = 0f;
            if (i_sText.Length > 0)
            {
                m_bDone = false;
                m_choiceList = null;
                m_callback = null;

                m_sDialog.Add(i_sText);
                m_fDelayLetter = DIALOG_TEXT_SPEED;
                m_iCurrentLetter = 0;
                m_iCurrentLine = 0;
                m_iCurrentBlock = 0;
                m_controller = i_baseController;
                // Makes the next Tick do nothing, because m_bInit is only cleared at the end of a
                // Tick.
                m_bInit = true;
                m_bWaitForNext = false;
                WillHaveMoreToAdd = false;

                ParseText(i_sText);
            }
        }

        /// <summary>
        /// Choices are laid out from the last one back to the first. Each choice's X is the running
        /// X minus its width, and it is inserted at the front so positions match choice order. For
        /// example, with widths Yes=20 and No=14 from X 286: No sits at 272, the gap brings X to
        /// 258, and Yes sits at 238.
        /// </summary>
        public void Play(string i_sText, BaseController i_baseController, List<string> i_choices, DialogChoiceCallback i_callback)
        {
            Play(i_sText, i_baseController);

            m_choiceList = i_choices;
            m_callback = i_callback;
            m_iSelectedChoice = 0;

            Renderer renderer = Renderer.Singleton;
            m_vChoicePos.Clear();
            if (m_choiceList != null)
            {
                Vector2 vTextPos = DIALOG_CHOICE_BASE_POS;
                for (int ii = m_choiceList.Count - 1; ii >= 0; --ii)
                {
                    Vector2 vSize = renderer.MeasureString(FontType, m_choiceList[ii]);
                    vTextPos.X -= vSize.X;
                    m_vChoicePos.Insert(0, vTextPos);
                    vTextPos.X -= DIALOG_CHOICE_CHOICE_OFFSET;
                }
            }
        }

        private void ParseText(string i_sText)
        {
            Renderer renderer = Renderer.Singleton;
            m_sDialog.Clear();
            m_sDialog.Add("");
            string[] words = i_sText.Split(' ');
            int iWord = 0;
            while (iWord < words.Length)
            {
                int iSpaceLength = 0;
                int iLength = (int)renderer.MeasureString(FontType, m_sDialog[m_sDialog.Count - 1]).X;
                if (words[iWord].Contains("\n"))
                {
                    int iPos = words[iWord].IndexOf("\n");
                    string sWordWithoutReturn = " " + words[iWord].Substring(0, iPos);
                    if (iLength + (int)renderer.MeasureString(FontType, sWordWithoutReturn).X > m_fTextWidth)
                    {
                        m_sDialog.Add(words[iWord].Substring(0, iPos));
                        m_sDialog.Add("");
                    }
                    else
                    {
                        m_sDialog[m_sDialog.Count - 1] += sWordWithoutReturn;
                        m_sDialog.Add("");
                    }
                    words[iWord] = words[iWord].Substring(iPos + 1);
                }
                else
                {
                    iSpaceLength = (int)renderer.MeasureString(FontType, (" " + words[iWord])).X;
                    if (iLength + iSpaceLength > m_fTextWidth)
                    {
                        m_sDialog.Add("");
                        iLength = 0;
                    }
                    else if (m_sDialog[m_sDialog.Count - 1].Length > 0)
                    {
                        m_sDialog[m_sDialog.Count - 1] += " ";
                    }
                    m_sDialog[m_sDialog.Count - 1] += words[iWord];
                    iWord++;
                }
            }
        }

        /// <summary>
        /// Lines are cleared only when ClearOnDone is true. The callback gets m_iSelectedChoice,
        /// which stays 0 if no choice was shown.
        /// </summary>
        public void Stop()
        {
            if (ClearOnDone)
            {
                m_sDialog.Clear();
            }
            m_bDone = true;
            if (m_callback != null)
            {
                m_callback(m_iSelectedChoice);
            }
        }
        
        /// <summary>
        /// While revealing, letters appear one per DIALOG_TEXT_SPEED. At the end of a box or of the
        /// text, Tick enters the wait phase, unless the text is ending with ClearOnDone false, in
        /// which case it finishes at once. While waiting, a timer, the auto-advance countdown or an
        /// accept press calls Advance.
        /// </summary>
        public void Tick(GameTime i_gameTime)
        {
            if (IsPlaying && !m_bInit)
            {
                if (m_bWaitForNext)
                {
                    // wait for the designated amount of time
                    if (m_fWaitForNextDuration > 0f)
                    {
                        // The countdown is refilled to the full duration before advancing, so each
                        // box waits equally long.
                        m_fWaitForNextTimer -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                        if (m_fWaitForNextTimer <= 0f)
                        {
                            m_fWaitForNextTimer = m_fWaitForNextDuration;
                            Advance();
                        }
                    }
                    else
                    {
                        // Before the last line, or without choices, the arrow only animates. On
                        // the last line with choices, left and right cycle the selection with
                        // wraparound. Otherwise, hovering over a choice's measured rectangle
                        // selects it.
                        bool bLastLine = OnLastLineOfDialog;
                        if (!bLastLine || m_choiceList == null)
                        {
                            m_moreArrowAnim.Tick(i_gameTime);
                        }
                        else if (bLastLine && m_choiceList != null)
                        {
                            if (m_controller.JustPressedRight())
                            {
                                if (++m_iSelectedChoice >= m_choiceList.Count)
                                {
                                    m_iSelectedChoice = 0;
                                }
                            }
                            else if (m_controller.JustPressedLeft())
                            {
                                if (--m_iSelectedChoice < 0)
                                {
                                    m_iSelectedChoice = m_choiceList.Count - 1;
                                }
                            }
                            else
                            {
                                Vector2 vMousePos = InputManager.Singleton.GetMousePosition();
                                float fMouseMovement = InputManager.Singleton.GetMouseDeltaPosition().Length();
                                // A mouse that moved less than 0.5 leaves the selection alone, so
                                // a still cursor does not override the keys.
                                if (fMouseMovement > 0.5f)
                                {
                                    for (int ii = 0; ii < m_choiceList.Count; ++ii)
                                    {
                                        Vector2 vSize = Renderer.Singleton.MeasureString(m_choiceList[ii]);
                                        Rectangle rect = new Rectangle((int)(m_vChoicePos[ii].X + Offset.X), (int)(m_vChoicePos[ii].Y + Offset.Y), (int)(vSize.X), (int)(vSize.Y));
                                        if (rect.Contains((int)(vMousePos.X), (int)(vMousePos.Y)))
                                        {
                                            m_iSelectedChoice = ii;
                                            break;
                                        }
                                    }
                                }
                            }
                            // The arrow follows the current selection.
                            m_moreArrowAnim.SetPosition(m_vChoicePos[m_iSelectedChoice] - DIALOG_CHOICE_ARROW_OFFSET + Offset);
                            m_moreArrowAnim.Tick(i_gameTime);
                        }
                        // An AutoAdvanceTimer of 0 means only an accept press advances. Otherwise
                        // m_fAutoAdvanceDelay, armed when the wait began, counts down and then
                        // advances.
                        if (AutoAdvanceTimer == 0f)
                        {
                            if (m_controller != null && (m_controller.Accept() || m_controller.MouseAccept()))
                            {
                                Advance();
                            }
                        }
                        else
                        {
                            m_fAutoAdvanceDelay -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                            if (m_fAutoAdvanceDelay <= 0f)
                            {
                                Advance();
                            }
                        }
                    }
                }
                else
                {
                    if (m_fDelayLetter > 0f)
                    {
                        m_fDelayLetter -= (float)i_gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        // The line counts as done at index Length - 1. An empty line has Length -
                        // 1 = -1, so it is passed in a single step.
                        if (m_iCurrentLetter >= m_sDialog[m_iCurrentBlock * m_iNbLinesPerBox + m_iCurrentLine].Length - 1)
                        {
                            if (OnLastLineOfDialog || OnLastBlockLine)
                            {
                                if (OnLastLineOfDialog && !ClearOnDone)
                                {
                                    // if we don't clear out the dialog don't pause when done.
                                    m_iCurrentLetter = m_sDialog[m_iCurrentBlock * m_iNbLinesPerBox + m_iCurrentLine].Length;
                                    m_bDone = true;
                                }
                                else
                                {
                                    SetArrowAnimation();
                                    // The auto-advance countdown starts over at the beginning of
                                    // every wait.
                                    m_fAutoAdvanceDelay = AutoAdvanceTimer;
                                    m_bWaitForNext = true;
                                }
                            }
                            else
                            {
                                m_iCurrentLine++;
                                m_iCurrentLetter = 0;
                            }
                        }
                        else
                        {
                            m_iCurrentLetter++;
                        }
                        string sLine = m_sDialog[m_iCurrentBlock * m_iNbLinesPerBox + m_iCurrentLine];
                        // The delay is refilled only when the next letter is not a space. For a
                        // space it stays at or below 0, so the next Tick reveals the following
                        // letter without a pause.
                        if (!m_bDone && m_iCurrentLetter < sLine.Length && sLine[m_iCurrentLetter] != ' ')
                        {
                            m_fDelayLetter = DIALOG_TEXT_SPEED;
                        }
                    }

                    // allow the user to skip through each dialog text step by step, unless they've activated auto advance
                    if (!OnLastBlockLine && m_controller != null)
                    {
                        // Pressing accept during the reveal calls GoToEndOfBlock, so the block is
                        // completed at once.
                        if (m_controller.Accept() || m_controller.MouseAccept())
                        {
                            if (AutoAdvanceTimer == 0f)
                            {
                                GoToEndOfBlock();
                            }
                        }
                    }
                }
            }
            // Cleared on every Tick, so only the first Tick after Play is skipped.
            m_bInit = false;
        }

        /// <summary>
        /// Jumps to the box's last line, which is the smaller of lines per box and the lines left.
        /// For example, with 3 per box, 7 lines and block 2, 7 - 6 = 1 line is left, so the current
        /// line becomes 0. Render shows full lines while waiting, so the reveal appears complete.
        /// </summary>
        public void GoToEndOfBlock()
        {
            m_iCurrentLine = Math.Min(m_iNbLinesPerBox, m_sDialog.Count - m_iCurrentBlock * m_iNbLinesPerBox) - 1;
            if (OnLastLineOfDialog && !ClearOnDone)
            {
                // if we don't clear out the dialog don't pause when done.
                m_iCurrentLetter = m_sDialog[m_iCurrentBlock * m_iNbLinesPerBox + m_iCurrentLine].Length;
                m_bDone = true;
            }
            else
            {
                m_bWaitForNext = true;
            }
            SetArrowAnimation();
        }

        /// <summary>
        /// Either finishes everything through Stop or moves on to the next block's first letter. In
        /// both cases the wait ends, so the reveal starts again.
        /// </summary>
        private void Advance()
        {
            if (OnLastLineOfDialog)
            {
                // we've finished all the dialog
                Stop();
            }
            else
            {
                // go on to the next sequence of dialogs
                m_iCurrentBlock++;
                m_iCurrentLine = 0;
                m_iCurrentLetter = 0;
            }
            m_bWaitForNext = false;
        }

        /// <summary>
        /// Same last-line test as OnLastLineOfDialog. On the last line with choices, the select
        /// animation is placed on the chosen item; otherwise the more-text animation sits at the
        /// Init arrow position.
        /// </summary>
        private void SetArrowAnimation()
        {
            bool bLastLine = m_iCurrentBlock * m_iNbLinesPerBox + m_iCurrentLine >= m_sDialog.Count - 1;

            if (bLastLine && m_choiceList != null)
            {
                m_moreArrowAnim.CurrentAnimation = (int)ArrowAnimList.Select;
                m_moreArrowAnim.SetPosition(m_vChoicePos[m_iSelectedChoice] - DIALOG_CHOICE_ARROW_OFFSET + Offset);
            }
            else
            {
                m_moreArrowAnim.CurrentAnimation = (int)ArrowAnimList.Moretext;
                m_moreArrowAnim.SetPosition(m_vArrowPos + Offset);
            }
        }

        /// <summary>
        /// The box is drawn whenever it has a texture, even when no dialog plays. Text stays on
        /// screen after finishing only while ClearOnDone is false and lines remain.
        /// </summary>
        public void Render()
        {
            Renderer renderer = Renderer.Singleton;

            if (m_boxTexture != null)
            {
                renderer.DrawTexture(m_boxTexture, Vector2.Zero, Vector2.Zero, m_vPos + Offset, m_vSize, 0f, Vector2.Zero, SpriteEffects.None, Color.White, 1f);
            }

            if (IsPlaying || (!ClearOnDone && m_sDialog.Count > 0))
            {
                if (m_bWaitForNext)
                {
                    bool bLastLine = m_iCurrentBlock * m_iNbLinesPerBox + m_iCurrentLine >= m_sDialog.Count - 1;
                    if (bLastLine && m_choiceList != null)
                    {
                        if (m_moreArrowAnim.AnimationSetPath != "")
                        {
                            m_moreArrowAnim.Render(1f);
                        }

                        for (int ii = 0; ii < m_choiceList.Count; ++ii)
                        {
                            renderer.DrawText(m_vChoicePos[ii] + Offset, m_choiceList[ii], TextColor);
                            if (DropShadowOffset != Vector2.Zero)
                            {
                                renderer.DrawText(m_vChoicePos[ii] + Offset + DropShadowOffset, m_choiceList[ii], DropShadowColor);
                            }
                        }
                    }
                    else if (!bLastLine || WillHaveMoreToAdd)
                    {
                        if (m_moreArrowAnim.AnimationSetPath != "")
                        {
                            m_moreArrowAnim.Render(1f);
                        }
                    }
                }

                Vector2 vPos = m_vPos + m_vTextOffset + Offset;
                if (CenterText)
                {
                    vPos.X += m_fTextWidth / 2f;
                }
                // Draws the current block's lines up to the current line. The current line is cut
                // to the revealed letters while revealing; while waiting, every line is drawn
                // whole. The iLine < Count check handles a final block shorter than the box.
                for (int ii = 0; ii < m_iNbLinesPerBox && ii <= m_iCurrentLine; ++ii)
                {
                    int iLine = m_iNbLinesPerBox * m_iCurrentBlock + ii;
                    string sLine = "";
                    if (ii == m_iCurrentLine && !m_bWaitForNext)
                    {
                        if (m_iCurrentLetter > 0)
                        {
                            sLine = m_sDialog[iLine].Substring(0, m_iCurrentLetter);
                        }
                    }
                    else if (iLine < m_sDialog.Count)
                    {
                        sLine = m_sDialog[iLine];
                    }

                    Vector2 vHorzOffset = Vector2.Zero;
                    if (CenterText) // shift back left by half text width to center text
                    {
                        // Centering measures the full line rather than the revealed part, so
                        // letters already shown do not shift as more appear.
                        vHorzOffset.X += -renderer.MeasureString(FontType, m_sDialog[iLine]).X / 2f;
                    }
                    if (DropShadowOffset != Vector2.Zero)
                    {
                        renderer.DrawText(FontType, vPos + vHorzOffset + DropShadowOffset, sLine, DropShadowColor);
                    }
                    renderer.DrawText(FontType, vPos + vHorzOffset, sLine, TextColor);
                    vPos += m_vLineOffset;
                }
            }
        }

        private AnimatedObject2d m_moreArrowAnim = new AnimatedObject2d();

        private Texture2D m_boxTexture;
        /// <summary>
        /// Wrapped lines for every block; block b, line l is at index b * m_iNbLinesPerBox + l.
        /// </summary>
        private List<string> m_sDialog = new List<string>();
        private Vector2 m_vOffset = Vector2.Zero;
        private Vector2 m_vPos = Vector2.Zero;
        private Vector2 m_vSize = Vector2.Zero;
        private Vector2 m_vTextOffset = Vector2.Zero;
        private Vector2 m_vLineOffset = Vector2.Zero;
        private int m_iFontType;
        private Color m_cTextColor = Color.White;
        private Vector2 m_vDropShadowOffset = Vector2.Zero;
        private Color m_cDropShadowColor = Color.Black;

        private bool m_bInit = true;
        private bool m_bWaitForNext;
        private bool m_bClearOnDone = true;

        private float m_fWaitForNextDuration;
        private float m_fWaitForNextTimer;

        private int m_iCurrentLine;
        private int m_iCurrentLetter;
        private int m_iCurrentBlock;
        /// <summary>
        /// Starts true, so a new Dialog is not playing until Play.
        /// </summary>
        private bool m_bDone = true;
        private Vector2 m_vArrowPos = Vector2.Zero;
        private float m_fDelayLetter;

        /// <summary>
        /// Screen positions of the choices, without Offset, in the same order as m_choiceList.
        /// </summary>
        private List<Vector2> m_vChoicePos = new List<Vector2>();
        private List<string> m_choiceList;
        private DialogChoiceCallback m_callback;
        private int m_iSelectedChoice;
        private BaseController m_controller;

        private float m_fTextWidth;

        private int m_iNbLinesPerBox;

        private bool m_bWillHaveMoreToAdd;
        private bool m_bCenterText;

        private float m_fAutoAdvanceTimer;
        private float m_fAutoAdvanceDelay;

        private bool m_bSilent;
    }
}
