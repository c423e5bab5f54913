using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.Tile
{
	public partial class C1TileControl
	{
		#region Fields

		private GestureRecognizer _gestures;
		private PanArea _panArea;
		private float _touchScaleX = 1f, _touchScaleY = 1f;

		#endregion

		/// <summary>
		/// Creates the gesture recognizer that pans the content and taps the tiles; off Windows it
		/// stays off.
		/// </summary>
		private void InitializeTouch()
		{
			_panArea = new PanArea(this);
			_gestures = new GestureRecognizer(this, HitTestTouch);
			_gestures.IsPanningEnabled = true;
			_gestures.Tap += OnTap;
			_gestures.DoubleTap += OnTap;
			_gestures.SecondaryTap += OnSecondaryTap;
		}

		/// <summary>The recognizer that turns the window's touch messages into gestures.</summary>
		internal GestureRecognizer Gestures
		{
			get { return _gestures; }
		}

		/// <summary>
		/// The recognizer's hit test: a point of the view (the padding mirrored in right-to-left
		/// layout), in logical coordinates, pans the content.
		/// </summary>
		internal HitArea HitTestTouch(float x, float y)
		{
			Point p = LogicalToClient(x, y);
			Padding padding = TileHelper.MirrorPadding(Padding, IsRightToLeft);
			Rectangle view = new Rectangle(padding.Left, padding.Top, ViewWidth, ViewHeight);
			return view.Contains(p) ? _panArea : null;
		}

		private Point LogicalToClient(float x, float y)
		{
			return new Point((int)Math.Round(x / _touchScaleX), (int)Math.Round(y / _touchScaleY));
		}

		/// <summary>
		/// The window's messages go to the recognizer first; what it handles goes no further. A
		/// button up made by touch has already clicked or checked its tile through the recognizer's
		/// taps, so the mouse path only lets the pressed tile go.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (_gestures != null && _gestures.ProcessMessage(ref m)) return;
			if ((m.Msg == GestureRecognizer.NativeStructs.LeftButtonUpMessage || m.Msg == GestureRecognizer.NativeStructs.RightButtonUpMessage)
				&& _gestures != null && _gestures.IsRecentTouchPoint(new Point((int)m.LParam.ToInt64())))
				ReleasePressedTile();
			base.WndProc(ref m);
		}

		/// <summary>Gives the recognizer the device DPI once there is a window.</summary>
		private void SetTouchDpi()
		{
			using (Graphics g = CreateGraphics())
			{
				_touchScaleX = 96f / g.DpiX;
				_touchScaleY = 96f / g.DpiY;
				_gestures.SetDeviceDpi(g.DpiX, g.DpiY);
			}
		}

		/// <summary>
		/// A tap clicks the tile under it, as a left click does; so does the second tap of a double
		/// tap, as the second click of a double click does.
		/// </summary>
		private void OnTap(object sender, PointerEventArgs e)
		{
			Tile tile = GetTileAt(LogicalToClient(e.X, e.Y));
			if (tile != null) tile.PerformClick();
		}

		/// <summary>A secondary tap checks or unchecks the tile under it, where AllowChecking is on.</summary>
		private void OnSecondaryTap(object sender, PointerEventArgs e)
		{
			if (!_allowChecking) return;
			Tile tile = GetTileAt(LogicalToClient(e.X, e.Y));
			if (tile != null) tile.Checked = !tile.Checked;
		}

		/// <summary>
		/// The control's panning hit area: it takes translation along the scroll direction only,
		/// moves ScrollOffset with the finger, and reports the part past either end as overpan.
		/// </summary>
		private class PanArea : HitArea
		{
			private readonly C1TileControl _owner;
			private int _startOffset;

			internal PanArea(C1TileControl owner)
			{
				_owner = owner;
			}

			public void OnGestureStart(GestureArgs args)
			{
				args.Settings.Mode = _owner.IsHorizontalScroll ? GestureMode.TranslateX : GestureMode.TranslateY;
				_startOffset = _owner.ScrollOffset;
			}

			public void OnGestureUpdate(GestureArgs args)
			{
				C1TileControl owner = _owner;
				bool horizontal = owner.IsHorizontalScroll;
				float moved = horizontal ? args.Transform.Left / owner._touchScaleX : args.Transform.Top / owner._touchScaleY;
				// A finger moving right moves the content right, which scrolls back in left-to-right
				// layout and forward in right-to-left layout.
				if (horizontal && owner.IsRightToLeft) moved = -moved;
				int wanted = _startOffset + (int)Math.Round(moved);
				owner.ScrollOffset = wanted;
				float over = wanted - owner.ScrollOffset;
				if (horizontal)
					args.OffsetX = (owner.IsRightToLeft ? -over : over) * owner._touchScaleX;
				else
					args.OffsetY = over * owner._touchScaleY;
			}
		}
	}
}
