/*
 * Defines a tile element that shows one text value, taken from the tile or from its own Text
 * property, with its own colors, font and layout options. Settings are loaded from and saved to
 * XML attributes and copied between elements, and most setters that change something visible call
 * NotifyOwner. Layout must run before painting. ArrangeElement picks the text, sizes and positions
 * the element and, for ellipsis trimming, shortens the text through TryFit. It stores the result
 * in _displayText, which PaintElement then draws. Measuring and drawing both use TextRenderer
 * flags when the background is opaque and the text horizontal, and GDI+ StringFormat otherwise, so
 * the two passes use one engine. A derived font is built on first use and cached until a font
 * setting changes.
 */
namespace C1.Win.Tile
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    using C1.Framework;
    using C1.Win;
    using C1.Win.Tile.Localization;

    /// <summary>
    /// A specialized <see cref="BaseElement"/> class that displays text.
    /// </summary>
    [DefaultProperty("TextSelector")]
    public class TextElement : BaseElement
    {
        /// <summary>
        /// Text shown when TextSelector is Unbound. The setter turns null into an empty string, so
        /// this field stays non-null.
        /// </summary>
        private string _text;
        /// <summary>
        /// Text chosen and possibly trimmed by the last ArrangeElement call. Null means nothing to
        /// paint, which is the state after a zero-size area or an empty text.
        /// </summary>
        private string _displayText;
        private TextSelector _textSelector;
        private Color _foreColor;
        private ForeColorSelector _foreSelector;
        private Color _backColor;
        private BackColorSelector _backSelector;
        private Font _font;
        /// <summary>
        /// Zero means the base font's size is used. The setter clamps negative values to zero.
        /// </summary>
        private float _fontSize;
        /// <summary>
        /// Each ThreeStateBoolean style field sets its style bit when True, clears it when False
        /// and keeps the base font's bit when Default.
        /// </summary>
        private ThreeStateBoolean _fontBold;
        private ThreeStateBoolean _fontItalic;
        private ThreeStateBoolean _fontUnderline;
        private ThreeStateBoolean _fontStrikeout;
        /// <summary>
        /// Font built by RebuildGlobalFont from the settings below. It is null until first needed
        /// and again after DisposeFont.
        /// </summary>
        private Font _globalFont;
        /// <summary>
        /// True only when _globalFont was created by this class. False when it is the base font
        /// reused as is, which must not be disposed here.
        /// </summary>
        private bool _globalFontRequireDispose;
        private bool _fontPadding;
        private bool _measureTrailingSpaces;
        private bool _directionVertical;
        /// <summary>
        /// Inherit follows the tile's IsRightToLeft, Yes forces right-to-left, and No never sets
        /// it.
        /// </summary>
        private RightToLeft _rightToLeft;
        private bool _singleLine;
        /// <summary>
        /// TryFit handles only EndEllipsis and WordEllipsis. PathEllipsis is passed to the renderer
        /// through its flags.
        /// </summary>
        private TextTrimming _textTrimming;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextElement"/> class.
        /// </summary>
        public TextElement()
        {
            // The values set here are the same fallbacks ReadAttributes uses for absent attributes
            // and the values WriteAttributes leaves out, which lets saved XML read back unchanged.
            _text = string.Empty;
            _foreColor = Color.Empty;
            _backColor = Color.Empty;
            _rightToLeft = RightToLeft.Inherit;
            _measureTrailingSpaces = true;
            _textTrimming = TextTrimming.EndEllipsis;
        }

        #region Design Time Support

        /// <summary>
        /// Releases the unmanaged resources used by <see cref="TextElement" />.
        /// </summary>
        /// <param name="disposing">
        /// <b>true</b> to release both managed and unmanaged resources; <b>false</b> to release
        /// only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first. DisposeFont then releases only a font this class
            // created, not the Font assigned through the property.
            base.Dispose(disposing);

            if (disposing)
            {
                DisposeFont();
            }
        }

        #endregion

        #region Object Model

        internal override string GetXmlName()
        {
            return "textElement";
        }

        /// <summary>
        /// Loads every attribute and resets any absent one to its default, so the result does not
        /// depend on the element's earlier state. Values go through the property setters, so each
        /// change also runs NotifyOwner and clears the cached font wherever those setters do. An
        /// enum name that does not match throws from Enum.Parse.
        /// </summary>
        internal override void ReadAttributes(XmlNode node)
        {
            base.ReadAttributes(node);

            // The Text setter would also turn a null into an empty string.
            Text = XmlUtil.Read(node, "text", string.Empty);

            // An empty result means the attribute was not present. Enum.Parse here is
            // case-sensitive.
            string s = XmlUtil.Read(node, "textSelector", string.Empty);
            if (s.Length > 0)
                TextSelector = (TextSelector)Enum.Parse(typeof(TextSelector), s);
            else
                TextSelector = TextSelector.Default;

            // Colors go through TileHelper.StringToColor, the counterpart of the ColorToString
            // call in WriteAttributes. An absent color resets to Color.Empty.
            s = XmlUtil.Read(node, "foreColor", string.Empty);
            if (s.Length > 0)
                ForeColor = TileHelper.StringToColor(s);
            else
                ResetForeColor();

            s = XmlUtil.Read(node, "foreColorSelector", string.Empty);
            if (s.Length > 0)
                ForeColorSelector = (ForeColorSelector)Enum.Parse(typeof(ForeColorSelector), s);
            else
                ForeColorSelector = ForeColorSelector.Default;

            s = XmlUtil.Read(node, "backColor", string.Empty);
            if (s.Length > 0)
                BackColor = TileHelper.StringToColor(s);
            else
                ResetBackColor();

            s = XmlUtil.Read(node, "backColorSelector", string.Empty);
            if (s.Length > 0)
                BackColorSelector = (BackColorSelector)Enum.Parse(typeof(BackColorSelector), s);
            else
                BackColorSelector = BackColorSelector.Default;

            // The font is parsed with the Font type converter and the invariant culture, the same
            // pair WriteAttributes uses, so the current culture does not change how sizes are
            // read.
            s = XmlUtil.Read(node, "font", string.Empty);
            if (s.Length > 0)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                Font = (Font)converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, s);
            }
            else
                Font = null;

            // The default of 0 means that the base font's size is used.
            FontSize = XmlUtil.Read(node, "fontSize", 0f);

            s = XmlUtil.Read(node, "fontBold", string.Empty);
            if (s.Length > 0)
                FontBold = (ThreeStateBoolean)Enum.Parse(typeof(ThreeStateBoolean), s);
            else
                FontBold = ThreeStateBoolean.Default;

            s = XmlUtil.Read(node, "fontItalic", string.Empty);
            if (s.Length > 0)
                FontItalic = (ThreeStateBoolean)Enum.Parse(typeof(ThreeStateBoolean), s);
            else
                FontItalic = ThreeStateBoolean.Default;

            s = XmlUtil.Read(node, "fontUnderline", string.Empty);
            if (s.Length > 0)
                FontUnderline = (ThreeStateBoolean)Enum.Parse(typeof(ThreeStateBoolean), s);
            else
                FontUnderline = ThreeStateBoolean.Default;

            s = XmlUtil.Read(node, "fontStrikeout", string.Empty);
            if (s.Length > 0)
                FontStrikeout = (ThreeStateBoolean)Enum.Parse(typeof(ThreeStateBoolean), s);
            else
                FontStrikeout = ThreeStateBoolean.Default;

            FontPadding = XmlUtil.Read(node, "fontPadding", false);
            // MeasureTrailingSpaces falls back to true, unlike the other booleans, matching the
            // constructor.
            MeasureTrailingSpaces = XmlUtil.Read(node, "measureTrailingSpaces", true);
            DirectionVertical = XmlUtil.Read(node, "directionVertical", false);

            // An absent value gives Inherit, which makes the element follow the tile's own
            // direction.
            s = XmlUtil.Read(node, "rightToLeft", string.Empty);
            if (s.Length > 0)
                RightToLeft = (RightToLeft)Enum.Parse(typeof(RightToLeft), s);
            else
                RightToLeft = RightToLeft.Inherit;

            SingleLine = XmlUtil.Read(node, "singleLine", false);

            // An absent value gives EndEllipsis, the constructor default.
            s = XmlUtil.Read(node, "textTrimming", string.Empty);
            if (s.Length > 0)
                TextTrimming = (TextTrimming)Enum.Parse(typeof(TextTrimming), s);
            else
                TextTrimming = TextTrimming.EndEllipsis;
        }

        /// <summary>
        /// Writes a setting only when it differs from its default. The enum, color and font
        /// attributes are skipped when they hold the value ReadAttributes falls back to, and the
        /// XmlUtil.Write calls receive those same defaults. An omitted attribute therefore reads
        /// back as the value it had.
        /// </summary>
        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);

            XmlUtil.Write(writer, "text", Text, string.Empty);
            if (TextSelector != TextSelector.Default)
                writer.WriteAttributeString("textSelector", TextSelector.ToString());
            // ShouldSerializeForeColor is false for Color.Empty, which ReadAttributes restores
            // through ResetForeColor when the attribute is missing.
            if (ShouldSerializeForeColor())
                writer.WriteAttributeString("foreColor", TileHelper.ColorToString(ForeColor));
            if (ForeColorSelector != ForeColorSelector.Default)
                writer.WriteAttributeString("foreColorSelector", ForeColorSelector.ToString());
            if (ShouldSerializeBackColor())
                writer.WriteAttributeString("backColor", TileHelper.ColorToString(BackColor));
            if (BackColorSelector != BackColorSelector.Default)
                writer.WriteAttributeString("backColorSelector", BackColorSelector.ToString());
            // A null Font is not written. ReadAttributes reads that back as null, and
            // RebuildGlobalFont then uses the template control's font.
            if (Font != null)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                string s = converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, Font);
                writer.WriteAttributeString("font", s);
            }
            XmlUtil.Write(writer, "fontSize", FontSize, 0f);
            if (FontBold != ThreeStateBoolean.Default)
                writer.WriteAttributeString("fontBold", FontBold.ToString());
            if (FontItalic != ThreeStateBoolean.Default)
                writer.WriteAttributeString("fontItalic", FontItalic.ToString());
            if (FontUnderline != ThreeStateBoolean.Default)
                writer.WriteAttributeString("fontUnderline", FontUnderline.ToString());
            if (FontStrikeout != ThreeStateBoolean.Default)
                writer.WriteAttributeString("fontStrikeout", FontStrikeout.ToString());
            XmlUtil.Write(writer, "fontPadding", FontPadding, false);
            XmlUtil.Write(writer, "measureTrailingSpaces", MeasureTrailingSpaces, true);
            XmlUtil.Write(writer, "directionVertical", DirectionVertical, false);
            if (RightToLeft != RightToLeft.Inherit)
                writer.WriteAttributeString("rightToLeft", RightToLeft.ToString());
            XmlUtil.Write(writer, "singleLine", SingleLine, false);
            if (TextTrimming != TextTrimming.EndEllipsis)
                writer.WriteAttributeString("textTrimming", TextTrimming.ToString());
        }

        #endregion

        #region Element Members

        /// <summary>
        /// Creates a new instance of the element.
        /// </summary>
        /// <returns>A new Element object.</returns>
        protected override BaseElement CreateInstance()
        {
            return new TextElement();
        }

        /// <summary>
        /// Copies the current element settings into a specified element.
        /// </summary>
        /// <param name="element">The element to copy to.</param>
        protected override void CopySettingsFrom(BaseElement element)
        {
            // The fields are copied directly rather than through the setters, so this copy makes
            // no NotifyOwner calls. The cast throws InvalidCastException if element is another
            // BaseElement type.
            base.CopySettingsFrom(element);

            TextElement v = (TextElement)element;
            _text = v._text;
            _textSelector = v._textSelector;
            // The Font object is shared by reference with the source element, not cloned.
            _font = v._font;
            _fontSize = v._fontSize;
            _fontBold = v._fontBold;
            _fontItalic = v._fontItalic;
            _fontUnderline = v._fontUnderline;
            _fontStrikeout = v._fontStrikeout;
            _rightToLeft = v._rightToLeft;
            _foreColor = v._foreColor;
            _foreSelector = v._foreSelector;
            _backColor = v._backColor;
            _backSelector = v._backSelector;
            _textTrimming = v._textTrimming;
            _measureTrailingSpaces = v._measureTrailingSpaces;
            _fontPadding = v._fontPadding;
            _directionVertical = v._directionVertical;
            _singleLine = v._singleLine;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Specifies the text displayed in unbound mode.
        /// </summary>
        [C1Category("Appearance")]
        [Localizable(true)]
        [DefaultValue("")]
        [C1Description("TextElement.Text", "Specifies the text displayed in unbound mode.")]
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // Null is stored as an empty string, which keeps _text non-null.
                if (value == null)
                {
                    value = string.Empty;
                }
                if (_text != value)
                {
                    _text = value;
                    // The owner is notified only when this text is the one shown. With another
                    // selector, the change is stored without a notification.
                    if (_textSelector == TextSelector.Unbound)
                        NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Specifies which property of a <see cref="Tile"/> object behaves as the source of text.
        /// </summary>
        [C1Category("Appearance")]
        [DefaultValue(TextSelector.Default)]
        [C1Description("TextElement.TextSelector", "Specifies which property of a Tile object behaves as the source of text.")]
        public TextSelector TextSelector
        {
            get
            {
                return _textSelector;
            }
            set
            {
                // Any change of source can change the text and its size, so every change notifies
                // the owner.
                if (_textSelector != value)
                {
                    _textSelector = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Specifies the foreground color of the text element.
        /// </summary>
        [C1Category("Appearance")]
        [Localizable(true)]
        [C1Description("TextElement.ForeColor", "Specifies the foreground color of the text element.")]
        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                if (_foreColor != value)
                {
                    _foreColor = value;
                    // As with Text, only the Unbound selector makes this color visible, so only
                    // then is the owner told.
                    if (_foreSelector == ForeColorSelector.Unbound)
                        NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Color.Empty counts as unset here and in WriteAttributes. An empty fore color with the
        /// Unbound selector makes PaintElement skip the text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool ShouldSerializeForeColor()
        {
            return !ForeColor.IsEmpty;
        }

        /// <summary>
        /// Resets the <see cref="ForeColor"/> property to its default value.
        /// </summary>
        public void ResetForeColor()
        {
            // Goes through the setter, so the owner is notified when the Unbound selector is
            // active and the color actually changes.
            ForeColor = Color.Empty;
        }

        /// <summary>
        /// Specifies which property of a <see cref="Tile"/> object behaves as the source of foreground color.
        /// </summary>
        [C1Category("Appearance")]
        [DefaultValue(ForeColorSelector.Default)]
        [C1Description("TextElement.ForeColorSelector", "Specifies which property of a Tile object behaves as the source of foreground color.")]
        public ForeColorSelector ForeColorSelector
        {
            get
            {
                return _foreSelector;
            }
            set
            {
                if (_foreSelector != value)
                {
                    _foreSelector = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Specifies the text background color.
        /// </summary>
        [C1Category("Appearance")]
        [Localizable(true)]
        [C1Description("TextElement.BackColor", "Specifies the text background color.")]
        public Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                if (_backColor != value)
                {
                    _backColor = value;
                    if (_backSelector == BackColorSelector.Unbound)
                        NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Color.Empty counts as unset. Its alpha is 0, so with the Unbound selector an unset
        /// background sends measuring and painting down the StringFormat path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool ShouldSerializeBackColor()
        {
            return !BackColor.IsEmpty;
        }

        /// <summary>
        /// Resets the <see cref="BackColor"/> property to its default value.
        /// </summary>
        public void ResetBackColor()
        {
            // Goes through the setter, which notifies the owner only under the Unbound selector.
            BackColor = Color.Empty;
        }

        /// <summary>
        /// Specifies which property of a <see cref="Tile"/> object behaves as the source of background color.
        /// </summary>
        [C1Category("Appearance")]
        [DefaultValue(BackColorSelector.Default)]
        [C1Description("TextElement.BackColorSelector", "Specifies which property of a Tile object behaves as the source of background color.")]
        public BackColorSelector BackColorSelector
        {
            get
            {
                return _backSelector;
            }
            set
            {
                if (_backSelector != value)
                {
                    _backSelector = value;
                    // The background's alpha picks the rendering path, so any change of source
                    // notifies the owner.
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Specifies the font for the text element.
        /// </summary>
        [C1Category("Font")]
        [Localizable(true)]
        [DefaultValue(null)]
        [C1Description("TextElement.Font", "Specifies the font for the text element.")]
        public Font Font
        {
            get
            {
                return _font;
            }
            set
            {
                if (_font != value)
                {
                    _font = value;
                    // The new value is stored before the cached font is dropped, so the next
                    // GetFont call rebuilds from it.
                    DisposeFont();
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Specifies the font size for the text element.
        /// </summary>
        [C1Category("Font")]
        [Localizable(true)]
        [DefaultValue(0f)]
        [C1Description("TextElement.FontSize", "Specifies the font size for the text element.")]
        public float FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                // Negative sizes are clamped to 0, the value that means the base font's size is
                // used.
                if (value < 0f)
                {
                    value = 0f;
                }
                if (_fontSize != value)
                {
                    _fontSize = value;
                    // The size feeds the derived font, so the cached one is dropped before the
                    // owner is notified.
                    DisposeFont();
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates whether the element shows bold text.
        /// </summary>
        [C1Category("Font")]
        [Localizable(true)]
        [DefaultValue(ThreeStateBoolean.Default)]
        [C1Description("TextElement.FontBold", "Indicates whether the element shows bold text.")]
        public ThreeStateBoolean FontBold
        {
            get
            {
                return _fontBold;
            }
            set
            {
                if (_fontBold != value)
                {
                    _fontBold = value;
                    // Each style change discards the cached font, and the next GetFont call builds
                    // one with the new style. The other three style setters work the same way.
                    DisposeFont();
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates whether the element shows italic text.
        /// </summary>
        [C1Category("Font")]
        [Localizable(true)]
        [DefaultValue(ThreeStateBoolean.Default)]
        [C1Description("TextElement.FontItalic", "Indicates whether the element shows italic text.")]
        public ThreeStateBoolean FontItalic
        {
            get
            {
                return _fontItalic;
            }
            set
            {
                if (_fontItalic != value)
                {
                    _fontItalic = value;
                    DisposeFont();
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates whether the element shows underlined text.
        /// </summary>
        [C1Category("Font")]
        [Localizable(true)]
        [DefaultValue(ThreeStateBoolean.Default)]
        [C1Description("TextElement.FontUnderline", "Indicates whether the element shows underlined text.")]
        public ThreeStateBoolean FontUnderline
        {
            get
            {
                return _fontUnderline;
            }
            set
            {
                if (_fontUnderline != value)
                {
                    _fontUnderline = value;
                    DisposeFont();
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates whether the element shows text with a line through the middle.
        /// </summary>
        [C1Category("Font")]
        [Localizable(true)]
        [DefaultValue(ThreeStateBoolean.Default)]
        [C1Description("TextElement.FontStrikeout", "Indicates whether the element shows text with a line through the middle.")]
        public ThreeStateBoolean FontStrikeout
        {
            get
            {
                return _fontStrikeout;
            }
            set
            {
                if (_fontStrikeout != value)
                {
                    _fontStrikeout = value;
                    DisposeFont();
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates if the text bounding rectangle should include padding (only if the text has background).
        /// </summary>
        [C1Category("Layout")]
        [Localizable(true)]
        [DefaultValue(false)]
        [C1Description("TextElement.FontPadding", "Indicates if the text bounding rectangle should include padding (only if the text has background).")]
        public bool FontPadding
        {
            get
            {
                return _fontPadding;
            }
            set
            {
                if (_fontPadding != value)
                {
                    // Only GetTextFormatFlags reads this setting, where it decides whether
                    // NoPadding is set. It therefore affects only the TextRenderer path.
                    _fontPadding = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates if the text bounding rectangle includes the trailing space at the end of each
        /// line (only if the text has no background).
        /// </summary>
        [C1Category("Layout")]
        [Localizable(true)]
        [DefaultValue(true)]
        [C1Description("TextElement.MeasureTrailingSpaces", "Indicates if the text bounding rectangle includes the trailing space at the end of each line (only if the text has no background).")]
        public bool MeasureTrailingSpaces
        {
            get
            {
                return _measureTrailingSpaces;
            }
            set
            {
                if (_measureTrailingSpaces != value)
                {
                    // Only GetStringFormat reads this setting, so it applies only to the GDI+ path
                    // taken for a non-opaque background or vertical text.
                    _measureTrailingSpaces = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates if the text is vertically aligned (if so
        /// the background color is not used).
        /// </summary>
        [C1Category("Layout")]
        [Localizable(true)]
        [DefaultValue(false)]
        [C1Description("TextElement.DirectionVertical", "Indicates if the text is vertically aligned (if so the background color is not used).")]
        public bool DirectionVertical
        {
            get
            {
                return _directionVertical;
            }
            set
            {
                if (_directionVertical != value)
                {
                    // Vertical text always uses the StringFormat path in TryFit and PaintElement.
                    // That path draws only the glyphs, so no background is painted.
                    _directionVertical = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates if the text should be displayed from right
        /// to left.
        /// </summary>
        [C1Category("Layout")]
        [Localizable(true)]
        [DefaultValue(RightToLeft.Inherit)]
        [C1Description("TextElement.RightToLeft", "Indicates if the text should be displayed from right to left.")]
        public RightToLeft RightToLeft
        {
            get
            {
                return _rightToLeft;
            }
            set
            {
                if (_rightToLeft != value)
                {
                    // Combined with the tile's IsRightToLeft in both GetTextFormatFlags and
                    // GetStringFormat.
                    _rightToLeft = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Indicates if text should be displayed in a single line.
        /// </summary>
        [C1Category("Appearance")]
        [DefaultValue(false)]
        [C1Description("TextElement.SingleLine", "Indicates if text should be displayed in a single line.")]
        public bool SingleLine
        {
            get
            {
                return _singleLine;
            }
            set
            {
                if (_singleLine != value)
                {
                    // Chooses between single-line and word-wrapped layout. In TryFit it also
                    // decides which dimension is left open while measuring.
                    _singleLine = value;
                    NotifyOwner();
                }
            }
        }

        /// <summary>
        /// Specifies how to trim characters that do not fit in the space available.
        /// </summary>
        [C1Category("Appearance")]
        [DefaultValue(TextTrimming.EndEllipsis)]
        [Localizable(true)]
        [C1Description("TextElement.TextTrimming", "Specifies how to trim characters that do not fit in the space available.")]
        public TextTrimming TextTrimming
        {
            get
            {
                return _textTrimming;
            }
            set
            {
                if (_textTrimming != value)
                {
                    // Both ellipsis modes make ArrangeElement call TryFit. PathEllipsis only
                    // changes the renderer flags.
                    _textTrimming = value;
                    NotifyOwner();
                }
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the text chosen by the last layout pass into the rectangle given by LayoutX,
        /// LayoutY, LayoutWidth and LayoutHeight.
        /// </summary>
        internal override void PaintElement(Graphics graphics, Tile tile)
        {
            // _displayText is set only by ArrangeElement, so paint must follow a layout pass. An
            // empty fore color means the text is not drawn.
            if (_displayText != null)
            {
                Color foreColor = GetForeColor(tile);
                if (!foreColor.IsEmpty)
                {
                    // Uses the cached derived font, building it on first use.
                    Font font = GetFont();
                    Color backColor = GetBackColor(tile);
                    // An opaque background behind horizontal text goes to TextRenderer, which
                    // draws the background itself. Any transparency, or vertical text, goes to
                    // GDI+ DrawString, which draws only the glyphs. TryFit applies the same test,
                    // so the text is measured with the engine that paints it.
                    if (backColor.A < 255 || DirectionVertical)
                    {
                        // draw using StringFormat
                        var sf = GetStringFormat(AlignmentOfContents, tile.IsRightToLeft);
                        using (Brush brush = new SolidBrush(foreColor))
                        {
                            // This starting value is never written back, because the hint is
                            // restored only under the same condition that saved it.
                            TextRenderingHint oldTRH = TextRenderingHint.ClearTypeGridFit;
                            if (backColor.A < 255)
                            {
                                oldTRH = graphics.TextRenderingHint;
                                // Anti-aliased hinting is used for this one draw over a non-opaque
                                // background. The previous hint is then restored, so later drawing
                                // on the same Graphics is unaffected.
                                graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                            }

                            graphics.DrawString(_displayText, font, brush,
                                new RectangleF(LayoutX, LayoutY, LayoutWidth, LayoutHeight), sf);

                            if (backColor.A < 255)
                            {
                                graphics.TextRenderingHint = oldTRH;
                            }
                        }
                        // GetStringFormat returns a new StringFormat on each call, so it is
                        // disposed once drawing is done.
                        sf.Dispose();
                    }
                    else
                    {
                        // draw using FormatFlags (much faster in most cases)
                        TextFormatFlags flags = GetTextFormatFlags(AlignmentOfContents, tile.IsRightToLeft);
                        // TextRenderer receives both colors, so the background color is drawn
                        // together with the text.
                        TextRenderer.DrawText(graphics, _displayText, font,
                            new Rectangle(LayoutX, LayoutY, LayoutWidth, LayoutHeight),
                            foreColor, backColor, flags);
                    }
                }
            }
        }

        #endregion

        #region Measure

        /// <summary>
        /// Sizes and positions the element inside bounds and picks the text to display. Fixed
        /// dimensions are kept. A zero dimension starts at the space left after Margin and
        /// parentContentPadding, then shrinks to the measured text. Example: a bounds width of 200
        /// with Margin.Horizontal 10 and padding Horizontal 10 leaves 180, and text measuring 120
        /// wide sets LayoutWidth to 120 before ArrangeHorizontal places it.
        /// </summary>
        internal override void ArrangeElement(Graphics graphics, Tile tile, Rectangle bounds, Padding parentContentPadding)
        {
            // Cleared first so that every early return leaves nothing to paint.
            _displayText = null;

            // The trimmed flag describes the tile's own Text, so only an element showing that text
            // resets it. TryFit may set it again during this pass.
            if (_textSelector == TextSelector.Default)
                tile.IsTextTrimmed = false;

            // An empty area gives a zero-size element with no text.
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                LayoutWidth = 0;
                LayoutHeight = 0;
                return;
            }

            // handle all possible cases
            LayoutWidth = FixedWidth;
            // A FixedWidth or FixedHeight of 0 means that dimension is sized to the content.
            LayoutHeight = FixedHeight;
            string s = GetText(tile);
            bool rtl = tile.IsRightToLeft;
            // With both dimensions fixed, the element is positioned directly and the text is only
            // trimmed. The measured size is not used.
            if (FixedWidth > 0 && FixedHeight > 0)
            {
                // fixed size: directly compute x, y
                TileHelper.ArrangeHorizontal(this, rtl, bounds, parentContentPadding);
                TileHelper.ArrangeVertical(this, bounds, parentContentPadding);
                if (s.Length > 0)
                {
                    _displayText = s;
                    // Other trimming modes are left to the renderer flags, so the text is stored
                    // unchanged.
                    if (_textTrimming == TextTrimming.EndEllipsis ||
                        _textTrimming == TextTrimming.WordEllipsis)
                    {
                        // try to fit
                        TryFit(graphics, tile);
                    }
                }
            }
            else if (s.Length == 0)
            {
                // With empty text and a dimension sized to content, the method returns with no
                // text and with LayoutWidth and LayoutHeight still at the fixed values.
                return;
            }
            else
            {
                // size == 0: combine min(contentsSize, sizeInParent) for element WidthOrHeight;
                // sizeInParent is max size (for zero size)
                if (LayoutWidth > 0)
                    TileHelper.ArrangeHorizontal(this, rtl, bounds, parentContentPadding);
                else
                {
                    // The available width is the bounds width minus the horizontal margin and
                    // parent padding. If no room is left, there is no text.
                    LayoutWidth = bounds.Width - Margin.Horizontal - parentContentPadding.Horizontal;
                    if (LayoutWidth <= 0) return;
                }

                if (LayoutHeight > 0)
                    TileHelper.ArrangeVertical(this, bounds, parentContentPadding);
                else
                {
                    // The height is computed the same way, and no vertical room also means no
                    // text.
                    LayoutHeight = bounds.Height - Margin.Vertical - parentContentPadding.Vertical;
                    if (LayoutHeight <= 0) return;
                }

                // get required size (try to fit if needed)
                _displayText = s;
                // TryFit measures against the current layout size and, for the ellipsis modes,
                // trims _displayText. The size it returns can exceed that limit when even the
                // shortest candidate does not fit.
                Size size = TryFit(graphics, tile);
                if (FixedWidth == 0)
                {
                    // An auto dimension only shrinks, so it never grows past the available space
                    // even when the measured text is larger. The element is then positioned with
                    // its final width.
                    if (size.Width < LayoutWidth)
                        LayoutWidth = size.Width;
                    TileHelper.ArrangeHorizontal(this, rtl, bounds, parentContentPadding);
                }
                if (FixedHeight == 0)
                {
                    // The same shrink-then-arrange step for an auto height.
                    if (size.Height < LayoutHeight)
                        LayoutHeight = size.Height;
                    TileHelper.ArrangeVertical(this, bounds, parentContentPadding);
                }
            }
        }

        /// <summary>
        /// Measures _displayText in the current LayoutWidth × LayoutHeight space. For EndEllipsis and
        /// WordEllipsis, it replaces _displayText with the longest trimmed form that fits. Returns
        /// the measured size of the final text, which can be larger than the space when even "…"
        /// does not fit.
        /// </summary>
        private Size TryFit(Graphics graphics, Tile tile)
        {
            // try to fit
            Font font = GetFont();
            // This is the limit the text must fit within. Its fixed dimension also constrains
            // wrapping or line length during measuring.
            Size sz = new Size(LayoutWidth, LayoutHeight);
            // A single line grows in width, so width is left open and checked. Wrapped text grows
            // in height, so height is left open and checked.
            bool growsInWidth = SingleLine;
            // Only these two modes trim here. Any other mode is measured without trimming.
            bool endEllipsis = (_textTrimming == TextTrimming.EndEllipsis);
            bool wordEllipsis = (_textTrimming == TextTrimming.WordEllipsis);
            bool measured = false;
            // Horizontal text on an opaque background takes the TextRenderer branch, as in
            // PaintElement. Everything else leaves measured false and falls through to the
            // StringFormat branch.
            if (!DirectionVertical)
            {
                // using FormatFlags (much faster)
                if (GetBackColor(tile).A == 255)
                {
                    // The open dimension gets 10000 extra pixels, so measuring never clips along
                    // it while the other dimension still limits the layout.
                    var large = sz;
                    if (growsInWidth)
                        large.Width += 10000;
                    else
                        large.Height += 10000;
                    // Alignment is fixed to TopLeft because only the measured size is used.
                    TextFormatFlags flags = GetTextFormatFlags(ContentAlignment.TopLeft, tile.IsRightToLeft);
                    sz = TextRenderer.MeasureText(graphics, _displayText, font, large, flags);
                    if (endEllipsis || wordEllipsis)
                    {
                        // Only the open dimension is compared: the width for a single line, the
                        // height for wrapped text.
                        if ((growsInWidth && (sz.Width > LayoutWidth)) ||
                            (!growsInWidth && (sz.Height > LayoutHeight)))
                        {
                            // Set when the tile's own text does not fit. ArrangeElement clears the
                            // flag first, so after a layout pass it reports whether that text had
                            // to be trimmed.
                            if (_textSelector == TextSelector.Default)
                                tile.IsTextTrimmed = true;

                            // need to trim
                            var sb = new StringBuilder(_displayText);
                            // A text of one character is not trimmed, and its untrimmed size is
                            // returned.
                            int len = sb.Length;
                            if (len > 1)
                            {
                                // This only sets the list capacity. Word trimming usually yields
                                // fewer candidates than characters, so for texts over 19
                                // characters a fifth is reserved, for example 8 for 40 characters.
                                if (!endEllipsis && len > 19)
                                    len /= 5;

                                var items = new List<string>(len);
                                // Builds the candidates from longest to shortest, each ending in
                                // '…', down to the lone ellipsis. Example: Hello gives Hell…,
                                // Hel…, He…, H… and then ….
                                while (sb.Length > 1)
                                {
                                    if (endEllipsis)
                                        TrimLastCharacter(sb);
                                    else
                                        TrimLastWord(sb);
                                    items.Add(sb.ToString());
                                }

                                // Binary search for the first, and therefore longest, candidate
                                // that fits, assuming shorter text never fits worse. a is the
                                // lowest index still possible and b the exclusive upper bound.
                                int a = 0;
                                int b = items.Count;
                                int i = -1;
                                while (a < b)
                                {
                                    // Example with five candidates where only indexes 2 to 4 fit:
                                    // i=2 fits, so b=2; i=1 does not, so a=2; the loop ends with
                                    // a=2 and i=1.
                                    i = (a + b) >> 1;
                                    sz = TextRenderer.MeasureText(graphics, items[i], font, large, flags);
                                    if ((growsInWidth && (sz.Width <= LayoutWidth)) ||
                                        (!growsInWidth && (sz.Height <= LayoutHeight)))
                                    {
                                        // result fits: try a longer one
                                        b = i;
                                    }
                                    else
                                    {
                                        // result doesn't fit: try a shorter one
                                        a = i + 1;
                                    }
                                }

                                // a equals Count when no candidate fits. The shortest candidate,
                                // the lone ellipsis, is then shown, and its measured size, larger
                                // than the limit, is returned.
                                if (a >= items.Count)
                                    a = items.Count - 1;
                                _displayText = items[a];
                                // sz holds the measure of items[i]. When the search ended on
                                // another index, the chosen text is measured again so that the
                                // returned size matches it.
                                if (a != i)
                                    sz = TextRenderer.MeasureText(graphics, _displayText, font, large, flags);
                            }
                        }
                    }
                    measured = true;
                }
            }
            // Vertical text, or text on a non-opaque background, is measured with GDI+ and the
            // same kind of StringFormat that PaintElement builds. For vertical text the open
            // dimension is swapped, because a single vertical line grows in height and wrapped
            // vertical text grows in width.
            if (!measured)
            {
                // using StringFormat
                if (DirectionVertical)
                    growsInWidth = !growsInWidth;
                var large = new SizeF(LayoutWidth, LayoutHeight);
                if (growsInWidth)
                    large.Width += 10000;
                else
                    large.Height += 10000;
                StringFormat sf = GetStringFormat(ContentAlignment.TopLeft, tile.IsRightToLeft);
                // MeasureString returns fractional sizes. Size.Ceiling rounds them up, so a
                // fractional overhang counts as not fitting.
                sz = Size.Ceiling(graphics.MeasureString(_displayText, font, large, sf));
                if (endEllipsis || wordEllipsis)
                {
                    if ((growsInWidth && (sz.Width > LayoutWidth)) ||
                        (!growsInWidth && (sz.Height > LayoutHeight)))
                    {
                        // need to trim
                        if (_textSelector == TextSelector.Default)
                            tile.IsTextTrimmed = true;

                        // Uses the same candidate list and binary search as the TextRenderer
                        // branch, with MeasureString as the measure.
                        var sb = new StringBuilder(_displayText);
                        int len = sb.Length;
                        if (len > 1)
                        {
                            if (!endEllipsis && len > 19)
                                len /= 5;

                            var items = new List<string>(len);
                            while (sb.Length > 1)
                            {
                                if (endEllipsis)
                                    TrimLastCharacter(sb);
                                else
                                    TrimLastWord(sb);
                                items.Add(sb.ToString());
                            }

                            int a = 0;
                            int b = items.Count;
                            int i = -1;
                            while (a < b)
                            {
                                i = (a + b) >> 1;
                                // Each probe is rounded up the same way as the first measure, so
                                // every comparison uses integer sizes.
                                sz = Size.Ceiling(graphics.MeasureString(items[i], font, large, sf));
                                if ((growsInWidth && (sz.Width <= LayoutWidth)) ||
                                    (!growsInWidth && (sz.Height <= LayoutHeight)))
                                {
                                    // result fits: try a longer one
                                    b = i;
                                }
                                else
                                {
                                    // result doesn't fit: try a shorter one
                                    a = i + 1;
                                }
                            }

                            if (a >= items.Count)
                                a = items.Count - 1;
                            _displayText = items[a];
                            if (a != i)
                                sz = Size.Ceiling(graphics.MeasureString(_displayText, font, large, sf));
                        }
                    }
                }
                // The StringFormat is created on each call and disposed here.
                sf.Dispose();
            }
            return sz;
        }

        /// <summary>
        /// Replaces the last character, or the last one before an existing trailing ellipsis, with
        /// a single '…'. A surrogate pair is removed as a unit. TryFit calls it only while Length
        /// is above 1. Example: Hello becomes Hell… and then Hel…; two letters followed by a
        /// surrogate pair become the two letters and '…'.
        /// </summary>
        private void TrimLastCharacter(StringBuilder sb)
        {
            // If the text already ends in '…', pos points at it and the new length drops it.
            // Otherwise pos is the full length, so the last character is overwritten.
            int pos = sb.Length - 1;
            if (sb[pos] != '…')
                pos++;
            // When the two characters before pos form a surrogate pair, pos steps back once more
            // so both halves go, and no lone high surrogate is left before the ellipsis.
            if (pos > 1 && Char.IsSurrogatePair(sb[pos - 2], sb[pos - 1]))
                pos--;
            sb.Length = pos;
            sb[pos - 1] = '…';
        }

        /// <summary>
        /// Removes the last word before a trailing ellipsis, together with the spaces and
        /// punctuation before it, and ends the text with '…'. When only one word remains, it trims
        /// one character instead. Example: Hello big world becomes Hello big…, then Hello…, then
        /// Hell….
        /// </summary>
        private void TrimLastWord(StringBuilder sb)
        {
            // As in TrimLastCharacter, pos ends just past the last real character.
            int pos = sb.Length - 1;
            if (sb[pos] != '…')
                pos++;

            // Scans back to the start of the trailing word. wordChar stays true only if the word
            // reaches index 0, meaning there is no earlier text to keep.
            bool wordChar = IsWordChar(sb[pos - 1]);
            if (wordChar)
            {
                for (; pos > 1; --pos)
                {
                    if (!IsWordChar(sb[pos - 2]))
                    {
                        wordChar = false;
                        break;
                    }
                }
            }
            if (wordChar)
            {
                TrimLastCharacter(sb);
                return;
            }

            // Whitespace and punctuation before the word are dropped too, keeping at least one
            // character. The last kept character is then overwritten by '…'.
            while (pos > 1 && IsSplitChar(sb[pos - 2]))
                --pos;
            sb.Length = pos;
            sb[pos - 1] = '…';
        }

        /// <summary>
        /// Letters, numbers and both surrogate halves count as word characters, so a word is never
        /// split inside a surrogate pair.
        /// </summary>
        private bool IsWordChar(char c)
        {
            return Char.IsLetter(c) || Char.IsNumber(c) || Char.IsSurrogate(c);
        }

        /// <summary>
        /// Whitespace and punctuation are skipped before the ellipsis. Symbols such as '+' are not,
        /// so they stay in the text.
        /// </summary>
        private bool IsSplitChar(char c)
        {
            return Char.IsWhiteSpace(c) || Char.IsPunctuation(c);
        }

        /// <summary>
        /// Builds the TextRenderer flags used for both measuring and painting, so the two agree.
        /// NoPrefix keeps '&amp;' literal. Wrapping and path ellipsis come from the element's
        /// settings, while the ellipsis modes are handled by TryFit rather than by flags.
        /// </summary>
        private TextFormatFlags GetTextFormatFlags(ContentAlignment align, bool rtl)
        {
            var flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;

            if (!FontPadding)
                flags |= TextFormatFlags.NoPadding;

            // Operator precedence makes this (rtl and Inherit) or Yes: an inheriting element
            // follows the tile, Yes always applies, and No never does.
            if (rtl && _rightToLeft == RightToLeft.Inherit || _rightToLeft == RightToLeft.Yes)
                flags |= TextFormatFlags.RightToLeft;

            if (_singleLine)
                flags |= TextFormatFlags.SingleLine;
            else
                flags |= TextFormatFlags.WordBreak;

            if (_textTrimming == TextTrimming.PathEllipsis)
                flags |= TextFormatFlags.PathEllipsis;

            // TopLeft has no case because Top and Left are the zero values of TextFormatFlags, so
            // nothing needs to be added.
            switch (TileHelper.MirrorAlignment(align, rtl))
            {
                case ContentAlignment.TopCenter:
                    flags |= TextFormatFlags.Top | TextFormatFlags.HorizontalCenter; break;
                case ContentAlignment.TopRight:
                    flags |= TextFormatFlags.Top | TextFormatFlags.Right; break;
                case ContentAlignment.MiddleLeft:
                    flags |= TextFormatFlags.Left | TextFormatFlags.VerticalCenter; break;
                case ContentAlignment.MiddleCenter:
                    flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter; break;
                case ContentAlignment.MiddleRight:
                    flags |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter; break;
                case ContentAlignment.BottomLeft:
                    flags |= TextFormatFlags.Left | TextFormatFlags.Bottom; break;
                case ContentAlignment.BottomCenter:
                    flags |= TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom; break;
                case ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Right | TextFormatFlags.Bottom; break;
            }

            return flags;
        }

        /// <summary>
        /// Builds a new StringFormat for GDI+ measuring and painting. The caller owns it and
        /// disposes it.
        /// </summary>
        private StringFormat GetStringFormat(ContentAlignment align, bool rtl)
        {
            // Starts from a copy of GenericTypographic, so the shared instance is never modified.
            var sf = new StringFormat(StringFormat.GenericTypographic);

            // Clearing LineLimit lets a partly visible last line be laid out, and clearing NoClip
            // clips drawing to the layout rectangle.
            sf.FormatFlags &= ~(StringFormatFlags.LineLimit | StringFormatFlags.NoClip);

            // No hotkey prefix processing, so '&' shows as typed, matching NoPrefix in the
            // TextRenderer flags.
            sf.HotkeyPrefix = HotkeyPrefix.None;

            if (DirectionVertical)
                sf.FormatFlags |= StringFormatFlags.DirectionVertical;

            // Same direction rule as in GetTextFormatFlags.
            if (rtl && _rightToLeft == RightToLeft.Inherit || _rightToLeft == RightToLeft.Yes)
                sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

            if (_measureTrailingSpaces)
                sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

            if (_singleLine)
                sf.FormatFlags |= StringFormatFlags.NoWrap;

            // No built-in trimming for the ellipsis modes, because TryFit has already shortened
            // the text. Only PathEllipsis is left to GDI+.
            sf.Trimming = StringTrimming.None;

            if (_textTrimming == TextTrimming.PathEllipsis)
                sf.Trimming = StringTrimming.EllipsisPath;

            // Alignment takes the horizontal part and LineAlignment the vertical part of the
            // alignment returned by TileHelper.MirrorAlignment.
            switch (TileHelper.MirrorAlignment(align, rtl))
            {
                case ContentAlignment.TopLeft:
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopCenter:
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopRight:
                    sf.Alignment = StringAlignment.Far;
                    sf.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.MiddleLeft:
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleCenter:
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleRight:
                    sf.Alignment = StringAlignment.Far;
                    sf.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.BottomLeft:
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.BottomCenter:
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.BottomRight:
                    sf.Alignment = StringAlignment.Far;
                    sf.LineAlignment = StringAlignment.Far;
                    break;
            }

            return sf;
        }

        /// <summary>
        /// Returns the text picked by TextSelector: the tile's Text, one of its Text1 to Text9
        /// properties, or this element's own Text when Unbound. Any other enum value returns a
        /// fixed marker string.
        /// </summary>
        internal string GetText(Tile tile)
        {
            switch (TextSelector)
            {
                default:
                    return "#GetText#";
                case TextSelector.Default:
                    return tile.Text;
                case TextSelector.Unbound:
                    return Text;
                case TextSelector.Text1:
                    return tile.Text1;
                case TextSelector.Text2:
                    return tile.Text2;
                case TextSelector.Text3:
                    return tile.Text3;
                case TextSelector.Text4:
                    return tile.Text4;
                case TextSelector.Text5:
                    return tile.Text5;
                case TextSelector.Text6:
                    return tile.Text6;
                case TextSelector.Text7:
                    return tile.Text7;
                case TextSelector.Text8:
                    return tile.Text8;
                case TextSelector.Text9:
                    return tile.Text9;
            }
        }

        /// <summary>
        /// Resolves the fore color the same way GetText resolves the text. Values not listed give
        /// Magenta, and an empty result makes PaintElement skip the text.
        /// </summary>
        private Color GetForeColor(Tile tile)
        {
            switch (ForeColorSelector)
            {
                default:
                    return Color.Magenta;
                case ForeColorSelector.Default:
                    return tile.GetForeColor();
                case ForeColorSelector.Unbound:
                    return ForeColor;
                case ForeColorSelector.ForeColor1:
                    return tile.ForeColor1;
                case ForeColorSelector.ForeColor2:
                    return tile.ForeColor2;
                case ForeColorSelector.ForeColor3:
                    return tile.ForeColor3;
                case ForeColorSelector.ForeColor4:
                    return tile.ForeColor4;
                case ForeColorSelector.ForeColor5:
                    return tile.ForeColor5;
            }
        }

        /// <summary>
        /// Resolves the background color the same way. Its alpha decides between the TextRenderer
        /// and StringFormat paths in TryFit and PaintElement.
        /// </summary>
        private Color GetBackColor(Tile tile)
        {
            switch (BackColorSelector)
            {
                default:
                    return Color.Magenta;
                case BackColorSelector.Default:
                    return tile.GetBackColor();
                case BackColorSelector.Unbound:
                    return BackColor;
                case BackColorSelector.BackColor1:
                    return tile.BackColor1;
                case BackColorSelector.BackColor2:
                    return tile.BackColor2;
                case BackColorSelector.BackColor3:
                    return tile.BackColor3;
                case BackColorSelector.BackColor4:
                    return tile.BackColor4;
                case BackColorSelector.BackColor5:
                    return tile.BackColor5;
            }
        }

        /// <summary>
        /// Returns the cached font, rebuilding it after DisposeFont or a font setter has cleared
        /// it. The result stays null if no font can be found.
        /// </summary>
        private Font GetFont()
        {
            if (_globalFont == null)
                RebuildGlobalFont();
            return _globalFont;
        }

        /// <summary>
        /// Derives the display font from the element's Font or, if that is null, from the font of
        /// the template's TileControl, reached through Owner. With no size and no style override,
        /// the base font is used as is and is not owned. Otherwise a new, owned font is created.
        /// Example: a 9 pt regular base with FontBold True and FontSize 0 gives a new 9 pt bold
        /// font; FontSize 12 alone gives a 12 pt regular one.
        /// </summary>
        private void RebuildGlobalFont()
        {
            Font font = _font;
            if (font == null)
            {
                // choose layout font
                Template template = Owner.GetTemplate();
                if (template != null)
                {
                    var ctrl = template.TileControl;
                    if (ctrl != null)
                        font = ctrl.Font;
                }
                // With no font anywhere, _globalFont stays null and the next GetFont call tries
                // again.
                if (font == null)
                    return;
            }

            // choose global font requirements
            float fontSize = _fontSize;
            if (fontSize == 0f)
            {
                if (_fontBold == ThreeStateBoolean.Default &&
                    _fontItalic == ThreeStateBoolean.Default &&
                    _fontUnderline == ThreeStateBoolean.Default &&
                    _fontStrikeout == ThreeStateBoolean.Default)
                {
                    _globalFontRequireDispose = false;
                    _globalFont = font;
                    return;
                }
                // A style change at the default size keeps the base font's size, taken in points.
                fontSize = font.SizeInPoints;
            }

            // compute font style
            FontStyle style = font.Style;
            if (_fontBold == ThreeStateBoolean.True)
                style |= FontStyle.Bold;
            else if (_fontBold == ThreeStateBoolean.False)
                style &= ~FontStyle.Bold;

            if (_fontItalic == ThreeStateBoolean.True)
                style |= FontStyle.Italic;
            else if (_fontItalic == ThreeStateBoolean.False)
                style &= ~FontStyle.Italic;

            if (_fontUnderline == ThreeStateBoolean.True)
                style |= FontStyle.Underline;
            else if (_fontUnderline == ThreeStateBoolean.False)
                style &= ~FontStyle.Underline;

            if (_fontStrikeout == ThreeStateBoolean.True)
                style |= FontStyle.Strikeout;
            else if (_fontStrikeout == ThreeStateBoolean.False)
                style &= ~FontStyle.Strikeout;

            // create object
            _globalFont = new Font(font.FontFamily, fontSize, style);
            // The size passed above is in points, the Font constructor's default unit, which
            // matches SizeInPoints. This font was created here, so DisposeFont must dispose it.
            _globalFontRequireDispose = true;
        }

        /// <summary>
        /// Drops the cached font, disposing it only when this class created it. A reused base font
        /// or control font is only released from the cache. Called from Dispose and from every font
        /// setter.
        /// </summary>
        internal void DisposeFont()
        {
            if (_globalFont != null)
            {
                if (_globalFontRequireDispose)
                    _globalFont.Dispose();
                _globalFont = null;
            }
        }
        #endregion
    }
}
