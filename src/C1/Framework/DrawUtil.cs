using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using C1.Win.Tile;

namespace C1.Framework
{
	/// <summary>
	/// Builds the rounded shapes that the tiles and the scroll bar fill.
	/// </summary>
	internal static class DrawUtil
	{
		/// <summary>
		/// The corner radius before DPI scaling.
		/// </summary>
		private const int CornerRadius = 4;

		/// <summary>
		/// Returns a rectangle with the given corners rounded. With mirror set, left and right
		/// corners swap, as in right-to-left layout.
		/// </summary>
		internal static GraphicsPath CreatePath(Corners corners, bool mirror, Rectangle rect)
		{
			GraphicsPath path = new GraphicsPath();
			AddRoundedRectangle(path, Mirror(corners, mirror), rect, TileHelper.ScaleInt(CornerRadius));
			return path;
		}

		/// <summary>
		/// Returns the ring between the rounded rectangle and the same shape moved inwards by the
		/// thickness; filled, it draws a border of that width.
		/// </summary>
		internal static GraphicsPath CreateBorderPath(Corners corners, bool mirror, Rectangle rect, Thickness thickness)
		{
			corners = Mirror(corners, mirror);
			int radius = TileHelper.ScaleInt(CornerRadius);
			GraphicsPath path = new GraphicsPath(FillMode.Alternate);
			AddRoundedRectangle(path, corners, rect, radius);
			Rectangle inner = new Rectangle(rect.X + thickness.Left, rect.Y + thickness.Top,
				rect.Width - thickness.Width, rect.Height - thickness.Height);
			if (inner.Width > 0 && inner.Height > 0)
				AddRoundedRectangle(path, corners, inner, Math.Max(0, radius - Math.Max(thickness.Left, thickness.Top)));
			return path;
		}

		private static Corners Mirror(Corners corners, bool mirror)
		{
			if (!mirror) return corners;
			Corners result = corners & ~Corners.All;
			if ((corners & Corners.TopLeft) != 0) result |= Corners.TopRight;
			if ((corners & Corners.TopRight) != 0) result |= Corners.TopLeft;
			if ((corners & Corners.BottomLeft) != 0) result |= Corners.BottomRight;
			if ((corners & Corners.BottomRight) != 0) result |= Corners.BottomLeft;
			return result;
		}

		private static void AddRoundedRectangle(GraphicsPath path, Corners corners, Rectangle rect, int radius)
		{
			int d = Math.Min(radius * 2, Math.Min(rect.Width, rect.Height));
			if (d <= 0 || corners == Corners.None)
			{
				path.AddRectangle(rect);
				return;
			}
			path.StartFigure();
			if ((corners & Corners.TopLeft) != 0)
				path.AddArc(rect.X, rect.Y, d, d, 180, 90);
			else
				path.AddLine(rect.X, rect.Y, rect.X, rect.Y);
			if ((corners & Corners.TopRight) != 0)
				path.AddArc(rect.Right - d, rect.Y, d, d, 270, 90);
			else
				path.AddLine(rect.Right, rect.Y, rect.Right, rect.Y);
			if ((corners & Corners.BottomRight) != 0)
				path.AddArc(rect.Right - d, rect.Bottom - d, d, d, 0, 90);
			else
				path.AddLine(rect.Right, rect.Bottom, rect.Right, rect.Bottom);
			if ((corners & Corners.BottomLeft) != 0)
				path.AddArc(rect.X, rect.Bottom - d, d, d, 90, 90);
			else
				path.AddLine(rect.X, rect.Bottom, rect.X, rect.Bottom);
			path.CloseFigure();
		}
	}
}
