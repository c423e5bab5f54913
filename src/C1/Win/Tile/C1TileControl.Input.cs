using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	public partial class C1TileControl
	{
		#region Fields

		/// <summary>How far a pressed tile's edges move in, before DPI scaling.</summary>
		private const int PressedInset = LayoutDefaults.BorderWidth;

		private Tile _focusedTile;
		private Tile _hotTile;
		private Tile _pressedTile;
		private MouseButtons _pressedButton;
		private bool _passthroughNavigation;
		private ToolTip _toolTip;

		#endregion

		#region Events

		/// <summary>Occurs when a tile is clicked.</summary>
		[C1Category("Action")]
		[C1Description("C1TileControl.TileClicked", "Occurs when a tile is clicked.")]
		public event EventHandler<TileEventArgs> TileClicked;

		/// <summary>Occurs when a tile is checked.</summary>
		[C1Category("Action")]
		[C1Description("C1TileControl.TileChecked", "Occurs when a tile is checked.")]
		public event EventHandler<TileEventArgs> TileChecked;

		/// <summary>Occurs when a tile is unchecked.</summary>
		[C1Category("Action")]
		[C1Description("C1TileControl.TileUnchecked", "Occurs when a tile is unchecked.")]
		public event EventHandler<TileEventArgs> TileUnchecked;

		/// <summary>Raises the TileClicked event.</summary>
		protected virtual void OnTileClicked(TileEventArgs e)
		{
			if (TileClicked != null) TileClicked(this, e);
		}

		/// <summary>Raises the TileChecked event.</summary>
		protected virtual void OnTileChecked(TileEventArgs e)
		{
			if (TileChecked != null) TileChecked(this, e);
		}

		/// <summary>Raises the TileUnchecked event.</summary>
		protected virtual void OnTileUnchecked(TileEventArgs e)
		{
			if (TileUnchecked != null) TileUnchecked(this, e);
		}

		/// <summary>A tile was clicked.</summary>
		internal void RaiseTileClicked(Tile tile)
		{
			OnTileClicked(new TileEventArgs(tile));
		}

		/// <summary>A tile was checked.</summary>
		internal void RaiseTileChecked(Tile tile)
		{
			OnTileChecked(new TileEventArgs(tile));
		}

		/// <summary>A tile was unchecked.</summary>
		internal void RaiseTileUnchecked(Tile tile)
		{
			OnTileUnchecked(new TileEventArgs(tile));
		}

		#endregion

		#region Focus and navigation

		/// <summary>
		/// Gets or sets the tile that has the keyboard focus; setting it brings the tile into view.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Tile FocusedTile
		{
			get
			{
				Tile tile = _focusedTile;
				return tile != null && IsShownTile(tile) ? tile : null;
			}
			set
			{
				if (value != null && !ReferenceEquals(value.TileControl, this)) value = null;
				Tile old = _focusedTile;
				if (!ReferenceEquals(old, value))
				{
					_focusedTile = value;
					if (old != null)
					{
						old.HasFocus = false;
						InvalidateTile(old);
					}
					if (value != null)
					{
						value.HasFocus = true;
						ScrollToTile(value, true);
						InvalidateTile(value);
					}
				}
			}
		}

		/// <summary>
		/// Lets the Next and Previous moves go on across the ends of rows, columns and groups, in
		/// the tiles' order.
		/// </summary>
		internal bool PassthroughNavigation
		{
			get { return _passthroughNavigation; }
			set { _passthroughNavigation = value; }
		}

		/// <summary>
		/// Returns the enabled, visible tile under a point of the client area, or null.
		/// </summary>
		public Tile GetTileAt(Point point)
		{
			Padding padding = TileHelper.MirrorPadding(Padding, IsRightToLeft);
			int x = point.X - padding.Left, y = point.Y - padding.Top;
			if (x < 0 || y < 0 || x >= ViewWidth || y >= ViewHeight) return null;
			if (IsRightToLeft) x = ControlXToDisplayRect(x, 1);
			if (IsHorizontalScroll) x -= _scrollOffset;
			else y -= _scrollOffset;
			foreach (Tile tile in GetNavigableTiles())
			{
				if (GetContentRectangle(tile).Contains(x, y)) return tile;
			}
			return null;
		}

		/// <summary>Returns the first enabled, visible tile, or null.</summary>
		public Tile GetFirstTile()
		{
			List<Tile> tiles = GetNavigableTiles();
			return tiles.Count > 0 ? tiles[0] : null;
		}

		/// <summary>Returns the last enabled, visible tile, or null.</summary>
		public Tile GetLastTile()
		{
			List<Tile> tiles = GetNavigableTiles();
			return tiles.Count > 0 ? tiles[tiles.Count - 1] : null;
		}

		/// <summary>Returns the nearest tile to the right of the tile, or null.</summary>
		public Tile GetNextTile(Tile tile)
		{
			return FindNeighbor(tile, 1, 0);
		}

		/// <summary>Returns the nearest tile to the left of the tile, or null.</summary>
		public Tile GetPrevTile(Tile tile)
		{
			return FindNeighbor(tile, -1, 0);
		}

		/// <summary>Returns the nearest tile below the tile, in its group or the next one, or null.</summary>
		public Tile GetNextGroupOrTile(Tile tile)
		{
			return FindNeighbor(tile, 0, 1);
		}

		/// <summary>Returns the nearest tile above the tile, in its group or the previous one, or null.</summary>
		public Tile GetPrevGroupOrTile(Tile tile)
		{
			return FindNeighbor(tile, 0, -1);
		}

		/// <summary>
		/// The enabled, visible tiles of the visible groups, in group order and then tile order.
		/// </summary>
		private List<Tile> GetNavigableTiles()
		{
			List<Tile> result = new List<Tile>();
			for (int g = 0; g < _groups.Count; g++)
			{
				Group group = _groups[g];
				if (!group.Visible) continue;
				TileCollection tiles = group.Tiles;
				for (int n = 0; n < tiles.Count; n++)
				{
					Tile tile = tiles[n];
					if (tile.Visible && tile.Enabled) result.Add(tile);
				}
			}
			return result;
		}

		private static Rectangle GetContentRectangle(Tile tile)
		{
			Group group = tile.Group;
			return new Rectangle(group.X + tile.X, group.Y + tile.Y, tile.Width, tile.Height);
		}

		/// <summary>
		/// The nearest tile in the direction (dx, dy) in content coordinates, among the tiles that
		/// share part of the tile's row (left, right) or column (up, down): the closest along the
		/// direction, then the one best lined up with it. With PassthroughNavigation the move keeps
		/// to the tiles' order (only later tiles for right or down, earlier ones for left or up), so
		/// a walk of Next or Previous ends; when there is none it goes on to the next or previous
		/// tile in order.
		/// </summary>
		private Tile FindNeighbor(Tile tile, int dx, int dy)
		{
			if (tile == null || !IsShownTile(tile)) return null;
			List<Tile> tiles = GetNavigableTiles();
			int index = tiles.IndexOf(tile);
			bool forward = dx + dy > 0;
			Rectangle from = GetContentRectangle(tile);
			Tile best = null;
			long bestScore = long.MaxValue;
			for (int n = 0; n < tiles.Count; n++)
			{
				if (n == index || (_passthroughNavigation && (forward ? n < index : n > index))) continue;
				Rectangle to = GetContentRectangle(tiles[n]);
				int along, across;
				if (dx != 0)
				{
					if (to.Bottom <= from.Top || to.Top >= from.Bottom) continue;
					along = dx > 0 ? to.Left - from.Right : from.Left - to.Right;
					across = Math.Abs(to.Top - from.Top);
				}
				else
				{
					if (to.Right <= from.Left || to.Left >= from.Right) continue;
					along = dy > 0 ? to.Top - from.Bottom : from.Top - to.Bottom;
					across = Math.Abs(to.Left - from.Left);
				}
				if (along < 0) continue;
				long score = ((long)along << 32) + across;
				if (score < bestScore)
				{
					bestScore = score;
					best = tiles[n];
				}
			}
			if (best == null && _passthroughNavigation)
			{
				index += forward ? 1 : -1;
				if (index >= 0 && index < tiles.Count) best = tiles[index];
			}
			return best;
		}

		/// <summary>True when the tile is visible in a visible group of this control.</summary>
		private bool IsShownTile(Tile tile)
		{
			Group group = tile.Group;
			return group != null && ReferenceEquals(group.TileControl, this) && _groups.Contains(group)
				&& group.Visible && tile.Visible;
		}

		private void InvalidateTile(Tile tile)
		{
			tile.TakeNeedsRender();
			if (tile.Group != null) tile.Group.Invalidate();
		}

		/// <summary>
		/// The groups changed: the layout follows, and the focused tile is dropped once it has left
		/// the control; with selectFirst the focus moves to the first tile instead, and with scroll
		/// that tile is brought into view.
		/// </summary>
		internal void _UpdateCurrentTile(bool selectFirst, bool scroll)
		{
			RefreshLayout(true);
			Tile tile = _focusedTile;
			if (tile == null || !IsShownTile(tile))
			{
				if (tile != null) tile.HasFocus = false;
				_focusedTile = null;
				if (selectFirst) FocusedTile = GetFirstTile();
				if (scroll && _focusedTile != null) ScrollToTile(_focusedTile, true);
			}
		}

		#endregion

		#region Mouse

		/// <summary>
		/// Ends the mouse handling that was under way: the pressed tile is released without a click,
		/// the hot tile cools down and a held scroll bar button stops repeating.
		/// </summary>
		internal void CancelMouseActions()
		{
			ReleasePressedTile();
			SetHotTile(null);
			if (_scrollRegion != ScrollRegion.None)
				EndScrollRepeat();
		}

		/// <summary>
		/// A tile's checked state changed, so a check gesture under way is over: the pressed tile's
		/// content goes back in place.
		/// </summary>
		internal void EndCheckGesture()
		{
			if (_pressedButton == MouseButtons.Right)
				ReleasePressedTile();
		}

		private void ReleasePressedTile()
		{
			Tile tile = _pressedTile;
			_pressedTile = null;
			_pressedButton = MouseButtons.None;
			if (tile != null)
			{
				tile.BorderThickness = 0;
				tile.ContentOffset = 0;
				tile.IsCheckInverted = false;
				InvalidateTile(tile);
			}
		}

		private void SetHotTile(Tile tile)
		{
			Tile old = _hotTile;
			if (ReferenceEquals(old, tile)) return;
			_hotTile = tile;
			if (old != null)
			{
				old.IsHot = false;
				InvalidateTile(old);
			}
			string toolTip = string.Empty;
			if (tile != null)
			{
				tile.IsHot = true;
				InvalidateTile(tile);
				toolTip = tile.ToolTipText;
			}
			if (_toolTip == null && toolTip.Length > 0) _toolTip = new ToolTip();
			if (_toolTip != null) _toolTip.SetToolTip(this, toolTip);
		}

		/// <summary>
		/// A press on the scroll bar goes to it. A left press on a tile shows it pressed; a right
		/// press, where AllowChecking is on, moves its content and shows the check it would get.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (CanFocus && !Focused) Focus();
			if (OffsetLimit < 0 && _scrollBar.HandleMouseDown(e)) return;
			ReleasePressedTile();
			Tile tile = GetTileAt(e.Location);
			if (tile == null) return;
			if (e.Button == MouseButtons.Left)
			{
				_pressedTile = tile;
				_pressedButton = MouseButtons.Left;
				tile.BorderThickness = -PressedInset;
			}
			else if (e.Button == MouseButtons.Right && _allowChecking)
			{
				_pressedTile = tile;
				_pressedButton = MouseButtons.Right;
				tile.ContentOffset = TileHelper.ScaleInt(PressedInset);
				tile.IsCheckInverted = true;
			}
		}

		/// <summary>
		/// Releasing the left button on the pressed, enabled tile clicks it; releasing the right
		/// button on it checks or unchecks it.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			Tile tile = _pressedTile;
			if (tile != null && e.Button == _pressedButton)
			{
				bool over = ReferenceEquals(GetTileAt(e.Location), tile);
				if (over && e.Button == MouseButtons.Right)
				{
					// The check change ends the gesture through EndCheckGesture.
					tile.Checked = !tile.Checked;
					ReleasePressedTile();
				}
				else
				{
					ReleasePressedTile();
					if (over) tile.PerformClick();
				}
			}
			if (OffsetLimit < 0) _scrollBar.HandleMouseUp(e);
		}

		/// <summary>Tracks the tile under the pointer and the scroll bar's hover state.</summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (OffsetLimit < 0) _scrollBar.HandleMouseMove(e);
			SetHotTile(GetTileAt(e.Location));
		}

		/// <summary>The tile under the pointer is no longer hot once the pointer leaves.</summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			SetHotTile(null);
			if (OffsetLimit < 0 && _scrollBar.RefreshHoverState()) InvalidateScrollBar();
		}

		/// <summary>A press under way, on a tile or a scroll bar part, ends when the control loses the mouse.</summary>
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
			if (!Capture)
			{
				ReleasePressedTile();
				if (_scrollRegion != ScrollRegion.None)
					EndScrollRepeat();
			}
		}

		private void DisposeInput()
		{
			if (_toolTip != null)
			{
				_toolTip.Dispose();
				_toolTip = null;
			}
			if (_repeatTimer != null)
			{
				_repeatTimer.Dispose();
				_repeatTimer = null;
			}
		}

		#endregion

		#region Keyboard

		/// <summary>
		/// The arrow keys, Home and End move the focus between tiles; Enter clicks the focused tile,
		/// so it goes to the control rather than to the form's accept button while a tile has the focus.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Home:
				case Keys.End:
					return true;
				case Keys.Enter:
					return FocusedTile != null;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// The arrow keys move the focus to the nearest tile that way, Home and End to the first and
		/// last tile, and Enter and Space click the focused tile.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled) return;
			Tile current = FocusedTile;
			Tile next = null;
			bool rtl = IsRightToLeft;
			switch (e.KeyCode)
			{
				case Keys.Left:
					next = current == null ? GetFirstTile() : rtl ? GetNextTile(current) : GetPrevTile(current);
					break;
				case Keys.Right:
					next = current == null ? GetFirstTile() : rtl ? GetPrevTile(current) : GetNextTile(current);
					break;
				case Keys.Up:
					next = current == null ? GetFirstTile() : GetPrevGroupOrTile(current);
					break;
				case Keys.Down:
					next = current == null ? GetFirstTile() : GetNextGroupOrTile(current);
					break;
				case Keys.Home:
					next = GetFirstTile();
					break;
				case Keys.End:
					next = GetLastTile();
					break;
				case Keys.Enter:
				case Keys.Space:
					if (current != null)
					{
						current.PerformClick();
						e.Handled = true;
					}
					return;
				default:
					return;
			}
			if (next != null) FocusedTile = next;
			e.Handled = true;
		}

		#endregion

		#region Accessibility

		/// <summary>Creates the accessibility object that lists the tiles.</summary>
		protected override AccessibleObject CreateAccessibilityInstance()
		{
			return new TileControlAccessibleObject(this);
		}

		#endregion
	}
}
