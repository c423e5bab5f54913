using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile.Design
{
	/// <summary>
	/// Shows a tile's reference to an item of its control by name in a PropertyGrid, and offers
	/// the control's items to pick from.
	/// </summary>
	internal abstract class RefConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string name = value as string;
			if (name == null)
				return base.ConvertFrom(context, culture, value);
			C1TileControl control = GetControl(context);
			return control == null ? null : Find(control, name);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
				return GetName(value);
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(GetItems(GetControl(context)));
		}

		/// <summary>The control of the tile being edited, or null.</summary>
		private static C1TileControl GetControl(ITypeDescriptorContext context)
		{
			Tile tile = context == null ? null : context.Instance as Tile;
			return tile == null ? null : tile.TileControl;
		}

		/// <summary>The control's item with the name, or null.</summary>
		protected abstract object Find(C1TileControl control, string name);

		/// <summary>The text shown for an item.</summary>
		protected abstract string GetName(object value);

		/// <summary>The items offered for a control, which may be null.</summary>
		protected abstract object[] GetItems(C1TileControl control);
	}

	/// <summary>
	/// Shows a tile's group by name in a PropertyGrid and offers the groups of the tile's control.
	/// </summary>
	internal class GroupRefConverter : RefConverter
	{
		protected override object Find(C1TileControl control, string name)
		{
			return control.Groups[name];
		}

		protected override string GetName(object value)
		{
			Group group = value as Group;
			return group == null ? string.Empty : group.Name;
		}

		protected override object[] GetItems(C1TileControl control)
		{
			return control == null ? new object[0] : new List<Group>(control.Groups).ToArray();
		}
	}

	/// <summary>
	/// Shows a tile's template by name in a PropertyGrid and offers the templates of the tile's
	/// control; no template shows as the default item.
	/// </summary>
	internal class TemplateRefConverter : RefConverter
	{
		protected override object Find(C1TileControl control, string name)
		{
			if (name.Length == 0 || name == DesignStrings.DefaultItem)
				return null;
			return control.Templates[name];
		}

		protected override string GetName(object value)
		{
			Template template = value as Template;
			return template == null ? DesignStrings.DefaultItem : template.Name;
		}

		protected override object[] GetItems(C1TileControl control)
		{
			List<object> values = new List<object>();
			values.Add(null);
			if (control != null)
				values.AddRange(control.Templates);
			return values.ToArray();
		}
	}

	/// <summary>
	/// Shows an object as an expandable entry in a PropertyGrid, with an empty text of its own.
	/// </summary>
	internal class GenericExpandableConverter : ExpandableObjectConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
				return string.Empty;
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
