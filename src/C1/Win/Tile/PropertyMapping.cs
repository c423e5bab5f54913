/*
 * Maps one field of the control's data source onto one property of a tile. When a
 * MappingCollection adds the mapping it calls Attach, which links the control and resolves
 * DataField into a cached property descriptor. For each data item, FormatValue reads the raw value
 * through that descriptor and the lookup, and ApplyTo converts it to the type the target tile
 * property needs. Changing DataField or TileProperty invalidates the control's view so the tiles
 * are rebuilt. Clone copies only the settings, so a copy has no control until it is attached.
 */
using System;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.Tile.Design;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	public class PropertyMapping : ICloneable
	{
		/// <summary>
		/// Set only by Attach and null until then. DataSource and Invalidate check for null, but
		/// the Group and Template conversions in ApplyTo call into it directly, so they expect an
		/// attached control.
		/// </summary>
		C1TileControl _tileControl;
		/// <summary>
		/// Cached result of finding DataField among the control's item properties. It is null when
		/// there is no control, the field is empty, the control has no properties or no match is
		/// found; GetValue then uses the item itself as the value.
		/// </summary>
		PropertyDescriptor _descriptor;
		string _dataField = string.Empty;
		TileProperty _tileProperty;
		string _comment = string.Empty;
		MappingLookup _lookup;
		/// <summary>
		/// One instance is reused by every FormatValue call, so the fields a caller reads are
		/// overwritten by the next call.
		/// </summary>
		FormatValueEventArgs _fve;

		public PropertyMapping()
		{
			_lookup = new MappingLookup(this);
			_fve = new FormatValueEventArgs(this);
		}

		/// <summary>
		/// The copy gets its own MappingLookup and takes the settings through Assign, so the two
		/// mappings never share lookup state. The control link and the descriptor are not copied.
		/// </summary>
		protected virtual PropertyMapping CloneMapping()
		{
			PropertyMapping pm = new PropertyMapping();
			
			pm._dataField = this._dataField;
			pm._tileProperty = this._tileProperty;
			pm._comment = this._comment;
			pm._lookup.Assign(_lookup);

			return pm;
		}

		public object Clone()
		{
			return CloneMapping(); 
		}

		/// <summary>
		/// Gets a <see cref="C1TileControl"/> that is the parent of this <see cref="PropertyMapping"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1TileControl TileControl
		{
			get { return _tileControl; }
		}

		/// <summary>
		/// Gets or sets the comment associated with this <see cref="PropertyMapping"/> object.
		/// </summary>
		[C1Category("Data")]
		[C1Description("PropertyMapping.Comment", "Comment for the PropertyMapping object.")]
		[DefaultValue("")]
		public string Comment
		{
			get { return _comment; }
			// Null is stored as an empty string, so the getter never returns null.
			set { _comment = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// Gets the source of a data.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[AttributeProvider(typeof(IListSource))]
		public object DataSource
		{
			// Null while the mapping is not attached to a control.
			get { return _tileControl == null ? null : _tileControl.DataSource; }
		}

		/// <summary>
		/// Gets or sets the field of a data to show in the tiles.
		/// </summary>
		[C1Category("Data")]
		[C1Description("PropertyMapping.DataField", "The field of the data source which is mapped to the tile property.")]
		[DefaultValue("")]
		[Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		[MergableProperty(false)]
		public string DataField
		{
			get { return _dataField; }
			set
			{
				// Turning null into an empty string makes null and "" count as the same value, so
				// switching between them does not resolve the field again.
				if (value == null) value = string.Empty;
				if (_dataField != value)
				{
					_dataField = value;
					// The field is stored first because _OnDataFieldChanging reads _dataField to
					// find the descriptor.
					this._OnDataFieldChanging();
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets an object that encapsulates lookup properties for this <see cref="PropertyMapping"/> object.
		/// </summary>
		[C1Category("Data")]
		[C1Description("PropertyMapping.Lookup", "Encapsulates the lookup properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(GenericExpandableConverter))]
		public MappingLookup Lookup
		{
			get { return _lookup; }
		}

		/// <summary>
		/// Determines whether <see cref="Lookup"/> should be serialized.
		/// </summary>
		/// <returns>True if <see cref="Lookup"/> needs to be serialized; otherwise false.</returns>
		protected bool ShouldSerializeLookup()
		{
			// The lookup is written by the designer only when it holds values that need
			// serializing.
			return TileHelper.HasSerializedValues(_lookup);
		}

		/// <summary>
		/// Gets or sets the property of a <see cref="C1.Win.Tile.Tile"/> that is a destination of mapping.
		/// </summary>
		[C1Category("Mapping")]
		[C1Description("PropertyMapping.TileProperty", "Specifies the property of the Tile object that is a destination for mapping.")]
		[DefaultValue(TileProperty.None)]
		public TileProperty TileProperty
		{
			get { return _tileProperty; }
			set
			{
				if (_tileProperty != value)
				{
					_tileProperty = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// The control is stored before the lookup is reset and the descriptor is resolved, because
		/// _OnDataFieldChanging reads the item properties through _tileControl.
		/// </summary>
		internal void Attach(C1TileControl tileControl)
		{
			_tileControl = tileControl;
			_lookup._BindingChanged(false);
			this._OnDataFieldChanging();
		}

		/// <summary>
		/// With a descriptor for "Name" and a row whose Name is "Ann", the value is "Ann". An
		/// enabled lookup then converts that value, and a database null becomes null.
		/// </summary>
		object GetValue(object item)
		{
			if (_descriptor != null)
			{
				item = _descriptor.GetValue(item);
			}
			if (_lookup._IsEnabled && item != null) item = _lookup.ConvertFromLookup(item);
			// Checked after the lookup, so a DBNull returned by the lookup also becomes null.
			if (item is DBNull) item = null;
			return item;
		}

		internal FormatValueEventArgs FormatValue(object item)
		{
			_fve.Item = item;
			_fve.Value = this.GetValue(item);
			return _fve;
		}

		void _OnDataFieldChanging()
		{
			_descriptor = null;
			// The descriptor is matched case-sensitively, because Find is called with ignoreCase
			// false.
			if (_tileControl != null && _dataField.Length > 0)
			{
				PropertyDescriptorCollection properties = _tileControl._ItemProperties;
				if (properties != null) _descriptor = properties.Find(_dataField, false);
			}
		}

		/// <summary>
		/// Clears the lookup binding and resolves the descriptor again from the control's current
		/// item properties.
		/// </summary>
		internal void ResetLookup()
		{
			_lookup._BindingChanged(false);
			_OnDataFieldChanging();
		}

		internal void Invalidate()
		{
			if (_tileControl != null) _tileControl.InvalidateView();
		}

		/// <summary>
		/// Each case converts the value with a helper that never throws and falls back to a
		/// default. Any property not listed, TileProperty.None included, leaves the tile unchanged.
		/// </summary>
		internal void ApplyTo(Tile t, object value)
		{
			switch (_tileProperty)
			{
				case TileProperty.Group:
					// AddTile appends directly to the group's list and sets the owner group,
					// skipping the checks made by TileCollection.InsertItem.
					GetGroup(value).Tiles.AddTile(t);
					break;

				case TileProperty.Template:
					t.SetTemplateInternal(GetTemplate(value));
					break;

				case TileProperty.Tag:
					t.Tag = value;
					break;

				case TileProperty.LeftCell:
					t.SetLeftCellInternal(GetInt32(value));
					break;

				case TileProperty.TopCell:
					t.SetTopCellInternal(GetInt32(value));
					break;

				case TileProperty.HorizontalSize:
					t.SetHorizontalSizeInternal(GetInt32(value));
					break;

				case TileProperty.VerticalSize:
					t.SetVerticalSizeInternal(GetInt32(value));
					break;

				case TileProperty.Text:
					t.SetTextInternal(GetString(value));
					break;

				case TileProperty.ToolTipText:
					t.SetToolTipTextInternal(GetString(value));
					break;

				case TileProperty.ShowSlides:
					t.SetShowSlidesInternal(GetBoolean(value));
					break;

				case TileProperty.Visible:
					t.SetVisibleInternal(GetBoolean(value));
					break;

				case TileProperty.BackColor:
					t.SetBackColorInternal(GetColor(value));
					break;

				case TileProperty.ForeColor:
					t.SetForeColorInternal(GetColor(value));
					break;

				case TileProperty.Image:
					t.SetImageInternal(GetImage(value));
					break;

				case TileProperty.ImageKey:
					t.SetImageKeyInternal(GetString(value));
					break;

				case TileProperty.ImageIndex:
					t.SetImageIndexInternal(GetInt32(value));
					break;
				
				case TileProperty.Symbol:
					t.SetSymbolInternal(GetSymbol(value));
					break;

				case TileProperty.IntValue:
					t.SetIntValueInternal(GetInt32(value));
					break;

				case TileProperty.BackColor1:
					t.SetBackColor1Internal(GetColor(value));
					break;

				case TileProperty.BackColor2:
					t.SetBackColor2Internal(GetColor(value));
					break;

				case TileProperty.BackColor3:
					t.SetBackColor3Internal(GetColor(value));
					break;

				case TileProperty.BackColor4:
					t.SetBackColor4Internal(GetColor(value));
					break;

				case TileProperty.BackColor5:
					t.SetBackColor5Internal(GetColor(value));
					break;

				case TileProperty.ForeColor1:
					t.SetForeColor1Internal(GetColor(value));
					break;

				case TileProperty.ForeColor2:
					t.SetForeColor2Internal(GetColor(value));
					break;

				case TileProperty.ForeColor3:
					t.SetForeColor3Internal(GetColor(value));
					break;

				case TileProperty.ForeColor4:
					t.SetForeColor4Internal(GetColor(value));
					break;

				case TileProperty.ForeColor5:
					t.SetForeColor5Internal(GetColor(value));
					break;

				case TileProperty.Image1:
					t.SetImage1Internal(GetImage(value));
					break;

				case TileProperty.Image2:
					t.SetImage2Internal(GetImage(value));
					break;

				case TileProperty.Image3:
					t.SetImage3Internal(GetImage(value));
					break;

				case TileProperty.Image4:
					t.SetImage4Internal(GetImage(value));
					break;

				case TileProperty.Image5:
					t.SetImage5Internal(GetImage(value));
					break;

				case TileProperty.IntValue1:
					t.SetIntValue1Internal(GetInt32(value));
					break;

				case TileProperty.IntValue2:
					t.SetIntValue2Internal(GetInt32(value));
					break;

				case TileProperty.IntValue3:
					t.SetIntValue3Internal(GetInt32(value));
					break;

				case TileProperty.IntValue4:
					t.SetIntValue4Internal(GetInt32(value));
					break;

				case TileProperty.IntValue5:
					t.SetIntValue5Internal(GetInt32(value));
					break;

				case TileProperty.Text1:
					t.SetText1Internal(GetString(value));
					break;

				case TileProperty.Text2:
					t.SetText2Internal(GetString(value));
					break;

				case TileProperty.Text3:
					t.SetText3Internal(GetString(value));
					break;

				case TileProperty.Text4:
					t.SetText4Internal(GetString(value));
					break;

				case TileProperty.Text5:
					t.SetText5Internal(GetString(value));
					break;

				case TileProperty.Text6:
					t.SetText6Internal(GetString(value));
					break;

				case TileProperty.Text7:
					t.SetText7Internal(GetString(value));
					break;

				case TileProperty.Text8:
					t.SetText8Internal(GetString(value));
					break;

				case TileProperty.Text9:
					t.SetText9Internal(GetString(value));
					break;

				case TileProperty.AccessibleDefaultActionDescription:
					t.SetAccessibleDefaultActionDescriptionInternal(GetString(value));
					break;

				case TileProperty.AccessibleDescription:
					t.SetAccessibleDescriptionInternal(GetString(value));
					break;

				case TileProperty.AccessibleName:
					t.SetAccessibleNameInternal(GetString(value));
					break;

				case TileProperty.AccessibleRole:
					t.SetAccessibleRoleInternal(GetAccessibleRole(value));
					break;
			}
		}

		/// <summary>
		/// A group that already belongs to this control is used as is. A group from another control
		/// is matched by its Text, and null matches by an empty string; the control's GetGroup
		/// resolves the string.
		/// </summary>
		private Group GetGroup(object value)
		{
			if (value is Group)
			{
				Group group = value as Group;
				if (group.TileControl == _tileControl) return group;
				value = group.Text;
			}
			return _tileControl.GetGroup(value == null ? string.Empty : value.ToString());
		}

		/// <summary>
		/// A string is looked up by template name, and the last match wins. Other convertible
		/// values act as an index, so the string "2" finds a template named "2", while the number 2
		/// finds the third template. An index out of range or a failed conversion gives null.
		/// </summary>
		private Template GetTemplate(object value)
		{
			if (value is Template)
			{
				Template template = value as Template;
				if (template.TileControl == _tileControl) return template;
				value = template.Name;
			}
			string str = value as string;
			if (str != null)
			{
				return _tileControl.Templates[str];
			}
			if (value is IConvertible)
			{
				try
				{
					int i = ((IConvertible)value).ToInt32(null);
					if (i >= 0 && i < _tileControl.Templates.Count)
					{
						return _tileControl.Templates[i];
					}
				}
				catch { }
			}
			return null;
		}

		/// <summary>
		/// Null and any failed conversion give false. For example, "True" converts to true, while
		/// "yes" throws inside ToBoolean and yields false.
		/// </summary>
		private bool GetBoolean(object value)
		{
			if (value is bool) return (bool)value;
			bool result = false;
			if (value is IConvertible)
			{
				try
				{
					result = ((IConvertible)value).ToBoolean(null);
				}
				catch { }
			}
			return result;
		}

		/// <summary>
		/// Null and failed conversions give 0. A double such as 3.7 is rounded by ToInt32 to 4, and
		/// "abc" gives 0.
		/// </summary>
		private int GetInt32(object value)
		{
			if (value is int) return (int)value;
			int result = 0;
			if (value is IConvertible)
			{
				try
				{
					result = ((IConvertible)value).ToInt32(null);
				}
				catch { }
			}
			return result;
		}

		string GetString(object value)
		{
			if (value == null) return string.Empty;
			return value.ToString();
		}

		/// <summary>
		/// Strings go through TileHelper.StringToColor, and other convertible values become an
		/// integer read by Color.FromArgb as packed 32-bit ARGB. Null or any failure gives
		/// Color.Empty.
		/// </summary>
		Color GetColor(object value)
		{
			if (value is Color) return (Color)value;
			Color result = Color.Empty;
			try
			{
				if (value is string)
				{
					result = TileHelper.StringToColor((string)value);
				}
				else if (value is IConvertible)
				{
					result = Color.FromArgb(((IConvertible)value).ToInt32(null));
				}
			}
			catch { }
			return result;
		}

		Image GetImage(object value)
		{
			// Null is passed through as a null Image rather than handed to the converter.
			if (value == null || value is Image) return (Image)value;
			Image result = null;
			try
			{
				// ImageConverter handles values such as byte arrays holding image data. Any other
				// type throws, the exception is swallowed, and the result is null.
				ImageConverter tc = new ImageConverter();
				result = tc.ConvertFrom(value) as Image;
			}
			catch { }
			return result;
		}

		/// <summary>
		/// Strings are parsed as enum names ignoring case. Integers are used only when they fall in
		/// the range checked below; anything else, including a failed parse, gives
		/// TileSymbol.Power.
		/// </summary>
		TileSymbol GetSymbol(object value)
		{
			if (value is TileSymbol) return (TileSymbol)value;
			TileSymbol result = TileSymbol.Power;
			try
			{
				if (value is string)
				{
					result = (TileSymbol)Enum.Parse(typeof(TileSymbol), ((string)value), true);
				}
				else if (value is IConvertible)
				{
					int i = ((IConvertible)value).ToInt32(null);
					if (i >= 0 && i < 312) result = (TileSymbol)i;
				}
			}
			catch { }
			return result;
		}

		/// <summary>
		/// Strings are parsed as enum names ignoring case. Integers outside the checked range, or
		/// any failure, give AccessibleRole.Default.
		/// </summary>
		AccessibleRole GetAccessibleRole(object value)
		{
			if (value is AccessibleRole) return (AccessibleRole)value;
			AccessibleRole result = AccessibleRole.Default;
			try
			{
				if (value is string)
				{
					result = (AccessibleRole)Enum.Parse(typeof(AccessibleRole), ((string)value), true);
				}
				else if (value is IConvertible)
				{
					int i = ((IConvertible)value).ToInt32(null);
					if (i >= -1 && i < 65) result = (AccessibleRole)i;
				}
			}
			catch { }
			return result;
		}
	}
}
