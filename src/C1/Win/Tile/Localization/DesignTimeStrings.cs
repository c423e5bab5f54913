/*
 * Supplies the localizable text for the tile control's design-time UI: property descriptions and
 * categories, collection-editor captions, default item names, a file dialog filter and smart-tag
 * labels. Every string property hands StringsManager.GetString the MethodBase of its own getter
 * together with an English literal, and returns whatever that call yields. The two attribute
 * classes tie property descriptions and category names to DesignStrings by giving its type to
 * their base attributes. UICulture and ResourceManager are static state shared by every reader of
 * the class.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.Resources;
using C1.Win.Localization;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile.Localization
{
	/// <summary>
	/// Custom attribute class used to localize description of editor's properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
	{
		/// <summary>
		/// Passes typeof(DesignStrings) to the base along with the key and the description text.
		/// Inside this namespace, an attribute written as C1Description binds to this class rather
		/// than to the same-named base, because the enclosing namespace is searched before using
		/// directives.
		/// </summary>
		public C1DescriptionAttribute(string key, string description) :
		base(typeof(DesignStrings), key, description)
		{
		}
	}

	/// <summary>
	/// Custom attribute class used to localize category names of editor's properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
	{
		/// <summary>
		/// Category given by name alone; the name is passed on with typeof(DesignStrings) and no
		/// separate key.
		/// </summary>
		public C1CategoryAttribute(string categoryName) :
		base(typeof(DesignStrings), categoryName)
		{
		}

		/// <summary>
		/// Category with an explicit key, for when the key and the displayed category name differ.
		/// </summary>
		public C1CategoryAttribute(string key, string categoryName) :
		base(typeof(DesignStrings), key, categoryName)
		{
		}
	}


	/// <summary>
	/// StringsManager class that provide localization of design-time strings.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class DesignStrings
	{
		// Type with pictures and strings
		private static ResourceManager _rm;
		/// <summary>
		/// Null until UICulture is first read; nothing shown here resets it.
		/// </summary>
		private static CultureInfo _ci;

		/// <summary>
		/// The ResourceManager.
		/// </summary>
		public static System.Resources.ResourceManager ResourceManager
		{
			// Plain static storage: null until some caller assigns it, and one value is shared by
			// every user of DesignStrings.
			get { return _rm; }
			set { _rm = value; }
		}


		/// <summary>
		/// The localization CultureInfo.
		/// </summary>
		public static System.Globalization.CultureInfo UICulture
		{
			get
			{
				// The culture is captured from the reading thread's CurrentUICulture on first
				// access and then kept. A later change of CurrentUICulture, or a first read on
				// another thread with a different culture, does not alter the value returned.
				if (_ci == null)
					_ci = System.Globalization.CultureInfo.CurrentUICulture;

				return _ci;
			}
		}

		/// <summary>
		/// Definition of the common strings.
		/// </summary>
		#region Common

		public static string DefaultItem => StringsManager.GetString(MethodBase.GetCurrentMethod(), "(default)");

		#endregion

		#region Editor type properties descriptions and categories
		/// <summary>
		/// In an expression-bodied property GetCurrentMethod returns the getter, here
		/// get_AutoPopupSmartTag, so the getter itself is what identifies the string. No key string
		/// is passed, so a new string needs only a new property name and literal.
		/// </summary>
		public static string AutoPopupSmartTag => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Indicates whether the smart tag panel should appear when a Tile or Group is selected.");

		// Categories
		public static string Categorized => StringsManager.GetString(MethodBase.GetCurrentMethod(), "&Categorized");

		/// <summary>
		/// The ampersand in these captions marks the next letter as the access key when the text is
		/// shown on a Windows Forms menu item or button.
		/// </summary>
		public static string Alphabetic => StringsManager.GetString(MethodBase.GetCurrentMethod(), "&Alphabetic");

		public static string Reset => StringsManager.GetString(MethodBase.GetCurrentMethod(), "&Reset");

		public static string Description => StringsManager.GetString(MethodBase.GetCurrentMethod(), "&Description");

		#endregion

		#region Define string for collection editors
		public static string MoveItemUp => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Move the selected item up");

		public static string MoveItemDown => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Move the selected item down");
		public static string DuplicateItem => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Duplicate the selected item");
		/// <summary>
		/// Format string taking two arguments for string.Format; a translation must keep both the
		/// {0} and {1} placeholders.
		/// </summary>
		public static string CollectionEditor => StringsManager.GetString(MethodBase.GetCurrentMethod(), "{0}.{1} Collection Editor");

		/// <summary>
		/// Single-placeholder format that the caller fills with a value; TileX, GroupX and
		/// TemplateX share this shape.
		/// </summary>
		public static string TileX => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Tile {0}");

		public static string GroupX => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group {0}");

		public static string TemplateX => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Template {0}");

		public static string NewTile => StringsManager.GetString(MethodBase.GetCurrentMethod(), "New Tile");

		public static string NewGroup => StringsManager.GetString(MethodBase.GetCurrentMethod(), "New Group");

		public static string NewTemplate => StringsManager.GetString(MethodBase.GetCurrentMethod(), "New Template");

		public static string Group1 => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group 1");

		public static string Tile1 => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Tile 1");

		public static string Tile2 => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Tile 2");

		public static string Tile3 => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Tile 3");
		#endregion

		#region File open/save dialogs file name patterns
		/// <summary>
		/// Filter in the FileDialog.Filter form, with descriptions and patterns alternating between
		/// bars. There are two entries, XML files and all files, so a translation must keep all
		/// four bar-separated parts.
		/// </summary>
		public static string FileNamePattern => StringsManager.GetString(MethodBase.GetCurrentMethod(), "XML files|*.xml|All files|*.*");

		#endregion

		/// <summary>
		/// Defines strings used in smart tags of design-time UI editors
		/// </summary>
		public static class Actions
		{
			#region Actions for Tile

			/// <summary>
			/// Properties of the nested Actions class follow the same pattern; their getters'
			/// DeclaringType is DesignStrings.Actions, not DesignStrings.
			/// </summary>
			public static string TileText => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Tile Text");

			public static string ToolTipText => StringsManager.GetString(MethodBase.GetCurrentMethod(), "ToolTip Text");

			public static string TileGroup => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Tile Group");

			public static string TileIndex => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Tile Index");

			public static string HorizontalSize => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Horizontal Size");

			public static string VerticalSize => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Vertical Size");

			public static string ShowSlides => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Show Slides");

			public static string Template => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Template");

			public static string EditTemplateElements => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Template Elements");

			public static string EditSlides => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Slides");

			#endregion

			#region Actions for Group

			public static string SelectGroup => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Select Group");

			public static string SelectC1TileControl => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Select C1TileControl");

			public static string GroupText => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group Text");

			public static string GroupIndex => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Group Index");
			#endregion

			public static string EditTiles => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Tiles");

			public static string Text => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Text");

			public static string EditTemplates => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Templates");

			public static string EditDefaultTemplateElements => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Default Template Elements");

			public static string EditDefaultTemplateSlides => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Default Template Slides");

			public static string EditGroups => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Edit Groups");

			public static string AutomaticLayout => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Automatic Layout");

			public static string PassthroughNavigation => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Passthrough Navigation");

			public static string VerticalOrientation => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Vertical Orientation");

			public static string AllowChecking => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Allow Checking Tiles");

			public static string AllowRearranging => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Allow Rearranging Tiles");

			public static string LoadFromXMLFile => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Load From XML File");

			public static string SaveAsXMLFile => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Save As XML File");

			public static string DockInParentContainer => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Dock in Parent Container");

			public static string UndockInParentContainer => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Undock in Parent Container");

			public static string AboutC1TileControl => StringsManager.GetString(MethodBase.GetCurrentMethod(), "About C1TileControl");
			/// <summary>
			/// Shares its name with DesignStrings.AutoPopupSmartTag but not its text; the
			/// MethodBase passed here differs from that one in its declaring type.
			/// </summary>
			public static string AutoPopupSmartTag => StringsManager.GetString(MethodBase.GetCurrentMethod(), "Auto Popup SmartTag");


		}
	}
}
