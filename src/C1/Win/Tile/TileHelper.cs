using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;

namespace C1.Win.Tile
{
	/// <summary>
	/// Helpers shared by the control, its tiles and the template elements: DPI scaling, colour
	/// text, right-to-left mirroring, element arrangement, border drawing and argument checks.
	/// </summary>
	internal static class TileHelper
	{
		#region Scaling

		private static float _dpiX;
		private static float _dpiY;

		/// <summary>
		/// The screen DPI, read once; 96 when no screen can be asked.
		/// </summary>
		private static void EnsureDpi()
		{
			if (_dpiX > 0f) return;
			float dpiX = 96f, dpiY = 96f;
			try
			{
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					dpiX = g.DpiX;
					dpiY = g.DpiY;
				}
			}
			catch (Exception)
			{
			}
			_dpiY = dpiY > 0f ? dpiY : 96f;
			_dpiX = dpiX > 0f ? dpiX : 96f;
		}

		/// <summary>
		/// Scales a length given for 96 DPI to the screen DPI.
		/// </summary>
		internal static int ScaleInt(int value)
		{
			EnsureDpi();
			return (int)Math.Round(value * _dpiX / 96f);
		}

		/// <summary>
		/// Multiplies the value by the factor and rounds to the nearest integer; 4 by 1.5 gives 6.
		/// </summary>
		internal static void ScaleByFactor(float factor, ref int value)
		{
			value = (int)Math.Round(value * factor);
		}

		/// <summary>
		/// The width on screen of a number of the image's pixels, after its own resolution.
		/// </summary>
		internal static int ToImageWidth(Image image, int width)
		{
			EnsureDpi();
			return ConvertLength(width, _dpiX, image.HorizontalResolution);
		}

		/// <summary>
		/// The height on screen of a number of the image's pixels, after its own resolution.
		/// </summary>
		internal static int ToImageHeight(Image image, int height)
		{
			EnsureDpi();
			return ConvertLength(height, _dpiY, image.VerticalResolution);
		}

		/// <summary>
		/// The number of the image's pixels that cover a width on screen; the reverse of ToImageWidth.
		/// </summary>
		internal static int ToLogicalWidth(Image image, int width)
		{
			EnsureDpi();
			return ConvertLength(width, image.HorizontalResolution, _dpiX);
		}

		/// <summary>
		/// The number of the image's pixels that cover a height on screen; the reverse of ToImageHeight.
		/// </summary>
		internal static int ToLogicalHeight(Image image, int height)
		{
			EnsureDpi();
			return ConvertLength(height, image.VerticalResolution, _dpiY);
		}

		/// <summary>
		/// An image without a resolution of its own counts as having the screen's.
		/// </summary>
		private static int ConvertLength(int length, float toDpi, float fromDpi)
		{
			if (fromDpi <= 0f || toDpi <= 0f || toDpi == fromDpi) return length;
			return (int)Math.Round(length * toDpi / fromDpi);
		}

		#endregion

		#region Colors

		/// <summary>
		/// Writes a colour as the invariant text of ColorConverter: a name such as "Red", or the
		/// components such as "255, 128, 0".
		/// </summary>
		internal static string ColorToString(Color color)
		{
			return TypeDescriptor.GetConverter(typeof(Color)).ConvertToInvariantString(color);
		}

		/// <summary>
		/// Reads a colour written by ColorToString, or a "#RRGGBB" text.
		/// </summary>
		internal static Color StringToColor(string s)
		{
			return (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(s);
		}

		#endregion

		#region Right-to-left

		/// <summary>
		/// Swaps the left and right sides when rtl is set.
		/// </summary>
		internal static Padding MirrorPadding(Padding padding, bool rtl)
		{
			if (rtl)
			{
				int left = padding.Left;
				padding.Left = padding.Right;
				padding.Right = left;
			}
			return padding;
		}

		/// <summary>
		/// Swaps left and right alignments when rtl is set.
		/// </summary>
		internal static ContentAlignment MirrorAlignment(ContentAlignment alignment, bool rtl)
		{
			if (!rtl) return alignment;
			switch (alignment)
			{
				case ContentAlignment.TopLeft: return ContentAlignment.TopRight;
				case ContentAlignment.TopRight: return ContentAlignment.TopLeft;
				case ContentAlignment.MiddleLeft: return ContentAlignment.MiddleRight;
				case ContentAlignment.MiddleRight: return ContentAlignment.MiddleLeft;
				case ContentAlignment.BottomLeft: return ContentAlignment.BottomRight;
				case ContentAlignment.BottomRight: return ContentAlignment.BottomLeft;
			}
			return alignment;
		}

		/// <summary>
		/// Swaps the Left and Right directions when rtl is set.
		/// </summary>
		internal static AccessibleNavigation MirrorNavigation(AccessibleNavigation navigation, bool rtl)
		{
			if (rtl)
			{
				if (navigation == AccessibleNavigation.Left) return AccessibleNavigation.Right;
				if (navigation == AccessibleNavigation.Right) return AccessibleNavigation.Left;
			}
			return navigation;
		}

		#endregion

		#region Element arrangement

		/// <summary>
		/// Sets the element's LayoutX for its LayoutWidth inside rect, less the parent margin and the
		/// element's own margin, after its horizontal alignment; both are mirrored for rtl.
		/// </summary>
		internal static void ArrangeHorizontal(BaseElement element, bool rtl, Rectangle rect, Padding parentMargin)
		{
			Padding margin = MirrorPadding(element.Margin, rtl);
			int x = rect.X + margin.Left + parentMargin.Left;
			int free = rect.Width - margin.Horizontal - parentMargin.Horizontal - element.LayoutWidth;
			switch (MirrorAlignment(element.Alignment, rtl))
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					x += free / 2;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					x += free;
					break;
			}
			element.LayoutX = x;
		}

		/// <summary>
		/// Sets the element's LayoutY for its LayoutHeight inside rect, less the parent margin and the
		/// element's own margin, after its vertical alignment.
		/// </summary>
		internal static void ArrangeVertical(BaseElement element, Rectangle rect, Padding parentMargin)
		{
			Padding margin = element.Margin;
			int y = rect.Y + margin.Top + parentMargin.Top;
			int free = rect.Height - margin.Vertical - parentMargin.Vertical - element.LayoutHeight;
			switch (element.Alignment)
			{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					y += free / 2;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					y += free;
					break;
			}
			element.LayoutY = y;
		}

		#endregion

		#region Images

		/// <summary>
		/// Returns a new bitmap with one cell of an image cut into columns and rows of equal size.
		/// </summary>
		internal static Image ExtractImageTile(Image image, int columnIndex, int columnCount, int rowIndex, int rowCount)
		{
			int w = image.Width / columnCount;
			int h = image.Height / rowCount;
			Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format32bppPArgb);
			if (image.HorizontalResolution > 0f && image.VerticalResolution > 0f)
				bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.DrawImage(image, new Rectangle(0, 0, w, h), new Rectangle(columnIndex * w, rowIndex * h, w, h), GraphicsUnit.Pixel);
			}
			return bitmap;
		}

		/// <summary>
		/// Draws the image in nine parts: the corners, a third of the image each way, keep their
		/// size, the edges stretch along the border and the centre fills the rest.
		/// </summary>
		internal static void DrawNineSliceImage(Graphics g, Image image, Rectangle rect)
		{
			int iw = image.Width, ih = image.Height;
			int sx = Math.Min(iw / 3, rect.Width / 2);
			int sy = Math.Min(ih / 3, rect.Height / 2);
			int[] srcX = { 0, sx, iw - sx, iw };
			int[] srcY = { 0, sy, ih - sy, ih };
			int[] dstX = { rect.X, rect.X + sx, rect.Right - sx, rect.Right };
			int[] dstY = { rect.Y, rect.Y + sy, rect.Bottom - sy, rect.Bottom };
			for (int row = 0; row < 3; row++)
			{
				for (int col = 0; col < 3; col++)
				{
					Rectangle dst = Rectangle.FromLTRB(dstX[col], dstY[row], dstX[col + 1], dstY[row + 1]);
					Rectangle src = Rectangle.FromLTRB(srcX[col], srcY[row], srcX[col + 1], srcY[row + 1]);
					if (dst.Width > 0 && dst.Height > 0 && src.Width > 0 && src.Height > 0)
						g.DrawImage(image, dst, src, GraphicsUnit.Pixel);
				}
			}
		}

		#endregion

		#region Borders

		/// <summary>
		/// Draws a border of the given width inside rect, with rounded corners when rounded is set.
		/// </summary>
		internal static void DrawBorder(Graphics g, Rectangle rect, Color color, int width, bool rounded)
		{
			if (rect.Width <= 0 || rect.Height <= 0 || width <= 0) return;
			using (SolidBrush brush = new SolidBrush(color))
			using (GraphicsPath path = rounded
				? DrawUtil.CreateBorderPath(Corners.All, false, rect, (Thickness)width)
				: DrawUtil.CreateBorderPath(Corners.None, false, rect, (Thickness)width))
			{
				g.FillPath(brush, path);
			}
		}

		/// <summary>
		/// Draws a two-colour hatched frame, three pixels wide, inside rect.
		/// </summary>
		internal static void DrawHatchBorder(Graphics g, Rectangle rect, Color foreColor, Color backColor)
		{
			DrawHatchFrame(g, rect, HatchStyle.WideUpwardDiagonal, foreColor, backColor);
		}

		/// <summary>
		/// Draws the selection frame: a two-colour hatched frame with the hatch the other way.
		/// </summary>
		internal static void DrawAltHatchBorder(Graphics g, Rectangle rect, Color foreColor, Color backColor)
		{
			DrawHatchFrame(g, rect, HatchStyle.WideDownwardDiagonal, foreColor, backColor);
		}

		private static void DrawHatchFrame(Graphics g, Rectangle rect, HatchStyle style, Color foreColor, Color backColor)
		{
			if (rect.Width <= 0 || rect.Height <= 0) return;
			using (HatchBrush brush = new HatchBrush(style, foreColor, backColor))
			using (GraphicsPath path = DrawUtil.CreateBorderPath(Corners.None, false, rect, (Thickness)3))
			{
				g.FillPath(brush, path);
			}
		}

		/// <summary>
		/// Draws the eight sizing handles of a selected tile: the corners and the middles of the sides.
		/// </summary>
		internal static void DrawHandles(Graphics g, Rectangle rect)
		{
			DrawHandleSquares(g, rect, 7, true);
		}

		/// <summary>
		/// Draws small corner handles for a selected tile that cannot be sized.
		/// </summary>
		internal static void DrawSmallHandles(Graphics g, Rectangle rect)
		{
			DrawHandleSquares(g, rect, 5, false);
		}

		private static void DrawHandleSquares(Graphics g, Rectangle rect, int size, bool sides)
		{
			int half = size / 2;
			int[] xs = { rect.X, rect.X + rect.Width / 2, rect.Right - 1 };
			int[] ys = { rect.Y, rect.Y + rect.Height / 2, rect.Bottom - 1 };
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					if (i == 1 && j == 1) continue;
					if (!sides && (i == 1 || j == 1)) continue;
					Rectangle r = new Rectangle(xs[i] - half, ys[j] - half, size - 1, size - 1);
					g.FillRectangle(Brushes.White, r);
					g.DrawRectangle(Pens.Black, r);
				}
			}
		}

		/// <summary>
		/// True where visual styles paint the themed scroll bar, which is Windows only.
		/// </summary>
		internal static bool ThemesActive
		{
			get
			{
				return Environment.OSVersion.Platform == PlatformID.Win32NT && Application.RenderWithVisualStyles;
			}
		}

		#endregion

		#region Serialization

		/// <summary>
		/// True when any property of the object would be serialized, so it differs from its defaults.
		/// </summary>
		internal static bool HasSerializedValues(object value)
		{
			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(value))
			{
				if (pd.ShouldSerializeValue(value)) return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the elements inside the child node of the given name and adds them to the collection;
		/// each element is made from its XML name.
		/// </summary>
		internal static void LoadElements(XmlNode node, ElementCollection elements, string name)
		{
			XmlNode container = node[name];
			if (container == null) return;
			foreach (XmlNode child in container.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element) continue;
				BaseElement element = CreateElement(child.Name);
				if (element == null) continue;
				element.ReadXml(child);
				elements.Add(element);
			}
		}

		private static BaseElement CreateElement(string xmlName)
		{
			BaseElement[] kinds = { new TextElement(), new ImageElement(), new PanelElement() };
			foreach (BaseElement kind in kinds)
			{
				if (kind.GetXmlName() == xmlName) return kind;
			}
			return null;
		}

		/// <summary>
		/// Returns a component name based on baseName that no component in the container has yet,
		/// or null for an empty baseName so the container names the component itself.
		/// </summary>
		internal static string UniqueComponentName(IContainer container, string baseName)
		{
			if (string.IsNullOrEmpty(baseName)) return null;
			string name = baseName;
			for (int i = 1; IsNameUsed(container, name); i++)
				name = baseName + i.ToString(CultureInfo.InvariantCulture);
			return name;
		}

		private static bool IsNameUsed(IContainer container, string name)
		{
			foreach (IComponent component in container.Components)
			{
				ISite site = component.Site;
				if (site != null && string.Equals(site.Name, name, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		#endregion

		#region Argument checks

		internal static void ThrowAlreadyAddedException(string itemName)
		{
			throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
				"The {0} already belongs to a collection; remove it from there first.", itemName));
		}

		internal static void ThrowGreaterOrEqualRequired(string propertyName, int value, int minimum)
		{
			throw new ArgumentOutOfRangeException(propertyName, value, string.Format(CultureInfo.CurrentCulture,
				"{0} must be greater than or equal to {1}.", propertyName, minimum));
		}

		internal static void ThrowLessOrEqualRequired(string propertyName, int value, int maximum)
		{
			throw new ArgumentOutOfRangeException(propertyName, value, string.Format(CultureInfo.CurrentCulture,
				"{0} must be less than or equal to {1}.", propertyName, maximum));
		}

		#endregion
	}
}
