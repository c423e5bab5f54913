/*
 * Loads the control's embedded bitmaps and defines its fixed colors and symbol-set dimensions. The
 * check and arrow images are found once, in the static constructor, by matching the ending of each
 * manifest resource name, and then live for the whole process. The numbers, stars and symbol
 * sheets are instead loaded lazily by their getters through GetImage and cached in private fields.
 * ClearImageCache can drop those cached fields, so the next getter call reloads the sheet from the
 * assembly. CacheLock is shared by the constructor and ClearImageCache.
 */
using System;
using System.Drawing;

/// <summary>
/// Holds the images and colors used by the TileControl.
/// </summary>
internal static class TileResources
{
	#region Fields
	#region Symbol images
	internal readonly static Image CheckCornerImage;
	internal readonly static Image CheckMarkImage;
	internal readonly static Image ArrowDownHotImage;
	internal readonly static Image ArrowDownNormalImage;
	internal readonly static Image ArrowDownPressedImage;
	internal readonly static Image ArrowLeftHotImage;
	internal readonly static Image ArrowLeftNormalImage;
	internal readonly static Image ArrowLeftPressedImage;
	internal readonly static Image ArrowRightHotImage;
	internal readonly static Image ArrowRightNormalImage;
	internal readonly static Image ArrowRightPressedImage;
	internal readonly static Image ArrowUpHotImage;
	internal readonly static Image ArrowUpNormalImage;
	internal readonly static Image ArrowUpPressedImage;
	#endregion

	#region Colors
	#region Theme colors
	internal readonly static Color BlackColor = Color.Black;
	internal readonly static Color WhiteColor = Color.White;

	internal readonly static Color OliveColor = Color.Olive;
	internal readonly static Color YellowColor = Color.Yellow;

	internal readonly static Color GreenColor = Color.Green;
	internal readonly static Color LimeColor = Color.LimeGreen;
	internal readonly static Color SeaGreenColor = Color.SeaGreen;

	internal readonly static Color LightTextColor = Color.White;
	internal readonly static Color SilverColor = Color.Silver;
	internal readonly static Color ActiveTextColor = Color.White;

	/// <summary>
	/// Fully opaque blue (alpha 255), unlike the translucent colors below, whose first argument is
	/// under 255.
	/// </summary>
	internal readonly static Color SelectionBlueColor = Color.FromArgb(255, 9, 104, 197);
	internal readonly static Color DisabledTextColor = Color.White;

	internal readonly static Color BorderGrayColor = Color.FromArgb(255, 0xA0, 0xA0, 0xA0);
	#endregion

	/// <summary>
	/// FromArgb takes alpha first: 0x20 is 32 of 255, so this is white at about 13% opacity.
	/// </summary>
	internal readonly static Color GlassHighlightColor = Color.FromArgb(0x20, 0xff, 0xff, 0xff);
	internal readonly static Color ShadowGrayColor = Color.FromArgb(0x7d, 0x99, 0x99, 0x99);
	internal readonly static Color LightBorderColor = Color.FromArgb(0xff, 205, 205, 205);
	internal readonly static Color RedColor = Color.Red;
	internal readonly static Color HoverBorderColor = Color.FromArgb(0xe0, 0xa0, 0xa0, 0xa0);
	internal readonly static Color OverlayColor = Color.FromArgb(0x59, 212, 212, 212);
	internal readonly static Color DarkOverlayColor = Color.FromArgb(0xf3, 0x58, 0x58, 0x58);
	internal readonly static Color PressedShadowColor = Color.FromArgb(0xbd, 40, 40, 40);
	internal readonly static Color FadedColor = Color.FromArgb(0x9f, 0xc0, 0xc0, 0xc0);
	internal readonly static Color PaleColor = Color.FromArgb(0xff, 0xda, 0xda, 0xda);
	#endregion

	#region Default dimentions
	internal const int SymbolSetCount = 101;
	internal const int SymbolSetSize = 11;
	internal const int SymbolSetPadding = 24;
	#endregion

	/// <summary>
	/// Plain object used only as a monitor, taken by the static constructor and by ClearImageCache.
	/// </summary>
	internal static object CacheLock = new object();
	#endregion

	#region Methods
	/// <summary>
	/// Runs once, before the first use of any member. A resource that is absent leaves its image
	/// null rather than throwing, so callers can receive null.
	/// </summary>
	static TileResources()
	{
		var assembly = System.Reflection.Assembly.GetExecutingAssembly();
		var resourceNames = assembly.GetManifestResourceNames();
		lock (CacheLock)
		{
			// Each name is tested against every suffix in turn. The null check keeps the first
			// match if two resources end the same way, and continue stops a name from being tested
			// further once it has been assigned.
			for (int i = 0; i < resourceNames.Length; i++)
			{
				string resName = resourceNames[i];
				// Suffixes begin with a dot so that only a whole file name matches:
				// "Res.CheckCorner.png" matches, but "Res.MyCheckCorner.png" does not. The
				// resource stream is left open, which GDI+ needs for a bitmap built from a stream.
				if (CheckCornerImage == null && resName.EndsWith(".CheckCorner.png")) { CheckCornerImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (CheckMarkImage == null && resName.EndsWith(".CheckMark.png")) { CheckMarkImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowDownHotImage == null && resName.EndsWith(".W8ArrDownHot.png")) { ArrowDownHotImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowDownNormalImage == null && resName.EndsWith(".W8ArrDownNormal.png")) { ArrowDownNormalImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowDownPressedImage == null && resName.EndsWith(".W8ArrDownPressed.png")) { ArrowDownPressedImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowLeftHotImage == null && resName.EndsWith(".W8ArrLeftHot.png")) { ArrowLeftHotImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowLeftNormalImage == null && resName.EndsWith(".W8ArrLeftNormal.png")) { ArrowLeftNormalImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowLeftPressedImage == null && resName.EndsWith(".W8ArrLeftPressed.png")) { ArrowLeftPressedImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowRightHotImage == null && resName.EndsWith(".W8ArrRightHot.png")) { ArrowRightHotImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowRightNormalImage == null && resName.EndsWith(".W8ArrRightNormal.png")) { ArrowRightNormalImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowRightPressedImage == null && resName.EndsWith(".W8ArrRightPressed.png")) { ArrowRightPressedImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowUpHotImage == null && resName.EndsWith(".W8ArrUpHot.png")) { ArrowUpHotImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowUpNormalImage == null && resName.EndsWith(".W8ArrUpNormal.png")) { ArrowUpNormalImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
				if (ArrowUpPressedImage == null && resName.EndsWith(".W8ArrUpPressed.png")) { ArrowUpPressedImage = new Bitmap(assembly.GetManifestResourceStream(resName)); continue; }
			}
		}
	}
	#endregion

	#region Symbols
	static Image numbersInstance, starsInstance;
	static Image symbols16, symbols24, symbols32, symbols40, symbols48, symbols56, symbols64, symbols80, symbols96;
	/// <summary>
	/// Drops only the lazily loaded sheets. The readonly check and arrow images set in the static
	/// constructor stay as they are.
	/// </summary>
	internal static void ClearImageCache()
	{
		lock (CacheLock)
		{
			numbersInstance = null;
			starsInstance = null;
			symbols16 = null;
			symbols24 = null;
			symbols32 = null;
			symbols40 = null;
			symbols48 = null;
			symbols56 = null;
			symbols64 = null;
			symbols80 = null;
			symbols96 = null;
		}
	}

	/// <summary>
	/// Loads on the first call and returns the cached image afterwards. If the resource is missing,
	/// GetImage returns null, the field stays null, and each later call rescans the assembly.
	/// </summary>
	internal static Image GetNumbersImage()
	{
		if (numbersInstance == null)
			numbersInstance = GetImage(".Numbers.png");
		return numbersInstance;
	}

	internal static Image GetStarsImage()
	{
		if (starsInstance == null)
			starsInstance = GetImage(".Stars.png");
		return starsInstance;
	}

	/// <summary>
	/// Each size-specific getter follows the same load-once pattern with its own field and suffix,
	/// so ClearImageCache must reset a field for every getter that is added.
	/// </summary>
	internal static Image GetSymbols16Image()
	{
		if (symbols16 == null)
			symbols16 = GetImage(".Symbols16.png");
		return symbols16;
	}

	internal static Image GetSymbols24Image()
	{
		if (symbols24 == null)
			symbols24 = GetImage(".Symbols24.png");
		return symbols24;
	}

	internal static Image GetSymbols32Image()
	{
		if (symbols32 == null)
			symbols32 = GetImage(".Symbols32.png");
		return symbols32;
	}

	internal static Image GetSymbols40Image()
	{
		if (symbols40 == null)
			symbols40 = GetImage(".Symbols40.png");
		return symbols40;
	}

	internal static Image GetSymbols48Image()
	{
		if (symbols48 == null)
			symbols48 = GetImage(".Symbols48.png");
		return symbols48;
	}

	internal static Image GetSymbols56Image()
	{
		if (symbols56 == null)
			symbols56 = GetImage(".Symbols56.png");
		return symbols56;
	}

	internal static Image GetSymbols64Image()
	{
		if (symbols64 == null)
			symbols64 = GetImage(".Symbols64.png");
		return symbols64;
	}

	internal static Image GetSymbols80Image()
	{
		if (symbols80 == null)
			symbols80 = GetImage(".Symbols80.png");
		return symbols80;
	}

	internal static Image GetSymbols96Image()
	{
		if (symbols96 == null)
			symbols96 = GetImage(".Symbols96.png");
		return symbols96;
	}

	/// <summary>
	/// Returns a new bitmap from the first resource whose name ends with imageName, in the order
	/// GetManifestResourceNames lists them, or null when none matches. It reads no cache and takes
	/// no lock.
	/// </summary>
	static Image GetImage(string imageName)
	{
		var assembly = System.Reflection.Assembly.GetExecutingAssembly();
		var resourceNames = assembly.GetManifestResourceNames();
		foreach (string imageResourceName in resourceNames)
		{
			if (imageResourceName.EndsWith(imageName))
				return new Bitmap(assembly.GetManifestResourceStream(imageResourceName));
		}
		return null;
	}
	#endregion
}
