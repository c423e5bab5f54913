using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents a group of tiles in the C1TileControl, shown with its caption.
	/// </summary>
#if (!SILVERLIGHT && !WPF)
	[DesignTimeVisible(false), ToolboxItem(false), DefaultProperty("Tiles")]
#endif
	public class Group : Component
	{
		#region Fields

		private C1TileControl _tileControl;
		private readonly TileCollection _tiles;
		private string _name = string.Empty;
		private string _text = string.Empty;
		private bool _visible = true;
		private int _x, _y, _width, _height;

		#endregion

		/// <summary>Initializes a new instance of the Group class.</summary>
		public Group()
		{
			_tiles = new TileCollection(this);
		}

		/// <summary>Releases the resources used by the group and leaves its control.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				C1TileControl tileControl = _tileControl;
				if (tileControl != null)
				{
					GroupCollection groups = tileControl.Groups;
					if (groups.Contains(this)) groups.Remove(this);
					_tileControl = null;
				}
			}
			base.Dispose(disposing);
		}

		#region Object Model

		/// <summary>Gets or sets the name of the group.</summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				ISite site = Site;
				return site == null ? _name : site.Name;
			}
			set
			{
				_name = value ?? string.Empty;
			}
		}

		internal string RawName
		{
			get { return _name; }
		}

		/// <summary>Gets or sets the caption of the group.</summary>
		[C1Category("Appearance"), DefaultValue(""), Localizable(true)]
		[C1Description("Group.Text", "The caption of the group.")]
		public string Text
		{
			get { return _text; }
			set
			{
				if (value == null) value = string.Empty;
				if (_text != value)
				{
					_text = value;
					UpdateLayout(true, false);
				}
			}
		}

		/// <summary>Gets the collection of tiles in the group.</summary>
		[C1Category("Behavior")]
		[C1Description("Group.Tiles", "The collection of tiles in the group.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TileCollection Tiles
		{
			get { return _tiles; }
		}

		/// <summary>Indicates whether the group is visible.</summary>
		[C1Category("Behavior"), DefaultValue(true)]
		[C1Description("Group.Visible", "Indicates whether the group is visible.")]
		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (_visible != value)
				{
					_visible = value;
					if (!value)
					{
						for (int i = 0; i < _tiles.Count; i++)
							_tiles[i].ResetSlideShow();
					}
					UpdateLayout(true, true);
				}
			}
		}

		/// <summary>Gets a reference to the parent C1TileControl.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1TileControl TileControl
		{
			get { return _tileControl; }
		}

		/// <summary>Gets the X coordinate of the group in the control's content, in pixels.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int X
		{
			get { return _x; }
		}

		/// <summary>Gets the Y coordinate of the group in the control's content, in pixels.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Y
		{
			get { return _y; }
		}

		/// <summary>Gets the width of the group, caption included, in pixels.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Width
		{
			get { return _width; }
		}

		/// <summary>Gets the height of the group, caption included, in pixels.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Height
		{
			get { return _height; }
		}

		#endregion

		#region Internals

		/// <summary>
		/// The right-to-left flag of the control showing the group; the elements read it through
		/// Tile.IsRightToLeft.
		/// </summary>
		internal bool IsRightToLeft
		{
			get { return _tileControl != null && _tileControl.IsRightToLeft; }
		}

		internal void SetTileControl(C1TileControl tileControl)
		{
			if (!ReferenceEquals(_tileControl, tileControl))
			{
				for (int i = 0; i < _tiles.Count; i++)
					_tiles[i].ResetSlideShow();
				_tileControl = tileControl;
			}
		}

		/// <summary>Places the group in the control's content; set by the control's layout.</summary>
		internal void SetBounds(int x, int y, int width, int height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Asks the control to lay the groups out again. With repaint the control is painted again;
		/// with renderTiles every tile of the group renders its content again too.
		/// </summary>
		internal void UpdateLayout(bool repaint, bool renderTiles)
		{
			if (renderTiles)
			{
				for (int i = 0; i < _tiles.Count; i++)
					_tiles[i].TakeNeedsRender();
			}
			C1TileControl tileControl = _tileControl;
			if (tileControl != null)
				tileControl.RefreshLayout(repaint);
		}

		/// <summary>Repaints the part of the control that shows the group.</summary>
		internal void Invalidate()
		{
			C1TileControl tileControl = _tileControl;
			if (tileControl != null && _visible)
				tileControl.InvalidateGroup(this);
		}

		#endregion

		#region Xml

		/// <summary>
		/// Reads the group's name, text and visibility, then adds its tiles. The group must already
		/// be in its control: each tile finds its template by index in the control's Templates.
		/// </summary>
		internal void ReadXml(XmlNode node)
		{
			Name = XmlUtil.Read(node, "name", string.Empty);
			Text = XmlUtil.Read(node, "text", string.Empty);
			Visible = XmlUtil.Read(node, "visible", true);
			XmlNode tiles = node["tiles"];
			if (tiles != null)
			{
				foreach (XmlNode child in tiles.ChildNodes)
				{
					if (child.NodeType != XmlNodeType.Element) continue;
					// Tile.ReadFromXml leaves the name, which Tile.WriteToXml writes, to its caller.
					Tile tile = new Tile();
					tile.Name = XmlUtil.Read(child, "name", string.Empty);
					_tiles.Add(tile);
					tile.ReadFromXml(child);
				}
			}
		}

		/// <summary>
		/// Writes the group as a "group" element with its tiles; settings at their defaults and no
		/// tiles are left out.
		/// </summary>
		internal void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("group");
			XmlUtil.Write(writer, "name", Name, string.Empty);
			XmlUtil.Write(writer, "text", _text, string.Empty);
			XmlUtil.Write(writer, "visible", _visible, true);
			if (_tiles.Count > 0)
			{
				writer.WriteStartElement("tiles");
				for (int i = 0; i < _tiles.Count; i++)
					_tiles[i].WriteToXml(writer, "tile");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		#endregion
	}
}
