namespace C1.Win.Tile
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using C1.Win.Tile;

	/// <summary>
	/// Provides data for the event that occurs when formatting the value of a property in 
	/// the <see cref="C1.Win.Tile.C1TileControl"/> control.
	/// </summary>
	public class FormatValueEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Set only in the constructor; TileProperty and DestinationType read through it, so a null
		/// mapping makes both throw NullReferenceException.
		/// </summary>
		private PropertyMapping _mapping;
		private object _item;

		private object _value;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FormatValueEventArgs"/> class with the specified 
		/// property mapping.
		/// </summary>
		/// <param name="mapping">Property mapping</param>
		public FormatValueEventArgs(PropertyMapping mapping)
		{
			_mapping = mapping;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the property mapping.
		/// </summary>
		public PropertyMapping Mapping
		{
			get { return _mapping; }
		}

		/// <summary>
		/// Gets the tile property.
		/// </summary>
		public TileProperty TileProperty
		{
			get { return _mapping.TileProperty; }
		}

		/// <summary>
		/// Gets the destination type of the value.
		/// </summary>
		public Type DestinationType
		{
			// Works the type out again on every read and makes no conversion itself; a handler
			// should put a value of this type into Value.
			get
			{
				switch (_mapping.TileProperty)
				{
					// Group, Text, ToolTipText, ImageKey and Text1 to Text9 all map to string.
					case TileProperty.Group:
						return typeof(string);
					case TileProperty.Template:
						return typeof(Template);
					case TileProperty.Tag:
						return typeof(Object);
					case TileProperty.ShowSlides:
					case TileProperty.Visible:
						return typeof(bool);
					case TileProperty.HorizontalSize:
					case TileProperty.VerticalSize:
					case TileProperty.LeftCell:
					case TileProperty.TopCell:
						return typeof(int);
					case TileProperty.Text:
					case TileProperty.ToolTipText:
						return typeof(string);
					case TileProperty.BackColor:
					case TileProperty.ForeColor:
						return typeof(Color);
					case TileProperty.Image:
						return typeof(Image);
					case TileProperty.ImageKey:
						return typeof(string);
					case TileProperty.ImageIndex:
						return typeof(int);
					case TileProperty.Symbol:
						return typeof(TileSymbol);
					case TileProperty.IntValue:
						return typeof(int);
					case TileProperty.BackColor1:
					case TileProperty.BackColor2:
					case TileProperty.BackColor3:
					case TileProperty.BackColor4:
					case TileProperty.BackColor5:
					case TileProperty.ForeColor1:
					case TileProperty.ForeColor2:
					case TileProperty.ForeColor3:
					case TileProperty.ForeColor4:
					case TileProperty.ForeColor5:
						return typeof(Color);
					case TileProperty.Image1:
					case TileProperty.Image2:
					case TileProperty.Image3:
					case TileProperty.Image4:
					case TileProperty.Image5:
						return typeof(Image);
					case TileProperty.IntValue1:
					case TileProperty.IntValue2:
					case TileProperty.IntValue3:
					case TileProperty.IntValue4:
					case TileProperty.IntValue5:
						return typeof(int);
					case TileProperty.Text1:
					case TileProperty.Text2:
					case TileProperty.Text3:
					case TileProperty.Text4:
					case TileProperty.Text5:
					case TileProperty.Text6:
					case TileProperty.Text7:
					case TileProperty.Text8:
					case TileProperty.Text9:
						return typeof(string);
					// Any TileProperty not listed here, such as a value added later, falls back to
					// object, the same as Tag.
					default:
						return typeof(Object);
				}
			}
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		public object Item
		{
			get
			{
				return _item;
			}
			internal set
			{
				_item = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the property.
		/// </summary>
		public Object Value
		{
			get
			{
				return _value;
			}
			// Starts as null and is set by the handler. Nothing here checks it against
			// DestinationType.
			set
			{
				_value = value;
			}
		}
		#endregion
	}
}
