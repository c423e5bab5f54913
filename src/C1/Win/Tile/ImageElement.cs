using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml;
using System.ComponentModel;
using C1.Win.Tile.Localization;
using C1.Framework;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents an element of a Tile that displays an image.
	/// </summary>
	[DefaultProperty("ImageSelector")]
	public class ImageElement : BaseElement
	{
		#region Fields

		private int _compoundImageRows = 1;
		private int _compoundImageColumns = 1;

		private Image _image;
		private ForeImageLayout _imageLayout;

		private int _rowIndex = 0;
		private int _columnIndex = 0;
		private Color _foreColor = Color.Empty;
		private ForeColorSelector _foreColorSelector;

		private TileSymbol _symbol = TileSymbol.Power;
		private SymbolSize _symbolSize = SymbolSize.Image32x32;
		private IntValueSelector _rowIndexSelector = IntValueSelector.Default;
		private IntValueSelector _columnIndexSelector = IntValueSelector.IntValue1;
		private ImageSelector _imageSelector;

		private Image[] _images;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Creates a new instance of ImageElement.
		/// </summary>
		public ImageElement()
			: base()
		{
		}

		#endregion Constructor

		#region Dispose Override

		/// <summary>
		/// Disposes of any private resources.
		/// </summary>
		/// <param name="disposing"> </param>
		protected override void Dispose(bool disposing)
		{
			// The cut cells are disposed only when disposing is true. _image is left alone because
			// CopySettingsFrom shares the same Image object with copies.
			base.Dispose(disposing);
			if (disposing)
			{
				ClearImageCache();
			}
		}

		#endregion Dispose Override

		#region Xml Export/Import

		/// <summary>
		/// Gets the node name corresponding to this element.
		/// </summary>
		/// <returns>It returns "imageElement".</returns>
		internal override string GetXmlName()
		{
			return "imageElement";
		}

		/// <summary>
		/// Loads all settings for the element from the Xml node.
		/// </summary>
		/// <param name="node">An <see cref="XmlNode"/> containing information needed for loading.</param>
		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			// A missing attribute resets the property to its default instead of keeping the
			// current value. Loading into a reused element therefore matches loading into a new
			// one.
			string s = XmlUtil.Read(node, "symbol", string.Empty);
			if (s.Length > 0)
			{
				// Enum.Parse throws ArgumentException for a name the enum does not define.
				Symbol = (TileSymbol)Enum.Parse(typeof(TileSymbol), s);
			}
			else
			{
				Symbol = TileSymbol.Power;
			}
			s = XmlUtil.Read(node, "imageSelector", string.Empty);
			if (s.Length > 0)
			{
				ImageSelector = (ImageSelector)Enum.Parse(typeof(ImageSelector), s);
			}
			else
			{
				ImageSelector = ImageSelector.Default;
			}
			s = XmlUtil.Read(node, "imageLayout", string.Empty);
			if (s.Length > 0)
			{
				ImageLayout = (ForeImageLayout)Enum.Parse(typeof(ForeImageLayout), s);
			}
			else
			{
				ImageLayout = ForeImageLayout.Clip;
			}
			// The ImageRows and ImageColumns setters reject values outside 1 to 1000, so such
			// values in the XML make loading fail.
			ImageRows = XmlUtil.Read(node, "imageRows", 1);
			ImageColumns = XmlUtil.Read(node, "imageColumns", 1);
			RowIndex = XmlUtil.Read(node, "rowIndex", 0);
			s = XmlUtil.Read(node, "rowIndexSelector", string.Empty);
			if (s.Length > 0)
			{
				RowIndexSelector = (IntValueSelector)Enum.Parse(typeof(IntValueSelector), s);
			}
			else
			{
				// The row selector defaults to Default and the column selector to IntValue1. These
				// defaults must stay in step with the constructor fields and with WriteAttributes.
				RowIndexSelector = IntValueSelector.Default;
			}
			ColumnIndex = XmlUtil.Read(node, "columnIndex", 0);
			s = XmlUtil.Read(node, "columnIndexSelector", string.Empty);
			if (s.Length > 0)
			{
				ColumnIndexSelector = (IntValueSelector)Enum.Parse(typeof(IntValueSelector), s);
			}
			else
			{
				ColumnIndexSelector = IntValueSelector.IntValue1;
			}
			s = XmlUtil.Read(node, "foreColor", string.Empty);
			if (s.Length > 0)
			{
				ForeColor = TileHelper.StringToColor(s);
			}
			else
			{
				ResetForeColor();
			}
			s = XmlUtil.Read(node, "foreColorSelector", string.Empty);
			if (s.Length > 0)
			{
				ForeColorSelector = (ForeColorSelector)Enum.Parse(typeof(ForeColorSelector), s);
			}
			else
			{
				ForeColorSelector = ForeColorSelector.Default;
			}
			s = XmlUtil.Read(node, "symbolSize", string.Empty);
			if (s.Length > 0)
			{
				SymbolSize = (SymbolSize)Enum.Parse(typeof(SymbolSize), s);
			}
			else
			{
				SymbolSize = SymbolSize.Image32x32;
			}
			Image = XmlUtil.ReadImage(node, "image");
		}

		/// <summary>
		/// Saves all settings for the element to the XmlWriter.
		/// </summary>
		/// <param name="writer">An <see cref="XmlWriter"/> that settings are saved into.</param>
		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			// Only values that differ from their defaults are written, and ReadAttributes restores
			// the defaults for absent attributes. Both methods must change together.
			if (Symbol != TileSymbol.Power)
			{
				writer.WriteAttributeString("symbol", Symbol.ToString());
			}
			if (ImageSelector != ImageSelector.Default)
			{
				writer.WriteAttributeString("imageSelector", ImageSelector.ToString());
			}
			if (ImageLayout != ForeImageLayout.Clip)
			{
				writer.WriteAttributeString("imageLayout", ImageLayout.ToString());
			}
			XmlUtil.Write(writer, "imageRows", ImageRows, 1);
			XmlUtil.Write(writer, "imageColumns", ImageColumns, 1);
			XmlUtil.Write(writer, "rowIndex", RowIndex, 0);
			if (RowIndexSelector != IntValueSelector.Default)
			{
				writer.WriteAttributeString("rowIndexSelector", RowIndexSelector.ToString());
			}
			XmlUtil.Write(writer, "columnIndex", ColumnIndex, 0);
			if (ColumnIndexSelector != IntValueSelector.IntValue1)
			{
				writer.WriteAttributeString("columnIndexSelector", ColumnIndexSelector.ToString());
			}
			if (ShouldSerializeForeColor())
			{
				writer.WriteAttributeString("foreColor", TileHelper.ColorToString(ForeColor));
			}
			if (ForeColorSelector != ForeColorSelector.Default)
			{
				writer.WriteAttributeString("foreColorSelector",
					ForeColorSelector.ToString());
			}
			if (SymbolSize != SymbolSize.Image32x32)
			{
				writer.WriteAttributeString("symbolSize", SymbolSize.ToString());
			}
			XmlUtil.WriteImage(writer, "image", Image);
		}

		#endregion Xml Export/Import

		#region Copying

		/// <summary>
		/// Creates an instance of the same type as the current element.
		/// </summary>
		/// <returns> </returns>
		protected override BaseElement CreateInstance()
		{
			return new ImageElement();
		}

		/// <summary>
		/// Copies all settings of the source element into this one. 
		/// </summary>
		/// <param name="element"> </param>
		protected override void CopySettingsFrom(BaseElement element)
		{
			base.CopySettingsFrom(element);
			// This throws InvalidCastException unless the source is an ImageElement. Fields are
			// copied directly, so no notification or cache clearing happens, and the cut cells are
			// not copied.
			ImageElement source = (ImageElement)element;
			// The copy shares the source's Image object.
			_image = source._image;
			_symbol = source._symbol;
			_symbolSize = source._symbolSize;
			_imageSelector = source._imageSelector;
			_imageLayout = source._imageLayout;
			_compoundImageRows = source._compoundImageRows;
			_compoundImageColumns = source._compoundImageColumns;
			_rowIndex = source._rowIndex;
			_rowIndexSelector = source._rowIndexSelector;
			_columnIndex = source._columnIndex;
			_columnIndexSelector = source._columnIndexSelector;
			_foreColor = source._foreColor;
			_foreColorSelector = source._foreColorSelector;
		}

		#endregion Copying

		#region Public

		#region ImageSelector, Image and Symbol

		/// <summary>
		/// Specifies the image to display in unbound mode.
		/// </summary>
		[C1Category("Appearance")]
		[DefaultValue(null)]
		[C1Description("ImageElement.Image", "The image to display in unbound mode.")]
		public Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				if (_image != value)
				{
					_image = value;
					// _image is only read in Unbound mode. Switching ImageSelector clears the
					// cache, so a change made in another mode is picked up then.
					if (_imageSelector == ImageSelector.Unbound)
					{
						ClearImageCache();
						base.NotifyOwner();
					}
				}
			}
		}

		/// <summary>
		/// Specifies a symbol to display in "UnboundSymbol" mode.
		/// </summary>
		[C1Category("Appearance")]
		[DefaultValue(TileSymbol.Power)]
		[Editor("C1.Win.Tile.Design.SymbolEditor", typeof(UITypeEditor))]
		[C1Description("ImageElement.Symbol", "Specifies a symbol to display in \"UnboundSymbol\" mode.")]
		public TileSymbol Symbol
		{
			get
			{
				return _symbol;
			}
			set
			{
				if (_symbol != value)
				{
					_symbol = value;
					// Symbol is only drawn in UnboundSymbol mode.
					if (_imageSelector == ImageSelector.UnboundSymbol)
					{
						base.NotifyOwner();
					}
				}
			}
		}

		/// <summary>
		/// Specifies which property of a Tile object behaves as the source of an image.
		/// </summary>
		[C1Category("Appearance")]
		[DefaultValue(ImageSelector.Default)]
		[C1Description("ImageElement.ImageSelector", "Specifies which property of a Tile object behaves as the source of an image.")]
		public ImageSelector ImageSelector
		{
			get
			{
				return _imageSelector;
			}
			set
			{
				if (_imageSelector != value)
				{
					_imageSelector = value;
					ClearImageCache();
					base.NotifyOwner();
				}
			}
		}

		#endregion ImageSelector, Image and Symbol

		#region ImageLayout, CompoundImageRows and CompoundImageColumns

		/// <summary>
		/// Specifies the type of image layout.
		/// </summary>
		[C1Category("Appearance")]
		[DefaultValue(ForeImageLayout.Clip)]
		[C1Description("ImageElement.ImageLayout", "Specifies the type of image layout.")]
		public ForeImageLayout ImageLayout
		{
			get
			{
				return _imageLayout;
			}
			set
			{
				if (_imageLayout != value)
				{
					_imageLayout = value;
					base.NotifyOwner();
				}
			}
		}

		/// <summary>
		/// Specifies the number rows in the compound image.
		/// </summary>
		[C1Category("Image")]
		[DefaultValue(1)]
		[C1Description("ImageElement.ImageRows", "The number rows in the compound image.")]
		public int ImageRows
		{
			get
			{
				return _compoundImageRows;
			}
			set
			{
				// Values outside 1 to 1000 are rejected before anything changes.
				if (value < 1)
				{
					TileHelper.ThrowGreaterOrEqualRequired("ImageRows", value, 1);
				}
				if (value > 1000)
				{
					TileHelper.ThrowLessOrEqualRequired("ImageRows", value, 1000);
				}
				if (_compoundImageRows != value)
				{
					_compoundImageRows = value;
					// Redraw and cache clearing happen only when there is an image to cut.
					if (_image != null)
					{
						ClearImageCache();
						base.NotifyOwner();
					}
				}
			}
		}

		/// <summary>
		/// Specifies the number of columns in the compound image.
		/// </summary>
		[C1Category("Image")]
		[DefaultValue(1)]
		[C1Description("ImageElement.ImageColumns", "The number of columns in the compound image.")]
		public int ImageColumns
		{
			get
			{
				return _compoundImageColumns;
			}
			set
			{
				if (value < 1)
				{
					TileHelper.ThrowGreaterOrEqualRequired("ImageColumns", value, 1);
				}
				if (value > 1000)
				{
					TileHelper.ThrowLessOrEqualRequired("ImageColumns", value, 1000);
				}
				if (_compoundImageColumns != value)
				{
					_compoundImageColumns = value;
					if (_image != null)
					{
						ClearImageCache();
						base.NotifyOwner();
					}
				}
			}
		}

		#endregion ImageLayout, CompoundImageRows and CompoundImageColumns

		#region RowIndex

		/// <summary>
		/// Specifies the index of a row within the compound image.
		/// </summary>
		[C1Category("Image")]
		[DefaultValue(0)]
		[C1Description("ImageElement.RowIndex", "Specifies the index of a row within the compound image.")]
		public int RowIndex
		{
			get
			{
				return _rowIndex;
			}
			set
			{
				if (_rowIndex != value)
				{
					_rowIndex = value;
					// RowIndex is only read when the row selector is Unbound.
					if (_rowIndexSelector == IntValueSelector.Unbound)
					{
						base.NotifyOwner();
					}
				}
			}
		}

		/// <summary>
		/// Specifies which property of a Tile object behaves as the source of row index.
		/// </summary>
		[C1Category("Image")]
		[DefaultValue(IntValueSelector.Default)]
		[C1Description("ImageElement.RowIndexSelector", "Specifies which property of a Tile object behaves as the source of row index.")]
		public IntValueSelector RowIndexSelector
		{
			get
			{
				return _rowIndexSelector;
			}
			set
			{
				if (_rowIndexSelector != value)
				{
					_rowIndexSelector = value;
					base.NotifyOwner();
				}
			}
		}

		#endregion RowIndex

		#region ColumnIndex

		/// <summary>
		/// Specifies the index of a column within the compound image.
		/// </summary>
		[C1Category("Image")]
		[DefaultValue(0)]
		[C1Description("ImageElement.ColumnIndex", "Specifies the index of a column within the compound image.")]
		public int ColumnIndex
		{
			get
			{
				return _columnIndex;
			}
			set
			{
				if (_columnIndex != value)
				{
					_columnIndex = value;
					// ColumnIndex is only read when the column selector is Unbound.
					if (_columnIndexSelector == IntValueSelector.Unbound)
					{
						base.NotifyOwner();
					}
				}
			}
		}

		/// <summary>
		/// Specifies which property of a Tile object behaves as the source of column index.
		/// </summary>
		[C1Category("Image")]
		[DefaultValue(IntValueSelector.IntValue1)]
		[C1Description("ImageElement.ColumnIndexSelector", "Specifies which property of a Tile object behaves as the source of column index.")]
		public IntValueSelector ColumnIndexSelector
		{
			get
			{
				return _columnIndexSelector;
			}
			set
			{
				if (_columnIndexSelector != value)
				{
					_columnIndexSelector = value;
					base.NotifyOwner();
				}
			}
		}

		#endregion ColumnIndex

		#region ForeColor and ForeColorSelector

		/// <summary>
		/// Specifies the foreground color for symbols, numbers, and stars.
		/// </summary>
		[C1Category("Appearance")]
		[Localizable(true)]
		[C1Description("ImageElement.ForeColor", "Specifies the foreground color for symbols, numbers, and stars.")]
		public Color ForeColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				if (_foreColor != value)
				{
					_foreColor = value;
					base.NotifyOwner();
				}
			}
		}
		/// <summary>
		/// Gets whether the ForeColor property should be serialized.
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool ShouldSerializeForeColor()
		{
			// Color.Empty means the color is not set, so it is neither saved nor written to XML.
			return (!ForeColor.IsEmpty);
		}
		/// <summary>
		/// Resets the ForeColor property to its default value.
		/// </summary>
		public void ResetForeColor()
		{
			ForeColor = Color.Empty;
		}

		/// <summary>
		/// Specifies which property of a Tile object behaves as the source of foreground color.
		/// </summary>
		[C1Category("Appearance")]
		[DefaultValue(ForeColorSelector.Default)]
		[C1Description("ImageElement.ForeColorSelector", "Specifies which property of a Tile object behaves as the source of foreground color.")]
		public ForeColorSelector ForeColorSelector
		{
			get
			{
				return _foreColorSelector;
			}
			set
			{
				if (_foreColorSelector != value)
				{
					_foreColorSelector = value;
					base.NotifyOwner();
				}
			}
		}

		#endregion ForeColor and ForeColorSelector

		#region SymbolSize

		/// <summary>
		/// Specifies the size of a symbol.
		/// </summary>
		[C1Category("Appearance")]
		[DefaultValue(SymbolSize.Image32x32)]
		[C1Description("ImageElement.SymbolSize", "Specifies the size of a symbol.")]
		public SymbolSize SymbolSize
		{
			get
			{
				return _symbolSize;
			}
			set
			{
				if (_symbolSize != value)
				{
					_symbolSize = value;
					// Only these modes draw a symbol, so only they depend on its size.
					if (_imageSelector == ImageSelector.Symbol
						|| _imageSelector == ImageSelector.UnboundSymbol
						|| _imageSelector == ImageSelector.ImageOrSymbol)
					{
						base.NotifyOwner();
					}
				}
			}
		}

		#endregion SymbolSize

		#endregion Public

		#region Internal

		/// <summary>
		/// Renders the element.
		/// </summary>
		/// <param name="g"> </param>
		/// <param name="tile"> </param>
		internal override void PaintElement(Graphics g, Tile tile)
		{
			Image image = GetImage(tile);
			if (image == null)
			{
				return;
			}
			int boxWidth = LayoutWidth;
			int boxHeight = LayoutHeight;
			int padWidth = TileHelper.ToLogicalWidth(image, boxWidth);
			int padHeight = TileHelper.ToLogicalHeight(image, boxHeight);
			int imageWidth = image.Width;
			int imageHeight = image.Height;
			int compoundImageWidth = TileHelper.ToImageWidth(image, imageWidth);
			int compoundImageHeight = TileHelper.ToImageHeight(image, imageHeight);
			int imageX = 0;
			int imageY = 0;
			int boxX = LayoutX;
			int boxY = LayoutY;
			ForeImageLayout layout = ImageLayout;
			switch (layout)
			{
				case ForeImageLayout.Clip:
				case ForeImageLayout.ClipNoPadding:
				case ForeImageLayout.NoFit:
					// Clip shrinks the box to the image size, so a small image is not stretched.
					// Left and top alignments leave both offsets at 0.
					boxWidth = Math.Min(boxWidth, compoundImageWidth);
					boxHeight = Math.Min(boxHeight, compoundImageHeight);
					padWidth = Math.Min(padWidth, imageWidth);
					padHeight = Math.Min(padHeight, imageHeight);
					// The alignment is mirrored in right-to-left layout.
					ContentAlignment alignment = TileHelper.MirrorAlignment(
						AlignmentOfContents, tile.IsRightToLeft);
					switch (alignment)
					{
						case ContentAlignment.TopRight:
						case ContentAlignment.MiddleRight:
						case ContentAlignment.BottomRight:
							imageX = imageWidth - padWidth;
							boxX += LayoutWidth - boxWidth;
							break;
						case ContentAlignment.TopCenter:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.BottomCenter:
							imageX = (imageWidth - padWidth) / 2;
							boxX += (LayoutWidth - boxWidth) / 2;
							break;
					}
					switch (alignment)
					{
						case ContentAlignment.BottomLeft:
						case ContentAlignment.BottomCenter:
						case ContentAlignment.BottomRight:
							imageY = imageHeight - padHeight;
							boxY += LayoutHeight - boxHeight;
							break;
						case ContentAlignment.MiddleLeft:
						case ContentAlignment.MiddleCenter:
						case ContentAlignment.MiddleRight:
							imageY = (imageHeight - padHeight) / 2;
							boxY += (LayoutHeight - boxHeight) / 2;
							break;
					}
					g.DrawImage(image, boxX, boxY, new Rectangle(imageX, imageY, padWidth, padHeight), GraphicsUnit.Pixel);
					break;
				case ForeImageLayout.Stretch:
					// Stretch ignores the aspect ratio and fills the whole box.
					g.DrawImage(image, new Rectangle(boxX, boxY, LayoutWidth, LayoutHeight),
						new Rectangle(0, 0, imageWidth, imageHeight), GraphicsUnit.Pixel);
					break;
				case ForeImageLayout.ScaleInner:
					if ((double)boxWidth / boxHeight > (double)imageWidth / imageHeight)
					{
						// The aspect ratio is kept and the image fits inside the box, with the
						// spare width split evenly on both sides. Box 200x100 and image 100x100
						// give a width of 100, shifted 50 to the right. Adding 0.5 rounds to the
						// nearest pixel.
						int newBoxWidth = (int)((double)imageWidth * boxHeight / imageHeight + 0.5);
						boxX += (boxWidth - newBoxWidth) / 2;
						boxWidth = newBoxWidth;
					}
					else
					{
						int newBoxHeight = (int)((double)imageHeight * boxWidth / imageWidth + 0.5);
						boxY += (boxHeight - newBoxHeight) / 2;
						boxHeight = newBoxHeight;
					}
					g.DrawImage(image, new Rectangle(boxX, boxY, boxWidth, boxHeight), new Rectangle(
						imageX, imageY, imageWidth, imageHeight), GraphicsUnit.Pixel);
					break;
				case ForeImageLayout.ScaleOuter:
					if ((double)boxWidth / boxHeight < (double)imageWidth / imageHeight)
					{
						// The box is filled and the image overflow is cut from the source. Box
						// 200x100 and image 100x100 take the else branch: source height 100 * 100
						// / 200 = 50, starting at y = 25, so the top and bottom quarters are
						// dropped.
						int newImageWidth = (int)((double)boxWidth * imageHeight / boxHeight + 0.5);
						imageX = (imageWidth - newImageWidth) / 2;
						imageWidth = newImageWidth;
					}
					else
					{
						int newImageHeight = (int)((double)boxHeight * imageWidth / boxWidth + 0.5);
						imageY = (imageHeight - newImageHeight) / 2;
						imageHeight = newImageHeight;
					}
					g.DrawImage(image, new Rectangle(boxX, boxY, boxWidth, boxHeight), new Rectangle(
						imageX, imageY, imageWidth, imageHeight), GraphicsUnit.Pixel);
					break;
				case ForeImageLayout.Tile:
					// The texture pattern is moved to start at the box corner. The brush is
					// disposed after each fill.
					using (TextureBrush brush = new TextureBrush(image, WrapMode.Tile))
					{
						brush.TranslateTransform(boxX, boxY);
						g.FillRectangle(brush, boxX, boxY, boxWidth, boxHeight);
					}
					break;
				case ForeImageLayout.TileStretch:
					TileHelper.DrawNineSliceImage(g, image, new Rectangle(boxX, boxY, boxWidth, boxHeight));
					break;
			}

		}

		/// <summary>
		/// Calculates the dimensions of a rectangle that is required to display the element.
		/// </summary>
		/// <param name="g"> </param>
		/// <param name="tile"> </param>
		/// <param name="rect"> </param>
		/// <param name="margin"> </param>
		internal override void ArrangeElement(Graphics g, Tile tile, Rectangle rect, Padding margin)
		{
			// An empty target rect gives the element zero size, and its position is left as it
			// was.
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				LayoutWidth = 0;
				LayoutHeight = 0;
				return;
			}

			LayoutWidth = FixedWidth;
			LayoutHeight = FixedHeight;
			ForeImageLayout layout = ImageLayout;
			Image image = GetImage(tile);
			bool isRightToLeft = tile.IsRightToLeft;
			// Without an image, the element only takes room when both fixed sizes are set and the
			// layout is not ClipNoPadding.
			if (image == null)
			{
				if (LayoutWidth == 0 || LayoutHeight == 0 || layout == ForeImageLayout.ClipNoPadding)
				{
					return;
				}
				TileHelper.ArrangeHorizontal(this, isRightToLeft, rect, margin);
				TileHelper.ArrangeVertical(this, rect, margin);
				return;
			}
			if (layout == ForeImageLayout.Clip)
			{
				// Clip takes any unfixed dimension from the image's own size.
				if (LayoutWidth == 0)
				{
					LayoutWidth = TileHelper.ToImageWidth(image, image.Width);
				}
				TileHelper.ArrangeHorizontal(this, isRightToLeft, rect, margin);
				if (LayoutHeight == 0)
				{
					LayoutHeight = TileHelper.ToImageHeight(image, image.Height);
				}
				TileHelper.ArrangeVertical(this, rect, margin);
				return;
			}
			if (layout == ForeImageLayout.ScaleInner || layout == ForeImageLayout.ScaleOuter)
			{
				// When exactly one dimension is fixed, the other follows the image's aspect ratio
				// after the fixed side is arranged. Width 120 and image 300x200 give a height of
				// 120 * 200 / 300 = 80. Integer division truncates.
				if ((FixedWidth > 0) ^ (FixedHeight > 0))
				{
					if (FixedWidth > 0)
					{
						TileHelper.ArrangeHorizontal(this, isRightToLeft, rect, margin);
						LayoutHeight = LayoutWidth * image.Height / image.Width;
						TileHelper.ArrangeVertical(this, rect, margin);
					}
					else
					{
						TileHelper.ArrangeVertical(this, rect, margin);
						LayoutWidth = LayoutHeight * image.Width / image.Height;
						TileHelper.ArrangeHorizontal(this, isRightToLeft, rect, margin);
					}
					return;
				}
			}
			if (layout == ForeImageLayout.ClipNoPadding)
			{
				// ClipNoPadding drops the outer margin, but the element's own Margin still applies
				// below.
				margin = Padding.Empty;
			}
			Padding imageMargin = TileHelper.MirrorPadding(Margin, isRightToLeft);
			if (LayoutWidth > 0)
			{
				TileHelper.ArrangeHorizontal(this, isRightToLeft, rect, margin);
			}
			else
			{
				// An unfixed width fills the rect less the element's margin. A rect at X 10 with
				// width 200 and margins of 5 and 15 gives LayoutWidth 180 and LayoutX 15.
				LayoutWidth = rect.Width - imageMargin.Horizontal;
				LayoutX = rect.X + imageMargin.Left;
			}
			if (LayoutHeight > 0)
			{
				TileHelper.ArrangeVertical(this, rect, margin);
			}
			else
			{
				LayoutHeight = rect.Height - imageMargin.Vertical;
				LayoutY = rect.Y + imageMargin.Top;
			}
		}

		/// <summary>
		/// Gets an image to render in the element.
		/// </summary>
		/// <param name="tile"> </param>
		/// <returns> </returns>
		internal Image GetImage(Tile tile)
		{
			Image image = null;
			switch (_imageSelector)
			{
				case ImageSelector.Default:
					// Default and ImageOrSymbol use the tile's image. ImageOrSymbol falls back to
					// the tile's symbol only when that image is null.
					image = tile.GetImage();
					break;
				case ImageSelector.Unbound:
					image = GetImage(GetRowIndex(tile), GetColumnIndex(tile));
					break;
				case ImageSelector.Symbol:
					// Modes that depend on the tile control yield null while the tile has none,
					// and PaintElement then draws nothing.
					C1TileControl tileControl = tile.TileControl;
					if (tileControl != null)
					{
						image = tileControl.GetSymbolImage(tile.Symbol,
							SymbolSize, GetColor(tile));
					}
					break;
				case ImageSelector.UnboundSymbol:
					tileControl = tile.TileControl;
					if (tileControl != null)
					{
						// UnboundSymbol draws this element's Symbol, whereas Symbol mode draws the
						// tile's.
						image = tileControl.GetSymbolImage(Symbol,
							SymbolSize, GetColor(tile));
					}
					break;
				case ImageSelector.ImageOrSymbol:
					image = tile.GetImage();
					if (image == null)
					{
						tileControl = tile.TileControl;
						if (tileControl != null)
						{
							image = tileControl.GetSymbolImage(tile.Symbol,
								SymbolSize, GetColor(tile));
						}
					}
					break;
				case ImageSelector.Number:
					tileControl = tile.TileControl;
					if (tileControl != null)
					{
						// Number and Stars use only the row value; the column selector is ignored.
						image = tileControl.GetNumberImage(
							GetRowIndex(tile), GetColor(tile));
					}
					break;
				case ImageSelector.Stars:
					tileControl = tile.TileControl;
					if (tileControl != null)
					{
						image = tileControl.GetStarsImage(
							GetRowIndex(tile), GetColor(tile));
					}
					break;
				case ImageSelector.CommonImage1:
					tileControl = tile.TileControl;
					if (tileControl != null)
					{
						image = tileControl.CommonImage1.GetImage(
							GetRowIndex(tile), GetColumnIndex(tile));
					}
					break;
				case ImageSelector.CommonImage2:
					tileControl = tile.TileControl;
					if (tileControl != null)
					{
						image = tileControl.CommonImage2.GetImage(
							GetRowIndex(tile), GetColumnIndex(tile));
					}
					break;
				case ImageSelector.CommonImage3:
					tileControl = tile.TileControl;
					if (tileControl != null)
					{
						image = tileControl.CommonImage3.GetImage(
							GetRowIndex(tile), GetColumnIndex(tile));
					}
					break;
				case ImageSelector.Image1:
					image = tile.Image1;
					break;
				case ImageSelector.Image2:
					image = tile.Image2;
					break;
				case ImageSelector.Image3:
					image = tile.Image3;
					break;
				case ImageSelector.Image4:
					image = tile.Image4;
					break;
				case ImageSelector.Image5:
					image = tile.Image5;
					break;
			}
			return image;
		}

		#endregion Internal

		#region Private

		/// <summary>
		/// Gets the row index for the tile.
		/// </summary>
		/// <param name="tile"></param>
		/// <returns></returns>
		private int GetRowIndex(Tile tile)
		{
			switch (RowIndexSelector)
			{
				case IntValueSelector.Default:
					return tile.IntValue;
				case IntValueSelector.Unbound:
					return RowIndex;
				case IntValueSelector.IntValue1:
					return tile.IntValue1;
				case IntValueSelector.IntValue2:
					return tile.IntValue2;
				case IntValueSelector.IntValue3:
					return tile.IntValue3;
				case IntValueSelector.IntValue4:
					return tile.IntValue4;
				case IntValueSelector.IntValue5:
					return tile.IntValue5;
			}
			// Selector values not listed above fall back to this value. GetImage(int, int) clamps
			// it to the last row, while Number and Stars receive it as it is.
			return 100000;
		}

		/// <summary>
		/// Gets the column index for the tile.
		/// </summary>
		/// <param name="tile"></param>
		/// <returns></returns>
		private int GetColumnIndex(Tile tile)
		{
			switch (ColumnIndexSelector)
			{
				case IntValueSelector.Default:
					return tile.IntValue;
				case IntValueSelector.Unbound:
					return ColumnIndex;
				case IntValueSelector.IntValue1:
					return tile.IntValue1;
				case IntValueSelector.IntValue2:
					return tile.IntValue2;
				case IntValueSelector.IntValue3:
					return tile.IntValue3;
				case IntValueSelector.IntValue4:
					return tile.IntValue4;
				case IntValueSelector.IntValue5:
					return tile.IntValue5;
			}
			// The same fallback as for the row value applies here; GetImage(int, int) clamps it to
			// the last column.
			return 100000;
		}

		/// <summary>
		/// Gets the foreground color for the tile.
		/// </summary>
		/// <param name="tile"></param>
		/// <returns></returns>
		private Color GetColor(Tile tile)
		{
			switch (ForeColorSelector)
			{
				case ForeColorSelector.Default:
					return tile.GetForeColor();
				case ForeColorSelector.Unbound:
					return ForeColor;
				case ForeColorSelector.ForeColor1:
					return tile.ForeColor1;
				case ForeColorSelector.ForeColor2:
					return tile.ForeColor2;
				case ForeColorSelector.ForeColor3:
					return tile.ForeColor3;
				case ForeColorSelector.ForeColor4:
					return tile.ForeColor4;
				case ForeColorSelector.ForeColor5:
					return tile.ForeColor5;
			}
			// Selector values not listed above fall back to this color.
			return Color.Magenta;
		}

		/// <summary>
		/// Gets a part of the compound image.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="columnIndex"></param>
		/// <returns></returns>
		private Image GetImage(int rowIndex, int columnIndex)
		{
			Image image = _image;
			int compoundImageRows = _compoundImageRows;
			int compoundImageColumns = _compoundImageColumns;

			// A 1 x 1 grid or a missing image returns the image itself. It is never cut or cached,
			// so ClearImageCache will not dispose it.
			if ((compoundImageRows == 1 && compoundImageColumns == 1) || image == null)
			{
				return image;
			}
			// Out-of-range indexes are clamped. Row -1 becomes 0, and row 5 in a 3-row grid
			// becomes 2.
			if (rowIndex < 0)
			{
				rowIndex = 0;
			}
			if (rowIndex >= compoundImageRows)
			{
				rowIndex = compoundImageRows - 1;
			}
			if (columnIndex < 0)
			{
				columnIndex = 0;
			}
			if (columnIndex >= compoundImageColumns)
			{
				columnIndex = compoundImageColumns - 1;
			}
			// Cells are numbered column by column. With 3 rows and 4 columns, row 2 of column 1 is
			// cell 3 * 1 + 2 = 5, and the last cell is 3 * 3 + 2 = 11, inside the 12-slot cache.
			int imageIndex = compoundImageRows * columnIndex + rowIndex;
			Image retImage = null;
			if (_images != null)
			{
				retImage = _images[imageIndex];
			}
			else
			{
				// When the image has fewer pixels than the grid has cells on an axis, the whole
				// image is returned. No cache is created, so this check runs again on every call.
				if (image.Height < compoundImageRows || image.Width < compoundImageColumns)
				{
					return image;
				}
				// The cache is created lazily with one slot per cell. The ImageRows and
				// ImageColumns setters clear it, so its length follows the grid size the next time
				// it is built.
				_images = new Image[compoundImageRows * compoundImageColumns];
			}
			if (retImage == null)
			{
				// The helper takes the column arguments before the row arguments, which is the
				// reverse of this method's parameter order.
				retImage = TileHelper.ExtractImageTile(image, columnIndex, compoundImageColumns,
					rowIndex, compoundImageRows);
				// The cache owns this cell image. ClearImageCache disposes it the next time the cache
				// is cleared, so callers must not dispose it or keep it past that point.
				_images[imageIndex] = retImage;
			}
			return retImage;
		}

		/// <summary>
		/// Clears the cached parts of the compound image.
		/// </summary>
		internal void ClearImageCache()
		{
			// This only drops the cut cells. Setters that change what the cells depend on call it
			// and then base.NotifyOwner. Setters that do not change the cells call only the base
			// one.
			if (_images != null)
			{
				// The field is cleared before the cells are disposed. The next GetImage(int, int)
				// then builds a fresh cache rather than reading disposed images, even if a Dispose
				// call throws partway.
				Image[] images = _images;
				_images = null;
				for (int i = 0; i < images.Length; i++)
				{
					if (images[i] != null)
					{
						images[i].Dispose();
						images[i] = null;
					}
				}
			}
		}

		#endregion Private

	}
}
