/*
 * Drives a shown C1TileControl with synthesized mouse and key messages and reads the results from
 * tile state, raised events, rendered pixels and the accessibility tree. Mouse and Key build
 * messages for the control's handle and deliver them synchronously through the protected WndProc,
 * reached by reflection. Key calls PreProcessMessage first, as a message loop would. Each test
 * gets a fresh form and control from the constructor, and Dispose disposes the form, which
 * disposes the control as its child.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.Tile;
using Xunit;

/// <summary>
/// Points at, clicks, checks and keyboard-navigates tiles on a shown control, through the
/// window messages a user's mouse and keys send, and walks its accessibility tree.
/// </summary>
public class InputTests : IDisposable
{
	/// <summary>
	/// Its 500 by 400 client area matches the bitmap that Pixel renders into.
	/// </summary>
	private readonly Form _form = new Form { ClientSize = new Size(500, 400) };
	private readonly C1TileControl _control = TestControls.Create();

	/// <summary>
	/// Two groups of 100 x 100 cells, three rows high when horizontal: a0 a1 a2 down the first
	/// column and a3 beside a0; b0 b1 b2, then b3 b4.
	/// </summary>
	public InputTests()
	{
		_control.CellWidth = 100;
		_control.CellHeight = 100;
		_form.Controls.Add(_control);
		// Docked after being added, so the control fills the whole client area.
		_control.Dock = DockStyle.Fill;
		foreach (string name in new[] { "a", "b" })
		{
			Group group = new Group();
			_control.Groups.Add(group);
			// Group a gets four tiles and b gets five, each named and captioned by group letter
			// and index.
			for (int n = 0; n < (name == "a" ? 4 : 5); n++)
				group.Tiles.Add(new Tile { Name = name + n, Text = name + n });
		}
		TestControls.ShowAwayFromPointer(_form);
	}

	public void Dispose()
	{
		_form.Dispose();
	}

	private Tile TileNamed(string name)
	{
		// The first letter picks the group, and the full name indexes its Tiles.
		return _control.Groups[name.StartsWith("a") ? 0 : 1].Tiles[name];
	}

	/// <summary>The client point at the middle of the tile (left to right, no scroll or padding).</summary>
	private static Point Middle(Tile tile)
	{
		return new Point(tile.Group.X + tile.X + tile.Width / 2, tile.Group.Y + tile.Y + tile.Height / 2);
	}

	private const int MouseMove = 0x200, LeftDown = 0x201, LeftUp = 0x202, RightDown = 0x204, RightUp = 0x205, MouseLeave = 0x2A3;

	/// <summary>A mouse message as the window gets it; buttons holds the MK_ flags of the held buttons.</summary>
	private void Mouse(int message, int buttons, Point point)
	{
		// wParam carries the held-button bits (1 for left, 2 for right), and lParam packs y into
		// the high 16 bits and x into the low ones; (50, 35) gives 35 << 16 | 50 = 2293810.
		WndProc(Message.Create(_control.Handle, message, (IntPtr)buttons, (IntPtr)((point.Y << 16) | point.X)));
	}

	private void WndProc(Message message)
	{
		// Invoking Control.WndProc's MethodInfo on the instance dispatches to the control's
		// override, so the message reaches the control's own handling without a message loop.
		typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_control, new object[] { message });
	}

	/// <summary>A key press as the message loop delivers it: pre-processing, then the window procedure.</summary>
	private void Key(Keys key)
	{
		// 0x100 is WM_KEYDOWN, with the key code in wParam.
		Message message = Message.Create(_control.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
		// When PreProcessMessage reports the key as handled, the window procedure must not see it
		// as well.
		if (!_control.PreProcessMessage(ref message)) WndProc(message);
	}

	private Color Pixel(int x, int y)
	{
		using (Bitmap bitmap = new Bitmap(500, 400))
		{
			// Renders the whole control on every call, so the pixel reflects the current hot and
			// pressed state.
			_control.DrawToBitmap(bitmap, new Rectangle(0, 0, 500, 400));
			return bitmap.GetPixel(x, y);
		}
	}

	private Template DisabledTemplate()
	{
		// Tiles given this template count as disabled in the tests below.
		Template template = new Template { Enabled = false };
		_control.Templates.Add(template);
		return template;
	}

	[Fact]
	public void ClickingATileShowsItPressedThenRaisesClickAndTileClicked()
	{
		Tile tile = TileNamed("a0");
		List<string> events = new List<string>();
		tile.Click += delegate { events.Add("Click"); };
		_control.TileClicked += (sender, e) => events.Add("TileClicked " + e.Tile.Name);
		int background = _control.BackColor.ToArgb();

		Mouse(LeftDown, 1, Middle(tile));
		// While a0 is pressed, pixel (1, 36) near its top-left corner shows the control
		// background, so the pressed tile is drawn smaller; after the release the tile covers that
		// pixel again.
		Assert.Equal(background, Pixel(1, 36).ToArgb());
		Mouse(LeftUp, 0, Middle(tile));

		// The tile's own Click comes before the control's TileClicked.
		Assert.Equal(new[] { "Click", "TileClicked a0" }, events);
		Assert.NotEqual(background, Pixel(1, 36).ToArgb());
	}

	[Fact]
	public void HoverMakesTheTileHotWithItsToolTipAndLeavingCoolsIt()
	{
		Tile a0 = TileNamed("a0"), a1 = TileNamed("a1");
		a0.ToolTipText = "First tile";
		int background = _control.BackColor.ToArgb();
		// A local function that reads the private _toolTip field on each call.
		ToolTip ShownToolTip() => (ToolTip)typeof(C1TileControl).GetField("_toolTip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_control);

		Mouse(MouseMove, 0, Middle(a0));
		Assert.True(a0.IsHot);
		Assert.Equal("First tile", ShownToolTip().GetToolTip(_control));
		// Pixel (50, 34) differs from the background only while a0 is hot.
		Assert.NotEqual(background, Pixel(50, 34).ToArgb());

		Mouse(MouseMove, 0, Middle(a1));
		Assert.False(a0.IsHot);
		Assert.True(a1.IsHot);
		// a1 has no tool tip text, so moving onto it clears the tip.
		Assert.Equal("", ShownToolTip().GetToolTip(_control));
		Assert.Equal(background, Pixel(50, 34).ToArgb());

		// The leave message clears the hot tile.
		Mouse(MouseLeave, 0, Point.Empty);
		Assert.False(a1.IsHot);
	}

	[Fact]
	public void ReleasingElsewhereOrOnADisabledTileDoesNotClick()
	{
		int clicks = 0;
		_control.TileClicked += delegate { clicks++; };
		Tile a0 = TileNamed("a0"), a3 = TileNamed("a3");
		a3.Template = DisabledTemplate();

		// Pressing on a0 and releasing over a1 clicks neither tile, and a0's border is gone
		// afterwards.
		Mouse(LeftDown, 1, Middle(a0));
		Mouse(MouseMove, 1, Middle(TileNamed("a1")));
		Mouse(LeftUp, 0, Middle(TileNamed("a1")));
		Assert.Equal(0, a0.BorderThickness);

		Mouse(MouseMove, 0, Middle(a3));
		Mouse(LeftDown, 1, Middle(a3));
		// A disabled tile never turns hot and gets no border when pressed.
		Assert.False(a3.IsHot);
		Assert.Equal(0, a3.BorderThickness);
		Mouse(LeftUp, 0, Middle(a3));
		// Enter on a focused disabled tile does not click either, so clicks stays 0 throughout.
		_control.FocusedTile = a3;
		Key(Keys.Enter);
		Assert.Equal(0, clicks);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheRightButtonChecksAndUnchecksOnlyWhenAllowed(bool allow)
	{
		// Runs once with checking allowed and once without; without it, every right-button effect
		// below is absent.
		_control.AllowChecking = allow;
		Tile tile = TileNamed("a1");
		Point middle = Middle(tile);
		List<string> events = new List<string>();
		tile.Click += delegate { events.Add("Click"); };
		tile.CheckedChanged += delegate { events.Add("CheckedChanged " + tile.Checked); };
		_control.TileChecked += (sender, e) => events.Add("TileChecked " + e.Tile.Name);
		_control.TileUnchecked += (sender, e) => events.Add("TileUnchecked " + e.Tile.Name);

		Mouse(RightDown, 2, middle);
		// While the right button is down, an allowed tile shows as pressed, with shifted content
		// and an inverted check mark.
		Assert.Equal(allow, tile.ContentOffset > 0 && tile.IsCheckInverted);
		Mouse(RightUp, 0, middle);
		Assert.Equal(allow, tile.Checked);
		Assert.Equal(0, tile.ContentOffset);
		Assert.False(tile.IsCheckInverted);

		Mouse(RightDown, 2, middle);
		// Releasing over a2 cancels, leaving Checked as the first click set it.
		Mouse(RightUp, 0, Middle(TileNamed("a2")));
		Assert.Equal(allow, tile.Checked);

		Mouse(RightDown, 2, middle);
		// A second full right click unchecks. CheckedChanged comes before TileChecked or
		// TileUnchecked, and the right button raises no Click.
		Mouse(RightUp, 0, middle);
		Assert.False(tile.Checked);
		Assert.Equal(allow ? new[] { "CheckedChanged True", "TileChecked a1", "CheckedChanged False", "TileUnchecked a1" } : new string[0], events);
	}

	/// <summary>
	/// Each focused name follows the key in the same position. In the first row, Right at b3 and
	/// Down at b4 leave focus where it is, and Left from b1 crosses back to a1. In right-to-left
	/// mode Left moves forward (a0, a3, b0) and Right moves back. In vertical mode, with nothing
	/// focused, the first Right focuses a0 rather than moving, Up from b4 reaches b0, and Left at
	/// a0 stays.
	/// </summary>
	[Theory]
	[InlineData(false, false, "Home Right Right Right Right Down Down Left Left Up End", "a0 a3 b0 b3 b3 b4 b4 b1 a1 a0 b4")]
	[InlineData(false, true, "Home Left Left Right Right Right Down", "a0 a3 b0 a3 a0 a0 a1")]
	[InlineData(true, false, "Right Right Down Down Up End Up Home Left", "a0 a1 b1 b1 a1 b4 b0 a0 a0")]
	public void ArrowsHomeAndEndMoveTheFocus(bool vertical, bool rightToLeft, string keys, string focused)
	{
		if (vertical) _control.Orientation = LayoutOrientation.Vertical;
		if (rightToLeft) _control.RightToLeft = RightToLeft.Yes;
		List<string> names = new List<string>();
		foreach (string key in keys.Split(' '))
		{
			Key((Keys)Enum.Parse(typeof(Keys), key));
			names.Add(_control.FocusedTile.Name);
		}
		Assert.Equal(focused, string.Join(" ", names));
	}

	[Fact]
	public void EnterAndSpaceClickTheFocusedTileBeforeTheAcceptButton()
	{
		List<string> clicked = new List<string>();
		Button accept = new Button();
		accept.Click += delegate { clicked.Add("accept"); };
		_form.Controls.Add(accept);
		_form.AcceptButton = accept;
		_control.TileClicked += (sender, e) => clicked.Add(e.Tile.Name);
		// With no tile focused, Enter falls through to the form's AcceptButton; once b1 is
		// focused, Enter and Space both click b1 and the accept button is not clicked.
		Key(Keys.Enter);
		_control.FocusedTile = TileNamed("b1");
		Key(Keys.Enter);
		Key(Keys.Space);
		Assert.Equal(new[] { "accept", "b1", "b1" }, clicked);
	}

	[Theory]
	[InlineData(false, false, 61, 50, "a0")]
	[InlineData(false, false, 59, 50, null)]
	[InlineData(false, false, 145, 50, null)]
	[InlineData(false, false, 155, 50, "a3")]
	[InlineData(false, false, 385, 160, "b4")]
	[InlineData(false, true, 21, 160, "b4")]
	[InlineData(false, true, 19, 160, null)]
	[InlineData(false, true, 438, 50, "a0")]
	[InlineData(false, true, 441, 50, null)]
	[InlineData(true, false, 175, 305, "b4")]
	[InlineData(true, false, 175, 295, null)]
	public void GetTileAtFollowsScrollPaddingAndRightToLeft(bool vertical, bool rightToLeft, int x, int y, string expected)
	{
		if (vertical) _control.Orientation = LayoutOrientation.Vertical;
		if (rightToLeft) _control.RightToLeft = RightToLeft.Yes;
		// Padding is 60 on the left, 10 at the top and 20 on the right. Hits inside padding return
		// nothing: x 59 misses while 61 hits a0, and 145 falls between a0 and a3. In right-to-left
		// mode the sides swap, so hits end at 440 on the right and start at 20 on the left.
		_control.Padding = new Padding(60, 10, 20, 0);
		_control.FocusedTile = TileNamed("b4");
		// Focusing b4 scrolls it into view, and the expected points already include that scroll.
		Assert.Equal(vertical ? -120 : -20, _control.ScrollOffset);
		Tile tile = _control.GetTileAt(new Point(x, y));
		Assert.Equal(expected, tile == null ? null : tile.Name);
	}

	[Fact]
	public void NextAndPreviousEndWhenTheTilesSitOutOfOrder()
	{
		// Manual placement puts a1 in row 3, below a2 in row 2, so screen order differs from
		// collection order.
		_control.AutomaticLayout = false;
		TileNamed("a1").TopCell = 3;
		TileNamed("a2").TopCell = 2;
		AccessibleObject child = _control.AccessibilityObject.Navigate(AccessibleNavigation.FirstChild), last = null;
		// Capped at 20 steps so that a navigation cycle fails the assertion rather than hanging;
		// the loop must end on a null child.
		for (int n = 0; child != null && n < 20; n++, child = child.Navigate(AccessibleNavigation.Next)) last = child;
		Assert.Null(child);
		Assert.Equal("b4", last.Name);
		child = last;
		for (int n = 0; child != null && n < 20; n++, child = child.Navigate(AccessibleNavigation.Previous)) last = child;
		Assert.Null(child);
		Assert.Equal("a0", last.Name);
	}

	[Fact]
	public void TheAccessibilityTreeListsAndWalksTheVisibleEnabledTiles()
	{
		TileNamed("a3").Template = DisabledTemplate();
		// The disabled a3 and the hidden b4 are left out of the children.
		TileNamed("b4").Visible = false;
		AccessibleObject root = _control.AccessibilityObject;
		List<string> children = new List<string>();
		for (int n = 0; n < root.GetChildCount(); n++) children.Add(root.GetChild(n).Name);
		Assert.Equal("a0 a1 a2 b0 b1 b2 b3", string.Join(" ", children));

		List<string> walk = new List<string>();
		for (AccessibleObject child = root.Navigate(AccessibleNavigation.FirstChild); child != null && walk.Count < 20; child = child.Navigate(AccessibleNavigation.Next))
			walk.Add(child.Name);
		Assert.Equal(children, walk);
		walk.Clear();
		for (AccessibleObject child = root.Navigate(AccessibleNavigation.LastChild); child != null && walk.Count < 20; child = child.Navigate(AccessibleNavigation.Previous))
			walk.Insert(0, child.Name);
		Assert.Equal(children, walk);

		AccessibleObject a0 = root.GetChild(0);
		// Right from a0 reaches b0 because the disabled a3 is skipped, and Up from the top row
		// gives null.
		Assert.Equal("b0", a0.Navigate(AccessibleNavigation.Right).Name);
		Assert.Equal("a1", a0.Navigate(AccessibleNavigation.Down).Name);
		Assert.Null(a0.Navigate(AccessibleNavigation.Up));

		Point screen = _control.PointToScreen(Middle(TileNamed("a1")));
		Assert.Equal("a1", root.HitTest(screen.X, screen.Y).Name);
		screen = _control.PointToScreen(Middle(TileNamed("a3")));
		// Hit testing over a disabled tile returns the root itself.
		Assert.Same(root, root.HitTest(screen.X, screen.Y));

		// GetFocused stays null until a tile is focused.
		Assert.Null(root.GetFocused());
		_control.FocusedTile = TileNamed("b1");
		Assert.Equal("b1", root.GetFocused().Name);

		int clicks = 0;
		_control.TileClicked += delegate { clicks++; };
		// Child 4 is b1 in the listed order, and its default action clicks it.
		root.GetChild(4).DoDefaultAction();
		Assert.Equal(1, clicks);
	}
}
