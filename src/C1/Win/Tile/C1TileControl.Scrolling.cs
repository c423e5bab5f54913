using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	public partial class C1TileControl
	{
		#region Fields

		private int _scrollOffset;
		private ScrollBarStyle _scrollBarStyle = ScrollBarStyle.Default;
		private Color _sbThumbBorderColor = TileResources.BorderGrayColor;
		private Color _sbThumbInnerColor = TileResources.PaleColor;
		private ScrollRegion _scrollRegion = ScrollRegion.None;
		private int _repeatDelta;
		private int _repeatInterval;
		private Timer _repeatTimer;

		#endregion

		#region Object Model

		/// <summary>
		/// Gets or sets how far the content is scrolled, in pixels: 0 at the start, down to a negative
		/// limit at the end. A value past either end is clamped.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollOffset
		{
			get { return _scrollOffset; }
			set
			{
				int limit = OffsetLimit;
				if (value < limit) value = limit;
				if (value > 0) value = 0;
				if (_scrollOffset != value)
				{
					_scrollOffset = value;
					if (_scrollBar.ThumbVisible) _scrollBar.PositionThumb();
					Invalidate();
				}
			}
		}

		/// <summary>Specifies the look of the scroll bar.</summary>
		[C1Category("Appearance"), DefaultValue(ScrollBarStyle.Default)]
		[C1Description("C1TileControl.ScrollBarStyle", "Specifies the look of the scroll bar.")]
		public ScrollBarStyle ScrollBarStyle
		{
			get { return _scrollBarStyle; }
			set
			{
				if (_scrollBarStyle != value)
				{
					_scrollBarStyle = value;
					RefreshLayout(true);
				}
			}
		}

		/// <summary>Specifies the border color of the scroll bar's thumb.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.SBThumbBorderColor", "The border color of the scroll bar's thumb.")]
		public Color SBThumbBorderColor
		{
			get { return _sbThumbBorderColor; }
			set
			{
				_sbThumbBorderColor = value;
				InvalidateScrollBar();
			}
		}

		private bool ShouldSerializeSBThumbBorderColor() { return _sbThumbBorderColor != TileResources.BorderGrayColor; }
		private void ResetSBThumbBorderColor() { SBThumbBorderColor = TileResources.BorderGrayColor; }

		/// <summary>Specifies the inner color of the scroll bar's thumb.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.SBThumbInnerColor", "The inner color of the scroll bar's thumb.")]
		public Color SBThumbInnerColor
		{
			get { return _sbThumbInnerColor; }
			set
			{
				_sbThumbInnerColor = value;
				InvalidateScrollBar();
			}
		}

		private bool ShouldSerializeSBThumbInnerColor() { return _sbThumbInnerColor != TileResources.PaleColor; }
		private void ResetSBThumbInnerColor() { SBThumbInnerColor = TileResources.PaleColor; }

		/// <summary>
		/// Scrolls the content so the tile is in view: entirely when entirely is set, otherwise a
		/// tile already partly in view stays where it is.
		/// </summary>
		public void ScrollToTile(Tile tile, bool entirely)
		{
			if (tile == null || tile.Group == null || !ReferenceEquals(tile.TileControl, this)) return;
			Group group = tile.Group;
			int start, length, view;
			if (IsHorizontalScroll)
			{
				start = group.X + tile.X;
				length = tile.Width;
				view = _layoutViewWidth;
			}
			else
			{
				start = group.Y + tile.Y;
				length = tile.Height;
				view = _layoutViewHeight;
			}
			int shown = start + _scrollOffset;
			bool visible = entirely
				? shown >= 0 && shown + length <= view
				: shown + length > 0 && shown < view;
			if (visible) return;
			if (shown < 0 || length > view)
				ScrollOffset = -start;
			else
				ScrollOffset = view - start - length;
		}

		#endregion

		#region Scroll bar

		/// <summary>
		/// The scroll bar part that a held mouse button repeats, or None.
		/// </summary>
		internal ScrollRegion HeldScrollRegion
		{
			get { return _scrollRegion; }
		}

		/// <summary>Repaints the scroll bar.</summary>
		internal void InvalidateScrollBar()
		{
			Invalidate(_scrollBar.TrackBounds);
		}

		/// <summary>
		/// Scrolls by delta pixels for the held part of the scroll bar, which the repeat timer then
		/// scrolls again while the button stays down.
		/// </summary>
		internal void Go(int delta, ScrollRegion region)
		{
			_scrollRegion = region;
			ScrollOffset = _scrollOffset + delta;
		}

		/// <summary>
		/// Arms the repeat for a press on a scroll bar part: after the first step, the same step is
		/// repeated every delay (in 100-nanosecond ticks) while the button is held. The first repeat
		/// waits as long as a held key does before it repeats, so a click takes one step only.
		/// </summary>
		internal void BeginScrollRepeat(int delta, long delay)
		{
			_repeatDelta = delta;
			if (_repeatTimer == null)
			{
				_repeatTimer = new Timer();
				_repeatTimer.Tick += delegate
				{
					_repeatTimer.Interval = _repeatInterval;
					RepeatScroll();
				};
			}
			_repeatInterval = Math.Max(1, (int)(delay / TimeSpan.TicksPerMillisecond));
			// SystemInformation.KeyboardDelay runs from 0 (about 250 ms) to 3 (about 1 second).
			_repeatTimer.Interval = Math.Max(_repeatInterval, (SystemInformation.KeyboardDelay + 1) * 250);
			_repeatTimer.Enabled = true;
		}

		/// <summary>
		/// Ends the repeat when the mouse button is released; the content stays where it is.
		/// </summary>
		internal void EndScrollRepeat()
		{
			if (_repeatTimer != null) _repeatTimer.Enabled = false;
			_scrollRegion = ScrollRegion.None;
			InvalidateScrollBar();
		}

		/// <summary>
		/// One repeated step: taken only while the pointer is still over the held part, so a page
		/// step stops once the thumb reaches the pointer.
		/// </summary>
		internal void RepeatScroll()
		{
			ScrollRegion region = _scrollRegion;
			if (region == ScrollRegion.None)
			{
				if (_repeatTimer != null) _repeatTimer.Enabled = false;
				return;
			}
			if (_scrollBar.GetRegion(region).Contains(PointToClient(Control.MousePosition)))
				Go(_repeatDelta, region);
		}

		/// <summary>Scrolls by one cell and its spacing for each notch of the wheel; a parent does not scroll too.</summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			HandledMouseEventArgs handled = e as HandledMouseEventArgs;
			if (handled != null) handled.Handled = true;
			int step = _cellSpacing + (IsHorizontalScroll ? _cellWidth : _cellHeight);
			ScrollOffset = _scrollOffset + e.Delta * step / SystemInformation.MouseWheelScrollDelta;
		}

		#endregion
	}
}
