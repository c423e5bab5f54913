using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Licensing;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	/// <summary>
	/// Shows groups of tiles that scroll horizontally or vertically. Each tile draws its content
	/// through a <see cref="Template"/>; tiles can be clicked, checked, navigated with the keyboard,
	/// generated from a data source, and saved to and loaded from XML.
	/// </summary>
	[DefaultProperty("Groups"), DefaultEvent("TileClicked")]
	public partial class C1TileControl : Control
	{
		#region Fields

		private readonly GroupCollection _groups;
		private readonly TemplateCollection _templates;
		private readonly Template _defaultTemplate;
		private readonly TileScrollBar _scrollBar;
		private readonly ImageElement _commonImage1 = new ImageElement();
		private readonly ImageElement _commonImage2 = new ImageElement();
		private readonly ImageElement _commonImage3 = new ImageElement();
		private readonly Dictionary<string, Image> _imageCache = new Dictionary<string, Image>();
		private readonly List<Tile> _slideTiles = new List<Tile>();
		private readonly Random _random = new Random();
		private Timer _slideTimer;
		private ImageList _imageList;

		private LayoutOrientation _orientation = LayoutOrientation.Horizontal;
		private bool _automaticLayout = true;
		private bool _allowChecking;
		private bool _tileRoundedCorners;
		private int _cellWidth = 120;
		private int _cellHeight = 120;
		private int _cellSpacing = LayoutDefaults.SmallSpacing;
		private int _groupSpacing = LayoutDefaults.SmallInset;
		private int _groupCaptionHeight = LayoutDefaults.HeaderHeight;

		private Color _tileBackColor = TileResources.SeaGreenColor;
		private Color _tileForeColor = TileResources.LightTextColor;
		private Color _tileBorderColor = Color.Empty;
		private Color _hotBackColor = Color.Empty;
		private Color _hotForeColor = Color.Empty;
		private Color _hotBorderColor = TileResources.HoverBorderColor;
		private Color _hotCheckBackColor = Color.Empty;
		private Color _hotCheckForeColor = Color.Empty;
		private Color _checkBackColor = Color.Empty;
		private Color _checkForeColor = Color.Empty;
		private Color _checkBorderColor = TileResources.SelectionBlueColor;
		private Color _focusedBorderColor = TileResources.SelectionBlueColor;

		/// <summary>The width and height of the view, the client area less the padding, at the last layout.</summary>
		internal int _layoutViewWidth, _layoutViewHeight;
		private int _contentExtent;
		private bool _inLayout;

		/// <summary>
		/// A margin by which every tile is drawn larger (or smaller when negative); 0 lets each tile
		/// use its own BorderThickness.
		/// </summary>
		internal int TileOutset;

		/// <summary>
		/// The outline, relative to its group, that a designer shows for a tile being sized.
		/// </summary>
		internal Rectangle SizingOutline;

		#endregion

		/// <summary>Initializes a new instance of the C1TileControl class.</summary>
		public C1TileControl()
		{
			ProviderInfo.RequestLicense(typeof(C1TileControl), this);

			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			_groups = new GroupCollection(this);
			_templates = new TemplateCollection(this);
			_scrollBar = new TileScrollBar(this);
			_defaultTemplate = CreateDefaultTemplate();
			// The common images show cells of their own image, which they cut again when it changes.
			_commonImage1.ImageSelector = ImageSelector.Unbound;
			_commonImage2.ImageSelector = ImageSelector.Unbound;
			_commonImage3.ImageSelector = ImageSelector.Unbound;
			InitializeData();
			InitializeTouch();
		}

		/// <summary>Releases the resources used by the control.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_slideTimer != null)
				{
					_slideTimer.Dispose();
					_slideTimer = null;
				}
				_slideTiles.Clear();
				DisposeInput();
				DisposeData();
				ClearImageCache();
				_defaultTemplate.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The template of every tile without one of its own: the tile's image in the middle and
		/// its text at the bottom left.
		/// </summary>
		private Template CreateDefaultTemplate()
		{
			Template template = new Template();
			ImageElement image = new ImageElement();
			image.Alignment = ContentAlignment.MiddleCenter;
			template.Elements.Add(image);
			TextElement text = new TextElement();
			text.Alignment = ContentAlignment.BottomLeft;
			text.Margin = new Padding(LayoutDefaults.SmallSpacing, 0, LayoutDefaults.SmallSpacing, LayoutDefaults.TinyInset);
			template.Elements.Add(text);
			template._SetTileControl(this);
			return template;
		}

		#region Object Model

		/// <summary>Gets the collection of groups in the control.</summary>
		[C1Category("Behavior")]
		[C1Description("C1TileControl.Groups", "The collection of groups in the control.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GroupCollection Groups
		{
			get { return _groups; }
		}

		/// <summary>Gets the collection of templates that tiles can use.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.Templates", "The collection of templates that tiles can use.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TemplateCollection Templates
		{
			get { return _templates; }
		}

		/// <summary>
		/// Gets the template used by every tile that has no template of its own: an image element
		/// showing the tile's image and a text element showing its text.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Template DefaultTemplate
		{
			get { return _defaultTemplate; }
		}

		/// <summary>Gets or sets the ImageList whose images tiles show through ImageIndex or ImageKey.</summary>
		[C1Category("Appearance"), DefaultValue(null)]
		[C1Description("C1TileControl.ImageList", "The ImageList whose images tiles show through ImageIndex or ImageKey.")]
		public ImageList ImageList
		{
			get { return _imageList; }
			set
			{
				if (!ReferenceEquals(_imageList, value))
				{
					_imageList = value;
					InvalidateTiles(null, false);
				}
			}
		}

		/// <summary>
		/// Gets the first compound image that ImageElement objects with the CommonImage1 selector show a cell of.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.CommonImage1", "The first compound image that image elements can show a cell of.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ImageElement CommonImage1
		{
			get { return _commonImage1; }
		}

		/// <summary>
		/// Gets the second compound image that ImageElement objects with the CommonImage2 selector show a cell of.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.CommonImage2", "The second compound image that image elements can show a cell of.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ImageElement CommonImage2
		{
			get { return _commonImage2; }
		}

		/// <summary>
		/// Gets the third compound image that ImageElement objects with the CommonImage3 selector show a cell of.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.CommonImage3", "The third compound image that image elements can show a cell of.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ImageElement CommonImage3
		{
			get { return _commonImage3; }
		}

		/// <summary>
		/// Specifies the scrolling direction: Horizontal places the groups side by side, Vertical one
		/// below the other.
		/// </summary>
		[C1Category("Layout"), DefaultValue(LayoutOrientation.Horizontal)]
		[C1Description("C1TileControl.Orientation", "Specifies the scrolling direction: Horizontal places the groups side by side, Vertical one below the other.")]
		public LayoutOrientation Orientation
		{
			get { return _orientation; }
			set
			{
				if (_orientation != value)
				{
					_orientation = value;
					_scrollOffset = 0;
					RefreshLayout(true);
				}
			}
		}

		/// <summary>Indicates whether tiles flow into the cells in order; otherwise each tile sits at its LeftCell and TopCell.</summary>
		[C1Category("Layout"), DefaultValue(true)]
		[C1Description("C1TileControl.AutomaticLayout", "Indicates whether tiles flow into the cells in order; otherwise each tile sits at its LeftCell and TopCell.")]
		public bool AutomaticLayout
		{
			get { return _automaticLayout; }
			set
			{
				if (_automaticLayout != value)
				{
					_automaticLayout = value;
					RefreshLayout(true);
				}
			}
		}

		/// <summary>Specifies the width of a cell, in pixels.</summary>
		[C1Category("Layout"), DefaultValue(120)]
		[C1Description("C1TileControl.CellWidth", "Specifies the width of a cell, in pixels.")]
		public int CellWidth
		{
			get { return _cellWidth; }
			set { SetLayoutValue(ref _cellWidth, value, 1, "CellWidth"); }
		}

		/// <summary>Specifies the height of a cell, in pixels.</summary>
		[C1Category("Layout"), DefaultValue(120)]
		[C1Description("C1TileControl.CellHeight", "Specifies the height of a cell, in pixels.")]
		public int CellHeight
		{
			get { return _cellHeight; }
			set { SetLayoutValue(ref _cellHeight, value, 1, "CellHeight"); }
		}

		/// <summary>Specifies the space between cells, in pixels.</summary>
		[C1Category("Layout"), DefaultValue(LayoutDefaults.SmallSpacing)]
		[C1Description("C1TileControl.CellSpacing", "Specifies the space between cells, in pixels.")]
		public int CellSpacing
		{
			get { return _cellSpacing; }
			set { SetLayoutValue(ref _cellSpacing, value, 0, "CellSpacing"); }
		}

		/// <summary>Specifies the space between groups, in pixels.</summary>
		[C1Category("Layout"), DefaultValue(LayoutDefaults.SmallInset)]
		[C1Description("C1TileControl.GroupSpacing", "Specifies the space between groups, in pixels.")]
		public int GroupSpacing
		{
			get { return _groupSpacing; }
			set { SetLayoutValue(ref _groupSpacing, value, 0, "GroupSpacing"); }
		}

		/// <summary>Specifies the height of a group's caption above its tiles, in pixels.</summary>
		[C1Category("Layout"), DefaultValue(LayoutDefaults.HeaderHeight)]
		[C1Description("C1TileControl.GroupCaptionHeight", "Specifies the height of a group's caption above its tiles, in pixels.")]
		public int GroupCaptionHeight
		{
			get { return _groupCaptionHeight; }
			set { SetLayoutValue(ref _groupCaptionHeight, value, 0, "GroupCaptionHeight"); }
		}

		private void SetLayoutValue(ref int field, int value, int minimum, string name)
		{
			if (value < minimum) TileHelper.ThrowGreaterOrEqualRequired(name, value, minimum);
			if (value > 10000) TileHelper.ThrowLessOrEqualRequired(name, value, 10000);
			if (field != value)
			{
				field = value;
				RefreshLayout(true);
				InvalidateTiles(null, false);
			}
		}

		/// <summary>Indicates whether the user can check and uncheck tiles.</summary>
		[C1Category("Behavior"), DefaultValue(false)]
		[C1Description("C1TileControl.AllowChecking", "Indicates whether the user can check and uncheck tiles.")]
		public bool AllowChecking
		{
			get { return _allowChecking; }
			set { _allowChecking = value; }
		}

		/// <summary>Indicates whether tiles are drawn with rounded corners.</summary>
		[C1Category("Appearance"), DefaultValue(false)]
		[C1Description("C1TileControl.TileRoundedCorners", "Indicates whether tiles are drawn with rounded corners.")]
		public bool TileRoundedCorners
		{
			get { return _tileRoundedCorners; }
			set
			{
				if (_tileRoundedCorners != value)
				{
					_tileRoundedCorners = value;
					InvalidateTiles(null, false);
				}
			}
		}

		#endregion

		#region Colors

		private void SetTileColor(ref Color field, Color value)
		{
			if (field != value)
			{
				field = value;
				InvalidateTiles(null, false);
			}
		}

		/// <summary>Specifies the background color of tiles that have no BackColor of their own.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.TileBackColor", "The background color of tiles that have no BackColor of their own.")]
		public Color TileBackColor
		{
			get { return _tileBackColor; }
			set { SetTileColor(ref _tileBackColor, value); }
		}

		private bool ShouldSerializeTileBackColor() { return _tileBackColor != TileResources.SeaGreenColor; }
		private void ResetTileBackColor() { TileBackColor = TileResources.SeaGreenColor; }

		/// <summary>Specifies the foreground color of tiles that have no ForeColor of their own.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.TileForeColor", "The foreground color of tiles that have no ForeColor of their own.")]
		public Color TileForeColor
		{
			get { return _tileForeColor; }
			set { SetTileColor(ref _tileForeColor, value); }
		}

		private bool ShouldSerializeTileForeColor() { return _tileForeColor != TileResources.LightTextColor; }
		private void ResetTileForeColor() { TileForeColor = TileResources.LightTextColor; }

		/// <summary>Specifies the color of the thin border of each tile; empty draws none.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.TileBorderColor", "The color of the thin border of each tile; empty draws none.")]
		public Color TileBorderColor
		{
			get { return _tileBorderColor; }
			set { SetTileColor(ref _tileBorderColor, value); }
		}

		private bool ShouldSerializeTileBorderColor() { return !_tileBorderColor.IsEmpty; }
		private void ResetTileBorderColor() { TileBorderColor = Color.Empty; }

		/// <summary>Specifies the background color of the tile under the pointer; empty draws a hot border instead.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.HotBackColor", "The background color of the tile under the pointer; empty draws a hot border instead.")]
		public Color HotBackColor
		{
			get { return _hotBackColor; }
			set { SetTileColor(ref _hotBackColor, value); }
		}

		private bool ShouldSerializeHotBackColor() { return !_hotBackColor.IsEmpty; }
		private void ResetHotBackColor() { HotBackColor = Color.Empty; }

		/// <summary>Specifies the foreground color of the tile under the pointer, used with HotBackColor.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.HotForeColor", "The foreground color of the tile under the pointer, used with HotBackColor.")]
		public Color HotForeColor
		{
			get { return _hotForeColor; }
			set { SetTileColor(ref _hotForeColor, value); }
		}

		private bool ShouldSerializeHotForeColor() { return !_hotForeColor.IsEmpty; }
		private void ResetHotForeColor() { HotForeColor = Color.Empty; }

		/// <summary>Specifies the color of the border around the tile under the pointer, when HotBackColor is empty.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.HotBorderColor", "The color of the border around the tile under the pointer, when HotBackColor is empty.")]
		public Color HotBorderColor
		{
			get { return _hotBorderColor; }
			set { SetTileColor(ref _hotBorderColor, value); }
		}

		private bool ShouldSerializeHotBorderColor() { return _hotBorderColor != TileResources.HoverBorderColor; }
		private void ResetHotBorderColor() { HotBorderColor = TileResources.HoverBorderColor; }

		/// <summary>Specifies the background color of a checked tile under the pointer.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.HotCheckBackColor", "The background color of a checked tile under the pointer.")]
		public Color HotCheckBackColor
		{
			get { return _hotCheckBackColor; }
			set { SetTileColor(ref _hotCheckBackColor, value); }
		}

		private bool ShouldSerializeHotCheckBackColor() { return !_hotCheckBackColor.IsEmpty; }
		private void ResetHotCheckBackColor() { HotCheckBackColor = Color.Empty; }

		/// <summary>Specifies the foreground color of a checked tile under the pointer.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.HotCheckForeColor", "The foreground color of a checked tile under the pointer.")]
		public Color HotCheckForeColor
		{
			get { return _hotCheckForeColor; }
			set { SetTileColor(ref _hotCheckForeColor, value); }
		}

		private bool ShouldSerializeHotCheckForeColor() { return !_hotCheckForeColor.IsEmpty; }
		private void ResetHotCheckForeColor() { HotCheckForeColor = Color.Empty; }

		/// <summary>Specifies the background color of checked tiles; empty draws a check border and mark instead.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.CheckBackColor", "The background color of checked tiles; empty draws a check border and mark instead.")]
		public Color CheckBackColor
		{
			get { return _checkBackColor; }
			set { SetTileColor(ref _checkBackColor, value); }
		}

		private bool ShouldSerializeCheckBackColor() { return !_checkBackColor.IsEmpty; }
		private void ResetCheckBackColor() { CheckBackColor = Color.Empty; }

		/// <summary>Specifies the foreground color of checked tiles, used with CheckBackColor.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.CheckForeColor", "The foreground color of checked tiles, used with CheckBackColor.")]
		public Color CheckForeColor
		{
			get { return _checkForeColor; }
			set { SetTileColor(ref _checkForeColor, value); }
		}

		private bool ShouldSerializeCheckForeColor() { return !_checkForeColor.IsEmpty; }
		private void ResetCheckForeColor() { CheckForeColor = Color.Empty; }

		/// <summary>Specifies the color of the border of checked tiles, when CheckBackColor is empty.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.CheckBorderColor", "The color of the border of checked tiles, when CheckBackColor is empty.")]
		public Color CheckBorderColor
		{
			get { return _checkBorderColor; }
			set { SetTileColor(ref _checkBorderColor, value); }
		}

		private bool ShouldSerializeCheckBorderColor() { return _checkBorderColor != TileResources.SelectionBlueColor; }
		private void ResetCheckBorderColor() { CheckBorderColor = TileResources.SelectionBlueColor; }

		/// <summary>Specifies the color of the border around the focused tile.</summary>
		[C1Category("Appearance")]
		[C1Description("C1TileControl.FocusedBorderColor", "The color of the border around the focused tile.")]
		public Color FocusedBorderColor
		{
			get { return _focusedBorderColor; }
			set { SetTileColor(ref _focusedBorderColor, value); }
		}

		private bool ShouldSerializeFocusedBorderColor() { return _focusedBorderColor != TileResources.SelectionBlueColor; }
		private void ResetFocusedBorderColor() { FocusedBorderColor = TileResources.SelectionBlueColor; }

		#endregion

		#region Orientation and right-to-left

		/// <summary>True when the groups scroll horizontally.</summary>
		internal bool IsHorizontalScroll
		{
			get { return _orientation == LayoutOrientation.Horizontal; }
		}

		/// <summary>True when the control lays its content out from right to left.</summary>
		internal bool IsRightToLeft
		{
			get { return RightToLeft == RightToLeft.Yes; }
		}

		/// <summary>
		/// Mirrors an x coordinate of the content area, padding left out, for right-to-left display:
		/// returns where a box of the given width starting at x shows.
		/// </summary>
		internal int ControlXToDisplayRect(int x, int width)
		{
			return ClientSize.Width - Padding.Horizontal - x - width;
		}

		/// <summary>
		/// The same mirror as ControlXToDisplayRect for an x coordinate of the client area, padding
		/// included.
		/// </summary>
		internal int MirrorClientX(int x, int width)
		{
			return ControlXToDisplayRect(x - Padding.Left, width) + Padding.Right;
		}

		/// <summary>The width of the view, the client area less the padding.</summary>
		internal int ViewWidth
		{
			get { return Math.Max(0, ClientSize.Width - Padding.Horizontal); }
		}

		/// <summary>The height of the view, the client area less the padding.</summary>
		internal int ViewHeight
		{
			get { return Math.Max(0, ClientSize.Height - Padding.Vertical); }
		}

		#endregion

		#region Layout

		/// <summary>
		/// Lays the groups and tiles out again, then updates the scroll range and the scroll bar;
		/// with repaint set, the control is painted again.
		/// </summary>
		internal void RefreshLayout(bool repaint)
		{
			if (_inLayout) return;
			_inLayout = true;
			try
			{
				PerformTileLayout();
			}
			finally
			{
				_inLayout = false;
			}
			if (repaint) Invalidate();
		}

		/// <summary>
		/// Places the groups one after another along the scroll direction, each with its caption,
		/// and the tiles of each group in cells of CellWidth by CellHeight with CellSpacing between.
		/// </summary>
		private void PerformTileLayout()
		{
			int viewWidth = ViewWidth, viewHeight = ViewHeight;
			_layoutViewWidth = viewWidth;
			_layoutViewHeight = viewHeight;
			bool horizontal = IsHorizontalScroll;
			int stepX = _cellWidth + _cellSpacing, stepY = _cellHeight + _cellSpacing;
			// The number of rows (horizontal) or columns (vertical) that the view holds.
			int lanes = horizontal
				? (viewHeight - _groupCaptionHeight + _cellSpacing) / stepY
				: (viewWidth + _cellSpacing) / stepX;
			if (lanes < 1) lanes = 1;

			int position = 0;
			bool any = false;
			for (int g = 0; g < _groups.Count; g++)
			{
				Group group = _groups[g];
				if (!group.Visible) continue;
				Size size = LayoutGroupTiles(group, lanes);
				int width = Math.Max(size.Width, MeasureCaption(group));
				int height = _groupCaptionHeight + size.Height;
				if (any) position += _groupSpacing;
				any = true;
				if (horizontal)
				{
					group.SetBounds(position, 0, width, height);
					position += width;
				}
				else
				{
					group.SetBounds(0, position, width, height);
					position += height;
				}
			}
			_contentExtent = position;
			ScrollOffset = _scrollOffset;
			// The scroll bar follows the pointer, which needs the window.
			if (IsHandleCreated) _scrollBar.UpdateLayout();
		}

		/// <summary>
		/// The space that the offset may scroll: negative by as much as the content outgrows the
		/// view, 0 when it fits.
		/// </summary>
		internal int OffsetLimit
		{
			get { return Math.Min(0, (IsHorizontalScroll ? _layoutViewWidth : _layoutViewHeight) - _contentExtent); }
		}

		/// <summary>
		/// Places the visible tiles of the group and returns the size they cover. With
		/// AutomaticLayout they flow in order into the first free cells of the lanes (rows when
		/// scrolling horizontally, columns when vertically); otherwise each sits at its LeftCell and
		/// TopCell.
		/// </summary>
		private Size LayoutGroupTiles(Group group, int lanes)
		{
			bool horizontal = IsHorizontalScroll;
			int stepX = _cellWidth + _cellSpacing, stepY = _cellHeight + _cellSpacing;
			// occupied[lane] holds, for each position along the scroll direction, whether the cell is taken.
			List<bool>[] occupied = new List<bool>[lanes];
			for (int n = 0; n < lanes; n++) occupied[n] = new List<bool>();
			int right = 0, bottom = 0;
			TileCollection tiles = group.Tiles;
			for (int n = 0; n < tiles.Count; n++)
			{
				Tile tile = tiles[n];
				if (!tile.Visible) continue;
				int columns = tile.HorizontalSize, rows = tile.VerticalSize;
				int column, row;
				if (_automaticLayout)
				{
					// The span across the lanes is cut to the lanes the view holds.
					if (horizontal) rows = Math.Min(rows, lanes);
					else columns = Math.Min(columns, lanes);
					int across = horizontal ? rows : columns;
					int along = horizontal ? columns : rows;
					int at, lane;
					FindFreeCells(occupied, across, along, out at, out lane);
					for (int l = lane; l < lane + across; l++)
						for (int a = at; a < at + along; a++)
						{
							while (occupied[l].Count <= a) occupied[l].Add(false);
							occupied[l][a] = true;
						}
					column = horizontal ? at : lane;
					row = horizontal ? lane : at;
				}
				else
				{
					column = tile.LeftCell - 1;
					row = tile.TopCell - 1;
				}
				int width = columns * _cellWidth + (columns - 1) * _cellSpacing;
				int height = rows * _cellHeight + (rows - 1) * _cellSpacing;
				int x = column * stepX, y = _groupCaptionHeight + row * stepY;
				tile.SetLocation(x, y);
				if (tile.Width != width || tile.Height != height)
				{
					tile.SetSize(width, height);
					tile.DisposeSlideBitmaps(false);
					tile.TakeNeedsRender();
				}
				right = Math.Max(right, x + width);
				bottom = Math.Max(bottom, y + height - _groupCaptionHeight);
			}
			return new Size(right, bottom);
		}

		/// <summary>
		/// Finds the first place, scanning along the scroll direction and then across the lanes,
		/// where a block of the given size is free.
		/// </summary>
		private static void FindFreeCells(List<bool>[] occupied, int across, int along, out int at, out int lane)
		{
			for (at = 0; ; at++)
			{
				for (lane = 0; lane + across <= occupied.Length; lane++)
				{
					bool free = true;
					for (int l = lane; free && l < lane + across; l++)
						for (int a = at; free && a < at + along; a++)
							free = a >= occupied[l].Count || !occupied[l][a];
					if (free) return;
				}
			}
		}

		private int MeasureCaption(Group group)
		{
			if (group.Text.Length == 0) return 0;
			return TextRenderer.MeasureText(group.Text, Font, Size.Empty, LayoutDefaults.TextFlagsCentered).Width;
		}

		/// <summary>Lays the control out again once it has its window.</summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			SetTouchDpi();
			RefreshLayout(true);
		}

		/// <summary>Lays the control out again when its size changes.</summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RefreshLayout(true);
		}

		/// <summary>Lays the control out again when its padding changes.</summary>
		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);
			RefreshLayout(true);
		}

		/// <summary>Lays the control out and renders the tiles again when the font changes.</summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			_defaultTemplate.ResetFonts();
			for (int n = 0; n < _templates.Count; n++)
				_templates[n].ResetFonts();
			RefreshLayout(true);
			InvalidateTiles(null, false);
		}

		/// <summary>Renders the tiles again, mirrored or not, when the direction changes.</summary>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			base.OnRightToLeftChanged(e);
			RefreshLayout(true);
			InvalidateTiles(null, false);
		}

		/// <summary>Renders the tiles again on the new background.</summary>
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			InvalidateTiles(null, false);
		}

		#endregion

		#region Painting

		/// <summary>
		/// Makes the tiles that use the template render again, or all tiles for a null template;
		/// with restartSlides their slide shows start again.
		/// </summary>
		internal void InvalidateTiles(Template template, bool restartSlides)
		{
			for (int g = 0; g < _groups.Count; g++)
			{
				TileCollection tiles = _groups[g].Tiles;
				for (int n = 0; n < tiles.Count; n++)
				{
					Tile tile = tiles[n];
					if (template != null && !ReferenceEquals(tile.GetEffectiveTemplate(), template)) continue;
					if (restartSlides) tile.ResetSlideShow();
					tile.DisposeSlideBitmaps(false);
					tile.TakeNeedsRender();
				}
			}
			Invalidate();
		}

		/// <summary>Repaints the part of the control that shows the group.</summary>
		internal void InvalidateGroup(Group group)
		{
			Rectangle rect = GetGroupDisplayRectangle(group);
			rect.Inflate(TileHelper.ScaleInt(LayoutDefaults.BorderWidth * 2), TileHelper.ScaleInt(LayoutDefaults.BorderWidth * 2));
			Invalidate(rect);
		}

		/// <summary>
		/// The rectangle of the group in client coordinates, after the scroll offset, the padding
		/// and right-to-left mirroring.
		/// </summary>
		private Rectangle GetGroupDisplayRectangle(Group group)
		{
			Rectangle rect = new Rectangle(group.X, group.Y, group.Width, group.Height);
			if (IsHorizontalScroll) rect.X += _scrollOffset;
			else rect.Y += _scrollOffset;
			if (IsRightToLeft) rect.X = ControlXToDisplayRect(rect.X, rect.Width);
			Padding padding = TileHelper.MirrorPadding(Padding, IsRightToLeft);
			rect.Offset(padding.Left, padding.Top);
			return rect;
		}

		/// <summary>
		/// Paints each visible group's caption and tiles, then the scroll bar.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			EnsureGeneratedTiles();
			Graphics g = e.Graphics;
			long time = DateTime.UtcNow.Ticks;
			Rectangle view = ClientRectangle;
			Padding padding = TileHelper.MirrorPadding(Padding, IsRightToLeft);
			view.X += padding.Left;
			view.Y += padding.Top;
			view.Width -= padding.Horizontal;
			view.Height -= padding.Vertical;
			for (int n = 0; n < _groups.Count; n++)
			{
				Group group = _groups[n];
				if (!group.Visible) continue;
				Rectangle bounds = GetGroupDisplayRectangle(group);
				if (!bounds.IntersectsWith(e.ClipRectangle)) continue;
				DrawGroupCaption(g, group, bounds, view);
				TileCollection tiles = group.Tiles;
				for (int t = 0; t < tiles.Count; t++)
				{
					Tile tile = tiles[t];
					if (tile.Visible) tile.DrawTile(g, this, time);
				}
			}
			if (OffsetLimit < 0)
				_scrollBar.Paint(g);
		}

		private void DrawGroupCaption(Graphics g, Group group, Rectangle bounds, Rectangle view)
		{
			if (group.Text.Length == 0 || _groupCaptionHeight == 0) return;
			Rectangle caption = new Rectangle(bounds.X, bounds.Y, bounds.Width, _groupCaptionHeight);
			Region clip = g.Clip;
			g.SetClip(view, System.Drawing.Drawing2D.CombineMode.Intersect);
			TextFormatFlags flags = LayoutDefaults.TextFlagsCentered | TextFormatFlags.VerticalCenter;
			if (IsRightToLeft) flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
			TextRenderer.DrawText(g, group.Text, Font, caption, ForeColor, flags);
			g.Clip = clip;
		}

		#endregion

		#region Slide show

		/// <summary>Adds a tile that shows slides; the slide timer runs while there is one.</summary>
		internal void AddSlideTile(Tile tile)
		{
			if (!_slideTiles.Contains(tile)) _slideTiles.Add(tile);
			if (_slideTimer == null)
			{
				_slideTimer = new Timer();
				_slideTimer.Interval = LayoutDefaults.SmallStep;
				_slideTimer.Tick += delegate { AdvanceSlides(DateTime.UtcNow.Ticks); };
			}
			_slideTimer.Enabled = true;
		}

		/// <summary>Removes a tile that no longer shows slides; the timer stops with the last one.</summary>
		internal void RemoveSlideTile(Tile tile)
		{
			_slideTiles.Remove(tile);
			if (_slideTiles.Count == 0 && _slideTimer != null)
				_slideTimer.Enabled = false;
		}

		/// <summary>The random part, from 0 to variance milliseconds, of a slide's delay.</summary>
		internal int RandomSlideDelay(int variance)
		{
			return variance > 0 ? _random.Next(variance + 1) : 0;
		}

		/// <summary>
		/// Renders again each tile whose next slide is due at the time, or whose transition is under
		/// way, and repaints it.
		/// </summary>
		internal void AdvanceSlides(long time)
		{
			for (int n = _slideTiles.Count - 1; n >= 0; n--)
			{
				Tile tile = _slideTiles[n];
				if (tile.IsTransitioning || time > tile.nextSlideTime)
				{
					tile.TakeNeedsRender();
					if (tile.Group != null) tile.Group.Invalidate();
				}
			}
		}

		#endregion

		#region Images

		/// <summary>The check corner drawn at a checked tile's corner.</summary>
		internal Image GetCheckCornerImage()
		{
			return TileResources.CheckCornerImage;
		}

		/// <summary>The check corner drawn on a tile that is pressed for checking.</summary>
		internal Image GetPressedCheckCornerImage()
		{
			return TileResources.CheckCornerImage;
		}

		/// <summary>The check mark of a checked tile.</summary>
		internal Image GetCheckMarkImage()
		{
			return TileResources.CheckMarkImage;
		}

		/// <summary>
		/// Returns the symbol's cell of the symbol strip for the size, in the color. The cells are
		/// squares of the symbol size, from left to right and then top to bottom; a symbol past the
		/// strip gives null.
		/// </summary>
		internal Image GetSymbolImage(TileSymbol symbol, SymbolSize size, Color color)
		{
			Image strip;
			int cell;
			switch (size)
			{
				case SymbolSize.Image16x16: strip = TileResources.GetSymbols16Image(); cell = 16; break;
				case SymbolSize.Image24x24: strip = TileResources.GetSymbols24Image(); cell = 24; break;
				case SymbolSize.Image40x40: strip = TileResources.GetSymbols40Image(); cell = 40; break;
				case SymbolSize.Image48x48: strip = TileResources.GetSymbols48Image(); cell = 48; break;
				case SymbolSize.Image56x56: strip = TileResources.GetSymbols56Image(); cell = 56; break;
				case SymbolSize.Image64x64: strip = TileResources.GetSymbols64Image(); cell = 64; break;
				case SymbolSize.Image80x80: strip = TileResources.GetSymbols80Image(); cell = 80; break;
				case SymbolSize.Image96x96: strip = TileResources.GetSymbols96Image(); cell = 96; break;
				default: strip = TileResources.GetSymbols32Image(); cell = 32; break;
			}
			if (strip == null || strip.Width < cell || strip.Height < cell) return null;
			return GetStripCell("s" + size, strip, (int)symbol, strip.Width / cell, strip.Height / cell, color);
		}

		/// <summary>
		/// Returns the number's cell of the numbers strip, a row of square cells for 0, 1, 2 and on,
		/// in the color; values past the strip take its last cell.
		/// </summary>
		internal Image GetNumberImage(int value, Color color)
		{
			Image strip = TileResources.GetNumbersImage();
			if (strip == null || strip.Height == 0) return null;
			int cells = Math.Max(1, strip.Width / strip.Height);
			return GetStripCell("n", strip, Math.Max(0, Math.Min(value, cells - 1)), cells, 1, color);
		}

		/// <summary>
		/// Returns the rating's row of the stars strip, one row for each rating from 0 to 5 stars,
		/// in the color; values past the strip take its last row.
		/// </summary>
		internal Image GetStarsImage(int value, Color color)
		{
			Image strip = TileResources.GetStarsImage();
			if (strip == null) return null;
			const int rows = 6;
			return GetStripCell("r", strip, Math.Max(0, Math.Min(value, rows - 1)), 1, rows, color);
		}

		/// <summary>
		/// Cuts cell index (left to right, then top to bottom) out of a strip of columns by rows
		/// cells and colours it; the result is kept until the control is disposed.
		/// </summary>
		private Image GetStripCell(string kind, Image strip, int index, int columns, int rows, Color color)
		{
			if (index < 0 || index >= columns * rows) return null;
			string key = kind + ":" + index + ":" + color.ToArgb();
			Image image;
			if (!_imageCache.TryGetValue(key, out image))
			{
				using (Image cell = TileHelper.ExtractImageTile(strip, index % columns, columns, index / columns, rows))
					image = ArrowStyle.Colorize(cell, color);
				_imageCache[key] = image;
			}
			return image;
		}

		private void ClearImageCache()
		{
			foreach (Image image in _imageCache.Values)
				image.Dispose();
			_imageCache.Clear();
		}

		#endregion

		#region Designer services

		/// <summary>The designer's change service, or null at run time.</summary>
		internal IComponentChangeService GetChangeService()
		{
			return (IComponentChangeService)GetService(typeof(IComponentChangeService));
		}

		/// <summary>The designer host, or null at run time.</summary>
		internal IDesignerHost GetDesignerHost()
		{
			return (IDesignerHost)GetService(typeof(IDesignerHost));
		}

		#endregion
	}
}
