using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	/// <summary>
	/// Converts the value of a mapping's data field through a lookup list before it is applied to
	/// a tile: the list item whose ValueMember equals the value gives its DisplayMember instead.
	/// </summary>
	public class MappingLookup
	{
		#region Fields

		private readonly PropertyMapping _owner;
		private object _dataSource;
		private string _valueMember = string.Empty;
		private string _displayMember = string.Empty;
		private IList _list;
		private PropertyDescriptor _valueDescriptor;
		private PropertyDescriptor _displayDescriptor;

		#endregion

		internal MappingLookup(PropertyMapping owner)
		{
			_owner = owner;
		}

		#region Object Model

		/// <summary>Gets or sets the lookup list: a DataTable, a BindingList or any IList or IListSource.</summary>
		[C1Category("Data")]
		[C1Description("MappingLookup.DataSource", "The lookup list.")]
		[DefaultValue(null)]
		[AttributeProvider(typeof(IListSource))]
		[RefreshProperties(RefreshProperties.Repaint)]
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				if (!ReferenceEquals(_dataSource, value))
				{
					_dataSource = value;
					_BindingChanged(true);
				}
			}
		}

		/// <summary>Gets or sets the field of the lookup list that is compared with the mapped value.</summary>
		[C1Category("Data")]
		[C1Description("MappingLookup.ValueMember", "The field of the lookup list that is compared with the mapped value.")]
		[DefaultValue("")]
		public string ValueMember
		{
			get { return _valueMember; }
			set
			{
				if (value == null) value = string.Empty;
				if (_valueMember != value)
				{
					_valueMember = value;
					_BindingChanged(true);
				}
			}
		}

		/// <summary>Gets or sets the field of the lookup list whose value is applied to the tile.</summary>
		[C1Category("Data")]
		[C1Description("MappingLookup.DisplayMember", "The field of the lookup list whose value is applied to the tile.")]
		[DefaultValue("")]
		public string DisplayMember
		{
			get { return _displayMember; }
			set
			{
				if (value == null) value = string.Empty;
				if (_displayMember != value)
				{
					_displayMember = value;
					_BindingChanged(true);
				}
			}
		}

		#endregion

		#region Internals

		/// <summary>
		/// True once the lookup list and both of its fields are found.
		/// </summary>
		internal bool _IsEnabled
		{
			get { return _list != null && _valueDescriptor != null && _displayDescriptor != null; }
		}

		/// <summary>
		/// Copies the settings of another lookup.
		/// </summary>
		internal void Assign(MappingLookup source)
		{
			_dataSource = source._dataSource;
			_valueMember = source._valueMember;
			_displayMember = source._displayMember;
			_BindingChanged(false);
		}

		/// <summary>
		/// Finds the lookup list and its fields again. With invalidate set the mapping's tiles are
		/// generated again.
		/// </summary>
		internal void _BindingChanged(bool invalidate)
		{
			_list = null;
			_valueDescriptor = null;
			_displayDescriptor = null;
			IList list = _dataSource is IListSource ? ((IListSource)_dataSource).GetList() : _dataSource as IList;
			if (list != null && _valueMember.Length > 0 && _displayMember.Length > 0)
			{
				PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(list);
				_valueDescriptor = properties.Find(_valueMember, false);
				_displayDescriptor = properties.Find(_displayMember, false);
				_list = list;
			}
			if (invalidate)
				_owner.Invalidate();
		}

		/// <summary>
		/// Returns the DisplayMember of the first list item whose ValueMember equals the value, or
		/// null when no item matches. A value of another type than ValueMember (an int against a
		/// long key, a string against a number) is converted to the key's type first; a value that
		/// does not convert, such as DBNull, is compared as it is.
		/// </summary>
		internal object ConvertFromLookup(object value)
		{
			Type type = _valueDescriptor.PropertyType;
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (value is IConvertible && !type.IsInstanceOfType(value))
			{
				try
				{
					value = Convert.ChangeType(value, type);
				}
				catch { }
			}
			for (int n = 0; n < _list.Count; n++)
			{
				object item = _list[n];
				if (Equals(_valueDescriptor.GetValue(item), value))
					return _displayDescriptor.GetValue(item);
			}
			return null;
		}

		#endregion
	}
}
