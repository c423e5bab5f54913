using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.Tile;
using Xunit;

/// <summary>
/// Touch on the tile control. Off Windows the recognizer takes no window messages, so the tests
/// feed touch frames to a handler made on the control's recognizer and its own hit area, as the
/// recognizer does for a contact that goes down on the view.
/// </summary>
public class TouchTests
{
	#region Helpers

	/// <summary>
	/// Passes the steps on to the control's hit area and keeps the args of the last one that may
	/// carry overpan (an end carries none).
	/// </summary>
	private class Recorder : HitArea
	{
		private readonly HitArea _inner;
		internal GestureArgs Last;

		internal Recorder(HitArea inner)
		{
			_inner = inner;
		}

		public void OnGestureStart(GestureArgs args)
		{
			_inner.OnGestureStart(args);
		}

		public void OnGestureUpdate(GestureArgs args)
		{
			_inner.OnGestureUpdate(args);
			if (!args.IsEnd) Last = args;
		}
	}

	/// <summary>A 400 by 300 control on a shown form with one group of 30 tiles.</summary>
	private static C1TileControl Show(LayoutOrientation orientation, bool rtl, Padding padding)
	{
		C1TileControl control = TestControls.Create();
		control.Orientation = orientation;
		control.RightToLeft = rtl ? RightToLeft.Yes : RightToLeft.No;
		control.Padding = padding;
		Group group = new Group();
		control.Groups.Add(group);
		for (int n = 0; n < 30; n++) group.Tiles.Add(new Tile());
		TestControls.Show(control, 400, 300);
		return control;
	}

	private static void Close(C1TileControl control)
	{
		control.FindForm().Dispose();
	}

	/// <summary>One frame with a single contact (id 1) at the point; no point lifts it.</summary>
	private static void Frame(TouchHandler handler, int milliseconds, PointF? point)
	{
		handler.ActiveIds.Clear();
		handler.Touches.Clear();
		if (point.HasValue)
		{
			handler.ActiveIds.Add(1);
			handler.Touches.Add(new TouchPoint(1, point.Value.X, point.Value.Y));
		}
		handler.ProcessFrame(milliseconds * 10000L);
	}

	/// <summary>
	/// A finger goes down at the point, moves by (dx, dy) in steps of 10 ms and lifts; returns the
	/// time of the lift in milliseconds.
	/// </summary>
	private static int Drag(TouchHandler handler, PointF start, float dx, float dy, int steps)
	{
		Frame(handler, 0, start);
		for (int n = 1; n <= steps; n++)
			Frame(handler, n * 10, new PointF(start.X + dx * n / steps, start.Y + dy * n / steps));
		Frame(handler, steps * 10, null);
		return steps * 10;
	}

	/// <summary>
	/// A handler of the control's recognizer for the area (by default the control's own hit area
	/// at the point), listed among the recognizer's targets as a contact going down makes it.
	/// </summary>
	private static TouchHandler Touch(C1TileControl control, PointF point, HitArea area = null)
	{
		area = area ?? control.HitTestTouch(point.X, point.Y);
		Assert.NotNull(area);
		TouchHandler handler = new TouchHandler(control.Gestures, area);
		FieldInfo targets = typeof(GestureRecognizer).GetField("_targets", BindingFlags.Instance | BindingFlags.NonPublic);
		((System.Collections.Generic.List<TouchHandler>)targets.GetValue(control.Gestures)).Add(handler);
		return handler;
	}

	/// <summary>Raises one of the recognizer's events as Windows' touch-made mouse messages do.</summary>
	private static void Raise(C1TileControl control, string name, Point point)
	{
		FieldInfo field = typeof(GestureRecognizer).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
		EventHandler<PointerEventArgs> handler = (EventHandler<PointerEventArgs>)field.GetValue(control.Gestures);
		Assert.NotNull(handler);
		handler(control.Gestures, new PointerEventArgs(point.X, point.Y));
	}

	#endregion

	[Fact]
	public void FingerDragScrollsTheContentByItsTravel()
	{
		C1TileControl control = Show(LayoutOrientation.Horizontal, false, Padding.Empty);
		try
		{
			PointF start = new PointF(300, 100);
			Tile underFinger = control.GetTileAt(Point.Round(start));
			Assert.NotNull(underFinger);

			Drag(Touch(control, start), start, -100, 0, 4);

			Assert.Equal(-100, control.ScrollOffset);
			Assert.Same(underFinger, control.GetTileAt(new Point(200, 100)));
		}
		finally
		{
			Close(control);
		}
	}

	/// <summary>
	/// The content follows the finger along the scroll direction only, mirrored in right-to-left
	/// layout; (forwardX, forwardY) is the finger's way that scrolls forward.
	/// </summary>
	[Theory]
	[InlineData(LayoutOrientation.Horizontal, true, 1, 0)]
	[InlineData(LayoutOrientation.Vertical, false, 0, -1)]
	[InlineData(LayoutOrientation.Vertical, true, 0, -1)]
	public void DragFollowsTheFingerAlongTheScrollDirectionOnly(LayoutOrientation orientation, bool rtl, int forwardX, int forwardY)
	{
		C1TileControl control = Show(orientation, rtl, Padding.Empty);
		try
		{
			PointF start = new PointF(200, 200);
			Tile underFinger = control.GetTileAt(Point.Round(start));
			Assert.NotNull(underFinger);
			// 60 forward and 40 across, which the content does not follow.
			float dx = forwardX * 60 + forwardY * 40, dy = forwardY * 60 + forwardX * 40;

			Drag(Touch(control, start), start, dx, dy, 4);

			Assert.Equal(-60, control.ScrollOffset);
			Assert.Same(underFinger, control.GetTileAt(new Point(200 + forwardX * 60, 200 + forwardY * 60)));
		}
		finally
		{
			Close(control);
		}
	}

	/// <summary>
	/// Past either end the offset stays clamped and the part of the finger's travel beyond it
	/// goes out as overpan on the scroll axis, in the finger's screen direction.
	/// </summary>
	[Theory]
	[InlineData(LayoutOrientation.Horizontal, false, -1, 0)]
	[InlineData(LayoutOrientation.Horizontal, true, 1, 0)]
	[InlineData(LayoutOrientation.Vertical, false, 0, -1)]
	public void ClampsAtBothEndsAndReportsTheOverpan(LayoutOrientation orientation, bool rtl, int forwardX, int forwardY)
	{
		C1TileControl control = Show(orientation, rtl, Padding.Empty);
		try
		{
			PointF start = new PointF(200, 150);
			int limit = control.OffsetLimit;
			Assert.True(limit < -100);

			// Back from 10 past the start: 10 scrolls, 20 goes past.
			control.ScrollOffset = -10;
			Recorder recorder = new Recorder(control.HitTestTouch(start.X, start.Y));
			Drag(Touch(control, start, recorder), start, -forwardX * 30, -forwardY * 30, 3);
			Assert.Equal(0, control.ScrollOffset);
			Assert.Equal(-forwardX * 20, recorder.Last.OffsetX);
			Assert.Equal(-forwardY * 20, recorder.Last.OffsetY);

			// Forward from 10 before the end.
			control.ScrollOffset = limit + 10;
			recorder = new Recorder(control.HitTestTouch(start.X, start.Y));
			Drag(Touch(control, start, recorder), start, forwardX * 30, forwardY * 30, 3);
			Assert.Equal(limit, control.ScrollOffset);
			Assert.Equal(forwardX * 20, recorder.Last.OffsetX);
			Assert.Equal(forwardY * 20, recorder.Last.OffsetY);
		}
		finally
		{
			Close(control);
		}
	}

	/// <summary>
	/// After a quick release the content glides on as the recognizer's frames tick, slowing by
	/// 0.002 px/ms² until it stops, past the pointer leave that follows the lift; a finger held
	/// still before it lifts leaves no glide. The glide's clock starts at the recognizer's last
	/// input time, which off Windows stays 0.
	/// </summary>
	[Fact]
	public void GlidesOnAfterAQuickReleaseThenStops()
	{
		C1TileControl control = Show(LayoutOrientation.Vertical, false, Padding.Empty);
		try
		{
			for (int n = 0; n < 60; n++) control.Groups[0].Tiles.Add(new Tile());
			PointF start = new PointF(200, 250);
			// 2 px/ms upward (the sideways part is not followed): a glide of 2² / (2 · 0.002) = 1000 px.
			int released = Drag(Touch(control, start), start, 60, -80, 4);
			Assert.Equal(-80, control.ScrollOffset);
			// Windows 8 follows each lift with a pointer leave, which resets the targets.
			typeof(GestureRecognizer).GetMethod("ResetTargets", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control.Gestures, null);

			int previous = control.ScrollOffset;
			for (int t = released + 100; t < 1000; t += 100)
			{
				control.Gestures.FlushFrames(t * 10000L);
				Assert.True(control.ScrollOffset < previous, "glides on at " + t + " ms");
				previous = control.ScrollOffset;
			}
			control.Gestures.FlushFrames(1100 * 10000L);
			control.Gestures.FlushFrames(1500 * 10000L);
			Assert.InRange(control.ScrollOffset, -1081, -1079);

			// Held still for 300 ms before lifting.
			control.ScrollOffset = -500;
			TouchHandler handler = Touch(control, start);
			Frame(handler, 0, start);
			Frame(handler, 10, new PointF(200, 230));
			Frame(handler, 20, new PointF(200, 210));
			Frame(handler, 320, new PointF(200, 210));
			Frame(handler, 320, null);
			control.Gestures.FlushFrames(1000 * 10000L);
			Assert.Equal(-540, control.ScrollOffset);
		}
		finally
		{
			Close(control);
		}
	}

	/// <summary>
	/// A tap, and the second tap of a double tap, click the tile under it; a secondary tap checks
	/// and unchecks it where AllowChecking is on. The points are logical units, which at 96 DPI are client pixels.
	/// </summary>
	[Fact]
	public void TapClicksAndSecondaryTapChecksTheTileAtThePoint()
	{
		C1TileControl control = Show(LayoutOrientation.Horizontal, false, Padding.Empty);
		try
		{
			control.ScrollOffset = -100;
			Point point = new Point(200, 100);
			Tile tile = control.GetTileAt(point);
			Assert.NotNull(tile);
			Tile clicked = null;
			control.TileClicked += (sender, e) => clicked = e.Tile;

			Raise(control, "Tap", point);
			Assert.Same(tile, clicked);
			clicked = null;
			Raise(control, "DoubleTap", point);
			Assert.Same(tile, clicked);

			Raise(control, "SecondaryTap", point);
			Assert.False(tile.Checked);
			control.AllowChecking = true;
			Raise(control, "SecondaryTap", point);
			Assert.True(tile.Checked);
			Raise(control, "SecondaryTap", point);
			Assert.False(tile.Checked);
		}
		finally
		{
			Close(control);
		}
	}

	/// <summary>Only points of the view, the client area less the padding (mirrored in right-to-left layout), pan.</summary>
	[Theory]
	[InlineData(false, 45, 100, false)]
	[InlineData(false, 55, 100, true)]
	[InlineData(false, 395, 100, true)]
	[InlineData(false, 100, 5, false)]
	[InlineData(false, 100, 295, false)]
	[InlineData(false, 405, 100, false)]
	[InlineData(true, 5, 100, true)]
	[InlineData(true, 345, 100, true)]
	[InlineData(true, 355, 100, false)]
	public void HitTestGivesTheAreaOnlyInsideTheView(bool rtl, float x, float y, bool inside)
	{
		C1TileControl control = Show(LayoutOrientation.Horizontal, rtl, new Padding(50, 10, 0, 10));
		try
		{
			Assert.Equal(inside, control.HitTestTouch(x, y) != null);
		}
		finally
		{
			Close(control);
		}
	}
}
