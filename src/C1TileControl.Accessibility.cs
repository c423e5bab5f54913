/*
 * Exposes the tile control and its tiles to accessibility clients. TileControlAccessibleObject
 * stands for the whole control and lists as children only the visible, enabled tiles of visible
 * groups, creating a new TileAccessibleObject on each request. TileAccessibleObject reports one
 * tile's name, role, state and screen bounds, and passes navigation and focus requests on to
 * C1TileControl.
 */
using C1.Win.Tile;

internal class TileAccessibleObject : System.Windows.Forms.AccessibleObject
{
	protected Tile tile;

	public TileAccessibleObject(Tile tile)
	{
		this.tile = tile;
	}

	public override string Description
	{
		get
		{
			string result = tile.AccessibleDescription;
			if (result.Length == 0)
				result = base.Description;
			return result;
		}
	}

	public override string Name
	{
		get
		{
			// The fallback order is AccessibleName, then Name, then Text, then ToolTipText. A tile
			// with no accessible name and no Name but with Text "Mail" reports "Mail".
			string result = tile.AccessibleName;
			if (result.Length == 0)
			{
				result = tile.Name;
				if (string.IsNullOrEmpty(result))
				{
					result = tile.Text;
					if (result.Length == 0)
						result = tile.ToolTipText;
				}
			}
			return result;
		}
		set
		{
			tile.AccessibleName = value;
		}
	}

	public override System.Windows.Forms.AccessibleRole Role
	{
		get
		{
			var result = tile.AccessibleRole;
			if (result == System.Windows.Forms.AccessibleRole.Default)
				result = System.Windows.Forms.AccessibleRole.PushButton;
			return result;
		}
	}

	public override System.Windows.Forms.AccessibleStates State
	{
		get
		{
			// Focusable is always set. Focused and Checked are added from the tile, and Offscreen
			// is added when the tile's screen rectangle misses the padded client area.
			var result = System.Windows.Forms.AccessibleStates.Focusable;
			if (tile.HasFocus)
				result |= System.Windows.Forms.AccessibleStates.Focused;
			if (tile.Checked)
				result |= System.Windows.Forms.AccessibleStates.Checked;
			var tileBounds = this.TileBounds;
			var controlBounds = this.ControlBounds;
			tileBounds.X += controlBounds.X;
			tileBounds.Y += controlBounds.Y;
			// Example: the control area is at screen (100,100) and sized 400x300, and the tile
			// bounds (0,350,80,80) shift to (100,450). The intersection with y 100..400 is empty,
			// so the tile is Offscreen.
			tileBounds.Intersect(controlBounds);
			if ((tileBounds.Width <= 0) || (tileBounds.Height <= 0))
				result |= System.Windows.Forms.AccessibleStates.Offscreen;
			return result;
		}
	}

	public override System.Drawing.Rectangle Bounds
	{
		get
		{
			// Unlike State and HitTest, these bounds are not clipped, so a tile that is partly
			// scrolled out reports its full rectangle.
			var tileBounds = this.TileBounds;
			var controlBounds = this.ControlBounds;
			tileBounds.X += controlBounds.X;
			tileBounds.Y += controlBounds.Y;
			return tileBounds;
		}
	}

	public override System.Windows.Forms.AccessibleObject Parent
	{
		get { return tile.TileControl.AccessibilityObject; }
	}

	public override string DefaultAction
	{
		get
		{
			var desc = tile.AccessibleDefaultActionDescription;
			if (desc.Length == 0)
				desc = "Click";
			return desc;
		}
	}

	public override void DoDefaultAction()
	{
		tile.PerformClick();
	}

	private System.Drawing.Rectangle TileBounds
	{
		get
		{
			var group = tile.Group;
			var tileControl = group.TileControl;
			// The position is the group offset plus the tile offset, then moved by ScrollOffset
			// along the scrolling axis only. With group.X 20, tile.X 30 and ScrollOffset 100 under
			// horizontal scrolling, X becomes 150. Callers add the ControlBounds origin to this
			// result.
			var rect = new System.Drawing.Rectangle(group.X + tile.X, group.Y + tile.Y, tile.Width, tile.Height);
			if (tileControl.IsHorizontalScroll)
				rect.X += tileControl.ScrollOffset;
			else
				rect.Y += tileControl.ScrollOffset;
			if (tileControl.IsRightToLeft)
				rect.X = tileControl.ControlXToDisplayRect(rect.X, rect.Width);
			return rect;
		}
	}

	private System.Drawing.Rectangle ControlBounds
	{
		get
		{
			var control = tile.TileControl;
			// Client area in screen coordinates, shrunk by the padding returned from
			// MirrorPadding. If that padding is left 10, right 20, top 5 and bottom 5, a client at
			// (100,50) sized 400x300 gives (110,55) sized 370x290.
			var rect = control.RectangleToScreen(control.ClientRectangle);
			var padding = TileHelper.MirrorPadding(control.Padding, control.IsRightToLeft);
			rect.Width -= padding.Horizontal;
			rect.X += padding.Left;
			rect.Height -= padding.Vertical;
			rect.Y += padding.Top;
			return rect;
		}
	}

	public override System.Windows.Forms.AccessibleObject HitTest(int x, int y)
	{
		var tileBounds = this.TileBounds;
		var controlBounds = this.ControlBounds;
		tileBounds.X += controlBounds.X;
		tileBounds.Y += controlBounds.Y;
		tileBounds.Intersect(controlBounds);
		// Only the visible part of the tile is hit-testable; a point over a scrolled-out portion
		// returns null.
		if ((tileBounds.Width > 0) && (tileBounds.Height > 0) && tileBounds.Contains(x, y))
			return this;
		return null;
	}

	public override System.Windows.Forms.AccessibleObject Navigate(System.Windows.Forms.AccessibleNavigation navdir)
	{
		Tile nextTile = null;
		var control = tile.TileControl;
		// The direction is mirrored for right-to-left first. Previous and Next temporarily switch
		// on PassthroughNavigation and map to Up/Down (group-or-tile steps) under horizontal
		// scrolling, or to Left/Right (tile steps) otherwise. Other directions, such as
		// FirstChild, find nothing and return null.
		var oldNav = control.PassthroughNavigation;
		switch (TileHelper.MirrorNavigation(navdir, control.IsRightToLeft))
		{
			case System.Windows.Forms.AccessibleNavigation.Previous:
				control.PassthroughNavigation = true;
				if (control.IsHorizontalScroll)
					goto case System.Windows.Forms.AccessibleNavigation.Up;
				else
					goto case System.Windows.Forms.AccessibleNavigation.Left;
			case System.Windows.Forms.AccessibleNavigation.Next:
				control.PassthroughNavigation = true;
				if (control.IsHorizontalScroll)
					goto case System.Windows.Forms.AccessibleNavigation.Down;
				else
					goto case System.Windows.Forms.AccessibleNavigation.Right;
			case System.Windows.Forms.AccessibleNavigation.Up:
				nextTile = control.GetPrevGroupOrTile(tile);
				break;
			case System.Windows.Forms.AccessibleNavigation.Down:
				nextTile = control.GetNextGroupOrTile(tile);
				break;
			case System.Windows.Forms.AccessibleNavigation.Right:
				nextTile = control.GetNextTile(tile);
				break;
			case System.Windows.Forms.AccessibleNavigation.Left:
				nextTile = control.GetPrevTile(tile);
				break;
		}
		// Restores the caller's setting so that the temporary passthrough for Previous and Next
		// does not remain on the control.
		control.PassthroughNavigation = oldNav;
		if (nextTile != null)
			return new TileAccessibleObject(nextTile);
		return null;
	}

	public override void Select(System.Windows.Forms.AccessibleSelection flags)
	{
		// Flags containing TakeFocus only make this tile the control's FocusedTile; any other
		// flags go to the base.
		if ((flags & System.Windows.Forms.AccessibleSelection.TakeFocus) == System.Windows.Forms.AccessibleSelection.TakeFocus)
		{
			tile.TileControl.FocusedTile = tile;
		}
		else
			base.Select(flags);
	}
}

internal class TileControlAccessibleObject : System.Windows.Forms.Control.ControlAccessibleObject
{
	public TileControlAccessibleObject(C1TileControl control) : base(control)
	{
	}

	public override System.Drawing.Rectangle Bounds
	{
		get
		{
			// Owner.Bounds is in the parent's coordinates, hence the conversion through the
			// parent; without a parent the result is Empty.
			var parent = Owner.Parent;
			if (parent != null)
				return parent.RectangleToScreen(Owner.Bounds);
			return System.Drawing.Rectangle.Empty;
		}
	}

	public override System.Windows.Forms.AccessibleRole Role
	{
		get
		{
			var result = Owner.AccessibleRole;
			if (result != System.Windows.Forms.AccessibleRole.Default)
				return result;
			return System.Windows.Forms.AccessibleRole.Pane;
		}
	}

	public override string Name
	{
		get
		{
			var result = Owner.AccessibleName;
			if (string.IsNullOrEmpty(result))
				result = Owner.Name;
			if (!string.IsNullOrEmpty(result))
				return result;
			return "Tile Control";
		}
		set
		{
			Owner.AccessibleName = value;
		}
	}

	public override System.Windows.Forms.AccessibleObject GetFocused()
	{
		var focused = ((C1TileControl)Owner).FocusedTile;
		if (focused != null)
			return new TileAccessibleObject(focused);
		return null;
	}

	public override System.Windows.Forms.AccessibleObject GetSelected()
	{
		return null;
	}

	public override System.Windows.Forms.AccessibleObject GetChild(int index)
	{
		// Indexes the same visible, enabled tiles that GetChildCount counts, rebuilt on every
		// call; an index outside 0..Count-1 gives null.
		var items = this.EnumVisibleTiles();
		if ((index >= 0) && (index < items.Count))
			return new TileAccessibleObject(items[index]);
		return null;
	}

	public override int GetChildCount()
	{
		return this.EnumVisibleTiles().Count;
	}

	public override System.Windows.Forms.AccessibleObject HitTest(int x, int y)
	{
		var control = (C1TileControl)Owner;
		// The screen point is converted to client coordinates for GetTileAt. A disabled tile at
		// that point is passed over, and the control itself answers if the point lies in its
		// bounds.
		var point = control.PointToClient(new System.Drawing.Point(x, y));
		var tile = control.GetTileAt(point);
		if ((tile != null) && tile.Enabled)
			return new TileAccessibleObject(tile);
		if (Bounds.Contains(x, y))
			return this;
		return null;
	}

	public override System.Windows.Forms.AccessibleObject Navigate(System.Windows.Forms.AccessibleNavigation navdir)
	{
		if ((navdir == System.Windows.Forms.AccessibleNavigation.FirstChild) || (navdir == System.Windows.Forms.AccessibleNavigation.LastChild))
		{
			var control = (C1TileControl)Owner;
			var tile = (navdir == System.Windows.Forms.AccessibleNavigation.FirstChild) ? control.GetFirstTile() : control.GetLastTile();
			if (tile != null)
				return new TileAccessibleObject(tile);
			return null;
		}

		return base.Navigate(navdir);
	}

	private System.Collections.Generic.List<Tile> EnumVisibleTiles()
	{
		// Walks the groups in collection order and their tiles in order, skipping hidden groups
		// and any tile that is hidden or disabled; 24 is only the starting capacity.
		var result = new System.Collections.Generic.List<Tile>(24);
		var groups = ((C1TileControl)Owner).Groups;
		for (int i = 0; i < groups.Count; i++)
		{
			var group = groups[i];
			if (group.Visible)
			{
				var tiles = group.Tiles;
				for (int j = 0; j < tiles.Count; j++)
				{
					var tile = tiles[j];
					if (tile.Visible && tile.Enabled)
						result.Add(tile);
				}
			}
		}
		return result;
	}
}
