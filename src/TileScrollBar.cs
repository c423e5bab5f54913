/*
 * Lays out, paints and handles mouse input for a scroll bar drawn inside a C1TileControl.
 * UpdateLayout computes the bar, arrow and thumb rectangles from the control's client area,
 * padding and OffsetLimit, and PositionThumb places the thumb from ScrollOffset. Paint then draws
 * those rectangles in one of five looks, chosen by ThumbOnlyPaint, ScrollBarStyle and whether
 * visual themes are active. The mouse handlers hit-test the same rectangles, start the control's
 * repeat scrolling for arrow and page clicks, and turn thumb drags back into ScrollOffset. The
 * hover flags and the thumb state are shared between the handlers and every painter, so layout has
 * to run before painting or hit-testing use the rectangles.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Framework;
using C1.Util.Win;
using C1.Win.Tile;

/// <summary>
/// Keeps no scroll position of its own. ScrollOffset, OffsetLimit, the view sizes and the held
/// region all live on the owning control, and this class keeps only geometry and pointer state
/// derived from them.
/// </summary>
internal class TileScrollBar
{
	#region Logic
	#region Vars
	private C1TileControl _ctl;
	/// <summary>
	/// The whole bar in client coordinates, arrows included. _rcPrev and _rcNext sit at its two
	/// ends, and the track between them holds _rcThumb.
	/// </summary>
	private Rectangle _rc;
	private Rectangle _rcPrev;
	private Rectangle _rcNext;
	/// <summary>
	/// Set to Rectangle.Empty when the track is too short for a thumb, so hit tests against it then
	/// fail.
	/// </summary>
	private Rectangle _rcThumb;
	/// <summary>
	/// Hot while the pointer is over the thumb, Dragging from a thumb press until mouse-up, and
	/// None otherwise. The painters read it to choose colours or theme states.
	/// </summary>
	private ThumbState _thumbState;
	/// <summary>
	/// Captured on a thumb press. Drags compute the new offset from these two start values rather
	/// than adding up per-move deltas, so rounding does not accumulate.
	/// </summary>
	private Point _ptMouseDown;
	private int _nScrollOffsetOnMouseDown;
	/// <summary>
	/// True while the pointer is over that arrow. Together with HeldScrollRegion it picks normal,
	/// hot or pressed art.
	/// </summary>
	private bool _isPointerHoverOnPrev;
	private bool _isPointerHoverOnNext;
	/// <summary>
	/// Set only from outside; UpdateLayout clears it when nothing can scroll.
	/// </summary>
	private bool _isDirty;
	/// <summary>
	/// When true, Paint draws just a thin thumb and ignores ScrollBarStyle.
	/// </summary>
	private bool _thumbOnlyPaint;
	/// <summary>
	/// True only after a layout found the track long enough for the system minimum thumb length.
	/// </summary>
	private bool _thumbVisible;
	/// <summary>
	/// Reflects whether the pointer is inside _rc, whether or not it is over a button or the thumb.
	/// </summary>
	private bool _isPointerHoverOnControl;
	/// <summary>
	/// Supplies the colours, margins and arrow images of the Windows 11-like look only.
	/// </summary>
	private readonly StyleContainer _theme = new StyleContainer();

	/// <summary>
	/// Part and state ids passed to DrawThemeBackground for the SCROLLBAR theme class.
	/// </summary>
	private const int SBP_ARROWBTN = 1;
	private const int SBP_THUMBBTNHORZ = 2;
	private const int SBP_THUMBBTNVERT = 3;
	private const int SBP_LOWERTRACKHORZ = 4;
	private const int SBP_UPPERTRACKHORZ = 5;
	private const int SBP_LOWERTRACKVERT = 6;
	private const int SBP_UPPERTRACKVERT = 7;
	private const int SBP_GRIPPERHORZ = 8;
	private const int SBP_GRIPPERVERT = 9;
	private const int SCRBS_HOT = 2;
	private const int SCRBS_PRESSED = 3;
	private const int SCRBS_HOVER = 5;
	#endregion
	internal TileScrollBar(C1TileControl ctl)
	{
		_ctl = ctl;
	}

	internal Rectangle TrackBounds
	{
		get { return _rc; }
	}

	internal bool ThumbVisible
	{
		get { return _thumbVisible; }
	}

	internal bool IsDirty
	{
		get { return _isDirty; }
		set { _isDirty = value; }
	}
	internal bool ThumbOnlyPaint
	{
		get { return _thumbOnlyPaint; }
		set { _thumbOnlyPaint = value; }
	}
	internal bool IsMouseOver
	{
		get { return _isPointerHoverOnControl; }
	}

	internal StyleContainer Theme
	{
		get { return _theme; }
	}

	/// <summary>
	/// Hides the thumb first, so a bar with nothing to scroll reports ThumbVisible as false.
	/// Rectangles are recomputed only for a negative OffsetLimit; otherwise the previous rectangles
	/// stay as they were.
	/// </summary>
	internal void UpdateLayout()
	{
		_thumbVisible = false;
		if (_ctl.OffsetLimit < 0)
		{
			LayoutWhenOffsetLimitIsNegativeValue();
			return;
		}
		// Only this path clears the dirty flag; the layout path returns before reaching it.
		_isDirty = false;
	}
	/// <summary>
	/// Builds the bar along the bottom edge for horizontal scrolling. For vertical scrolling it
	/// goes along the right edge, or the left edge in right-to-left mode. It then splits the bar
	/// into two arrows and a track and sizes the thumb to the visible share of the content.
	/// </summary>
	private void LayoutWhenOffsetLimitIsNegativeValue()
	{
		var ctl = _ctl;
		var rcClient = ctl.ClientRectangle;
		var pdg = TileHelper.MirrorPadding(ctl.Padding, ctl.IsRightToLeft);
		// The Default style uses fixed sizes scaled by TileHelper.ScaleInt; other styles take the
		// system scroll bar metrics.
		var fixedSizes = ctl.ScrollBarStyle == ScrollBarStyle.Default;
		int nWidthHeight;
		int nArrowWidth;
		int nThumbWidth;

		if (ctl.IsHorizontalScroll)
		{
			nWidthHeight = fixedSizes ? TileHelper.ScaleInt(17) : SystemInformation.HorizontalScrollBarHeight;
			rcClient.Y = rcClient.Bottom - nWidthHeight;
			rcClient.Height = nWidthHeight;
			rcClient.X += pdg.Left;
			rcClient.Width -= pdg.Horizontal;
			// A bottom padding wider than the bar pulls the bar up to the padding's inner edge.
			// For example, client bottom 300, bar 17 and padding 30 give Y = 283 - 13 = 270.
			if (pdg.Bottom > nWidthHeight)
				rcClient.Y -= (pdg.Bottom - nWidthHeight);
			_rc = rcClient;

			nArrowWidth = fixedSizes ? TileHelper.ScaleInt(20) : SystemInformation.HorizontalScrollBarArrowWidth;
			// Two arrows that do not fit share the length equally. A 30 px track with 20 px arrows
			// gets 15 px each, which leaves no room for a thumb.
			if (nArrowWidth + nArrowWidth > rcClient.Width)
				nArrowWidth = rcClient.Width/2;
			_rcPrev = new Rectangle(rcClient.X, rcClient.Y, nArrowWidth, rcClient.Height);
			_rcNext = new Rectangle(rcClient.Right - nArrowWidth, rcClient.Y, nArrowWidth, rcClient.Height);
			rcClient.X += nArrowWidth;
			rcClient.Width -= (nArrowWidth + nArrowWidth);
			nThumbWidth = SystemInformation.HorizontalScrollBarThumbWidth;
			// The minimum thumb length comes from the system even in the fixed-size style; a
			// shorter track gets no thumb.
			if (rcClient.Width >= nThumbWidth)
			{
				// The thumb length is the visible share of the content. _layoutViewWidth -
				// OffsetLimit is the full extent, because OffsetLimit is negative. For example, 600 visible,
				// limit -400 and a 200 px track give 600*200/1000 = 120 px. The result is never
				// below the system minimum, and the + 0.5 rounds to the nearest pixel.
				rcClient.Width = Math.Max(nThumbWidth, (int)((((double)ctl._layoutViewWidth)*rcClient.Width/(ctl._layoutViewWidth - ctl.OffsetLimit)) + 0.5));
				_rcThumb = rcClient;
				_thumbVisible = true;
				PositionThumb();
			}
			else
			{
				_rcThumb = Rectangle.Empty;
				// Still refreshed when no button is down, so hover flags drop any stale thumb hit
				// against the now empty rectangle.
				RefreshHoverState();
			}
		}
		else
		{
			nWidthHeight = fixedSizes ? TileHelper.ScaleInt(17) : SystemInformation.VerticalScrollBarWidth;
			// Left-to-right puts the bar at the right edge, pulled inward by a right padding wider
			// than the bar. Right-to-left keeps it at the client X unless the left padding is
			// wider, in which case it sits against that padding's inner edge.
			if (!ctl.IsRightToLeft)
			{
				rcClient.X = rcClient.Right - nWidthHeight;
				if (pdg.Right > nWidthHeight)
					rcClient.X -= (pdg.Right - nWidthHeight);
			}
			else if (pdg.Left > nWidthHeight)
				rcClient.X = pdg.Left - nWidthHeight;
			rcClient.Width = nWidthHeight;
			rcClient.Y += pdg.Top;
			rcClient.Height -= pdg.Vertical;
			_rc = rcClient;

			nArrowWidth = fixedSizes ? TileHelper.ScaleInt(20) : SystemInformation.VerticalScrollBarArrowHeight;
			if (nArrowWidth + nArrowWidth > rcClient.Height)
				nArrowWidth = rcClient.Height/2;
			_rcPrev = new Rectangle(rcClient.X, rcClient.Y, rcClient.Width, nArrowWidth);
			_rcNext = new Rectangle(rcClient.X, rcClient.Bottom - nArrowWidth, rcClient.Width, nArrowWidth);
			rcClient.Y += nArrowWidth;
			rcClient.Height -= (nArrowWidth + nArrowWidth);
			nThumbWidth = SystemInformation.VerticalScrollBarThumbHeight;
			if (rcClient.Height >= nThumbWidth)
			{
				// Same proportion as the horizontal case, using the view height.
				rcClient.Height = Math.Max(nThumbWidth, (int)((((double)ctl._layoutViewHeight)*rcClient.Height/(ctl._layoutViewHeight - ctl.OffsetLimit)) + 0.5));
				_rcThumb = rcClient;
				_thumbVisible = true;
				PositionThumb();
			}
			else
			{
				_rcThumb = Rectangle.Empty;
				RefreshHoverState();
			}
		}
	}

	/// <summary>
	/// Maps ScrollOffset onto the free track length, which is the track minus both arrows minus the
	/// thumb. Offset 0 puts the thumb next to the prev arrow, and an offset equal to OffsetLimit
	/// puts it against the next arrow. For example, offset -200, limit -400 and 80 px free give 40
	/// px. Right-to-left horizontal bars measure that distance from the right end. Hover is
	/// refreshed afterwards because the thumb may have moved under or away from the pointer.
	/// </summary>
	internal void PositionThumb()
	{
		var ctl = _ctl;
		var rcClient = _rc;

		if (ctl.IsHorizontalScroll)
		{
			var nArrowWidth = _rcPrev.Width;
			var nThumbLeft = (int) ((double)ctl.ScrollOffset*(rcClient.Width - nArrowWidth - nArrowWidth - _rcThumb.Width)/ctl.OffsetLimit + 0.5);
			if (!ctl.IsRightToLeft)
				_rcThumb.X = rcClient.X + nArrowWidth + nThumbLeft;
			else
				_rcThumb.X = rcClient.Right - nArrowWidth - nThumbLeft - _rcThumb.Width;
		}
		else
		{
			var nArrowHeight = _rcPrev.Height;
			var nThumbTop = (int) ((double)ctl.ScrollOffset*(rcClient.Height - nArrowHeight - nArrowHeight - _rcThumb.Height)/ctl.OffsetLimit + 0.5);
			_rcThumb.Y = rcClient.Y + nArrowHeight + nThumbTop;
		}
		RefreshHoverState();
	}

	/// <summary>
	/// ThumbOnlyPaint wins over any style. Default and Windows11 have their own painters, and any
	/// other style uses the visual-style renderer when themes are active, or ControlPaint
	/// otherwise.
	/// </summary>
	internal void Paint(Graphics g)
	{
		if (_thumbOnlyPaint)
			PaintThumbOnlyScrollBar(g);
		else if (_ctl.ScrollBarStyle == ScrollBarStyle.Default)
			PaintWindows10LikeScrollBar(g);
		else if (_ctl.ScrollBarStyle == ScrollBarStyle.Windows11)
			PaintWindows11LikeScrollBar(g);
		else if (TileHelper.ThemesActive)
			PaintThemedScrollBar(g);
		else
			PaintOSScrollBar(g);
	}

	/// <summary>
	/// Draws a 4 px thumb using its own geometry, taken from _rc alone and ignoring the arrows and
	/// _rcThumb, with 5 px left free at each end (both scaled). For example, a 210 px bar keeps 200
	/// px, so a 600 px view with limit -400 gives a 600*200/1000 = 120 px thumb. An offset of -200
	/// then moves it 200*80/400 = 40 px along.
	/// </summary>
	private void PaintThumbOnlyScrollBar(Graphics g)
	{
		var ctl = _ctl;
		var rc = _rc;
		int x, y, w, h;
		int thumbWidthHeight = TileHelper.ScaleInt(4);
		int blank = TileHelper.ScaleInt(5);
		int blank2 = blank*2;
		Brush br;
		if (ctl.IsHorizontalScroll)
		{
			// Too short for both gaps plus a minimal thumb, so nothing is drawn.
			if (rc.Width < blank2 + thumbWidthHeight)
				return;
			rc.Width -= blank2;
			rc.X += blank;
			w = Math.Max(thumbWidthHeight, (int)((double)ctl._layoutViewWidth * rc.Width / (ctl._layoutViewWidth - ctl.OffsetLimit) + 0.5/*四捨五入*/));
			int nThumbOffset = (int)((double)ctl.ScrollOffset * (rc.Width - w) / ctl.OffsetLimit + 0.5/*四捨五入*/);
			if (!ctl.IsRightToLeft)
				x = rc.X + nThumbOffset;
			else
				x = rc.Right - nThumbOffset - w;
			h = thumbWidthHeight;
			// The thin thumb sits near the bottom of the bar, one gap above its lower edge.
			y = rc.Bottom - blank - thumbWidthHeight;
		}
		else
		{
			if (rc.Height < blank2 + thumbWidthHeight)
				return;
			rc.Height -= blank2;
			h = Math.Max(thumbWidthHeight, (int)((double)ctl._layoutViewHeight * rc.Height / (ctl._layoutViewHeight - ctl.OffsetLimit) + 0.5/*四捨五入*/));
			int nThumbOffset = (int)((double)ctl.ScrollOffset * (rc.Height - h) / ctl.OffsetLimit + 0.5/*四捨五入*/);
			y = rc.Y + nThumbOffset + blank;
			w = thumbWidthHeight;
			// The vertical thumb sits one gap in from the bar's left edge, and no right-to-left
			// mirroring is applied here.
			x = rc.X + blank;
		}

		br = new SolidBrush(ctl.SBThumbBorderColor);
		g.FillRectangle(br, x, y, w, h);
		br.Dispose();
		// The inner fill is inset one pixel on each side, leaving a one-pixel border in the border
		// colour. A 120x4 thumb gets a 118x2 face.
		x++;
		y++;
		w -= 2;
		h -= 2;
		br = new SolidBrush(ctl.SBThumbInnerColor);
		g.FillRectangle(br, x, y, w, h);
		br.Dispose();
	}

	/// <summary>
	/// Fills the whole bar with its back colour, then draws a rounded track inset by the track
	/// margin of the bar's direction. After that come the thumb, inset by the thumb margin of the
	/// bar's direction, then both arrow buttons with centred images.
	/// </summary>
	private void PaintWindows11LikeScrollBar(Graphics g)
	{
		g.SmoothingMode = SmoothingMode.None;
		g.InterpolationMode = InterpolationMode.High;
		var rc = _rc;
		var rcPrev = _rcPrev;
		var rcNext = _rcNext;
		var fHor = _ctl.IsHorizontalScroll;

		using (var br = new SolidBrush(Theme.Borders.BarBackColor))
			g.FillRectangle(br, rc);

		var borders = Theme.Borders;
		var elements = Theme.Elements;

		if (fHor)
		{
			var margin = borders.HorizontalTrackMargin;
			rc.Y += margin.Top;
			rc.Height -= margin.Height;
			// Horizontal margins trim only the outer end of each arrow: Left from the prev button
			// and Right from the next one.
			rcPrev.X += margin.Left;
			rcPrev.Y += margin.Top;
			rcPrev.Width -= margin.Left;
			rcPrev.Height -= margin.Height;
			rcNext.Y += margin.Top;
			rcNext.Width -= margin.Right;
			rcNext.Height -= margin.Height;

			// The track is rebuilt to span from the trimmed prev button to the trimmed next
			// button. It therefore runs underneath both buttons, which are painted over it later.
			rc.X = rcPrev.Left;
			rc.Width = rcNext.Right - rcPrev.Left;

			if (rc.Width > 0)
			{
				using (var br = new SolidBrush(borders.TrackColor))
				using (var gp = DrawUtil.CreatePath(Corners.TopLeft | Corners.TopRight, false, rc))
					g.FillPath(br, gp);
			}
		}
		else
		{
			var margin = borders.VerticalTrackMargin;
			rc.X += margin.Left;
			rc.Width -= margin.Width;
			rcPrev.X += margin.Left;
			rcPrev.Y += margin.Top;
			rcPrev.Width -= margin.Width;
			// Along the bar only the outer end of each button is trimmed: the top margin from prev
			// and the bottom margin from next.
			rcPrev.Height -= margin.Top;
			rcNext.X += margin.Left;
			rcNext.Width -= margin.Width;
			rcNext.Height -= margin.Bottom;

			rc.Y = rcPrev.Top;
			rc.Height = rcNext.Bottom - rcPrev.Top;

			if (rc.Height > 0)
			{
				using (var br = new SolidBrush(borders.TrackColor))
				using (var gp = DrawUtil.CreatePath(Corners.TopLeft | Corners.TopRight, false, rc))
					g.FillPath(br, gp);
			}
		}

		// Without a thumb, only the track and the arrow buttons are drawn.
		if (_thumbVisible)
		{
			var rcThumb = _rcThumb;
			if (fHor)
			{
				// The thumb keeps its length and is narrowed only across the bar by the thumb
				// margin.
				var margin = elements.HorizontalThumbMargin;
				rcThumb.Y += margin.Top;
				rcThumb.Height -= margin.Height;
			}
			else
			{
				var margin = elements.VerticalThumbMargin;
				rcThumb.X += margin.Left;
				rcThumb.Width -= margin.Width;
			}

			Color color1, color2;
			// Each pair gives the border (ForeColor) and the fill (BackColor).
			if (_thumbState == ThumbState.Hot)
			{
				color1 = elements.HotThumbColors.ForeColor;
				color2 = elements.HotThumbColors.BackColor;
			}
			else if (_thumbState == ThumbState.Dragging)
			{
				color1 = elements.DraggingThumbColors.ForeColor;
				color2 = elements.DraggingThumbColors.BackColor;
			}
			else
			{
				color1 = elements.NormalThumbColors.ForeColor;
				color2 = elements.NormalThumbColors.BackColor;
			}

			// The fill goes first, and the one-pixel border path is painted over it.
			using (var br = new SolidBrush(color2))
			using (var gp = DrawUtil.CreatePath(Corners.TopRight, false, rcThumb))
				g.FillPath(br, gp);
			using (var br = new SolidBrush(color1))
			using (var gp = DrawUtil.CreateBorderPath(Corners.TopRight, false, rcThumb, (Thickness)1))
				g.FillPath(br, gp);
		}

		if (fHor)
		{
			var paintDataPrev = GetWindows11LikeScrollBarButtonPaintData(ScrollPart.LeftButton);

			using (var br = new SolidBrush(paintDataPrev.BackColor))
			using (var gp = DrawUtil.CreatePath(Corners.TopLeft | Corners.TopRight, false, rcPrev))
				g.FillPath(br, gp);
			using (var br = new SolidBrush(paintDataPrev.ForeColor))
			using (var gp = DrawUtil.CreateBorderPath(Corners.TopLeft | Corners.TopRight, false, rcPrev, (Thickness)1))
				g.FillPath(br, gp);

			// The image is centred in the trimmed button, with integer division rounding toward
			// the top-left. A 20 px button and a 9 px image give an offset of (20-9)/2 = 5.
			var size = paintDataPrev.LeftImage.Size;
			var imgPoint = new Point(rcPrev.X + (rcPrev.Width - size.Width)/2,
				rcPrev.Y + (rcPrev.Height - size.Height)/2);
			g.DrawImage(paintDataPrev.LeftImage, imgPoint);

			var paintDataNext = GetWindows11LikeScrollBarButtonPaintData(ScrollPart.RightButton);
			using (var br = new SolidBrush(paintDataNext.BackColor))
			using (var gp = DrawUtil.CreatePath(Corners.TopLeft | Corners.TopRight, false, rcNext))
				g.FillPath(br, gp);
			using (var br = new SolidBrush(paintDataNext.ForeColor))
			using (var gp = DrawUtil.CreateBorderPath(Corners.TopLeft | Corners.TopRight, false, rcNext, (Thickness)1))
				g.FillPath(br, gp);

			size = paintDataNext.RightImage.Size;
			imgPoint = new Point(rcNext.X + (rcNext.Width - size.Width)/2,
				rcNext.Y + (rcNext.Height - size.Height)/2);
			g.DrawImage(paintDataNext.RightImage, imgPoint);
		}
		else
		{
			var paintDataPrev = GetWindows11LikeScrollBarButtonPaintData(ScrollPart.UpButton);

			using (var br = new SolidBrush(paintDataPrev.BackColor))
			using (var gp = DrawUtil.CreatePath(Corners.TopLeft | Corners.TopRight, false, rcPrev))
				g.FillPath(br, gp);
			using (var br = new SolidBrush(paintDataPrev.ForeColor))
			using (var gp = DrawUtil.CreateBorderPath(Corners.TopLeft | Corners.TopRight, false, rcPrev, (Thickness)1))
				g.FillPath(br, gp);

			var size = paintDataPrev.UpImage.Size;
			var imgPoint = new Point(rcPrev.X + (rcPrev.Width - size.Width)/2,
				rcPrev.Y + (rcPrev.Height - size.Height)/2);
			g.DrawImage(paintDataPrev.UpImage, imgPoint);

			var paintDataNext = GetWindows11LikeScrollBarButtonPaintData(ScrollPart.DownButton);
			using (var br = new SolidBrush(paintDataNext.BackColor))
			using (var gp = DrawUtil.CreatePath(Corners.TopLeft | Corners.TopRight, false, rcNext))
				g.FillPath(br, gp);
			using (var br = new SolidBrush(paintDataNext.ForeColor))
			using (var gp = DrawUtil.CreateBorderPath(Corners.TopLeft | Corners.TopRight, false, rcNext, (Thickness)1))
				g.FillPath(br, gp);

			size = paintDataNext.DownImage.Size;
			imgPoint = new Point(rcNext.X + (rcNext.Width - size.Width) / 2,
				rcNext.Y + (rcNext.Height - size.Height)/2);
			g.DrawImage(paintDataNext.DownImage, imgPoint);
		}
	}

	/// <summary>
	/// Not hovered gives NormalArrows, hovered while the control holds some other region or none
	/// gives HotArrows, and hovered while holding this button's region gives PressedArrows.
	/// HandleMouseMove clears the hover flag when the pointer leaves a held arrow, so the arrow
	/// falls back to normal art. The same ArrowStyle serves both axes, and the caller picks the
	/// matching image.
	/// </summary>
	private ArrowStyle GetWindows11LikeScrollBarButtonPaintData(ScrollPart p)
	{
		if (p == ScrollPart.LeftButton || p == ScrollPart.UpButton)
			return !_isPointerHoverOnPrev                                     ? Theme.Navigation.NormalArrows :
			       _ctl.HeldScrollRegion != ScrollRegion.Prev   ? Theme.Navigation.HotArrows : Theme.Navigation.PressedArrows;

		return !_isPointerHoverOnNext                                     ? Theme.Navigation.NormalArrows :
		       _ctl.HeldScrollRegion != ScrollRegion.Next   ? Theme.Navigation.HotArrows : Theme.Navigation.PressedArrows;
	}

	/// <summary>
	/// Draws the arrow images stretched to the button rectangles and fills the track pieces the
	/// thumb does not cover. It then draws the thumb as a one-pixel outline with a face, in colours
	/// that follow the thumb state.
	/// </summary>
	private void PaintWindows10LikeScrollBar(Graphics g)
	{
		var rc = _rc;
		var rcPrev = _rcPrev;
		var rcNext = _rcNext;
		var fHor = _ctl.IsHorizontalScroll;

		// The lock is held across the DrawImage calls as well as the image lookups.
		lock (TileResources.CacheLock)
		{
			g.DrawImage(GetWindows10LikeScrollBarButtonImage(fHor ? ScrollPart.LeftButton : ScrollPart.UpButton), rcPrev.X, rcPrev.Y, rcPrev.Width, rcPrev.Height);
			g.DrawImage(GetWindows10LikeScrollBarButtonImage(fHor ? ScrollPart.RightButton : ScrollPart.DownButton), rcNext.X, rcNext.Y, rcNext.Width, rcNext.Height);
		}

		// スクロールバーのトラックを塗りつぶす。
		Brush br = new SolidBrush(TileResources.OverlayColor);
		if (!_thumbVisible)
		{
			if (fHor)
			{
				rc.X = rcPrev.Right;
				rc.Width = rcNext.Left - rcPrev.Right;
				if (rc.Width > 0)
					g.FillRectangle(br, rc);
			}
			else
			{
				rc.Y = rcPrev.Bottom;
				rc.Height = rcNext.Top - rcPrev.Bottom;
				if (rc.Height > 0)
					g.FillRectangle(br, rc);
			}
		}
		else
		{
			var rcThumb = _rcThumb;

			if (fHor)
			{
				// Prev ボタンと Thumb の間のトラックを塗りつぶす。
				rc.X = rcPrev.Right;
				rc.Width = rcThumb.Left - rcPrev.Right;
				if (rc.Width > 0)
					g.FillRectangle(br, rc);
				// Thumb と Next ボタンの間のトラックを塗りつぶす。
				rc.X = rcThumb.Right;
				rc.Width = rcNext.Left - rcThumb.Right;
				if (rc.Width > 0)
					g.FillRectangle(br, rc);
			}
			else
			{
				// Prev ボタンと Thumb の間のトラックを塗りつぶす。
				rc.Y = rcPrev.Bottom;
				rc.Height = rcThumb.Top - rcPrev.Bottom;
				if (rc.Height > 0)
					g.FillRectangle(br, rc);
				// Thumb と Next ボタンの間のトラックを塗りつぶす。
				rc.Y = rcThumb.Bottom;
				rc.Height = rcNext.Top - rcThumb.Bottom;
				if (rc.Height > 0)
					g.FillRectangle(br, rc);
			}

			// スクロールバーのつまみを描画する。
			Color clBorder, clFace;
			// Hot and Dragging use fixed TileResources colours; only the normal state uses the
			// control's thumb colours.
			if (_thumbState == ThumbState.Hot)
			{
				clBorder = TileResources.FadedColor;
				clFace = TileResources.PaleColor;
			}
			else if (_thumbState == ThumbState.Dragging)
			{
				clBorder = TileResources.DarkOverlayColor;
				clFace = TileResources.PressedShadowColor;
			}
			else
			{
				clBorder = _ctl.SBThumbBorderColor;
				clFace = _ctl.SBThumbInnerColor;
			}
			--rcThumb.Width;  // なくすと幅と高さが余分に大きく表示される。
			--rcThumb.Height;
			var pen = new Pen(clBorder);
			g.DrawRectangle(pen, rcThumb);
			pen.Dispose();
			// DrawRectangle covers width+1 by height+1 pixels, so after the earlier shrink the
			// outline exactly fills the thumb, and the face goes one pixel inside it. A 120x17
			// thumb gets a 120x17 outline and a 118x15 face.
			++rcThumb.X;
			++rcThumb.Y;
			--rcThumb.Width;
			--rcThumb.Height;
			Brush brFace = new SolidBrush(clFace);
			g.FillRectangle(brFace, rcThumb);
			brFace.Dispose();
		}
		br.Dispose();
	}

	/// <summary>
	/// Follows the same normal, hot and pressed rule as the Windows 11 look, picking from the
	/// TileResources images. A part without a case, such as Thumb, yields null.
	/// </summary>
	private Image GetWindows10LikeScrollBarButtonImage(ScrollPart p)
	{
		switch(p)
		{
			case ScrollPart.LeftButton:
				return !_isPointerHoverOnPrev ? TileResources.ArrowLeftNormalImage : _ctl.HeldScrollRegion != ScrollRegion.Prev ? TileResources.ArrowLeftHotImage : TileResources.ArrowLeftPressedImage;
			case ScrollPart.RightButton:
				return !_isPointerHoverOnNext ? TileResources.ArrowRightNormalImage : _ctl.HeldScrollRegion != ScrollRegion.Next ? TileResources.ArrowRightHotImage : TileResources.ArrowRightPressedImage;
			case ScrollPart.UpButton:
				return !_isPointerHoverOnPrev ? TileResources.ArrowUpNormalImage : _ctl.HeldScrollRegion != ScrollRegion.Prev ? TileResources.ArrowUpHotImage : TileResources.ArrowUpPressedImage;
			case ScrollPart.DownButton:
				return !_isPointerHoverOnNext ? TileResources.ArrowDownNormalImage : _ctl.HeldScrollRegion != ScrollRegion.Next ? TileResources.ArrowDownHotImage : TileResources.ArrowDownPressedImage;
		}
		return null;
	}

	/// <summary>
	/// Draws through the theme API on the raw device context. The arrows come first, then the lower
	/// track, the thumb with its gripper, and the upper track, all from the SCROLLBAR theme class
	/// opened without a window handle.
	/// </summary>
	private void PaintThemedScrollBar(Graphics g)
	{
		Rectangle rc;
		var rcPrev = _rcPrev;
		var rcNext = _rcNext;
		// While the HDC is held the Graphics object cannot be used for GDI+ drawing, so the
		// finally block releases it even if a theme call throws.
		IntPtr hdc = g.GetHdc();
		try
		{
			IntPtr hTheme = Win32.OpenThemeData(IntPtr.Zero, "SCROLLBAR");
			Win32.RECT rect;
			if (_ctl.IsHorizontalScroll)
			{
				rect = new Win32.RECT(rcPrev);
				Win32.DrawThemeBackground(hTheme, hdc, SBP_ARROWBTN, GetThemedScrollBarPartState(ScrollPart.LeftButton), ref rect, IntPtr.Zero);
				rect = new Win32.RECT(rcNext);
				Win32.DrawThemeBackground(hTheme, hdc, SBP_ARROWBTN, GetThemedScrollBarPartState(ScrollPart.RightButton), ref rect, IntPtr.Zero);
				if (_thumbVisible)
				{
					rc = new Rectangle(rcPrev.Right, rcPrev.Top, _rcThumb.Left - rcPrev.Right, rcPrev.Height);
					if (rc.Width > 0)
					{
						rect = new Win32.RECT(rc);
						// Track parts are always drawn in the SCRBS_HOVER state, whatever the
						// pointer does.
						Win32.DrawThemeBackground(hTheme, hdc, SBP_LOWERTRACKHORZ, SCRBS_HOVER, ref rect, IntPtr.Zero);
					}
					int thumbState = GetThemedScrollBarPartState(ScrollPart.Thumb);
					rect = new Win32.RECT(_rcThumb);
					Win32.DrawThemeBackground(hTheme, hdc, SBP_THUMBBTNHORZ, thumbState, ref rect, IntPtr.Zero);
					// The gripper is drawn into the same rectangle as the thumb and in the thumb's
					// state.
					Win32.DrawThemeBackground(hTheme, hdc, SBP_GRIPPERHORZ, thumbState, ref rect, IntPtr.Zero);
					rc = new Rectangle(_rcThumb.Right, rcPrev.Top, rcNext.Left - _rcThumb.Right, rcPrev.Height);
					if (rc.Width > 0)
					{
						rect = new Win32.RECT(rc);
						Win32.DrawThemeBackground(hTheme, hdc, SBP_UPPERTRACKHORZ, SCRBS_HOVER, ref rect, IntPtr.Zero);
					}
				}
				else
				{
					// Without a thumb, the whole space between the arrows is drawn as a single
					// lower track.
					rect = new Win32.RECT(new Rectangle(rcPrev.Right, rcPrev.Top, rcNext.Left - rcPrev.Right, rcPrev.Height));
					if (rect.Width > 0)
						Win32.DrawThemeBackground(hTheme, hdc, SBP_LOWERTRACKHORZ, SCRBS_HOVER, ref rect, IntPtr.Zero);
				}
			}
			else
			{
				rect = new Win32.RECT(rcPrev);
				Win32.DrawThemeBackground(hTheme, hdc, SBP_ARROWBTN, GetThemedScrollBarPartState(ScrollPart.UpButton), ref rect, IntPtr.Zero);
				rect = new Win32.RECT(rcNext);
				Win32.DrawThemeBackground(hTheme, hdc, SBP_ARROWBTN, GetThemedScrollBarPartState(ScrollPart.DownButton), ref rect, IntPtr.Zero);
				if (_thumbVisible)
				{
					rc = new Rectangle(rcPrev.Left, rcPrev.Bottom, rcPrev.Width, _rcThumb.Top - rcPrev.Bottom);
					if (rc.Height > 0)
					{
						rect = new Win32.RECT(rc);
						Win32.DrawThemeBackground(hTheme, hdc, SBP_LOWERTRACKVERT, SCRBS_HOVER, ref rect, IntPtr.Zero);
					}
					int thumbState = GetThemedScrollBarPartState(ScrollPart.Thumb);
					rect = new Win32.RECT(_rcThumb);
					Win32.DrawThemeBackground(hTheme, hdc, SBP_THUMBBTNVERT, thumbState, ref rect, IntPtr.Zero);
					Win32.DrawThemeBackground(hTheme, hdc, SBP_GRIPPERVERT, thumbState, ref rect, IntPtr.Zero);
					rc = new Rectangle(rcPrev.Left, _rcThumb.Bottom, rcPrev.Width, rcNext.Top - _rcThumb.Bottom);
					if (rc.Height > 0)
					{
						rect = new Win32.RECT(rc);
						Win32.DrawThemeBackground(hTheme, hdc, SBP_UPPERTRACKVERT, SCRBS_HOVER, ref rect, IntPtr.Zero);
					}
				}
				else
				{
					rect = new Win32.RECT(new Rectangle(rcPrev.Left, rcPrev.Bottom, rcPrev.Width, rcNext.Top - rcPrev.Bottom));
					if (rect.Height > 0)
						Win32.DrawThemeBackground(hTheme, hdc, SBP_LOWERTRACKVERT, SCRBS_HOVER, ref rect, IntPtr.Zero);
				}
			}
			Win32.CloseThemeData(hTheme);
		}
		finally
		{
			g.ReleaseHdc();
		}
	}

	/// <summary>
	/// The thumb maps from ThumbState to the named constants. Each arrow direction returns its own
	/// literal state ids in the same order as the other painters: not hovered, hovered, then
	/// hovered and held. Values outside the enum give 0.
	/// </summary>
	private int GetThemedScrollBarPartState(ScrollPart p)
	{
		switch(p)
		{
			case ScrollPart.Thumb:
				return _thumbState == ThumbState.Hot ? SCRBS_HOT : _thumbState == ThumbState.Dragging ? SCRBS_PRESSED : SCRBS_HOVER;
			case ScrollPart.LeftButton:
				return !_isPointerHoverOnPrev ? 19 : _ctl.HeldScrollRegion != ScrollRegion.Prev ? 10 : 11;
			case ScrollPart.RightButton:
				return !_isPointerHoverOnNext ? 20 : _ctl.HeldScrollRegion != ScrollRegion.Next ? 14 : 15;
			case ScrollPart.UpButton:
				return !_isPointerHoverOnPrev ? 17 : _ctl.HeldScrollRegion != ScrollRegion.Prev ? 2 : 3;
			case ScrollPart.DownButton:
				return !_isPointerHoverOnNext ? 18 : _ctl.HeldScrollRegion != ScrollRegion.Next ? 6 : 7;
		}
		return 0;
	}

	/// <summary>
	/// Fills the track between the arrows with TileResources.HoverBorderColor, then lets
	/// ControlPaint draw the arrows and the thumb over it. This look shows no hover; buttons are
	/// only flat or pushed.
	/// </summary>
	private void PaintOSScrollBar(Graphics g)
	{
		var rc = _rc;
		var rcPrev = _rcPrev;
		var rcNext = _rcNext;
		Brush br = new SolidBrush(TileResources.HoverBorderColor);
		var fHor = _ctl.IsHorizontalScroll;

		if (fHor)
		{
			rc.X = rcPrev.Right;
			rc.Width = rcNext.Left - rcPrev.Right;
			if (rc.Width > 0)
				g.FillRectangle(br, rc);
		}
		else
		{
			rc.Y = rcPrev.Bottom;
			rc.Height = rcNext.Top - rcPrev.Bottom;
			if (rc.Height > 0)
				g.FillRectangle(br, rc);
		}
		br.Dispose();

		if (fHor)
		{
			ControlPaint.DrawScrollButton(g,
				rcPrev, ScrollButton.Left, GetOSScrollBarButtonState(ScrollPart.LeftButton));
			ControlPaint.DrawScrollButton(g,
				rcNext, ScrollButton.Right, GetOSScrollBarButtonState(ScrollPart.RightButton));
		}
		else
		{
			ControlPaint.DrawScrollButton(g,
				rcPrev, ScrollButton.Up, GetOSScrollBarButtonState(ScrollPart.UpButton));
			ControlPaint.DrawScrollButton(g,
				rcNext, ScrollButton.Down, GetOSScrollBarButtonState(ScrollPart.DownButton));
		}

		if (_thumbVisible)
			ControlPaint.DrawButton(g, _rcThumb, GetOSScrollBarButtonState(ScrollPart.Thumb));
	}

	/// <summary>
	/// Returns Pushed only while the control holds that button's region, or for the thumb only
	/// while dragging. Every ScrollPart value has a case, so Inactive is reached only by a value
	/// outside the enum.
	/// </summary>
	private ButtonState GetOSScrollBarButtonState(ScrollPart p)
	{
		switch(p)
		{
			case ScrollPart.Thumb:
				return _thumbState != ThumbState.Dragging ? ButtonState.Flat : ButtonState.Pushed;
			case ScrollPart.LeftButton:
			case ScrollPart.UpButton:
				return _ctl.HeldScrollRegion != ScrollRegion.Prev ? ButtonState.Flat : ButtonState.Pushed;
			case ScrollPart.RightButton:
			case ScrollPart.DownButton:
				return _ctl.HeldScrollRegion != ScrollRegion.Next ? ButtonState.Flat : ButtonState.Pushed;
		}
		return ButtonState.Inactive;
	}

	/// <summary>
	/// Gives the control the arrows as laid out and the page areas computed from the current
	/// _rcThumb, so the page areas follow the thumb after each PositionThumb. Any other region
	/// gives Rectangle.Empty.
	/// </summary>
	internal Rectangle GetRegion(ScrollRegion p)
	{
		switch(p)
		{
			case ScrollRegion.Prev:
				return _rcPrev;
			case ScrollRegion.Next:
				return _rcNext;
			case ScrollRegion.PagePrev:
				if (_ctl.IsHorizontalScroll)
					return new Rectangle(_rcPrev.Right, _rcPrev.Top, _rcThumb.Left - _rcPrev.Right, _rcPrev.Height);
				return new Rectangle(_rcPrev.Left, _rcPrev.Bottom, _rcPrev.Width, _rcThumb.Top - _rcPrev.Bottom);
			case ScrollRegion.PageNext:
				if (_ctl.IsHorizontalScroll)
					return new Rectangle(_rcThumb.Right, _rcNext.Top, _rcNext.Left - _rcThumb.Right, _rcNext.Height);
				return new Rectangle(_rcNext.Left, _rcThumb.Bottom, _rcNext.Width, _rcNext.Top - _rcThumb.Bottom);
		}
		return Rectangle.Empty;
	}

	/// <summary>
	/// Hit-tests a left click inside the bar in this order: prev arrow, next arrow, thumb, then the
	/// track on each side of the thumb. Arrow and page hits start the control's repeat scrolling
	/// and take one step at once through Go, while a thumb hit only records where a drag starts.
	/// Returns true when the click was consumed.
	/// </summary>
	internal bool HandleMouseDown(MouseEventArgs e)
	{
		Point pt = e.Location;

		if (e.Button == MouseButtons.Left && _rc.Contains(pt))
		{
			var ctl = _ctl;
			var rcPrev = _rcPrev;
			var rcNext = _rcNext;
			var nDelta = 0;
			var fHor = ctl.IsHorizontalScroll;

			if (rcPrev.Contains(pt))
			{
				// One arrow step is a cell plus its spacing, positive for prev and negative for
				// next; right-to-left horizontal bars swap the signs. For example, 100 px cells
				// with 10 px spacing give +110 for prev and -110 for next.
				nDelta = ctl.CellSpacing + (fHor ? ctl.CellWidth : ctl.CellHeight);
				if (fHor && ctl.IsRightToLeft)
					nDelta = -nDelta;
				ctl.BeginScrollRepeat(nDelta, 600000L);
				ctl.Go(nDelta, ScrollRegion.Prev);
				// The hover flag is forced on so the pressed art appears without waiting for a
				// mouse move.
				_isPointerHoverOnPrev = true;
				_isPointerHoverOnControl = true;
				ctl.InvalidateScrollBar();
				return true;
			}
			if (rcNext.Contains(pt))
			{
				nDelta = ctl.CellSpacing + (fHor ? ctl.CellWidth : ctl.CellHeight);
				if (!fHor || !ctl.IsRightToLeft)
					nDelta = -nDelta;
				ctl.BeginScrollRepeat(nDelta, 600000L);
				ctl.Go(nDelta, ScrollRegion.Next);
				_isPointerHoverOnNext = true;
				_isPointerHoverOnControl = true;
				ctl.InvalidateScrollBar();
				return true;
			}
			if (_thumbVisible)
			{
				var rcThumb = _rcThumb;

				if (rcThumb.Contains(pt))
				{
					// Nothing scrolls here; HandleMouseMove turns later movement into an offset
					// relative to the saved values.
					_thumbState = ThumbState.Dragging;
					_ptMouseDown = pt;
					_nScrollOffsetOnMouseDown = ctl.ScrollOffset;
					_isPointerHoverOnControl = true;
					return true;
				}

				Rectangle rcPage;
				ScrollRegion part = ScrollRegion.None;

				if (fHor)
				{
					rcPage = new Rectangle(rcPrev.Right, rcPrev.Top, rcThumb.Left - rcPrev.Right, rcPrev.Height);
					if (rcPage.Contains(pt))
					{
						part = ScrollRegion.PagePrev;
						// A page step is one whole view length, positive toward the start and
						// negative toward the end. In right-to-left mode the horizontal sign is
						// flipped.
						nDelta = ctl._layoutViewWidth;
					}
					else
					{
						rcPage = new Rectangle(rcThumb.Right, rcPrev.Top, rcNext.Left - rcThumb.Right, rcPrev.Height);
						if (rcPage.Contains(pt))
						{
							part = ScrollRegion.PageNext;
							nDelta = -ctl._layoutViewWidth;
						}
					}
					if (ctl.IsRightToLeft)
						nDelta = -nDelta;
				}
				else
				{
					rcPage = new Rectangle(rcPrev.Left, rcPrev.Bottom, rcPrev.Width, rcThumb.Top - rcPrev.Bottom);
					if (rcPage.Contains(pt))
					{
						part = ScrollRegion.PagePrev;
						nDelta = ctl._layoutViewHeight;
					}
					else
					{
						rcPage = new Rectangle(rcPrev.Left, rcThumb.Bottom, rcPrev.Width, rcNext.Top - rcThumb.Bottom);
						if (rcPage.Contains(pt))
						{
							part = ScrollRegion.PageNext;
							nDelta = -ctl._layoutViewHeight;
						}
					}
				}
				// A click in neither page area, such as a zero-length gap, falls through and
				// returns false.
				if (part != ScrollRegion.None)
				{
					ctl.BeginScrollRepeat(nDelta, 2000000L);
					ctl.Go(nDelta, part);
					_isPointerHoverOnControl = true;
					ctl.InvalidateScrollBar();
					return true;
				}
			}
			else
			{
				// With no thumb, any other click in the bar is still consumed and marked as a
				// drag. HandleMouseMove ignores it because the thumb is hidden, and mouse-up
				// clears it.
				_thumbState = ThumbState.Dragging;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// On left-button release, ends repeat scrolling or a drag. UpdateHoverState also overwrites
	/// _thumbState, and that is what ends a drag. After holding a page region, the hover refresh
	/// and repaint are skipped.
	/// </summary>
	internal bool HandleMouseUp(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			var spr = _ctl.HeldScrollRegion;
			if (spr != ScrollRegion.None || _thumbState == ThumbState.Dragging)
			{
				_ctl.EndScrollRepeat();
				if (spr != ScrollRegion.PagePrev && spr != ScrollRegion.PageNext)
				{
					UpdateHoverState(e.Location);
					_ctl.InvalidateScrollBar();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With no button down, tracks hover and repaints only when a flag changed. With the left
	/// button holding an arrow, it follows whether the pointer is still on that arrow, so the
	/// arrow's art switches between pressed and normal. During a thumb drag it sets ScrollOffset
	/// from the saved start values.
	/// </summary>
	internal void HandleMouseMove(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.None)
		{
			if (UpdateHoverState(e.Location))
				_ctl.InvalidateScrollBar();
		}
		else if (e.Button == MouseButtons.Left)
		{
			var spr = _ctl.HeldScrollRegion;
			if (spr == ScrollRegion.Prev)
			{
				var fHot = _rcPrev.Contains(e.Location);
				if (fHot != _isPointerHoverOnPrev)
				{
					_isPointerHoverOnPrev = fHot;
					_ctl.InvalidateScrollBar();
				}
			}
			else if (spr == ScrollRegion.Next)
			{
				var fHot = _rcNext.Contains(e.Location);
				if (fHot != _isPointerHoverOnNext)
				{
					_isPointerHoverOnNext = fHot;
					_ctl.InvalidateScrollBar();
				}
			}
			else if (_thumbVisible && _thumbState == ThumbState.Dragging)
			{
				var ctl = _ctl;
				if (ctl.IsHorizontalScroll)
				{
					// This is the inverse of PositionThumb: pixels moved, times OffsetLimit,
					// divided by the free track length. With 80 px free and limit -400, dragging
					// 20 px forward gives -100, so the offset falls by 100. Right-to-left flips
					// the pixel direction first.
					int nDelta = e.Location.X - _ptMouseDown.X;
					if (ctl.IsRightToLeft)
						nDelta = -nDelta;
					int nChangeful = _rcPrev.Width;
					nChangeful = _rc.Width - nChangeful - nChangeful - _rcThumb.Width;
					ctl.ScrollOffset = _nScrollOffsetOnMouseDown + (int)((double)nDelta*ctl.OffsetLimit/nChangeful);
				}
				else
				{
					int nDelta = e.Location.Y - _ptMouseDown.Y;
					int nChangeful = _rcPrev.Height;
					nChangeful = _rc.Height - nChangeful - nChangeful - _rcThumb.Height;
					ctl.ScrollOffset = _nScrollOffsetOnMouseDown + (int)((double)nDelta*ctl.OffsetLimit/nChangeful);
				}
			}
		}
	}

	/// <summary>
	/// Samples the cursor only when no mouse button is down, so a press or drag in progress keeps
	/// its states. Returns true when an arrow hover flag or the thumb state changed.
	/// </summary>
	internal bool RefreshHoverState()
	{
		return Control.MouseButtons == MouseButtons.None
			&& UpdateHoverState(_ctl.PointToClient(Control.MousePosition));
	}

	/// <summary>
	/// Recomputes every hover flag from one point and reports whether any arrow or thumb flag
	/// changed. _isPointerHoverOnControl is updated too but does not count as a change. Outside the
	/// thumb the state becomes None, which replaces Dragging as well as Hot.
	/// </summary>
	private bool UpdateHoverState(Point pt)
	{
		bool fEnterPrev = false;
		bool fEnterNext = false;
		ThumbState state = ThumbState.None;

		_isPointerHoverOnControl = _rc.Contains(pt);
		if (_rcPrev.Contains(pt))
			fEnterPrev = true;
		if (_rcNext.Contains(pt))
			fEnterNext = true;
		if (_rcThumb.Contains(pt))
			state = ThumbState.Hot;

		if (fEnterPrev != _isPointerHoverOnPrev || fEnterNext != _isPointerHoverOnNext || state != _thumbState)
		{
			_isPointerHoverOnPrev = fEnterPrev;
			_isPointerHoverOnNext = fEnterNext;
			_thumbState = state;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Identifies a painted element so each look's helper can pick its image or state.
	/// </summary>
	private enum ScrollPart
	{
		LeftButton,
		RightButton,
		UpButton,
		DownButton,
		Thumb,
	}

	private enum ThumbState
	{
		None,
		Hot,
		Dragging,
	}
	#endregion
}
