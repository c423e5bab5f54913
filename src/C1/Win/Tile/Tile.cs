using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using C1.Win.Tile.Design;
using C1.Win.Tile.Localization;
using C1.Framework;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents an interactive area of the C1TileControl.
	/// <para>Tile's appearance and behavior are defined by the associated <see cref="Template" /> object. They are customizable with appearance properties and dynamic properties defined in the template.</para>
	/// <para>Appearance properties include: colors, images, symbol, and user-defined text.</para>
	/// </summary>
#if (!SILVERLIGHT && !WPF)
	[DesignTimeVisible(false), ToolboxItem(false), DefaultEvent("Click")]
#endif
	public class Tile : Component
	{
		#region Flags

		private const uint SpecialBorderFlag = 1u;
		private const uint DesignerSelectedFlag = 2u;
		private const uint DesignerSizableFlag = 4u;
		private const uint HotFlag = 8u;
		private const uint FocusFlag = 16u;
		private const uint CheckedFlag = 32u;
		private const uint CheckInvertedFlag = 64u;
		private const uint VisibleFlag = 128u;
		private const uint ShowSlidesFlag = 256u;
		private const uint LocatedFlag = 512u;
		private const uint InCollectionEditorFlag = 1024u;
		private const uint RenderSuppressedFlag = 2048u;
		private const uint SlideRestartPendingFlag = 4096u;
		private const uint ShowingSlideFlag = 8192u;
		private const uint TransitioningFlag = 16384u;
		private const uint BitmapValidFlag = 32768u;
		private const uint TextTrimmedFlag = 65536u;
		private const uint DisposedFlag = 131072u;

		#endregion

		private Group group;
		private uint flags;
		internal long nextSlideTime;
		private string name = string.Empty;

		private Dictionary<TileProperty, object> properties = new Dictionary<TileProperty, object>();

		private System.Drawing.Bitmap[] slideBitmaps;
		private System.Drawing.Bitmap tileBitmap;
		private int tileBitmapWidth, tileBitmapHeight;

		private int leftCell = 1, topCell = 1, horizontalSize = 1, verticalSize = 1;
		private int tileX, tileY, tileWidth, tileHeight, borderThickness, contentOffset;

		private Template template;
		private int slideIndex;

		/// <summary>Initializes a new instance of the Tile class.</summary>
		public Tile()
		{
			SetFlag(ShowSlidesFlag, true);
			SetFlag(SlideRestartPendingFlag, true);
			SetFlag(VisibleFlag, true);
		}

		/// <summary>Releases the unmanaged resources used by the Component and optionally releases the managed resources.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ResetSlideShow();
				DisposeTileBitmap();

				if (group != null)
				{
					TileCollection tiles = group.Tiles;
					if (tiles.Count > 0) tiles.Remove(this);
					group = null;
				}
			}
			base.Dispose(disposing);

			SetFlag(DisposedFlag, true);
		}

		#region Utilities

		internal void ReadFromXml(XmlNode node)
		{
			string s = XmlUtil.Read(node, "templateIndex", string.Empty);
			Template = null;
			int i;
			if (s.Length > 0 && int.TryParse(s, out i))
			{
				C1TileControl tileControl = TileControl;
				if (tileControl != null)
					if (i >= 0 && i < tileControl.Templates.Count) Template = tileControl.Templates[i];
			}
			LeftCell = XmlUtil.Read(node, "leftCell", 1);
			TopCell = XmlUtil.Read(node, "topCell", 1);
			HorizontalSize = XmlUtil.Read(node, "horizontalSize", 1);
			VerticalSize = XmlUtil.Read(node, "verticalSize", 1);
			ShowSlides = XmlUtil.Read(node, "showSlides", true);
			Visible = XmlUtil.Read(node, "visible", true);
			Checked = XmlUtil.Read(node, "checked", false);
			Text = XmlUtil.Read(node, "text", string.Empty);
			ToolTipText = XmlUtil.Read(node, "toolTipText", string.Empty);
			AccessibleDescription = XmlUtil.Read(node, "accessibleDescription", string.Empty);
			AccessibleName = XmlUtil.Read(node, "accessibleName", string.Empty);
			s = XmlUtil.Read(node, "accessibleRole", String.Empty);
			if (s.Length > 0) AccessibleRole = (AccessibleRole) System.Enum.Parse(typeof(AccessibleRole), s);
            else AccessibleRole = AccessibleRole.Default;
			s = XmlUtil.Read(node, "backColor", String.Empty);
			if (s.Length > 0) BackColor = TileHelper.StringToColor(s);
            else ResetBackColor();
			s = XmlUtil.Read(node, "foreColor", String.Empty);
			if (s.Length > 0) ForeColor = TileHelper.StringToColor(s);
            else ResetForeColor();
			ImageIndex = XmlUtil.Read(node, "imageIndex", -1);
			ImageKey = XmlUtil.Read(node, "imageKey", string.Empty);
            s = XmlUtil.Read(node, "symbol", String.Empty);
			if (s.Length > 0) Symbol = (TileSymbol) System.Enum.Parse(typeof(TileSymbol), s);
            else Symbol = TileSymbol.Power;
			IntValue = XmlUtil.Read(node, "intValue", 0);
			s = XmlUtil.Read(node, "backColor1", String.Empty);
			if (s.Length > 0) BackColor1 = TileHelper.StringToColor(s);
            else ResetBackColor1();
			s = XmlUtil.Read(node, "backColor2", String.Empty);
			if (s.Length > 0) BackColor2 = TileHelper.StringToColor(s);
            else ResetBackColor2();
			s = XmlUtil.Read(node, "backColor3", String.Empty);
			if (s.Length > 0) BackColor3 = TileHelper.StringToColor(s);
            else ResetBackColor3();
			s = XmlUtil.Read(node, "backColor4", String.Empty);
			if (s.Length > 0) BackColor4 = TileHelper.StringToColor(s);
            else ResetBackColor4();
			s = XmlUtil.Read(node, "backColor5", String.Empty);
			if (s.Length > 0) BackColor5 = TileHelper.StringToColor(s);
            else ResetBackColor5();
			s = XmlUtil.Read(node, "foreColor1", String.Empty);
			if (s.Length > 0) ForeColor1 = TileHelper.StringToColor(s);
            else ResetForeColor1();
			s = XmlUtil.Read(node, "foreColor2", String.Empty);
			if (s.Length > 0) ForeColor2 = TileHelper.StringToColor(s);
            else ResetForeColor2();
			s = XmlUtil.Read(node, "foreColor3", String.Empty);
			if (s.Length > 0) ForeColor3 = TileHelper.StringToColor(s);
            else ResetForeColor3();
			s = XmlUtil.Read(node, "foreColor4", String.Empty);
			if (s.Length > 0) ForeColor4 = TileHelper.StringToColor(s);
            else ResetForeColor4();
			s = XmlUtil.Read(node, "foreColor5", String.Empty);
			if (s.Length > 0) ForeColor5 = TileHelper.StringToColor(s);
            else ResetForeColor5();
			Text1 = XmlUtil.Read(node, "text1", string.Empty);
			Text2 = XmlUtil.Read(node, "text2", string.Empty);
			Text3 = XmlUtil.Read(node, "text3", string.Empty);
			Text4 = XmlUtil.Read(node, "text4", string.Empty);
			Text5 = XmlUtil.Read(node, "text5", string.Empty);
			Text6 = XmlUtil.Read(node, "text6", string.Empty);
			Text7 = XmlUtil.Read(node, "text7", string.Empty);
			Text8 = XmlUtil.Read(node, "text8", string.Empty);
			Text9 = XmlUtil.Read(node, "text9", string.Empty);
			IntValue1 = XmlUtil.Read(node, "intValue1", 0);
			IntValue2 = XmlUtil.Read(node, "intValue2", 0);
			IntValue3 = XmlUtil.Read(node, "intValue3", 0);
			IntValue4 = XmlUtil.Read(node, "intValue4", 0);
			IntValue5 = XmlUtil.Read(node, "intValue5", 0);
			Image = XmlUtil.ReadImage(node, "image");
			Image1 = XmlUtil.ReadImage(node, "image1");
			Image2 = XmlUtil.ReadImage(node, "image2");
			Image3 = XmlUtil.ReadImage(node, "image3");
			Image4 = XmlUtil.ReadImage(node, "image4");
			Image5 = XmlUtil.ReadImage(node, "image5");
		}

		internal void WriteToXml(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			XmlUtil.Write(writer, "name", Name, string.Empty);
			if (Template != null)
			{
				C1TileControl tileControl = TileControl;
				if (tileControl != null)
				{
					int index = tileControl.Templates.IndexOf(Template);
					if (index >= 0)
						writer.WriteAttributeString("templateIndex", index.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			XmlUtil.Write(writer, "leftCell", LeftCell, 1);
			XmlUtil.Write(writer, "topCell", TopCell, 1);
			XmlUtil.Write(writer, "horizontalSize", HorizontalSize, 1);
			XmlUtil.Write(writer, "verticalSize", VerticalSize, 1);
			XmlUtil.Write(writer, "showSlides", ShowSlides, true);
			XmlUtil.Write(writer, "visible", Visible, true);
			XmlUtil.Write(writer, "checked", Checked, false);
			XmlUtil.Write(writer, "text", Text, string.Empty);
			XmlUtil.Write(writer, "toolTipText", ToolTipText, string.Empty);
			XmlUtil.Write(writer, "accessibleDescription", AccessibleDescription, string.Empty);
			XmlUtil.Write(writer, "accessibleName", AccessibleName, string.Empty);
            if (AccessibleRole != AccessibleRole.Default) writer.WriteAttributeString("accessibleRole", AccessibleRole.ToString());
			if (ShouldSerializeBackColor()) writer.WriteAttributeString("backColor", TileHelper.ColorToString(BackColor));
			if (ShouldSerializeForeColor()) writer.WriteAttributeString("foreColor", TileHelper.ColorToString(ForeColor));
			XmlUtil.Write(writer, "imageIndex", ImageIndex, -1);
			XmlUtil.Write(writer, "imageKey", ImageKey, string.Empty);
			if (Symbol != TileSymbol.Power) writer.WriteAttributeString("symbol", Symbol.ToString());
			XmlUtil.Write(writer, "intValue", IntValue, 0);
			if (ShouldSerializeBackColor1()) writer.WriteAttributeString("backColor1", TileHelper.ColorToString(BackColor1));
			if (ShouldSerializeBackColor2()) writer.WriteAttributeString("backColor2", TileHelper.ColorToString(BackColor2));
			if (ShouldSerializeBackColor3()) writer.WriteAttributeString("backColor3", TileHelper.ColorToString(BackColor3));
			if (ShouldSerializeBackColor4()) writer.WriteAttributeString("backColor4", TileHelper.ColorToString(BackColor4));
			if (ShouldSerializeBackColor5()) writer.WriteAttributeString("backColor5", TileHelper.ColorToString(BackColor5));
			if (ShouldSerializeForeColor1()) writer.WriteAttributeString("foreColor1", TileHelper.ColorToString(ForeColor1));
			if (ShouldSerializeForeColor2()) writer.WriteAttributeString("foreColor2", TileHelper.ColorToString(ForeColor2));
			if (ShouldSerializeForeColor3()) writer.WriteAttributeString("foreColor3", TileHelper.ColorToString(ForeColor3));
			if (ShouldSerializeForeColor4()) writer.WriteAttributeString("foreColor4", TileHelper.ColorToString(ForeColor4));
			if (ShouldSerializeForeColor5()) writer.WriteAttributeString("foreColor5", TileHelper.ColorToString(ForeColor5));
			XmlUtil.Write(writer, "text1", Text1, string.Empty);
			XmlUtil.Write(writer, "text2", Text2, string.Empty);
			XmlUtil.Write(writer, "text3", Text3, string.Empty);
			XmlUtil.Write(writer, "text4", Text4, string.Empty);
			XmlUtil.Write(writer, "text5", Text5, string.Empty);
			XmlUtil.Write(writer, "text6", Text6, string.Empty);
			XmlUtil.Write(writer, "text7", Text7, string.Empty);
			XmlUtil.Write(writer, "text8", Text8, string.Empty);
			XmlUtil.Write(writer, "text9", Text9, string.Empty);
			XmlUtil.Write(writer, "intValue1", IntValue1, 0);
			XmlUtil.Write(writer, "intValue2", IntValue2, 0);
			XmlUtil.Write(writer, "intValue3", IntValue3, 0);
			XmlUtil.Write(writer, "intValue4", IntValue4, 0);
			XmlUtil.Write(writer, "intValue5", IntValue5, 0);
			XmlUtil.WriteImage(writer, "image", Image);
			XmlUtil.WriteImage(writer, "image1", Image1);
			XmlUtil.WriteImage(writer, "image2", Image2);
			XmlUtil.WriteImage(writer, "image3", Image3);
			XmlUtil.WriteImage(writer, "image4", Image4);
			XmlUtil.WriteImage(writer, "image5", Image5);
			writer.WriteEndElement();
		}

		#endregion

		#region Object Model

		/// <summary>Gets a value indicating whether the object has been disposed of.</summary>
		[Browsable(false)]
#if (!SILVERLIGHT && !WPF)
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public bool IsDisposed
		{
			get { return GetFlag(DisposedFlag); }
		}

		/// <summary>Gets or sets the name of the tile.</summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				ISite site = Site;
				return site == null ? name : site.Name;
			}
			set
			{
				name = value ?? string.Empty;
			}
		}

		internal string RawName
		{
			get { return name; }
		}

		/// <summary>Gets a reference to the parent C1TileControl.</summary>
		[Browsable(false)]
#if (!SILVERLIGHT && !WPF)
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public C1TileControl TileControl
		{
			get
			{
				if (group == null) return null;
				return group.TileControl;
			}
		}

		/// <summary>Gets or sets the owner group of the tile (read-only in the collection editor).</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Group", "Gets or sets the owner group of the tile (read-only in the collection editor).")]
		[C1Category("Design")]
		[TypeConverter(typeof(GroupRefConverter))]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public Group Group
		{
			get { return group; }
			set
			{
				Group oldValue = group;
				if (oldValue == null || value == null || ReferenceEquals(oldValue, value)) return;
				if (InCollectionEditor) return;

				var tileControl = oldValue.TileControl;
				if (tileControl == null || !ReferenceEquals(tileControl, value.TileControl)) return;

				IComponentChangeService changeService = tileControl.GetChangeService();
				if (changeService == null)
				{
					oldValue.Tiles.Remove(this);
					value.Tiles.Add(this);
				}
				else
				{
					Exception exception = null;
					DesignerTransaction t = tileControl.GetDesignerHost().CreateTransaction(string.Format(Strings.MoveItemTransaction, this.Name, oldValue.Name, value.Name));
					try
					{
						PropertyDescriptor pd = TypeDescriptor.GetProperties(oldValue).Find("Tiles", false);
						changeService.OnComponentChanging(oldValue, pd);
						oldValue.Tiles.Remove(this);
						changeService.OnComponentChanged(oldValue, pd, null, null);
						changeService.OnComponentChanging(value, pd);
						value.Tiles.Add(this);
						changeService.OnComponentChanged(value, pd, null, null);

						if (t != null) t.Commit();
					}
					catch (Exception ex)
					{
						exception = ex;
						if (t != null) t.Cancel();
					}
					if (exception != null) throw exception;
				}
				tileControl.ScrollToTile(this, true);
			}
		}

		/// <summary>Gets or sets the index of tile in owner group's Tiles collection (read-only in the collection editor).</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Index", "Gets or sets the index of tile in owner group's Tiles collection (read-only in the collection editor).")]
		[C1Category("Design")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public int Index
		{
			get
			{
				return group == null ? -1 : group.Tiles.IndexOf(this);
			}
			set
			{
				Group group = this.group;
				if (group == null || value < 0) return;
				if (InCollectionEditor) return;

				var tileControl = group.TileControl;
				TileCollection tiles = group.Tiles;
				int oldIndex = tiles.IndexOf(this);
				if (value >= tiles.Count) value = tiles.Count - 1;
				if (tileControl == null || oldIndex == value || oldIndex < 0) return;

				IComponentChangeService changeService = tileControl.GetChangeService();
				if (changeService == null)
				{
					tiles.RemoveAt(oldIndex);
					tiles.Insert(value, this);
				}
				else
				{
					Exception exception = null;
					DesignerTransaction t = tileControl.GetDesignerHost().CreateTransaction(Strings.SetIndexPropertyTransaction);
					try
					{
						PropertyDescriptor pd = TypeDescriptor.GetProperties(group).Find("Tiles", false);
						changeService.OnComponentChanging(group, pd);
						tiles.RemoveAt(oldIndex);
						tiles.Insert(value, this);
						changeService.OnComponentChanged(group, pd, null, null);
						if (t != null) t.Commit();
					}
					catch (Exception ex)
					{
						exception = ex;
						if (t != null) t.Cancel();
					}
					if (exception != null) throw exception;
				}
				tileControl.ScrollToTile(this, true);
			}
		}

		/// <summary>Gets or sets the tile template.</summary>
		[C1Category("Appearance"), DefaultValue(null), TypeConverter(typeof(TemplateRefConverter)), RefreshProperties(RefreshProperties.All)]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Template", "Gets or sets the tile template.")]
#endif
		public Template Template
		{
			get { return template; }
			set
			{
				if (!ReferenceEquals(template, value))
				{
					template = value;
					if (ShowSlides) ResetSlideShow();
					Invalidate();
				}
			}
		}

		internal void SetTemplateInternal(Template val)
		{
			template = val;
		}

		/// <summary>User-defined data associated with the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Tag", "User-defined data associated with the tile.")]
		[C1Category("Data"), Bindable(true), TypeConverter(typeof(StringConverter)), DefaultValue(null), Localizable(false)]
#endif
		public object Tag
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Tag, out val) ? val : null;
			}
			set
			{
				if (value != null)
					properties[TileProperty.Tag] = value;
				else
					properties.Remove(TileProperty.Tag);
			}
		}

		/// <summary>Gets the X coordinate, in pixels.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public int X
		{
			get { return tileX; }
		}

		/// <summary>Gets the Y coordinate, in pixels.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public int Y
		{
			get { return tileY; }
		}

		/// <summary>Gets the width, in pixels.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public int Width
		{
			get { return tileWidth; }
		}

		/// <summary>Gets the height, in pixels.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public int Height
		{
			get { return tileHeight; }
		}

		/// <summary>Specifies the ordinal number of the tile's left cell.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.LeftCell", "Specifies the ordinal number of the tile's left cell.")]
		[C1Category("Layout"), DefaultValue(1)]
#endif
		public int LeftCell
		{
			get { return leftCell; }
			set
			{
				if (value < 1) TileHelper.ThrowGreaterOrEqualRequired("LeftCell", value, 1);
				if (leftCell != value)
				{
					leftCell = value;
					RequestGroupLayout();
				}
			}
		}

		internal void SetLeftCellInternal(int val)
		{
			if (val >= 1) leftCell = val;
		}

		/// <summary>Specifies the ordinal number of the tile's top cell.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.TopCell", "Specifies the ordinal number of the tile's top cell.")]
		[C1Category("Layout"), DefaultValue(1)]
#endif
		public int TopCell
		{
			get { return topCell; }
			set
			{
				if (value < 1) TileHelper.ThrowGreaterOrEqualRequired("TopCell", value, 1);
				if (topCell != value)
				{
					topCell = value;
					RequestGroupLayout();
				}
			}
		}

		internal void SetTopCellInternal(int val)
		{
			if (val >= 1) topCell = val;
		}

		/// <summary>Specifies the width of the tile, in cells.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.HorizontalSize", "Specifies the width of the tile, in cells.")]
		[C1Category("Layout"), DefaultValue(1)]
#endif
		public int HorizontalSize
		{
			get { return horizontalSize; }
			set
			{
				if (value < 1) TileHelper.ThrowGreaterOrEqualRequired("HorizontalSize", value, 1);
				if (value > 1000) TileHelper.ThrowLessOrEqualRequired("HorizontalSize", value, 1000);
				if (horizontalSize != value)
				{
					horizontalSize = value;
					RefreshLayout();
				}
			}
		}

		internal void SetHorizontalSizeInternal(int val)
		{
			if (val >= 1 && val <= 1000) horizontalSize = val;
		}

		/// <summary>Specifies the height of the tile, in cells.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.VerticalSize", "Specifies the height of the tile, in cells.")]
		[C1Category("Layout"), DefaultValue(1)]
#endif
		public int VerticalSize
		{
			get { return verticalSize; }
			set
			{
				if (value < 1) TileHelper.ThrowGreaterOrEqualRequired("VerticalSize", value, 1);
				if (value > 1000) TileHelper.ThrowLessOrEqualRequired("VerticalSize", value, 1000);
				if (verticalSize != value)
				{
					verticalSize = value;
					RefreshLayout();
				}
			}
		}

		internal void SetVerticalSizeInternal(int val)
		{
			if (val >= 1 && val <= 1000) verticalSize = val;
		}

		/// <summary>Indicates whether the tile can show slides.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ShowSlides", "Indicates whether the tile can show slides.")]
		[C1Category("Behavior"), DefaultValue(true)]
#endif
		public bool ShowSlides
		{
			get { return GetFlag(ShowSlidesFlag); }
			set
			{
				if (SetFlag(ShowSlidesFlag, value))
				{
					Template template = GetEffectiveTemplate();
					if (template != null && template.Slides.Count > 0)
					{
						ResetSlideShow();
						Invalidate();
					}
				}
			}
		}

		internal void SetShowSlidesInternal(bool val)
		{
			SetFlag(ShowSlidesFlag, val);
		}

		/// <summary>Gets the index of the slide being shown on the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public int SlideIndex
		{
			get { return IsShowingSlide ? slideIndex : -1; }
		}

		/// <summary>Indicates whether the tile is visible.</summary>
		[C1Category("Behavior"), DefaultValue(true)]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Visible", "Indicates whether the tile is visible.")]
#endif
		public bool Visible
		{
			get { return GetFlag(VisibleFlag); }
			set
			{
				if (SetFlag(VisibleFlag, value))
				{
					if (group != null)
					{
						if (Checked && group.TileControl != null) group.TileControl.EndCheckGesture();
						group.UpdateLayout(true, false);
					}
					if (!value)
					{
						ResetSlideShow();
						IsLocated = false;
						DisposeTileBitmap();
					}
				}
			}
		}

		internal void SetVisibleInternal(bool val)
		{
			SetFlag(VisibleFlag, val);
		}

		/// <summary>Specifies whether the tile is checked.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Checked", "Specifies whether the tile is checked.")]
		[C1Category("Behavior"), DefaultValue(false)]
#endif
		public bool Checked
		{
			get { return GetFlag(CheckedFlag); }
			set
			{
				if (SetFlag(CheckedFlag, value))
				{
					Invalidate();
					RaiseCheckedChanged();
				}
			}
		}

		internal void SetCheckedInternal()
		{
			SetFlag(CheckedFlag, true);
		}

		/// <summary>Gets a value indicating whether the parent C1TileControl and the tile are enabled.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public bool Enabled
		{
			get
			{
				Template template = GetEffectiveTemplate();
				if (template != null)
				{
					switch (template.EnabledSelector)
					{
						case IntValueSelector.Default: return IntValue != 0;
						case IntValueSelector.Unbound: return template.Enabled;
						case IntValueSelector.IntValue1: return IntValue1 != 0;
						case IntValueSelector.IntValue2: return IntValue2 != 0;
						case IntValueSelector.IntValue3: return IntValue3 != 0;
						case IntValueSelector.IntValue4: return IntValue4 != 0;
						case IntValueSelector.IntValue5: return IntValue5 != 0;
					}
				}
				return false;
			}
		}

		/// <summary>Specifies the text on the tile.</summary>
		[C1Category("Appearance"), DefaultValue(""), Localizable(true)]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text", "Specifies the text on the tile.")]
#endif
		public string Text
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text);
					else
						properties[TileProperty.Text] = value;
					Invalidate();
				}
			}
		}

		internal void SetTextInternal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text] = val;
		}

		/// <summary>Specifies the tooltip text for the tile.</summary>
		[C1Category("Appearance"), DefaultValue(""), Localizable(true)]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ToolTipText", "Specifies the tooltip text for the tile.")]
#endif
		public string ToolTipText
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ToolTipText, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
					properties.Remove(TileProperty.ToolTipText);
				else
					properties[TileProperty.ToolTipText] = value;
			}
		}

		internal void SetToolTipTextInternal(string val)
		{
			if (val.Length > 0) properties[TileProperty.ToolTipText] = val;
		}

		/// <summary>Specifies the background color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.BackColor", "Specifies the background color for the tile.")]
		[C1Category("Appearance"), Localizable(true)]
#endif
		public Color BackColor
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.BackColor, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (BackColor != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.BackColor);
					else
						properties[TileProperty.BackColor] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeBackColor()
		{
			return properties.ContainsKey(TileProperty.BackColor);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetBackColor()
		{
			BackColor = Color.Empty;
		}

		internal void SetBackColorInternal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.BackColor] = val;
		}

		/// <summary>Specifies the foreground color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ForeColor", "Specifies the foreground color for the tile.")]
		[C1Category("Appearance"), Localizable(true)]
#endif
		public Color ForeColor
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ForeColor, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (ForeColor != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.ForeColor);
					else
						properties[TileProperty.ForeColor] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeForeColor()
		{
			return properties.ContainsKey(TileProperty.ForeColor);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetForeColor()
		{
			ForeColor = Color.Empty;
		}

		internal void SetForeColorInternal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.ForeColor] = val;
		}

		/// <summary>Specifies an image displayed on the tile.</summary>
		[C1Category("Appearance"), DefaultValue(null), RefreshProperties(RefreshProperties.Repaint)]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Image", "Specifies an image displayed on the tile.")]
#endif
		public Image Image
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Image, out val) ? (Image) val : null;
			}
			set
			{
				if (!ReferenceEquals(Image, value))
				{
					if (value == null)
						properties.Remove(TileProperty.Image);
					else
						properties[TileProperty.Image] = value;
					Invalidate();
				}
			}
		}

		internal void SetImageInternal(Image val)
		{
			if (val != null) properties[TileProperty.Image] = val;
		}

		/// <summary>Gets the ImageList associated with this tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public ImageList ImageList
		{
			get
			{
				var tileControl = TileControl;
				if (tileControl == null) return null;
				return tileControl.ImageList;
			}
		}

		/// <summary>The index of an image in the C1TileControl.ImageList.</summary>
		[C1Category("Appearance"), DefaultValue(-1), Localizable(true), RefreshProperties(RefreshProperties.Repaint),
		RelatedImageList("ImageList"),
		TypeConverter(typeof(ImageIndexConverter)), Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(UITypeEditor))]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ImageIndex", "The index of an image in the C1TileControl.ImageList.")]
#endif
		public int ImageIndex
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ImageIndex, out val) ? (int) val : -1;
			}
			set
			{
				if (ImageIndex != value)
				{
					if (value < 0)
					{
						properties.Remove(TileProperty.ImageIndex);
					}
					else
					{
						properties.Remove(TileProperty.ImageKey);
						properties[TileProperty.ImageIndex] = value;
					}
					Invalidate();
				}
			}
		}

		internal void SetImageIndexInternal(int val)
		{
			if (val >= 0) properties[TileProperty.ImageIndex] = val;
		}

		/// <summary>The image key in the C1TileControl.ImageList.</summary>
		[C1Category("Appearance"), DefaultValue(""), Localizable(true), RefreshProperties(RefreshProperties.Repaint),
		RelatedImageList("ImageList"),
		TypeConverter(typeof(ImageKeyConverter)), Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(UITypeEditor))]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ImageKey", "The image key in the C1TileControl.ImageList.")]
#endif
		public string ImageKey
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ImageKey, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (ImageKey != value)
				{
					if (value.Length == 0)
					{
						properties.Remove(TileProperty.ImageKey);
					}
					else
					{
						properties.Remove(TileProperty.ImageIndex);
						properties[TileProperty.ImageKey] = value;
					}
					Invalidate();
				}
			}
		}

		internal void SetImageKeyInternal(string val)
		{
			if (val.Length > 0) properties[TileProperty.ImageKey] = val;
		}

		/// <summary>Specifies a symbol associated with the tile.</summary>
		[C1Category("Appearance"), DefaultValue(TileSymbol.Power), Editor("C1.Win.Tile.Design.SymbolEditor", typeof(UITypeEditor))]
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Symbol", "Specifies a symbol associated with the tile.")]
#endif
		public TileSymbol Symbol
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Symbol, out val) ? (TileSymbol) val : TileSymbol.Power;
			}
			set
			{
				if (Symbol != value)
				{
					if (value == TileSymbol.Power)
						properties.Remove(TileProperty.Symbol);
					else
						properties[TileProperty.Symbol] = value;
					Invalidate();
				}
			}
		}

		internal void SetSymbolInternal(TileSymbol val)
		{
			if (val != TileSymbol.Power) properties[TileProperty.Symbol] = val;
		}

		/// <summary>Specifies an integer value that can be used by template elements.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.IntValue", "Specifies an integer value that can be used by template elements.")]
		[C1Category("Data"), DefaultValue(0)]
#endif
		public int IntValue
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.IntValue, out val) ? (int) val : 0;
			}
			set
			{
				if (IntValue != value)
				{
					if (value == 0)
						properties.Remove(TileProperty.IntValue);
					else
						properties[TileProperty.IntValue] = value;
					Invalidate();
				}
			}
		}

		internal void SetIntValueInternal(int val)
		{
			if (val != 0) properties[TileProperty.IntValue] = val;
		}

		/// <summary>Gets or sets a value indicating whether the tile was created in the collection editor.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public bool InCollectionEditor
		{
			get { return GetFlag(InCollectionEditorFlag); }
			set { SetFlag(InCollectionEditorFlag, value); }
		}

		#region Additional Colors

		/// <summary>Specifies the first additional background color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.BackColor1", "Specifies the first additional background color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color BackColor1
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.BackColor1, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (BackColor1 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.BackColor1);
					else
						properties[TileProperty.BackColor1] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeBackColor1()
		{
			return properties.ContainsKey(TileProperty.BackColor1);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetBackColor1()
		{
			BackColor1 = Color.Empty;
		}

		internal void SetBackColor1Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.BackColor1] = val;
		}

		/// <summary>Specifies the second additional background color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.BackColor2", "Specifies the second additional background color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color BackColor2
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.BackColor2, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (BackColor2 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.BackColor2);
					else
						properties[TileProperty.BackColor2] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeBackColor2()
		{
			return properties.ContainsKey(TileProperty.BackColor2);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetBackColor2()
		{
			BackColor2 = Color.Empty;
		}

		internal void SetBackColor2Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.BackColor2] = val;
		}

		/// <summary>Specifies the third additional background color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.BackColor3", "Specifies the third additional background color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color BackColor3
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.BackColor3, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (BackColor3 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.BackColor3);
					else
						properties[TileProperty.BackColor3] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeBackColor3()
		{
			return properties.ContainsKey(TileProperty.BackColor3);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetBackColor3()
		{
			BackColor3 = Color.Empty;
		}

		internal void SetBackColor3Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.BackColor3] = val;
		}

		/// <summary>Specifies the fourth additional background color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.BackColor4", "Specifies the fourth additional background color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color BackColor4
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.BackColor4, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (BackColor4 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.BackColor4);
					else
						properties[TileProperty.BackColor4] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeBackColor4()
		{
			return properties.ContainsKey(TileProperty.BackColor4);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetBackColor4()
		{
			BackColor4 = Color.Empty;
		}

		internal void SetBackColor4Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.BackColor4] = val;
		}

		/// <summary>Specifies the fifth additional background color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.BackColor5", "Specifies the fifth additional background color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color BackColor5
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.BackColor5, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (BackColor5 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.BackColor5);
					else
						properties[TileProperty.BackColor5] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeBackColor5()
		{
			return properties.ContainsKey(TileProperty.BackColor5);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetBackColor5()
		{
			BackColor5 = Color.Empty;
		}

		internal void SetBackColor5Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.BackColor5] = val;
		}

		/// <summary>Specifies the first additional foreground color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ForeColor1", "Specifies the first additional foreground color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color ForeColor1
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ForeColor1, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (ForeColor1 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.ForeColor1);
					else
						properties[TileProperty.ForeColor1] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeForeColor1()
		{
			return properties.ContainsKey(TileProperty.ForeColor1);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetForeColor1()
		{
			ForeColor1 = Color.Empty;
		}

		internal void SetForeColor1Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.ForeColor1] = val;
		}

		/// <summary>Specifies the second additional foreground color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ForeColor2", "Specifies the second additional foreground color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color ForeColor2
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ForeColor2, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (ForeColor2 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.ForeColor2);
					else
						properties[TileProperty.ForeColor2] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeForeColor2()
		{
			return properties.ContainsKey(TileProperty.ForeColor2);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetForeColor2()
		{
			ForeColor2 = Color.Empty;
		}

		internal void SetForeColor2Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.ForeColor2] = val;
		}

		/// <summary>Specifies the third additional foreground color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ForeColor3", "Specifies the third additional foreground color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color ForeColor3
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ForeColor3, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (ForeColor3 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.ForeColor3);
					else
						properties[TileProperty.ForeColor3] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeForeColor3()
		{
			return properties.ContainsKey(TileProperty.ForeColor3);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetForeColor3()
		{
			ForeColor3 = Color.Empty;
		}

		internal void SetForeColor3Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.ForeColor3] = val;
		}

		/// <summary>Specifies the fourth additional foreground color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ForeColor4", "Specifies the fourth additional foreground color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color ForeColor4
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ForeColor4, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (ForeColor4 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.ForeColor4);
					else
						properties[TileProperty.ForeColor4] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeForeColor4()
		{
			return properties.ContainsKey(TileProperty.ForeColor4);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetForeColor4()
		{
			ForeColor4 = Color.Empty;
		}

		internal void SetForeColor4Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.ForeColor4] = val;
		}

		/// <summary>Specifies the fifth additional foreground color for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.ForeColor5", "Specifies the fifth additional foreground color for the tile.")]
		[C1Category("MoreColors", "More Colors"), Localizable(true)]
#endif
		public Color ForeColor5
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.ForeColor5, out val) ? (Color) val : Color.Empty;
			}
			set
			{
				if (ForeColor5 != value)
				{
					if (value.IsEmpty)
						properties.Remove(TileProperty.ForeColor5);
					else
						properties[TileProperty.ForeColor5] = value;
					Invalidate();
				}
			}
		}

		/// <summary>Indicates whether a property should be persisted.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		protected bool ShouldSerializeForeColor5()
		{
			return properties.ContainsKey(TileProperty.ForeColor5);
		}

		/// <summary>Sets a property value to default.</summary>
		public void ResetForeColor5()
		{
			ForeColor5 = Color.Empty;
		}

		internal void SetForeColor5Internal(Color val)
		{
			if (!val.IsEmpty) properties[TileProperty.ForeColor5] = val;
		}

		#endregion

		#region Additional Images

		/// <summary>Specifies the first additional image that can be displayed on the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Image1", "Specifies the first additional image that can be displayed on the tile.")]
		[C1Category("MoreImages", "More Images"), DefaultValue(null)]
#endif
		public Image Image1
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Image1, out val) ? (Image) val : null;
			}
			set
			{
				if (!ReferenceEquals(Image1, value))
				{
					if (value == null)
						properties.Remove(TileProperty.Image1);
					else
						properties[TileProperty.Image1] = value;
					Invalidate();
				}
			}
		}

		internal void SetImage1Internal(Image val)
		{
			if (val != null) properties[TileProperty.Image1] = val;
		}

		/// <summary>Specifies the second additional image that can be displayed on the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Image2", "Specifies the second additional image that can be displayed on the tile.")]
		[C1Category("MoreImages", "More Images"), DefaultValue(null)]
#endif
		public Image Image2
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Image2, out val) ? (Image) val : null;
			}
			set
			{
				if (!ReferenceEquals(Image2, value))
				{
					if (value == null)
						properties.Remove(TileProperty.Image2);
					else
						properties[TileProperty.Image2] = value;
					Invalidate();
				}
			}
		}

		internal void SetImage2Internal(Image val)
		{
			if (val != null) properties[TileProperty.Image2] = val;
		}

		/// <summary>Specifies the third additional image that can be displayed on the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Image3", "Specifies the third additional image that can be displayed on the tile.")]
		[C1Category("MoreImages", "More Images"), DefaultValue(null)]
#endif
		public Image Image3
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Image3, out val) ? (Image) val : null;
			}
			set
			{
				if (!ReferenceEquals(Image3, value))
				{
					if (value == null)
						properties.Remove(TileProperty.Image3);
					else
						properties[TileProperty.Image3] = value;
					Invalidate();
				}
			}
		}

		internal void SetImage3Internal(Image val)
		{
			if (val != null) properties[TileProperty.Image3] = val;
		}

		/// <summary>Specifies the fourth additional image that can be displayed on the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Image4", "Specifies the fourth additional image that can be displayed on the tile.")]
		[C1Category("MoreImages", "More Images"), DefaultValue(null)]
#endif
		public Image Image4
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Image4, out val) ? (Image) val : null;
			}
			set
			{
				if (!ReferenceEquals(Image4, value))
				{
					if (value == null)
						properties.Remove(TileProperty.Image4);
					else
						properties[TileProperty.Image4] = value;
					Invalidate();
				}
			}
		}

		internal void SetImage4Internal(Image val)
		{
			if (val != null) properties[TileProperty.Image4] = val;
		}

		/// <summary>Specifies the fifth additional image that can be displayed on the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Image5", "Specifies the fifth additional image that can be displayed on the tile.")]
		[C1Category("MoreImages", "More Images"), DefaultValue(null)]
#endif
		public Image Image5
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Image5, out val) ? (Image) val : null;
			}
			set
			{
				if (!ReferenceEquals(Image5, value))
				{
					if (value == null)
						properties.Remove(TileProperty.Image5);
					else
						properties[TileProperty.Image5] = value;
					Invalidate();
				}
			}
		}

		internal void SetImage5Internal(Image val)
		{
			if (val != null) properties[TileProperty.Image5] = val;
		}

		#endregion

		#region Additional Strings

		/// <summary>Specifies the first additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text1", "Specifies the first additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text1
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text1, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text1 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text1);
					else
						properties[TileProperty.Text1] = value;
					Invalidate();
				}
			}
		}

		internal void SetText1Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text1] = val;
		}

		/// <summary>Specifies the second additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text2", "Specifies the second additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text2
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text2, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text2 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text2);
					else
						properties[TileProperty.Text2] = value;
					Invalidate();
				}
			}
		}

		internal void SetText2Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text2] = val;
		}

		/// <summary>Specifies the third additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text3", "Specifies the third additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text3
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text3, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text3 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text3);
					else
						properties[TileProperty.Text3] = value;
					Invalidate();
				}
			}
		}

		internal void SetText3Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text3] = val;
		}

		/// <summary>Specifies the fourth additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text4", "Specifies the fourth additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text4
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text4, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text4 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text4);
					else
						properties[TileProperty.Text4] = value;
					Invalidate();
				}
			}
		}

		internal void SetText4Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text4] = val;
		}

		/// <summary>Specifies the fifth additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text5", "Specifies the fifth additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text5
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text5, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text5 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text5);
					else
						properties[TileProperty.Text5] = value;
					Invalidate();
				}
			}
		}

		internal void SetText5Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text5] = val;
		}

		/// <summary>Specifies the sixth additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text6", "Specifies the sixth additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text6
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text6, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text6 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text6);
					else
						properties[TileProperty.Text6] = value;
					Invalidate();
				}
			}
		}

		internal void SetText6Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text6] = val;
		}

		/// <summary>Specifies the seventh additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text7", "Specifies the seventh additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text7
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text7, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text7 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text7);
					else
						properties[TileProperty.Text7] = value;
					Invalidate();
				}
			}
		}

		internal void SetText7Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text7] = val;
		}

		/// <summary>Specifies the eighth additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text8", "Specifies the eighth additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text8
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text8, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text8 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text8);
					else
						properties[TileProperty.Text8] = value;
					Invalidate();
				}
			}
		}

		internal void SetText8Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text8] = val;
		}

		/// <summary>Specifies the ninth additional text string for the tile.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.Text9", "Specifies the ninth additional text string for the tile.")]
		[C1Category("MoreText", "More Text"), DefaultValue(""), Localizable(true)]
#endif
		public string Text9
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.Text9, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (Text9 != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.Text9);
					else
						properties[TileProperty.Text9] = value;
					Invalidate();
				}
			}
		}

		internal void SetText9Internal(string val)
		{
			if (val.Length > 0) properties[TileProperty.Text9] = val;
		}

		#endregion

		#region Additional Integers

		/// <summary>Specifies the first additional integer value that can be used by template elements.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.IntValue1", "Specifies the first additional integer value that can be used by template elements.")]
		[C1Category("MoreValues", "More Values"), DefaultValue(0)]
#endif
		public int IntValue1
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.IntValue1, out val) ? (int) val : 0;
			}
			set
			{
				if (IntValue1 != value)
				{
					if (value == 0)
						properties.Remove(TileProperty.IntValue1);
					else
						properties[TileProperty.IntValue1] = value;
					Invalidate();
				}
			}
		}

		internal void SetIntValue1Internal(int val)
		{
			if (val != 0) properties[TileProperty.IntValue1] = val;
		}

		/// <summary>Specifies the second additional integer value that can be used by template elements.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.IntValue2", "Specifies the second additional integer value that can be used by template elements.")]
		[C1Category("MoreValues", "More Values"), DefaultValue(0)]
#endif
		public int IntValue2
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.IntValue2, out val) ? (int) val : 0;
			}
			set
			{
				if (IntValue2 != value)
				{
					if (value == 0)
						properties.Remove(TileProperty.IntValue2);
					else
						properties[TileProperty.IntValue2] = value;
					Invalidate();
				}
			}
		}

		internal void SetIntValue2Internal(int val)
		{
			if (val != 0) properties[TileProperty.IntValue2] = val;
		}

		/// <summary>Specifies the third additional integer value that can be used by template elements.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.IntValue3", "Specifies the third additional integer value that can be used by template elements.")]
		[C1Category("MoreValues", "More Values"), DefaultValue(0)]
#endif
		public int IntValue3
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.IntValue3, out val) ? (int) val : 0;
			}
			set
			{
				if (IntValue3 != value)
				{
					if (value == 0)
						properties.Remove(TileProperty.IntValue3);
					else
						properties[TileProperty.IntValue3] = value;
					Invalidate();
				}
			}
		}

		internal void SetIntValue3Internal(int val)
		{
			if (val != 0) properties[TileProperty.IntValue3] = val;
		}

		/// <summary>Specifies the fourth additional integer value that can be used by template elements.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.IntValue4", "Specifies the fourth additional integer value that can be used by template elements.")]
		[C1Category("MoreValues", "More Values"), DefaultValue(0)]
#endif
		public int IntValue4
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.IntValue4, out val) ? (int) val : 0;
			}
			set
			{
				if (IntValue4 != value)
				{
					if (value == 0)
						properties.Remove(TileProperty.IntValue4);
					else
						properties[TileProperty.IntValue4] = value;
					Invalidate();
				}
			}
		}

		internal void SetIntValue4Internal(int val)
		{
			if (val != 0) properties[TileProperty.IntValue4] = val;
		}

		/// <summary>Specifies the fifth additional integer value that can be used by template elements.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.IntValue5", "Specifies the fifth additional integer value that can be used by template elements.")]
		[C1Category("MoreValues", "More Values"), DefaultValue(0)]
#endif
		public int IntValue5
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.IntValue5, out val) ? (int) val : 0;
			}
			set
			{
				if (IntValue5 != value)
				{
					if (value == 0)
						properties.Remove(TileProperty.IntValue5);
					else
						properties[TileProperty.IntValue5] = value;
					Invalidate();
				}
			}
		}

		internal void SetIntValue5Internal(int val)
		{
			if (val != 0) properties[TileProperty.IntValue5] = val;
		}

		#endregion

		#region Accessibility

		/// <summary>The description of the default action that will be reported to accessibility clients.</summary>
#if (!SILVERLIGHT && !WPF)
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
#endif
		public string AccessibleDefaultActionDescription
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.AccessibleDefaultActionDescription, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (AccessibleDefaultActionDescription != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.AccessibleDefaultActionDescription);
					else
						properties[TileProperty.AccessibleDefaultActionDescription] = value;
				}
			}
		}

		internal void SetAccessibleDefaultActionDescriptionInternal(string val)
		{
			if (val.Length > 0) properties[TileProperty.AccessibleDefaultActionDescription] = val;
		}

		/// <summary>The description that will be reported to accessibility clients.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.AccessibleDescription", "The description that will be reported to accessibility clients.")]
		[C1Category("Accessibility"), DefaultValue(""), Localizable(true)]
#endif
		public string AccessibleDescription
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.AccessibleDescription, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (AccessibleDescription != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.AccessibleDescription);
					else
						properties[TileProperty.AccessibleDescription] = value;
				}
			}
		}

		internal void SetAccessibleDescriptionInternal(string val)
		{
			if (val.Length > 0) properties[TileProperty.AccessibleDescription] = val;
		}

		/// <summary>The name that will be reported to accessibility clients.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.AccessibleName", "The name that will be reported to accessibility clients.")]
		[C1Category("Accessibility"), DefaultValue("")]
#endif
		public string AccessibleName
		{
			get
			{
				object val;
				return properties.TryGetValue(TileProperty.AccessibleName, out val) ? (string) val : string.Empty;
			}
			set
			{
				if (value == null) value = string.Empty;
				if (AccessibleName != value)
				{
					if (value.Length == 0)
						properties.Remove(TileProperty.AccessibleName);
					else
						properties[TileProperty.AccessibleName] = value;
				}
			}
		}

		internal void SetAccessibleNameInternal(string val)
		{
			if (val.Length > 0) properties[TileProperty.AccessibleName] = val;
		}

		/// <summary>The role that will be reported to accessibility clients.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Description("Tile.AccessibleRole", "The role that will be reported to accessibility clients.")]
		[C1Category("Accessibility"), DefaultValue(AccessibleRole.Default)]
#endif
		public AccessibleRole AccessibleRole
		{
			get
			{
				object val;
                return properties.TryGetValue(TileProperty.AccessibleRole, out val) ? (AccessibleRole) val : AccessibleRole.Default;
			}
			set
			{
				if (AccessibleRole != value)
				{
                    if (value == AccessibleRole.Default)
					{
						properties.Remove(TileProperty.AccessibleRole);
					}
					else
					{
						properties[TileProperty.AccessibleRole] = value;
					}
				}
			}
		}

		internal void SetAccessibleRoleInternal(AccessibleRole val)
		{
            if (val != AccessibleRole.Default) properties[TileProperty.AccessibleRole] = val;
		}

		#endregion

		#endregion

		#region Events

		/// <summary>Occurs when the tile is redrawing, after painting the tile's template.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Category("Appearance")]
		[C1Description("Tile.Paint", "Occurs when the tile is redrawing, after painting the tile's template.")]
#endif
		public event PaintEventHandler Paint;

		/// <summary>Raises the Paint event.</summary>
		protected virtual void OnPaint(PaintEventArgs e)
		{
			if (Paint != null) Paint(this, e);
		}

		/// <summary>Occurs when the tile is clicked.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Category("Action")]
		[C1Description("Tile.Click", "Occurs when the tile is clicked.")]
#endif
		public event EventHandler Click;

		/// <summary>Raises the Click event.</summary>
		protected virtual void OnClick(EventArgs e)
		{
			if (Click != null) Click(this, e);
		}

		internal void RaiseClick()
		{
			if (IsDisposed) return;
			OnClick(EventArgs.Empty);
			if (group != null)
			{
				var tileControl = group.TileControl;
				if (tileControl != null) tileControl.RaiseTileClicked(this);
			}
		}

		/// <summary>Occurs when the tile is checked or unchecked.</summary>
#if (!SILVERLIGHT && !WPF)
		[C1Category("PropertyChanged", "Property Changed"), C1Description("Tile.CheckedChanged", "Occurs when the tile is checked or unchecked.")]
#endif
		public event EventHandler CheckedChanged;

		/// <summary>Raises the CheckedChanged event.</summary>
		protected virtual void OnCheckedChanged(EventArgs e)
		{
			if (CheckedChanged != null) CheckedChanged(this, e);
		}

		internal void RaiseCheckedChanged()
		{
			if (IsDisposed) return;

			var tileControl = TileControl;
			if (Visible && tileControl != null) tileControl.EndCheckGesture();

			OnCheckedChanged(EventArgs.Empty);

			if (tileControl != null)
			{
				if (Checked)
				{
					tileControl.RaiseTileChecked(this);
				}
				else
				{
					tileControl.RaiseTileUnchecked(this);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>Emulates a left-click on the tile.</summary>
		public void PerformClick()
		{
			if (Visible && Enabled && group != null && group.Visible)
			{
				var tileControl = group.TileControl;
				if (tileControl != null && tileControl.Visible && tileControl.Enabled) RaiseClick();
			}
		}

		/// <summary>Repaints the part of the parent tile control containing the tile.</summary>
		public void Invalidate()
		{
			if (!Visible || !TakeNeedsRender()) return;
			DisposeSlideBitmaps(false);

			var group = this.group;
			if (group == null) return;
			if (!IsLocated) return;

			var tileControl = group.TileControl;
			if (tileControl == null) return;

			if (tileControl.IsHorizontalScroll)
			{
				int x = group.X + tileX + tileControl.ScrollOffset;
				if (x > tileControl.ViewWidth) return;
				x += tileWidth;
				if (x < 0) return;
			}
			else
			{
				int y = group.Y + tileY + tileControl.ScrollOffset;
				if (y > tileControl.ViewHeight) return;
				y += tileHeight;
				if (y < 0) return;
			}

			group.Invalidate();
		}

		/// <summary>Returns the back color of the tile, considering colors from the parent C1TileControl.</summary>
		public Color GetBackColor()
		{
			Color color = BackColor;
			var tileControl = TileControl;
			if (tileControl == null)
			{
				if (color.IsEmpty) color = TileResources.SeaGreenColor;
				return color;
			}

			bool showChecked = Checked;
			if (IsCheckInverted) showChecked = !showChecked;

			if (showChecked && !tileControl.CheckBackColor.IsEmpty)
			{
				if (IsHot && !tileControl.HotBackColor.IsEmpty && !tileControl.HotCheckBackColor.IsEmpty)
				{
					color = tileControl.HotCheckBackColor;
				}
				else
				{
					color = tileControl.CheckBackColor;
				}
			}
			else
			{
				if (IsHot && !tileControl.HotBackColor.IsEmpty)
				{
					color = tileControl.HotBackColor;
				}
				else
				{
					if (color.IsEmpty) color = tileControl.TileBackColor;
				}
			}
			return color;
		}

		/// <summary>Returns the fore color of the tile, considering colors from the parent C1TileControl.</summary>
		public Color GetForeColor()
		{
			Color color = ForeColor;
			var tileControl = TileControl;
			if (tileControl == null)
			{
				if (color.IsEmpty) color = TileResources.LightTextColor;
				return color;
			}

			bool showChecked = Checked;
			if (IsCheckInverted) showChecked = !showChecked;

			if (showChecked && !tileControl.CheckBackColor.IsEmpty)
			{
				if (IsHot && !tileControl.HotBackColor.IsEmpty && !tileControl.HotCheckForeColor.IsEmpty)
				{
					color = tileControl.HotCheckForeColor;
				}
				else if (!tileControl.CheckForeColor.IsEmpty)
				{
					color = tileControl.CheckForeColor;
				}
				else if (color.IsEmpty)
				{
					color = tileControl.TileForeColor;
				}
			}
			else if (IsHot && !tileControl.HotBackColor.IsEmpty && !tileControl.HotForeColor.IsEmpty)
			{
				color = tileControl.HotForeColor;
			}
			else if (color.IsEmpty)
			{
				color = tileControl.TileForeColor;
			}

			return color;
		}

		/// <summary>Returns the image associated with the tile, considering images from the parent C1TileControl.</summary>
		public Image GetImage()
		{
			Image image = null;
			int imageIndex = ImageIndex;
			string imageKey = ImageKey;
			if (imageIndex >= 0 || imageKey.Length > 0)
			{
				ImageList imageList = null;
				var tileControl = TileControl;
				if (tileControl != null) imageList = tileControl.ImageList;
				if (imageList != null)
				{
					if (imageKey.Length > 0)
					{
						image = imageList.Images[imageKey];
					}
					else if (imageIndex >= 0 && imageIndex < imageList.Images.Count)
					{
						image = imageList.Images[imageIndex];
					}
				}
			}
			if (image == null) image = this.Image;
			return image;
		}

		#endregion

		#region Internals

		/// <summary>This member is not intended to be used directly from your code. If you are using the Designer, do not modify the contents of the InitializeComponent method.</summary>
#if (!SILVERLIGHT && !WPF)
		[EditorBrowsable(EditorBrowsableState.Never)]
#endif
		public bool SetDesignerSelected(bool value, bool sizable)
		{
			return SetFlag(DesignerSelectedFlag, value) | SetFlag(DesignerSizableFlag, sizable);
		}

		// --------------------------------------

		internal bool IsRightToLeft
		{
			get
			{
				if (group == null) return false;
				return group.IsRightToLeft;
			}
		}

		private bool IsBitmapValid
		{
			get { return GetFlag(BitmapValidFlag); }
			set { SetFlag(BitmapValidFlag, value); }
		}

		internal bool HasSpecialBorder
		{
			get { return GetFlag(SpecialBorderFlag); }
			set { SetFlag(SpecialBorderFlag, value); }
		}

		internal bool DesignerSelected
		{
			get { return GetFlag(DesignerSelectedFlag); }
		}

		internal bool DesignerSizable
		{
			get { return GetFlag(DesignerSizableFlag); }
		}

		internal bool IsHot
		{
			get { return GetFlag(HotFlag); }
			set { SetFlag(HotFlag, value); }
		}

		internal bool IsRenderSuppressed
		{
			get { return GetFlag(RenderSuppressedFlag); }
			set { SetFlag(RenderSuppressedFlag, value); }
		}

		internal bool HasFocus
		{
			get { return GetFlag(FocusFlag); }
			set { SetFlag(FocusFlag, value); }
		}

		internal bool IsCheckInverted
		{
			get { return GetFlag(CheckInvertedFlag); }
			set
			{
				if (SetFlag(CheckInvertedFlag, value)) Invalidate();
			}
		}

		internal bool IsSlideRestartPending
		{
			get { return GetFlag(SlideRestartPendingFlag); }
			set { SetFlag(SlideRestartPendingFlag, value); }
		}

		internal bool IsShowingSlide
		{
			get { return GetFlag(ShowingSlideFlag); }
			set { SetFlag(ShowingSlideFlag, value); }
		}

		internal bool IsTransitioning
		{
			get { return GetFlag(TransitioningFlag); }
			set { SetFlag(TransitioningFlag, value); }
		}

		// --------------------------------------

		internal int BorderThickness
		{
			get { return borderThickness; }
			set
			{
				if (borderThickness == value) return;
				borderThickness = value;
				if (group != null) group.Invalidate();
			}
		}

		internal int ContentOffset
		{
			get { return contentOffset; }
			set
			{
				if (contentOffset == value) return;
				contentOffset = value;
				if (group != null) group.Invalidate();
			}
		}

		private bool IsLocated
		{
			get { return GetFlag(LocatedFlag); }
			set { SetFlag(LocatedFlag, value); }
		}

		internal bool IsTextTrimmed
		{
			get { return GetFlag(TextTrimmedFlag); }
			set { SetFlag(TextTrimmedFlag, value); }
		}

		private bool GetFlag(uint flag)
		{
			return (flags & flag) == flag;
		}

		private bool SetFlag(uint flag, bool value)
		{
			if (value)
			{
				if ((flags & flag) != flag)
				{
					flags |= flag;
					return true;
				}
			}
			else if ((flags & flag) != 0u)
			{
				flags &= ~flag;
				return true;
			}
			return false;
		}

		#endregion

		#region Private

		internal Bitmap GetRenderedBitmap(long time)
		{
			if (IsTransitioning)
			{
				TakeNeedsRender();
				time += 10000000000L;
			}
			if (!IsBitmapValid)
				RenderTile(TileControl, time);
			ResetSlideShow();
			return this.tileBitmap;
		}

		internal void DrawTile(Graphics g, C1TileControl tileControl, long time)
		{
			if (IsRenderSuppressed) return;

			Padding tileControlPadding = tileControl.Padding;
			int cx = this.tileWidth, cy = this.tileHeight;
			int tileLeft = this.group.X + this.tileX, tileTop = this.group.Y + this.tileY;
			bool mirrored = tileControl.IsRightToLeft;

			if (this.contentOffset != 0 && !this.Checked && tileControl.AllowChecking)
			{
				#region Draw control corner

				lock (TileResources.CacheLock)
				{
					Image corner = this.IsCheckInverted ? tileControl.GetCheckMarkImage() : tileControl.GetPressedCheckCornerImage();
					int cornerWidth = TileHelper.ScaleInt(corner.Width);
					int cornerHeight = TileHelper.ScaleInt(corner.Height);
					int cornerGap = TileHelper.ScaleInt(4);
					int x = tileControlPadding.Left + tileLeft + cx - cornerWidth - cornerGap;
					int y = tileControlPadding.Top + tileTop + cornerGap;
					if (tileControl.IsHorizontalScroll) x += tileControl.ScrollOffset;
					else y += tileControl.ScrollOffset;
					if (mirrored)
					{
						x = tileControl.MirrorClientX(x, cornerWidth);
					}
					g.DrawImage(corner, x, y, cornerWidth, cornerHeight);
				}

				#endregion
			}

			#region Offsets

			int outset = tileControl.TileOutset;
			if (outset == 0) outset = this.borderThickness;
			if (outset != 0)
			{
				outset = TileHelper.ScaleInt(outset);
				tileLeft -= outset;
				tileTop -= outset;
				cx += outset + outset;
				cy += outset + outset;
				if (cx <= 0 || cy <= 0) return;
			}

			if (tileControl.IsHorizontalScroll)
			{
				tileLeft += tileControl.ScrollOffset;
				tileTop += this.contentOffset;
				if (tileLeft > tileControl.ViewWidth || tileLeft + cx < 0) return;
			}
			else
			{
				tileTop += tileControl.ScrollOffset;
				tileLeft += this.contentOffset;
				if (tileTop > tileControl.ViewHeight || tileTop + cy < 0) return;
			}

			#endregion

			#region Animations

			if (!IsBitmapValid)
			{
				RenderTile(tileControl, time);
				if (this.tileBitmap == null) return;
			}

			#endregion

			tileLeft += tileControlPadding.Left;
			tileTop += tileControlPadding.Top;
			#region Inverting

			if (mirrored)
			{
				int swap = tileControlPadding.Left;
				tileControlPadding.Left = tileControlPadding.Right;
				tileControlPadding.Right = swap;
				tileLeft = tileControl.MirrorClientX(tileLeft, cx);
			}

			#endregion

			#region Draw Bitmap

			int offset = TileHelper.ScaleInt(2);
			Rectangle borderRectangle = new Rectangle(tileLeft - offset, tileTop - offset, cx + offset + offset, cy + offset + offset);
			Rectangle controlRect = tileControl.ClientRectangle;
			controlRect.X += tileControlPadding.Left;
			controlRect.Y += tileControlPadding.Top;
			controlRect.Width -= tileControlPadding.Horizontal;
			controlRect.Height -= tileControlPadding.Vertical;
			if (outset != 0)
			{
				g.DrawImage(this.tileBitmap, new Rectangle(tileLeft, tileTop, cx, cy), new Rectangle(0, 0, this.tileWidth, this.tileHeight), GraphicsUnit.Pixel);
			}
			else
			{
				int x2 = 0, y2 = 0;
				if (tileLeft < controlRect.X)
				{
					int s = controlRect.X - tileLeft;
					x2 += s;
					tileLeft += s;
					cx -= s;
				}
				if (tileLeft + cx > controlRect.Right)
				{
					cx = controlRect.Right - tileLeft;
				}

				if (tileTop < controlRect.Y)
				{
					int s = controlRect.Y - tileTop;
					y2 += s;
					tileTop += s;
					cy -= s;
				}
				if (tileTop + cy > controlRect.Bottom)
				{
					cy = controlRect.Bottom - tileTop;
				}

				if (cx > 0 && cy > 0)
				{
					g.DrawImage(this.tileBitmap, tileLeft, tileTop, new Rectangle(x2, y2, cx, cy), GraphicsUnit.Pixel);
				}
			}
			#endregion

			#region Border

			if (IsHot && tileControl.HotBackColor.IsEmpty)
			{
				TileHelper.DrawBorder(g, borderRectangle, tileControl.HotBorderColor, TileHelper.ScaleInt(LayoutDefaults.BorderWidth), tileControl.TileRoundedCorners);
			}

			if (HasFocus)
			{
				TileHelper.DrawBorder(g, new Rectangle(borderRectangle.X + offset / 2, borderRectangle.Y + offset / 2, borderRectangle.Width - offset, borderRectangle.Height - offset), tileControl.FocusedBorderColor, TileHelper.ScaleInt(2), tileControl.TileRoundedCorners);
			}

			if (DesignerSelected)
			{
				TileHelper.DrawAltHatchBorder(g, borderRectangle, TileResources.BlackColor, TileResources.WhiteColor);
				if (DesignerSizable)
				{
					TileHelper.DrawHandles(g, borderRectangle);

                    controlRect = tileControl.SizingOutline;
                    if (controlRect.Width > 0 && controlRect.Height > 0)
					{
                        tileControlPadding = tileControl.Padding;
						controlRect.X += this.group.X + tileControlPadding.Left;
						controlRect.Y += this.group.Y + tileControlPadding.Top;
						if (tileControl.IsHorizontalScroll) controlRect.X += tileControl.ScrollOffset;
						else controlRect.Y += tileControl.ScrollOffset;
						controlRect.X -= 2;
						controlRect.Y -= 2;
						controlRect.Width += 3;
						controlRect.Height += 3;
						if (mirrored) controlRect.X = tileControl.MirrorClientX(controlRect.X, controlRect.Width);
						Pen pen = new Pen(TileResources.RedColor);
						pen.DashStyle = DashStyle.Dot;
						g.DrawRectangle(pen, controlRect);
						pen.Dispose();
					}
                }
				else TileHelper.DrawSmallHandles(g, borderRectangle);
			}
			else if (HasSpecialBorder)
			{
				TileHelper.DrawHatchBorder(g, borderRectangle, TileResources.GreenColor, TileResources.LimeColor);
			}

			#endregion
		}

		private void ScheduleNextSlide(C1TileControl tileControl, Slide slide, long time)
		{
			int advance = slide.AdvanceSlideAfter;
			advance += tileControl.RandomSlideDelay(slide.AdvanceVariance);
			nextSlideTime = Math.Max(0, advance) * TimeSpan.TicksPerMillisecond + time;
		}

		private void RenderTile(C1TileControl tileControl, long time)
		{
			Template template = GetEffectiveTemplate();
			if (template == null) return;
			int slideCount = template.Slides.Count;

			#region Restart slide show

			if (this.IsSlideRestartPending)
			{
				this.IsSlideRestartPending = false;
				if (slideCount > 0 && ShowSlides)
				{
					if (this.slideIndex >= slideCount) this.slideIndex = 0;
					this.IsShowingSlide = true;
					Slide slide = template.Slides[this.slideIndex];
					this.ScheduleNextSlide(tileControl, slide, time);
					tileControl.AddSlideTile(this);
				}
			}

			#endregion

			double alpha = 0d;
			SlideTransition trans = SlideTransition.None;
			int currIndex = this.slideIndex;
			Bitmap[] cache = this.slideBitmaps;

			if (this.IsShowingSlide)
			{
				#region Prepare

				if (cache == null) this.slideBitmaps = cache = new Bitmap[slideCount];

				#endregion

				if (time > this.nextSlideTime)
				{
					#region Next slide

					currIndex++;
					if (currIndex == slideCount) currIndex = 0;
					Slide slide = template.Slides[currIndex];
					if (cache[currIndex] == null)
					{
						Bitmap bitmap = new Bitmap(tileWidth, tileHeight, PixelFormat.Format32bppPArgb);
						using (Graphics g = Graphics.FromImage(bitmap))
						{
							template.DrawSlide(g, this, slide);
						}
						cache[currIndex] = bitmap;
					}
					trans = slide.Transition;
					if (trans != SlideTransition.None)
					{
						int duration = slide.TransitionDuration;
						int elapsed = (int) ((time - nextSlideTime) / TimeSpan.TicksPerMillisecond);
						double acceleration = slide.TransitionAcceleration;
						if (elapsed < duration && acceleration > 0.0001)
						{
							double percent = (double) elapsed / duration;
							alpha = 1d - Math.Pow(1d - Math.Pow(percent, acceleration), 1d / acceleration);
							IsTransitioning = true;
						}
						else
						{
							trans = SlideTransition.None;
						}
					}
					if (trans == SlideTransition.None)
					{
						if (slideCount > 2)
						{
							Bitmap bitmap = cache[this.slideIndex];
							if (bitmap != null)
							{
								cache[this.slideIndex] = null;
								bitmap.Dispose();
							}
						}
						this.slideIndex = currIndex;
						this.ScheduleNextSlide(tileControl, slide, time);
						IsTransitioning = false;
					}

					#endregion
				}

				#region Prepare

				if (cache[this.slideIndex] == null)
				{
					Bitmap bitmap = new Bitmap(tileWidth, tileHeight, PixelFormat.Format32bppPArgb);
					using (Graphics g = Graphics.FromImage(bitmap))
					{
						template.DrawSlide(g, this, template.Slides[this.slideIndex]);
					}
					cache[this.slideIndex] = bitmap;
				}

				#endregion
			}

			#region Dispose old bitmap

			if (this.tileBitmap != null)
			{
				if (this.tileBitmapWidth != this.tileWidth || this.tileBitmapHeight != this.tileHeight)
				{
					this.tileBitmap.Dispose();
					this.tileBitmap = null;
				}
			}
			if (this.tileBitmap == null)
			{
				this.tileBitmap = new Bitmap(tileWidth, tileHeight, PixelFormat.Format32bppPArgb);
				this.tileBitmapWidth = this.tileWidth;
				this.tileBitmapHeight = this.tileHeight;
			}

			#endregion

			IsBitmapValid = true;
			using (Graphics g = Graphics.FromImage(this.tileBitmap))
			{
				g.Clear(tileControl.BackColor);
				if (tileControl.TileRoundedCorners)
					using (GraphicsPath path = DrawUtil.CreatePath(Corners.All, false, new Rectangle(0, 0, this.tileWidth, this.tileHeight)))
					using (Region region = new Region(path))
						g.Clip = region;

				if (!this.IsShowingSlide)
				{
					template.DrawWithoutSlides(g, this);
				}
				else
				{
					if (!IsTransitioning)
					{
						Bitmap current = cache[this.slideIndex];
						template.DrawSlideBitmap(g, this, current);
					}
					else
					{
						Bitmap prev = cache[this.slideIndex];
						Bitmap next = cache[currIndex];
						template.DrawTransition(g, this, prev, next, trans, alpha);
					}
				}

				System.Windows.Forms.PaintEventArgs e = new System.Windows.Forms.PaintEventArgs(g, new Rectangle(0, 0, tileWidth, tileHeight));
				this.OnPaint(e);

				bool isCheckColorSet = !tileControl.CheckBackColor.IsEmpty;
				bool showChecked = this.Checked;
				if (IsCheckInverted) showChecked = !showChecked;

				if (isCheckColorSet || !showChecked)
				{
					DrawTileBorder(g, tileControl.TileRoundedCorners, tileControl.TileBorderColor, new Rectangle(0, 0, this.Width, this.Height), 1);
				}
				if (showChecked)
				{
					if (!isCheckColorSet)
					{
						int w = TileHelper.ScaleInt(LayoutDefaults.BorderWidth);
						DrawTileBorder(g, tileControl.TileRoundedCorners, tileControl.CheckBorderColor, new Rectangle(0, 0, this.Width, this.Height), w);
					}
					if (!IsCheckInverted)
					{
						lock (TileResources.CacheLock)
						{
							Image img;
							int w, h, o;
							bool rtl = tileControl.IsRightToLeft;
							if (!isCheckColorSet)
							{
								img = tileControl.GetCheckCornerImage();
								w = TileHelper.ScaleInt(img.Width);
								h = TileHelper.ScaleInt(img.Height);
								if (!rtl)
								{
									g.DrawImage(img, this.Width - w, 0, w, h);
								}
								else
								{
									g.DrawImage(img, 0, 0, w, h);
								}
							}

							img = tileControl.GetCheckMarkImage();
							w = TileHelper.ScaleInt(img.Width);
							h = TileHelper.ScaleInt(img.Height);
							o = TileHelper.ScaleInt(4);
							if (!rtl)
							{
								g.DrawImage(img, this.Width - w - o, o, w, h);
							}
							else
							{
								g.DrawImage(img, o, o, w, h);
							}
						}
					}
				}
			}
		}

		private void DrawTileBorder(Graphics g, bool rounded, Color color, Rectangle rect, int width)
		{
			if (rounded)
			{
				using (SolidBrush b = new SolidBrush(color))
				{
					using (var path = DrawUtil.CreateBorderPath(Corners.All, false, rect, (Thickness) width))
					{
						g.FillPath(b, path);
					}
				}
			}
			else
			{
				rect.Width -= width;
				rect.Height -= width;
				rect.X = width / 2;
				rect.Y = width / 2;
				using (Pen p = new Pen(color, width))
				{
					g.DrawRectangle(p, rect);
				}
			}
		}

		internal bool TakeNeedsRender()
		{
			if (!this.IsBitmapValid) return false;
			this.IsBitmapValid = false;
			return true;
		}
		internal void DisposeTileBitmap()
		{
			if (this.tileBitmap != null)
			{
				this.IsBitmapValid = false;
				this.tileBitmap.Dispose();
				this.tileBitmap = null;
			}
		}
		internal void ForgetTileBitmap()
		{
			this.IsBitmapValid = false;
			this.tileBitmap = null;
		}
		internal void ResetSlideShow()
		{
			if (this.IsShowingSlide)
			{
				this.IsShowingSlide = false;
				this.IsTransitioning = false;
				this.DisposeSlideBitmaps(true);

				var tileControl = this.TileControl;
				if (tileControl != null) tileControl.RemoveSlideTile(this);
			}
			this.IsSlideRestartPending = true;
		}
		internal void DisposeSlideBitmaps(bool release)
		{
			Bitmap[] cache = this.slideBitmaps;
			if (cache != null)
			{
				for (int i = 0; i < cache.Length; i++)
				{
					Bitmap bitmap = cache[i];
					if (bitmap != null)
					{
						cache[i] = null;
						bitmap.Dispose();
					}
				}
				if (release) this.slideBitmaps = null;
			}
		}

		internal void SetOwnerGroup(Group owner)
		{
			this.group = owner;
		}
		internal void RefreshLayout()
		{
			if (!this.Visible) return;
			this.DisposeSlideBitmaps(false);
			this.TakeNeedsRender();
			if (this.group != null) this.group.UpdateLayout(true, false);
		}
		internal void RequestGroupLayout()
		{
			if (!this.Visible) return;
			if (this.group == null) return;
			C1TileControl tc = this.group.TileControl;
			if (tc == null) return;
			if (tc.AutomaticLayout) return;
			this.group.UpdateLayout(true, false);
		}

		internal void SetLocation(int x, int y)
		{
			this.tileX = x;
			this.tileY = y;
			this.IsLocated = true;
		}

		internal void SetSize(int w, int h)
		{
			this.tileWidth = w;
			this.tileHeight = h;
		}
		internal TileHitArea HitTest(Point pt)
		{
			var tileControl = this.group.TileControl;
			var padding = TileHelper.MirrorPadding(tileControl.Padding, tileControl.IsRightToLeft);
			Rectangle rect = tileControl.ClientRectangle;
			rect.X += padding.Left;
			rect.Y += padding.Top;
			rect.Width -= padding.Horizontal;
			rect.Height -= padding.Vertical;
			if (rect.Contains(pt))
			{
				pt.X -= padding.Left;
				pt.Y -= padding.Top;
				int tw = this.tileWidth, th = this.tileHeight;
				int x = this.group.X + this.tileX, y = this.group.Y + this.tileY;
				if (tileControl.IsHorizontalScroll) x += tileControl.ScrollOffset;
				else y += tileControl.ScrollOffset;
				if (tileControl.IsRightToLeft) x = tileControl.ControlXToDisplayRect(x, tw);
				tw += 4;
				th += 4;
				x -= 5;
				y -= 5;

				if (!tileControl.AutomaticLayout)
				{
					int halfWidth = tw / 2;
					int halfHeight = th / 2;

					rect = new Rectangle(x, y, 7, 7);
					#region Resizing handles
					if (rect.Contains(pt)) return TileHitArea.TopLeft;
					rect.X = x + halfWidth;
					if (rect.Contains(pt)) return TileHitArea.Top;
					rect.X = x + tw;
					if (rect.Contains(pt)) return TileHitArea.TopRight;
					rect.X = x;
					rect.Y = y + halfHeight;
					if (rect.Contains(pt)) return TileHitArea.Left;
					rect.X = x + tw;
					if (rect.Contains(pt)) return TileHitArea.Right;
					rect.X = x;
					rect.Y = y + th;
					if (rect.Contains(pt)) return TileHitArea.BottomLeft;
					rect.X = x + halfWidth;
					if (rect.Contains(pt)) return TileHitArea.Bottom;
					rect.X = x + tw;
					if (rect.Contains(pt)) return TileHitArea.BottomRight;
					#endregion
				}

				rect.X = x + 5;
				rect.Y = y + 5;
				rect.Width = tw - 4;
				rect.Height = th - 4;
				if (rect.Contains(pt)) return TileHitArea.Move;
			}
			return TileHitArea.None;
		}

		internal Template GetEffectiveTemplate()
		{
			Template template = this.template;
			if (template == null)
			{
				var tc = this.TileControl;
				if (tc != null && !tc.IsDisposed)
				{
					template = tc.DefaultTemplate;
				}
			}
			else if (template.IsDisposed)
			{
				template = null;
			}
			return template;
		}

		#endregion
	}
}
