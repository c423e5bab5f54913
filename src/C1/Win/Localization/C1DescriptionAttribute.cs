using System;
using System.ComponentModel;

namespace C1.Win.Localization
{
	/// <summary>
	/// A description that is looked up by its key in a strings type's ResourceManager, with the
	/// given text as the fallback.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1DescriptionAttribute : DescriptionAttribute
	{
		private readonly Type _stringsType;
		private readonly string _key;
		private bool _localized;

		/// <summary>Initializes the attribute with the strings type, the key and the fallback description.</summary>
		public C1DescriptionAttribute(Type stringsType, string key, string description)
			: base(description)
		{
			_stringsType = stringsType;
			_key = key;
		}

		/// <summary>Gets the localized description.</summary>
		public override string Description
		{
			get
			{
				if (!_localized)
				{
					_localized = true;
					DescriptionValue = StringsManager.GetString(_stringsType, _key, base.Description);
				}
				return base.Description;
			}
		}
	}

	/// <summary>
	/// A category name that is looked up by its key in a strings type's ResourceManager, with the
	/// given name as the fallback.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1CategoryAttribute : CategoryAttribute
	{
		private readonly Type _stringsType;
		private readonly string _key;

		/// <summary>Initializes the attribute with the strings type and the category name, which is also the key.</summary>
		public C1CategoryAttribute(Type stringsType, string categoryName)
			: this(stringsType, categoryName, categoryName)
		{
		}

		/// <summary>Initializes the attribute with the strings type, the key and the fallback category name.</summary>
		public C1CategoryAttribute(Type stringsType, string key, string categoryName)
			: base(categoryName)
		{
			_stringsType = stringsType;
			_key = key;
		}

		/// <summary>Returns the localized category name.</summary>
		protected override string GetLocalizedString(string value)
		{
			return StringsManager.GetString(_stringsType, _key, base.GetLocalizedString(value) ?? value);
		}
	}
}
