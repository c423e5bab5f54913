using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace C1.Win.Localization
{
	/// <summary>
	/// Looks up localized texts in the ResourceManager of a strings type, such as DesignStrings.
	/// </summary>
	internal static class StringsManager
	{
		/// <summary>
		/// Returns the text for a property of a strings type: the property's name is the key, and
		/// the type's ResourceManager and UICulture are used. Without a translation the fallback is
		/// returned.
		/// </summary>
		internal static string GetString(MethodBase method, string fallback)
		{
			string key = method.Name;
			if (key.StartsWith("get_", StringComparison.Ordinal))
				key = key.Substring(4);
			return GetString(method.DeclaringType, key, fallback);
		}

		/// <summary>
		/// Returns the text stored under the key in the strings type's ResourceManager for its
		/// UICulture, or the fallback when there is no manager or no such text.
		/// </summary>
		internal static string GetString(Type stringsType, string key, string fallback)
		{
			if (stringsType != null && !string.IsNullOrEmpty(key))
			{
				ResourceManager rm = GetStaticProperty(stringsType, "ResourceManager") as ResourceManager;
				if (rm != null)
				{
					CultureInfo culture = GetStaticProperty(stringsType, "UICulture") as CultureInfo;
					try
					{
						string s = rm.GetString(key, culture);
						if (s != null)
							return s;
					}
					catch (MissingManifestResourceException)
					{
					}
				}
			}
			return fallback;
		}

		private static object GetStaticProperty(Type type, string name)
		{
			PropertyInfo pi = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			return pi == null ? null : pi.GetValue(null, null);
		}
	}
}
