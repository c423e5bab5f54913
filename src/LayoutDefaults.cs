/*
 * Collects the fixed layout, opacity, size, cache, timing and text-rendering values that the tile
 * control reads, as compile-time constants and static read-only fields. None of them change at run
 * time.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Tile;

/// <summary>
/// Defines some default values used by the TileControl.
/// </summary>
internal static class LayoutDefaults
{
	#region Fields

	#region Layout settings.
	internal const float ZeroSize = 0f;
	internal const float DefaultGap = 15.0f;
	internal const float LargeGap = 24.0f;

	internal readonly static Padding TopHeaderPadding = new Padding(0, 60, 0, 0);
	internal readonly static Padding NoPadding = Padding.Empty;
	/// <summary>
	/// DefaultMargin is a const declared further down, so using it here is legal and always yields
	/// 15 on the left and right, whatever the field order.
	/// </summary>
	internal readonly static Padding ItemPadding = new Padding(DefaultMargin, 5, DefaultMargin, 5);
	internal readonly static Padding ContentPadding = new Padding(20, 40, 20, 20);
	internal readonly static Padding NoMargin = Padding.Empty;
	#endregion

	#region Opacity settings
	internal const double HalfOpacity = 0.5;
	internal const double ThreeQuarterOpacity = 0.75;
	#endregion

	#region Size values
	internal const int SmallInset = 20;
	internal const int NoOffset = 0;
	internal const int MediumInset = 20;
	internal const int TinyInset = 5;
	internal const int SmallSpacing = 10;
	internal const int FullPercent = 100;
	internal const int HeaderHeight = 35;
	internal const int DefaultMargin = 15;
	internal const int ThinBorder = 5;

	internal const int MinCacheBytes = 500000;
	internal const int ImageCacheBytes = 2000000;
	internal const int LargeCacheBytes = 6000000;
	internal const int SmallCacheBytes = 600000;
	internal const int ThumbnailCacheBytes = 2000000;

	internal const int PreviewCacheBytes = 2000000;
	internal const int SlideFrameCount = 5;

	internal const int MaxMemoryBytes = 7500000;
	internal const int HardMemoryLimit = 20000000;

	internal const int ShortDelayMs = 1000;
	internal const int LongDelayMs = 7000;

	internal const int SmallStep = 25;
	internal const int LargeStep = 125;

	internal const int OneSecondMs = 1000;
	internal const int FiveSecondsMs = 5000;
	internal const int ThreeSecondsMs = 3000;

	internal const int ArrowInset = 5;
	internal const int ShadowOffset = 4;
	internal const int BorderWidth = 4;
	internal const int FocusWidth = 4;
	internal const int ButtonSize = 20;
	internal const int IconSize = 17;
	internal const int TitleBarHeight = 20;
	internal const int SlideGap = 7;
	#endregion

	internal const SlideTransition SlideEntryTransition = SlideTransition.PushFromBottom;
	#endregion


	#region TextFormatFlags
	/// <summary>
	/// Static read-only fields initialize in textual order, so this must stay above
	/// TextFlagsCentered. If it were moved below, TextFlagsCentered would read it as zero and lose
	/// these three flags.
	/// </summary>
	internal readonly static TextFormatFlags TextFlagsDefault = (TextFormatFlags.NoPadding
		| TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);

	/// <summary>
	/// On top of the default flags, adds an ellipsis at the cut point and forbids wrapping, so the
	/// text is kept to a single line.
	/// </summary>
	internal readonly static TextFormatFlags TextFlagsCentered = (TextFlagsDefault
		| TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
	#endregion
}
