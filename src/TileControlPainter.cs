/*
 * Holds the colours, margins and arrow images used when painting the tile control's thumb, track
 * and navigation elements. StyleContainer owns one ElementStyles, one NavigationStyles and one
 * BorderStyles, each created once and exposed read-only, so callers change values inside them
 * rather than replacing them. ArrowStyle builds its four arrow images on demand from embedded PNG
 * resources and recolours each one to ArrowColor through Colorize. A change of ArrowColor rebuilds
 * all four images.
 */
#region ** class StyleContainer

internal class StyleContainer
{
	/// <summary>
	/// Readonly and created with the container, so each StyleContainer keeps its own style objects
	/// for its whole lifetime.
	/// </summary>
	private readonly ElementStyles _elements = new ElementStyles();
	private readonly NavigationStyles _navigation = new NavigationStyles();
	private readonly BorderStyles _borders = new BorderStyles();

	#region ** object model

	internal ElementStyles Elements
	{
		get { return _elements; }
	}

	internal NavigationStyles Navigation
	{
		get { return _navigation; }
	}

	internal BorderStyles Borders
	{
		get { return _borders; }
	}
	#endregion
}

internal class ElementStyles
{
	private readonly ColorPair _normalThumbColors = new ColorPair();
	private readonly ColorPair _hotThumbColors = new ColorPair();
	private readonly ColorPair _draggingThumbColors = new ColorPair();
	// metrics
	private C1.Framework.Thickness _verticalThumbMargin = new C1.Framework.Thickness(5);
	private C1.Framework.Thickness _horizontalThumbMargin = new C1.Framework.Thickness(5);

	internal ElementStyles()
	{
		// Overwrites the field initial values: the colours are set only here, and the margins get
		// the same 5 they start with.
		ApplyDefaults();
	}

	#region ** object model
	internal ColorPair NormalThumbColors
	{
		get { return _normalThumbColors; }
	}

	internal ColorPair HotThumbColors
	{
		get { return _hotThumbColors; }
	}

	internal ColorPair DraggingThumbColors
	{
		get { return _draggingThumbColors; }
	}

	internal C1.Framework.Thickness VerticalThumbMargin
	{
		get
		{
			return _verticalThumbMargin;
		}
		set
		{
			_verticalThumbMargin = value;
		}
	}
	internal C1.Framework.Thickness HorizontalThumbMargin
	{
		get
		{
			return _horizontalThumbMargin;
		}
		set
		{
			_horizontalThumbMargin = value;
		}
	}
	#endregion

	#region ** initialization
	/// <summary>
	/// Resets all three colour pairs and both margins in place; the pair objects are kept, so
	/// callers holding NormalThumbColors see the new values.
	/// </summary>
	internal void ApplyDefaults()
	{
		NormalThumbColors.ForeColor = TileResources.ShadowGrayColor;
		NormalThumbColors.BackColor = TileResources.LightBorderColor;
		this.HotThumbColors.ForeColor = TileResources.FadedColor;
		this.HotThumbColors.BackColor = TileResources.PaleColor;
		this.DraggingThumbColors.ForeColor = TileResources.DarkOverlayColor;
		this.DraggingThumbColors.BackColor = TileResources.PressedShadowColor;

		this.VerticalThumbMargin = new C1.Framework.Thickness(5);
		this.HorizontalThumbMargin = new C1.Framework.Thickness(5);
	}
	#endregion
}

internal class NavigationStyles
{
	private readonly ArrowStyle _normalArrows = new ArrowStyle();
	private readonly ArrowStyle _hotArrows = new ArrowStyle();
	private readonly ArrowStyle _pressedArrows = new ArrowStyle();

	internal ArrowStyle NormalArrows
	{
		get { return _normalArrows; }
	}

	internal ArrowStyle HotArrows
	{
		get { return _hotArrows; }
	}

	internal ArrowStyle PressedArrows
	{
		get { return _pressedArrows; }
	}

	internal void Initialize()
	{
	}
}

internal class BorderStyles
{
	/// <summary>
	/// Both colours start as TileResources.OverlayColor.
	/// </summary>
	private System.Drawing.Color _trackColor = TileResources.OverlayColor;
	private System.Drawing.Color _barBackColor = TileResources.OverlayColor;
	private C1.Framework.Thickness _verticalTrackMargin = new C1.Framework.Thickness(1,2,1,2);
	private C1.Framework.Thickness _horizontalTrackMargin = new C1.Framework.Thickness(2,1,2,1);


	internal System.Drawing.Color TrackColor
	{
		get { return _trackColor; }
		set { _trackColor = value; }
	}
	internal System.Drawing.Color BarBackColor
	{
		get { return _barBackColor; }
		set { _barBackColor = value; }
	}
	internal C1.Framework.Thickness VerticalTrackMargin
	{
		get
		{
			return _verticalTrackMargin;
		}
		set
		{
			_verticalTrackMargin = value;
		}
	}
	internal C1.Framework.Thickness HorizontalTrackMargin
	{
		get
		{
			return _horizontalTrackMargin;
		}
		set
		{
			_horizontalTrackMargin = value;
		}
	}

	/// <summary>
	/// The horizontal track margin is reset to the same 1,2,1,2 as the vertical one, not to the
	/// 2,1,2,1 the field starts with.
	/// </summary>
	internal void ResetDefaults()
	{
		TrackColor = TileResources.OverlayColor;
		this.BarBackColor = TileResources.OverlayColor;

		this.VerticalTrackMargin = new C1.Framework.Thickness(1, 2, 1, 2);
		this.HorizontalTrackMargin = new C1.Framework.Thickness(1, 2, 1, 2);
	}
}

/// <summary>
/// Inherits the back and fore colours of ColorPair and adds four arrow images, which do not depend
/// on those colours, only on ArrowColor.
/// </summary>
internal class ArrowStyle : ColorPair
{
	private System.Drawing.Image _leftImage;
	private System.Drawing.Image _rightImage;
	private System.Drawing.Image _downImage;
	private System.Drawing.Image _upImage;
	/// <summary>
	/// Black until it is set; images read before any assignment are built in black.
	/// </summary>
	private System.Drawing.Color _arrowColor = System.Drawing.Color.Black;

	internal System.Drawing.Color ArrowColor
	{
		get { return _arrowColor; }
		set
		{
			// Rebuilds only on a real change, so assigning the same colour keeps the cached
			// images.
			if (_arrowColor != value)
			{
				_arrowColor = value;
				this.UpdateImages();
			}
		}
	}

	internal System.Drawing.Image LeftImage
	{
		get 
		{ 
			// Reading any null image runs UpdateImages, which rebuilds all four images, not just
			// this one.
			if (_leftImage == null)
				this.UpdateImages();
			return _leftImage;
		}
	}
	internal System.Drawing.Image RightImage
	{
		get
		{
			if (_rightImage == null)
				this.UpdateImages();
			return _rightImage;
		}
	}
	internal System.Drawing.Image DownImage
	{
		get
		{
			if (_downImage == null)
				this.UpdateImages();
			return _downImage;
		}
	}
	internal System.Drawing.Image UpImage
	{
		get
		{
			if (_upImage == null)
				this.UpdateImages();
			return _upImage;
		}
	}

	private void UpdateImages()
	{
		// Each old image is disposed before its replacement is made. The loaded resource image is
		// disposed after Colorize, which returns a bitmap of its own.
		_leftImage?.Dispose();
		using (var image = this.GetImage(@"ArrowLeft.png"))
			_leftImage = ArrowStyle.Colorize(image, this.ArrowColor);
		_rightImage?.Dispose();
		using (var image = this.GetImage(@"ArrowRight.png"))
			_rightImage = ArrowStyle.Colorize(image, this.ArrowColor);
		_upImage?.Dispose();
		using (var image = this.GetImage(@"ArrowUp.png"))
			_upImage = ArrowStyle.Colorize(image, this.ArrowColor);
		_downImage?.Dispose();
		using (var image = this.GetImage(@"ArrowDown.png"))
			_downImage = ArrowStyle.Colorize(image, this.ArrowColor);
	}


	internal static System.Drawing.Image Colorize(System.Drawing.Image image, System.Drawing.Color color)
	{
		// A null source gives null; the image field then stays null, so the next read of that
		// property runs UpdateImages again.
		if (image == null)
			return null;

		var width = image.Width;
		var height = image.Height;
		// Sized for the 32-bit copy below, whatever the source pixel format; a 16x16 image needs
		// 16*16*4 = 1024 bytes.
		int bytes = (width * height) * 4;
		var buffer = new byte[bytes];

		// Drawing the source onto a new 32bppPArgb bitmap brings any source format to four bytes
		// per pixel. The locked rows then have a stride of width*4, and one copy of width*height*4
		// bytes covers the whole image.
		System.Drawing.Bitmap tmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
		using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(tmp))
		{
			g.DrawImage(image, 0, 0, width, height);
		}
		var data = tmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
			System.Drawing.Imaging.ImageLockMode.ReadOnly,
			System.Drawing.Imaging.PixelFormat.Format32bppPArgb
			);
		System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);
		tmp.UnlockBits(data);
		tmp.Dispose();

		// Bytes in each group of four run blue, green, red, alpha; the alpha at i+3 is left
		// untouched and, the format being premultiplied, scales the colour.
		for (int i = 0; i < bytes; i += 4)
		{
			// Only the alpha survives from the source. With red (255,0,0) and alpha 128, the pixel
			// becomes B 0, G 0 and R 255*128/255 = 128: a premultiplied, half-transparent red.
			int alpha = buffer[i + 3];
			buffer[i] = (byte)(color.B * alpha / 255);
			buffer[i + 1] = (byte)(color.G * alpha / 255);
			buffer[i + 2] = (byte)(color.R * alpha / 255);
		}

		// The result is a new bitmap owned by the caller; UpdateImages keeps it in a field and
		// disposes it on the next rebuild.
		tmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
		data = tmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), 
			System.Drawing.Imaging.ImageLockMode.WriteOnly, 
			System.Drawing.Imaging.PixelFormat.Format32bppPArgb
			);
		System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data.Scan0, bytes);
		tmp.UnlockBits(data);

		return tmp;
	}

	/// <summary>
	/// The stream is disposed when the method returns, so a copy that does not need it is
	/// returned.
	/// </summary>
	private System.Drawing.Image GetImage(string resourceName)
	{
		var resDotName = GetResourceName(resourceName);
		using (var stm = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resDotName))
		using (var image = System.Drawing.Image.FromStream(stm))
		{
			return new System.Drawing.Bitmap(image);
		}
	}

	private string GetResourceName(string name)
	{
		System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

		// The leading dot makes the match cover a whole name segment: ".ArrowLeft.png" matches a
		// manifest name ending in "Resources.ArrowLeft.png" but not one ending in
		// "BigArrowLeft.png".
		name = "." + name;

		string[] resArr = asm.GetManifestResourceNames();
		string resDotName = string.Empty;
		// The comparison is case-insensitive and takes the first match in the order
		// GetManifestResourceNames returns; no match yields an empty string.
		for (int i = 0; i < resArr.Length; i++)
		{
			resDotName = resArr[i];
			if (resDotName.EndsWith(name, System.StringComparison.OrdinalIgnoreCase))
				return resDotName;
		}
		return string.Empty;
	}

}

/// <summary>
/// Plain holder; both colours are Color.Empty until assigned.
/// </summary>
internal class ColorPair
{
	private System.Drawing.Color _backColor;
	private System.Drawing.Color _foreColor;

	internal System.Drawing.Color BackColor
	{
		get { return _backColor; }
		set { _backColor = value; }
	}
	internal System.Drawing.Color ForeColor
	{
		get { return _foreColor; }
		set { _foreColor = value; }
	}
} // end of class ColorPair
#endregion
