using System;

namespace C1.Win.Tile
{
	/// <summary>
	/// Specifies the property of a Tile object that is mapped to a data field.
	/// </summary>
	public enum TileProperty
	{
		/// <summary>No property.</summary>
		None,
		/// <summary>The owner group.</summary>
		Group,
		/// <summary>The template.</summary>
		Template,
		/// <summary>User-defined data.</summary>
		Tag,
		/// <summary>The left cell.</summary>
		LeftCell,
		/// <summary>The top cell.</summary>
		TopCell,
		/// <summary>The width in cells.</summary>
		HorizontalSize,
		/// <summary>The height in cells.</summary>
		VerticalSize,
		/// <summary>The text.</summary>
		Text,
		/// <summary>The tooltip text.</summary>
		ToolTipText,
		/// <summary>Whether slides are shown.</summary>
		ShowSlides,
		/// <summary>Whether the tile is visible.</summary>
		Visible,
		/// <summary>The back color.</summary>
		BackColor,
		/// <summary>The fore color.</summary>
		ForeColor,
		/// <summary>The image.</summary>
		Image,
		/// <summary>The image key.</summary>
		ImageKey,
		/// <summary>The image index.</summary>
		ImageIndex,
		/// <summary>The symbol.</summary>
		Symbol,
		/// <summary>The integer value.</summary>
		IntValue,
		/// <summary>The first additional back color.</summary>
		BackColor1,
		/// <summary>The second additional back color.</summary>
		BackColor2,
		/// <summary>The third additional back color.</summary>
		BackColor3,
		/// <summary>The fourth additional back color.</summary>
		BackColor4,
		/// <summary>The fifth additional back color.</summary>
		BackColor5,
		/// <summary>The first additional fore color.</summary>
		ForeColor1,
		/// <summary>The second additional fore color.</summary>
		ForeColor2,
		/// <summary>The third additional fore color.</summary>
		ForeColor3,
		/// <summary>The fourth additional fore color.</summary>
		ForeColor4,
		/// <summary>The fifth additional fore color.</summary>
		ForeColor5,
		/// <summary>The first additional image.</summary>
		Image1,
		/// <summary>The second additional image.</summary>
		Image2,
		/// <summary>The third additional image.</summary>
		Image3,
		/// <summary>The fourth additional image.</summary>
		Image4,
		/// <summary>The fifth additional image.</summary>
		Image5,
		/// <summary>The first additional integer value.</summary>
		IntValue1,
		/// <summary>The second additional integer value.</summary>
		IntValue2,
		/// <summary>The third additional integer value.</summary>
		IntValue3,
		/// <summary>The fourth additional integer value.</summary>
		IntValue4,
		/// <summary>The fifth additional integer value.</summary>
		IntValue5,
		/// <summary>The first additional text.</summary>
		Text1,
		/// <summary>The second additional text.</summary>
		Text2,
		/// <summary>The third additional text.</summary>
		Text3,
		/// <summary>The fourth additional text.</summary>
		Text4,
		/// <summary>The fifth additional text.</summary>
		Text5,
		/// <summary>The sixth additional text.</summary>
		Text6,
		/// <summary>The seventh additional text.</summary>
		Text7,
		/// <summary>The eighth additional text.</summary>
		Text8,
		/// <summary>The ninth additional text.</summary>
		Text9,
		/// <summary>The accessible default action description.</summary>
		AccessibleDefaultActionDescription,
		/// <summary>The accessible description.</summary>
		AccessibleDescription,
		/// <summary>The accessible name.</summary>
		AccessibleName,
		/// <summary>The accessible role.</summary>
		AccessibleRole,
	}

	/// <summary>
	/// Specifies a symbol from the built-in symbol strips; its value is the symbol's cell in the strip.
	/// </summary>
	public enum TileSymbol
	{
		/// <summary>The power symbol, the first cell of each strip.</summary>
		Power,
	}

	/// <summary>
	/// Specifies the size of a built-in symbol; each size has its own symbol strip.
	/// </summary>
	public enum SymbolSize
	{
		/// <summary>16 by 16 pixels.</summary>
		Image16x16,
		/// <summary>24 by 24 pixels.</summary>
		Image24x24,
		/// <summary>32 by 32 pixels.</summary>
		Image32x32,
		/// <summary>40 by 40 pixels.</summary>
		Image40x40,
		/// <summary>48 by 48 pixels.</summary>
		Image48x48,
		/// <summary>56 by 56 pixels.</summary>
		Image56x56,
		/// <summary>64 by 64 pixels.</summary>
		Image64x64,
		/// <summary>80 by 80 pixels.</summary>
		Image80x80,
		/// <summary>96 by 96 pixels.</summary>
		Image96x96,
	}

	/// <summary>
	/// Specifies which property of a Tile object is the source of an image.
	/// </summary>
	public enum ImageSelector
	{
		/// <summary>The tile's image (Image, or ImageIndex or ImageKey in the control's ImageList).</summary>
		Default,
		/// <summary>The element's own image, cut by its row and column.</summary>
		Unbound,
		/// <summary>The tile's symbol.</summary>
		Symbol,
		/// <summary>The element's own symbol.</summary>
		UnboundSymbol,
		/// <summary>The tile's image, or its symbol when it has no image.</summary>
		ImageOrSymbol,
		/// <summary>A number from the control's number strip.</summary>
		Number,
		/// <summary>A rating from the control's stars strip.</summary>
		Stars,
		/// <summary>A cell of the control's CommonImage1.</summary>
		CommonImage1,
		/// <summary>A cell of the control's CommonImage2.</summary>
		CommonImage2,
		/// <summary>A cell of the control's CommonImage3.</summary>
		CommonImage3,
		/// <summary>The tile's Image1.</summary>
		Image1,
		/// <summary>The tile's Image2.</summary>
		Image2,
		/// <summary>The tile's Image3.</summary>
		Image3,
		/// <summary>The tile's Image4.</summary>
		Image4,
		/// <summary>The tile's Image5.</summary>
		Image5,
	}

	/// <summary>
	/// Specifies how an image is laid out in its element.
	/// </summary>
	public enum ForeImageLayout
	{
		/// <summary>The image keeps its size and is clipped.</summary>
		Clip,
		/// <summary>Like Clip, placed against the panel bounds without padding.</summary>
		ClipNoPadding,
		/// <summary>The image keeps its size and does not follow the other elements.</summary>
		NoFit,
		/// <summary>The image is stretched over the element.</summary>
		Stretch,
		/// <summary>The image is scaled to fit inside the element, keeping its aspect ratio.</summary>
		ScaleInner,
		/// <summary>The image is scaled to fill the element, keeping its aspect ratio.</summary>
		ScaleOuter,
		/// <summary>The image is repeated over the element.</summary>
		Tile,
		/// <summary>The image is drawn in nine slices: corners kept, edges and centre stretched.</summary>
		TileStretch,
	}

	/// <summary>
	/// Specifies which integer value of a Tile object is used.
	/// </summary>
	public enum IntValueSelector
	{
		/// <summary>The tile's IntValue.</summary>
		Default,
		/// <summary>The element's own value.</summary>
		Unbound,
		/// <summary>The tile's IntValue1.</summary>
		IntValue1,
		/// <summary>The tile's IntValue2.</summary>
		IntValue2,
		/// <summary>The tile's IntValue3.</summary>
		IntValue3,
		/// <summary>The tile's IntValue4.</summary>
		IntValue4,
		/// <summary>The tile's IntValue5.</summary>
		IntValue5,
	}

	/// <summary>
	/// Specifies which text of a Tile object is shown.
	/// </summary>
	public enum TextSelector
	{
		/// <summary>The tile's Text.</summary>
		Default,
		/// <summary>The element's own text.</summary>
		Unbound,
		/// <summary>The tile's Text1.</summary>
		Text1,
		/// <summary>The tile's Text2.</summary>
		Text2,
		/// <summary>The tile's Text3.</summary>
		Text3,
		/// <summary>The tile's Text4.</summary>
		Text4,
		/// <summary>The tile's Text5.</summary>
		Text5,
		/// <summary>The tile's Text6.</summary>
		Text6,
		/// <summary>The tile's Text7.</summary>
		Text7,
		/// <summary>The tile's Text8.</summary>
		Text8,
		/// <summary>The tile's Text9.</summary>
		Text9,
	}

	/// <summary>
	/// Specifies which fore color of a Tile object is used.
	/// </summary>
	public enum ForeColorSelector
	{
		/// <summary>The tile's fore color, with the control's colors applied.</summary>
		Default,
		/// <summary>The element's own color.</summary>
		Unbound,
		/// <summary>The tile's ForeColor1.</summary>
		ForeColor1,
		/// <summary>The tile's ForeColor2.</summary>
		ForeColor2,
		/// <summary>The tile's ForeColor3.</summary>
		ForeColor3,
		/// <summary>The tile's ForeColor4.</summary>
		ForeColor4,
		/// <summary>The tile's ForeColor5.</summary>
		ForeColor5,
	}

	/// <summary>
	/// Specifies which back color of a Tile object is used.
	/// </summary>
	public enum BackColorSelector
	{
		/// <summary>The tile's back color, with the control's colors applied.</summary>
		Default,
		/// <summary>The element's own color.</summary>
		Unbound,
		/// <summary>The tile's BackColor1.</summary>
		BackColor1,
		/// <summary>The tile's BackColor2.</summary>
		BackColor2,
		/// <summary>The tile's BackColor3.</summary>
		BackColor3,
		/// <summary>The tile's BackColor4.</summary>
		BackColor4,
		/// <summary>The tile's BackColor5.</summary>
		BackColor5,
	}

	/// <summary>
	/// Specifies the direction in which a panel arranges its children.
	/// </summary>
	public enum LayoutOrientation
	{
		/// <summary>Children are placed side by side.</summary>
		Horizontal,
		/// <summary>Children are placed one below the other.</summary>
		Vertical,
	}

	/// <summary>
	/// Specifies a boolean value that can also be left to the default.
	/// </summary>
	public enum ThreeStateBoolean
	{
		/// <summary>The inherited value is used.</summary>
		Default,
		/// <summary>False.</summary>
		False,
		/// <summary>True.</summary>
		True,
	}

	/// <summary>
	/// Specifies how text that does not fit is trimmed.
	/// </summary>
	public enum TextTrimming
	{
		/// <summary>The text is cut at the end and an ellipsis appended.</summary>
		EndEllipsis,
		/// <summary>Whole words are removed from the end and an ellipsis appended.</summary>
		WordEllipsis,
		/// <summary>The middle of the text is replaced with an ellipsis.</summary>
		PathEllipsis,
	}

	/// <summary>
	/// Specifies how one slide replaces the previous one.
	/// </summary>
	public enum SlideTransition
	{
		/// <summary>The next slide replaces the previous one at once.</summary>
		None,
		/// <summary>The next slide comes in from the bottom and pushes the previous one out at the top.</summary>
		PushFromBottom,
	}

	/// <summary>
	/// Specifies the look of the control's scroll bar.
	/// </summary>
	public enum ScrollBarStyle
	{
		/// <summary>The built-in flat look with fixed sizes.</summary>
		Default,
		/// <summary>The rounded flat look.</summary>
		Windows11,
		/// <summary>The system look and system metrics.</summary>
		System,
	}

	/// <summary>
	/// Identifies a part of a tile under a point, at design time.
	/// </summary>
	internal enum TileHitArea
	{
		None,
		Move,
		TopLeft,
		Top,
		TopRight,
		Left,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}
}

/// <summary>
/// Identifies a scrolling part of the control's scroll bar.
/// </summary>
internal enum ScrollRegion
{
	None,
	Prev,
	Next,
	PagePrev,
	PageNext,
}
