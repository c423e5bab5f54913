/*
 * Exercises scrolling in a docked tile control on a 400 by 300 form that holds five groups of four
 * tiles, more than the view can show. The nested Shown fixture builds and shows the control, reads
 * its private scroll bar by reflection, and sends left-button and wheel events straight into the
 * control's protected On* handlers. Only PointerAt moves the real cursor, which the hold-repeat
 * checks need. The tests then compare ScrollOffset, which runs from 0 down to the negative
 * OffsetLimit, and the lengths of the bar's parts, and they check rendered pixels through
 * DrawToBitmap.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.Tile;
using Xunit;

/// <summary>
/// Scrolling through a shown control whose groups do not fit: the drawn scroll bar (arrows, page
/// regions, thumb), the mouse wheel and ScrollToTile, horizontally and vertically, left to right
/// and right to left. Mouse events go through the control's own handlers.
/// </summary>
public class ScrollingTests
{
	/// <summary>
	/// Owns the form and the control for one test. Dispose disposes the form, and WinForms disposes
	/// the docked control with it.
	/// </summary>
	private sealed class Shown : IDisposable
	{
		internal readonly Form Form;
		internal readonly C1TileControl Control;
		internal readonly TileScrollBar Bar;
		/// <summary>
		/// Mirrored is set only for a horizontal right-to-left layout, so a vertical bar keeps Prev
		/// and Next in place even when the rtl flag is passed.
		/// </summary>
		internal readonly bool Vertical, Mirrored;

		internal Shown(bool vertical = false, bool rtl = false)
		{
			Vertical = vertical;
			Mirrored = rtl && !vertical;
			// With cells of 110 by 90, five groups of four tiles overflow this client area in
			// either orientation. ArrowsAndPagesStepAndStopAtBothEnds asserts that the limit lies
			// more than two pages away.
			Form = new Form { ClientSize = new Size(400, 300) };
			Control = TestControls.Create();
			Control.CellWidth = 110;
			Control.CellHeight = 90;
			if (vertical) Control.Orientation = LayoutOrientation.Vertical;
			if (rtl) Control.RightToLeft = RightToLeft.Yes;
			for (int g = 0; g < 5; g++)
			{
				Group group = new Group();
				Control.Groups.Add(group);
				for (int t = 0; t < 4; t++) group.Tiles.Add(new Tile());
			}
			Form.Controls.Add(Control);
			Control.Dock = DockStyle.Fill;
			// The form is shown and its queued messages are pumped before the bar's regions and
			// the offset limit are read.
			Form.Show();
			Application.DoEvents();
			// GetField returns null if the private field is not named "_scrollBar", and the
			// GetValue call then throws.
			Bar = (TileScrollBar)typeof(C1TileControl).GetField("_scrollBar", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Control);
			// Parks the real cursor over the middle of the control, so a leftover position over
			// the bar cannot affect hold-repeat checks.
			PointerAway();
		}

		internal int Offset { get { return Control.ScrollOffset; } }
		internal int Limit { get { return Control.OffsetLimit; } }
		/// <summary>
		/// One step is a cell plus the spacing along the scroll axis, so horizontally it is 110 +
		/// CellSpacing.
		/// </summary>
		internal int Step { get { return Control.CellSpacing + (Vertical ? Control.CellHeight : Control.CellWidth); } }
		/// <summary>
		/// The visible layout length from internal fields. A page click moves the offset by this
		/// amount.
		/// </summary>
		internal int Page { get { return Vertical ? Control._layoutViewHeight : Control._layoutViewWidth; } }

		/// <summary>The parts that move toward the end and the start of the content.</summary>
		internal ScrollRegion ArrowToEnd { get { return Mirrored ? ScrollRegion.Prev : ScrollRegion.Next; } }
		internal ScrollRegion ArrowToStart { get { return Mirrored ? ScrollRegion.Next : ScrollRegion.Prev; } }
		internal ScrollRegion PageToEnd { get { return Mirrored ? ScrollRegion.PagePrev : ScrollRegion.PageNext; } }
		internal ScrollRegion PageToStart { get { return Mirrored ? ScrollRegion.PageNext : ScrollRegion.PagePrev; } }

		/// <summary>
		/// Length of a bar part along the scroll axis. A page region shrinks to 0 when the thumb
		/// touches its end, and the tests use this to locate the thumb.
		/// </summary>
		internal int Extent(ScrollRegion region)
		{
			Rectangle rect = Bar.GetRegion(region);
			return Vertical ? rect.Height : rect.Width;
		}

		internal Point Center(ScrollRegion region)
		{
			Rectangle rect = Bar.GetRegion(region);
			return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
		}

		/// <summary>
		/// The thumb has no region of its own here. Its centre is the midpoint between the end of
		/// PagePrev and the start of PageNext, so PagePrev ending at 50 and PageNext starting at
		/// 130 give 90. On the cross axis it is the middle of PagePrev.
		/// </summary>
		internal Point Thumb
		{
			get
			{
				Rectangle before = Bar.GetRegion(ScrollRegion.PagePrev), after = Bar.GetRegion(ScrollRegion.PageNext);
				return Vertical ? new Point(before.X + before.Width / 2, (before.Bottom + after.Top) / 2)
					: new Point((before.Right + after.Left) / 2, before.Y + before.Height / 2);
			}
		}

		/// <summary>A point moved by the given distance toward the end of the content.</summary>
		internal Point TowardEnd(Point point, int distance)
		{
			// Vertical content always ends at the bottom. A mirrored horizontal bar has its end on
			// the left, so X decreases.
			if (Vertical) point.Y += distance;
			else point.X += Mirrored ? -distance : distance;
			return point;
		}

		/// <summary>
		/// Calls a protected Control method by name. Invoking the base MethodInfo dispatches
		/// virtually, so C1TileControl's override runs.
		/// </summary>
		internal void Raise(string name, EventArgs e)
		{
			typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Control, new object[] { e });
		}

		/// <summary>
		/// Down and Up report one click. Drag reports zero clicks with the left button down, which
		/// is a move during a held press.
		/// </summary>
		internal void Down(Point p) { Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
		internal void Up(Point p) { Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
		internal void Drag(Point p) { Raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0)); }
		/// <summary>
		/// The wheel point 200,150 is the middle of the 400 by 300 client area. A positive delta
		/// moves toward the start, and each 120 is one notch.
		/// </summary>
		internal void Wheel(int delta) { Raise("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 200, 150, delta)); }
		/// <summary>
		/// Down and Up follow each other with no message pumping in between, so the repeat timer
		/// cannot add steps to a click.
		/// </summary>
		internal void Click(Point p) { Down(p); Up(p); }
		internal void Click(ScrollRegion region) { Click(Center(region)); }
		/// <summary>
		/// The hold test moves only the real cursor between RepeatScroll calls, which shows that
		/// repeating depends on where the cursor actually is.
		/// </summary>
		internal void PointerAt(Point p) { Cursor.Position = Control.PointToScreen(p); }
		internal void PointerAway() { PointerAt(new Point(Control.Width / 2, Control.Height / 2)); }

		/// <summary>
		/// The caller disposes the returned bitmap.
		/// </summary>
		internal Bitmap Render()
		{
			Bitmap bitmap = new Bitmap(Control.Width, Control.Height);
			Control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, Control.Size));
			return bitmap;
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}

	[Fact]
	public void ScrollBarArrowMovesTheContent()
	{
		using (Shown shown = new Shown())
		{
			Tile tile = shown.Control.Groups[0].Tiles[2];
			tile.BackColor = Color.Red;
			Padding padding = shown.Control.Padding;
			// The +5 places the sample point inside tile 2 of group 0, clear of its edge, in
			// control coordinates.
			Point where = new Point(padding.Left + tile.X + 5, padding.Top + tile.Y + 5);
			using (Bitmap bitmap = shown.Render())
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(where.X, where.Y).ToArgb());

			shown.Click(ScrollRegion.Next);

			// One Next click moves the content one step, so the red tile is then found Step pixels
			// to the left.
			Assert.Equal(-shown.Step, shown.Offset);
			using (Bitmap bitmap = shown.Render())
			{
				Assert.NotEqual(Color.Red.ToArgb(), bitmap.GetPixel(where.X, where.Y).ToArgb());
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(where.X - shown.Step, where.Y).ToArgb());
			}
		}
	}

	[Theory]
	[InlineData(false, false)]
	[InlineData(false, true)]
	[InlineData(true, false)]
	[InlineData(true, true)]
	public void ArrowsAndPagesStepAndStopAtBothEnds(bool vertical, bool rtl)
	{
		using (Shown shown = new Shown(vertical, rtl))
		{
			int step = shown.Step, page = shown.Page, limit = shown.Limit;
			// Needs at least two full pages of travel, so two page clicks both move a full page
			// without reaching the limit.
			Assert.True(limit < -2 * page);
			// At offset 0 the thumb touches the start, so the page region toward the start has no
			// length.
			Assert.Equal(0, shown.Extent(shown.PageToStart));

			// An arrow click toward the start at offset 0 is clamped and leaves the offset at 0.
			shown.Click(shown.ArrowToStart);
			Assert.Equal(0, shown.Offset);
			shown.Click(shown.ArrowToEnd);
			Assert.Equal(-step, shown.Offset);
			Assert.True(shown.Extent(shown.PageToStart) > 0);
			shown.Click(shown.ArrowToStart);
			Assert.Equal(0, shown.Offset);

			shown.Click(shown.PageToEnd);
			Assert.Equal(-page, shown.Offset);
			shown.Click(shown.PageToEnd);
			Assert.Equal(-2 * page, shown.Offset);
			shown.Click(shown.PageToStart);
			Assert.Equal(-page, shown.Offset);
			// Half a page before the limit, a page click would overshoot, so it stops at the
			// limit. Say the limit is -900 and the page is 300: the offset is set to -750, the
			// page click would give -1050, and it is clamped to -900.
			shown.Control.ScrollOffset = limit + page / 2;
			shown.Click(shown.PageToEnd);
			Assert.Equal(limit, shown.Offset);
			Assert.Equal(0, shown.Extent(shown.PageToEnd));
			shown.Click(shown.ArrowToEnd);
			Assert.Equal(limit, shown.Offset);
			shown.Click(shown.ArrowToStart);
			Assert.Equal(limit + step, shown.Offset);

			// From -page/2 a page toward the start would reach +page/2, so it is clamped to 0.
			shown.Control.ScrollOffset = -page / 2;
			shown.Click(shown.PageToStart);
			Assert.Equal(0, shown.Offset);
			Assert.Equal(0, shown.Extent(shown.PageToStart));
		}
	}

	/// <summary>
	/// No vertical right-to-left case appears, because Mirrored is false for every vertical bar and
	/// that case would repeat (true, false).
	/// </summary>
	[Theory]
	[InlineData(false, false)]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void ThumbDragMapsPointerTravelToTheOffsetRange(bool vertical, bool rtl)
	{
		using (Shown shown = new Shown(vertical, rtl))
		{
			int limit = shown.Limit;
			// The thumb's free travel is the sum of both page regions: the bar minus its arrows
			// and the thumb.
			int free = shown.Extent(ScrollRegion.PagePrev) + shown.Extent(ScrollRegion.PageNext);
			Point from = shown.Thumb;
			shown.Down(from);
			shown.Drag(shown.TowardEnd(from, free / 3));
			// Pointer travel maps linearly onto the offset range and is truncated to int. With
			// free 300, travel 100 and limit -900, the offset is -300. Note that free / 3 is
			// divided as an integer first.
			Assert.Equal((int)((double)(free / 3) * limit / free), shown.Offset);
			// The page region toward the start grows by the pointer's travel, within a pixel of
			// rounding.
			Assert.InRange(shown.Extent(shown.PageToStart), free / 3 - 1, free / 3 + 1);
			shown.Up(shown.TowardEnd(from, free / 3));

			from = shown.Thumb;
			shown.Down(from);
			// Dragging past either end clamps the offset to the limit or to 0.
			shown.Drag(shown.TowardEnd(from, free * 2));
			Assert.Equal(limit, shown.Offset);
			shown.Up(shown.TowardEnd(from, free * 2));

			from = shown.Thumb;
			shown.Down(from);
			shown.Drag(shown.TowardEnd(from, -free * 2));
			Assert.Equal(0, shown.Offset);
			shown.Up(shown.TowardEnd(from, -free * 2));
			// After Up no drag is in progress, so a later move with the button flag set does not
			// scroll.
			shown.Drag(shown.TowardEnd(from, free));
			Assert.Equal(0, shown.Offset);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WheelStepsByACellPerNotchAndStopsAtBothEnds(bool vertical)
	{
		using (Shown shown = new Shown(vertical))
		{
			int step = shown.Step;
			// Wheeling toward the start at offset 0 is clamped. Each notch toward the end moves
			// one step, so -240 moves two.
			shown.Wheel(120);
			Assert.Equal(0, shown.Offset);
			shown.Wheel(-120);
			Assert.Equal(-step, shown.Offset);
			shown.Wheel(-240);
			Assert.Equal(-3 * step, shown.Offset);
			shown.Wheel(120);
			Assert.Equal(-2 * step, shown.Offset);
			// Fifty notches run past the end and stop at the limit, where the page region toward
			// the end has no length.
			shown.Wheel(-120 * 50);
			Assert.Equal(shown.Limit, shown.Offset);
			Assert.Equal(0, shown.Extent(ScrollRegion.PageNext));
		}
	}

	/// <summary>
	/// Runs the message loop for the given time so the control's timers can fire. It busy-waits and
	/// returns only when the time has passed.
	/// </summary>
	private static void Pump(int milliseconds)
	{
		DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
		while (DateTime.Now < until) Application.DoEvents();
	}

	/// <summary>A click takes one step; held, the part repeats while the pointer stays on it.</summary>
	[Fact]
	public void HeldPartRepeatsOnlyWhileThePointerIsOverIt()
	{
		using (Shown shown = new Shown())
		{
			int step = shown.Step;
			Point arrow = shown.Center(ScrollRegion.Next);
			shown.PointerAt(arrow);
			shown.Down(arrow);
			// Pressing an arrow records it as the held part and steps once at once. After 100 ms
			// the timer has not yet added a step.
			Assert.Equal(ScrollRegion.Next, shown.Control.HeldScrollRegion);
			Pump(100);
			Assert.Equal(-step, shown.Offset);
			// A direct RepeatScroll call acts as one timer tick would.
			shown.Control.RepeatScroll();
			Assert.Equal(-2 * step, shown.Offset);
			shown.PointerAway();
			// With the cursor off the arrow, a repeat does not step.
			shown.Control.RepeatScroll();
			Assert.Equal(-2 * step, shown.Offset);
			shown.PointerAt(arrow);
			// KeyboardDelay settings 0 to 3 stand for about 250 to 1000 ms, so (delay + 1) * 250
			// plus 300 ms waits past the first repeat delay and into repeating.
			Pump((SystemInformation.KeyboardDelay + 1) * 250 + 300);
			int held = shown.Offset;
			Assert.True(held < -3 * step, "the timer repeats the step while the arrow is held");
			shown.Up(arrow);
			Assert.Equal(ScrollRegion.None, shown.Control.HeldScrollRegion);
			// After Up no part is held, so neither a direct repeat nor the timer moves the offset.
			shown.Control.RepeatScroll();
			Pump(200);
			Assert.Equal(held, shown.Offset);

			// A held page region stops once the thumb reaches the pointer.
			shown.Control.ScrollOffset = 0;
			Rectangle page = shown.Bar.GetRegion(ScrollRegion.PageNext);
			// Two pixels into PageNext, just past the thumb. One page jump carries the thumb over
			// this point, so repeating stops.
			Point near = new Point(page.X + 2, page.Y + page.Height / 2);
			shown.PointerAt(near);
			shown.Down(near);
			Assert.Equal(-shown.Page, shown.Offset);
			shown.Control.RepeatScroll();
			Assert.Equal(-shown.Page, shown.Offset);
			shown.Up(near);
			// Near the far end of the region the thumb never reaches the pointer before the limit.
			// Ten repeats are more than enough to clamp there.
			Point far = new Point(page.Right - 2, near.Y);
			shown.PointerAt(far);
			shown.Down(far);
			for (int n = 0; n < 10; n++) shown.Control.RepeatScroll();
			Assert.Equal(shown.Limit, shown.Offset);
			shown.Up(far);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ScrollToTileBringsTheTileIntoViewEntirelyOrPartly(bool vertical)
	{
		using (Shown shown = new Shown(vertical))
		{
			C1TileControl control = shown.Control;
			Group group = control.Groups[2];
			Tile tile = group.Tiles[3];
			int start = vertical ? group.Y + tile.Y : group.X + tile.X;
			int length = vertical ? tile.Height : tile.Width;
			int view = shown.Page;

			// From offset 0 a partly hidden tile is scrolled only as far as needed, so its far
			// edge meets the view's end. With view 380, start 500 and length 110, the offset
			// becomes -230.
			control.ScrollToTile(tile, false);
			Assert.Equal(view - start - length, shown.Offset);
			Tile first = control.Groups[0].Tiles[0];
			control.ScrollToTile(first, true);
			// With true, the tile's start is aligned to the view's start. The test expects
			// -first.Y vertically and 0 horizontally.
			Assert.Equal(vertical ? -first.Y : 0, shown.Offset);

			// The tile is cut in half at the view's start. With false it stays where it is, and
			// with true it is moved fully into view at the start.
			shown.Control.ScrollOffset = -start - length / 2;
			control.ScrollToTile(tile, false);
			Assert.Equal(-start - length / 2, shown.Offset);
			control.ScrollToTile(tile, true);
			Assert.Equal(-start, shown.Offset);

			// The tile is cut in half at the view's end. With true its far edge is brought to the
			// end of the view.
			shown.Control.ScrollOffset = view - start - length / 2;
			control.ScrollToTile(tile, true);
			Assert.Equal(view - start - length, shown.Offset);
		}
	}

	[Theory]
	[InlineData(false, false)]
	[InlineData(false, true)]
	[InlineData(true, false)]
	[InlineData(true, true)]
	public void ThumbIsPaintedWhereTheOffsetPutsIt(bool vertical, bool rtl)
	{
		using (Shown shown = new Shown(vertical, rtl))
		{
			shown.Control.SBThumbInnerColor = Color.Red;
			// Sample points sit just inside each arrow, 5 pixels past its inner edge toward the
			// other end. The red thumb covers the start point at offset 0 and the end point at the
			// limit.
			Point start = shown.TowardEnd(shown.Center(shown.ArrowToStart), shown.Extent(shown.ArrowToStart) / 2 + 5);
			Point end = shown.TowardEnd(shown.Center(shown.ArrowToEnd), -shown.Extent(shown.ArrowToEnd) / 2 - 5);
			int red = Color.Red.ToArgb();
			using (Bitmap bitmap = shown.Render())
			{
				Assert.Equal(red, bitmap.GetPixel(start.X, start.Y).ToArgb());
				Assert.NotEqual(red, bitmap.GetPixel(end.X, end.Y).ToArgb());
			}
			shown.Control.ScrollOffset = shown.Limit;
			using (Bitmap bitmap = shown.Render())
			{
				Assert.NotEqual(red, bitmap.GetPixel(start.X, start.Y).ToArgb());
				Assert.Equal(red, bitmap.GetPixel(end.X, end.Y).ToArgb());
			}
		}
	}

	[Fact]
	public void ArrowColouringCoversEveryPixelOfAnImageWithoutAlpha()
	{
		// A 24 bpp bitmap has no alpha channel. Colorize still paints every pixel, and the corner
		// pixel at 3,3 is checked.
		using (Bitmap source = new Bitmap(4, 4, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
		{
			using (Graphics g = Graphics.FromImage(source)) g.Clear(Color.White);
			using (Bitmap arrow = (Bitmap)ArrowStyle.Colorize(source, Color.Red))
				Assert.Equal(Color.Red.ToArgb(), arrow.GetPixel(3, 3).ToArgb());
		}
	}
}
