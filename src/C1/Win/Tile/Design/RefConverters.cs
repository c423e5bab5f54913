using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile.Design
{
	/// <summary>
	/// Shows a tile's group by name in a PropertyGrid and offers the groups of the tile's control.
	/// </summary>
	internal class GroupRefConverter : TypeConverter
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
			return control == null ? null : control.Groups[name];
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				Group group = value as Group;
				return group == null ? string.Empty : group.Name;
			}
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
			C1TileControl control = GetControl(context);
			return new StandardValuesCollection(control == null ? new Group[0] : new List<Group>(control.Groups).ToArray());
		}

		internal static C1TileControl GetControl(ITypeDescriptorContext context)
		{
			Tile tile = context == null ? null : context.Instance as Tile;
			return tile == null ? null : tile.TileControl;
		}
	}

	/// <summary>
	/// Shows a tile's template by name in a PropertyGrid and offers the templates of the tile's
	/// control; no template shows as the default item.
	/// </summary>
	internal class TemplateRefConverter : TypeConverter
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
			C1TileControl control = GroupRefConverter.GetControl(context);
			if (control == null || name.Length == 0 || name == DesignStrings.DefaultItem)
				return null;
			return control.Templates[name];
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				Template template = value as Template;
				return template == null ? DesignStrings.DefaultItem : template.Name;
			}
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
			List<Template> values = new List<Template>();
			values.Add(null);
			C1TileControl control = GroupRefConverter.GetControl(context);
			if (control != null)
				values.AddRange(control.Templates);
			return new StandardValuesCollection(values.ToArray());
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
