/*
 * Holds a list of menu items, tracks which one is selected, and draws them with a cursor animation
 * over the current choice. The selection changes through MoveUp and MoveDown, or through mouse
 * movement and clicks in Tick for keyboard and touch players. The Selection setter wraps past
 * either end and skips hidden or disabled items. Tick should run before Render so the cursor
 * position and each item's selected state are current. RefreshPositioning stacks items using
 * Offset, and Tick and Render then add Position2D to those positions.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.System.Input;

namespace Paris.Game.Menu.Control
{
	 /// <summary>
	 /// 1 control of options used in the menu system
	 /// </summary>
	public class SelectionMenuControl
	{
		private int m_iSelectedItem = 0;
		private List<SelectionItem> m_selectionItems = new List<SelectionItem>();
		private bool m_bReady = true;
		private bool m_bVisible = true;
		private bool m_bCentered = true;
		private Vector2 m_vPosition = Vector2.Zero;
		private Vector2 m_vCursorOffset = Vector2.Zero;
		private Vector2 m_vOffset = Vector2.Zero;
		private AnimatedObject2d m_cursorAnim = new AnimatedObject2d();
		/// <summary>
		/// A value of -1 means no move sound is set, and PlaySound checks for it.
		/// </summary>
		private int m_iMoveSound = -1;

		public SelectionMenuControl()
		{
			m_cursorAnim.AlignScreen = true;
		}

		public List<SelectionItem> Items
		{
			get { return m_selectionItems; }
		}
		public bool Ready
		{
			get { return m_bReady; }
			set { m_bReady = value; }
		}
		public bool Visible
		{
			get { return m_bVisible; }
			set { m_bVisible = value; }
		}
		public bool Centered
		{
			get { return m_bCentered; }
			set { m_bCentered = value; }
		}

		public string CursorAnim
		{
			set { m_cursorAnim.AnimationSetPath = value; }
		}
		public Vector2 Offset
		{
			get { return m_vOffset; }
			set { m_vOffset = value; }
		}
		public Vector2 CursorOffset
		{
			get { return m_vCursorOffset; }
			set { m_vCursorOffset = value; }
		}

		/// <summary>
		/// The setter keeps the selection on a usable item, stepping in the direction of the change
		/// and recursing until it lands on one.
		/// </summary>
		public int Selection
		{
			get { return m_iSelectedItem; }
			set
			{
				// We should only ever be off by one at the most
				int increment = value - m_iSelectedItem;
				// Larger jumps and no-op sets both step forward by one. For example, Reset setting
				// 0 from 0 gives a step of +1.
				if ((Math.Abs(increment) > 1) ||
					(increment == 0))
				{
					increment = (1);
				}

				m_iSelectedItem = value;

				// Only one past an end is expected. For example, with 3 items, -1 wraps to 2 and 3
				// wraps to 0.
				if (m_iSelectedItem < 0)
				{
					m_iSelectedItem = Items.Count - 1;
				}
				else if (m_iSelectedItem >= Items.Count)
				{
					m_iSelectedItem = 0;
				}

				// The Exists check stops endless recursion when every item is hidden or disabled,
				// leaving the selection on an unusable item.
				if (((Items[m_iSelectedItem].Hidden) ||
					(Items[m_iSelectedItem].Disabled)) &&
					Items.Exists(item => !item.Hidden && !item.Disabled))
				{
					Selection += increment;
				}
			}
		}
		public Vector2 Position2D
		{
			get { return m_vPosition; }
			set { m_vPosition = value; }
		}
		public int MoveSound
		{
			set { m_iMoveSound = value; }
		}

		public void Add(SelectionItem i_selectionItem)
		{
			m_selectionItems.Add(i_selectionItem);
		}
		public void Clear()
		{
			m_selectionItems.Clear();
		}
		public void Remove(SelectionItem i_selectionItem)
		{
			m_selectionItems.Remove(i_selectionItem);
		}

		public void Tick(GameTime i_gameTime)
		{
			// Specific Tick function
			m_cursorAnim.Tick(i_gameTime);

			// Mouse Handling
			if (Visible)
			{
				if ((GameInfo.Singleton.Players[0].m_inputType == InputManager.InputType.IT_Keyboard) ||
					(GameInfo.Singleton.Players[0].m_inputType == InputManager.InputType.IT_Touch))
				{
					// Mouse has moved, or button has been clicked
					Vector2 mousePos = InputManager.Singleton.GetMouseDeltaPosition();

					if ((mousePos.Length() > 0.0f) ||
						(InputManager.Singleton.IsMouseLeftJustClicked()))
					{
						// check for mouse-over an item
						for (int iCurrent = 0; iCurrent < Items.Count; iCurrent++)
						{
							// Writes the field directly, so the setter's wrap and skip of hidden
							// or disabled items does not run on mouse hover.
							if ((m_iSelectedItem != iCurrent) && (Items[iCurrent].IsMouseOver(Position2D, Centered)))
							{
								m_iSelectedItem = iCurrent;
								PlaySound();
								break;
							}
						}
					}
				}
			}

			// The guard avoids indexing an empty list. The cursor sits at the item's own position
			// plus the control and cursor offsets.
			if (Items.Count > 0)
			{
				m_cursorAnim.SetPosition(CursorOffset + Position2D + Items[Selection].Position2D);
			}

			for (int index = 0; index < Items.Count; ++index)
			{
				Items[index].Tick(Selection == index, i_gameTime);
			}
		}
		public void MoveUp()
		{
			// The sound plays only if the selection really moved. With a single usable item,
			// moving wraps back to the same index and stays silent.
			int iOld = Selection;
			Selection--;
			if (Selection != iOld)
			{
				PlaySound();
			}
		}
		public void MoveDown()
		{
			int iOld = Selection;
			Selection++;
			if (Selection != iOld)
			{
				PlaySound();
			}
		}

		private void PlaySound()
		{
			if (m_iMoveSound != -1)
			{
				AudioManager.Singleton.PlaySound(m_iMoveSound);
			}
		}

		public bool IsMouseOverAnItem()
		{
			for (int iCurrent = 0; iCurrent < Items.Count; iCurrent++)
			{
				// check for mouse-over an item
				if (Items[iCurrent].IsMouseOver(Position2D, Centered))
				{
					return true;
				}
			}
			return false;
		}

		public void Reset()
		{
			// Setting the field first makes the setter see a zero step, forced to +1, so a hidden
			// item 0 is skipped forward.
			m_iSelectedItem = 0;
			Selection = 0;
		}

		public void Render()
		{
			if (Visible)
			{
				// Render the options
				for (int index = 0; index < Items.Count; ++index)
				{
					if (!Items[index].Hidden)
					{
						// The highlight and the cursor are both shown only while Ready is set.
						Items[index].Render(Position2D, (index == Selection) && (Ready), Centered);
					}
				}

				if (Ready)
				{
					m_cursorAnim.Render();
				}
			}
		}

		/// <summary>
		/// Hidden items do not advance the layout and share the next item's position. For example,
		/// with Offset (0,30) and items A, hidden B, C, they get 0, 30 and 30.
		/// </summary>
		public void RefreshPositioning()
		{
			Vector2 current = Vector2.Zero;
			for (int index = 0; index < Items.Count; ++index)
			{
				Items[index].Position2D = current;

				if (false == Items[index].Hidden)
				{
					current += Offset;
				}
			}
		}
	}
}
