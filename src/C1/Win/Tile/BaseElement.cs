/*
 * BaseElement holds the layout settings every tile element shares: description, margin, two
 * alignments and a fixed width and height, plus the position and size found by the last layout and
 * a link to its owning ElementOwner. Setters that change layout call NotifyOwner, which asks the
 * owner to lay out again. WriteXml writes a node named by GetXmlName, then attributes (skipping
 * defaults), then contents; ReadXml reads them back in the same order, and subclasses extend both
 * through the virtual hooks. Clone pairs CreateInstance with CopySettingsFrom, and Dispose
 * detaches the element from its owner's lists.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

using C1.Framework;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
    #region BaseElement class

    /// <summary>
    /// Provides a base class for tile elements.
    /// </summary>
    public abstract class BaseElement : IDisposable, ICloneable
    {
        private string _description;
        private Padding _margin;
        private ContentAlignment _alignment;
        private ContentAlignment _alignContent;
        /// <summary>
        /// _width and _height back FixedWidth and FixedHeight; 0 is their default and is left out
        /// of XML.
        /// </summary>
        private int _width;
        private int _height;
        /// <summary>
        /// The owner to notify on layout changes; while it is null, changes are only stored.
        /// </summary>
        private ElementOwner _parent;

        #region protected

        /// <summary>
        /// Creates a new instance of <see cref="BaseElement"/> class.
        /// </summary>
        protected BaseElement() : base()
        {
            // These defaults must match the fallbacks in ReadAttributes and the skip checks in
            // WriteAttributes, or a round trip through XML would change the element.
            _description = string.Empty;
            _margin = LayoutDefaults.NoMargin;
            _alignment = ContentAlignment.MiddleCenter;
            _alignContent = ContentAlignment.TopLeft;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="BaseElement"/> and optionally releases
        /// the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only
        /// unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // dispose managed resources
            if (disposing)
            {
                // remove from collection
                if (_parent != null)
                {
                    // The template's topmost list is searched only when the element was not found
                    // among the regular children.
                    bool removed = false;

                    // remove from element collection
                    ElementCollection collection = _parent.GetChildren();
                    // An empty collection is skipped without calling Remove.
                    if (collection.Count > 0)
                        removed = collection.Remove(this);

                    // remove from topmost collection if template
                    if (!removed && _parent is Template)
                    {
                        collection = ((Template)_parent).TopmostElements;
                        if (collection.Count > 0)
                            collection.Remove(this);
                    }

                    // With the owner cleared, later property changes no longer trigger a layout on
                    // the old owner.
                    _parent = null;
                }
            }
        }

        /// <summary>
        /// Creates a new instance of the element.
        /// </summary>
        /// <returns>Element instance</returns>
        protected abstract BaseElement CreateInstance();

        /// <summary>
        /// Copies the settings of the specified element to this element.
        /// </summary>
        /// <param name="element">Source element</param>
        protected virtual void CopySettingsFrom(BaseElement element)
        {
            // Backing fields are copied directly, so neither range checks nor owner notification
            // run, and the owner and layout results are not copied.
            _description = element._description;
            _alignment = element._alignment;
            _alignContent = element._alignContent;
            _width = element._width;
            _height = element._height;
            _margin = element._margin;
        }

        #endregion

        #region internal

        internal ElementOwner Owner
        {
            get { return _parent; }
            // Assigning the owner does not add the element to any collection or start a layout.
            set { _parent = value; }
        }
                
        /// <summary>
        /// The element's width, height, X and Y at the last layout; they are neither written to nor
        /// read from XML by this class.
        /// </summary>
        internal int LayoutWidth { get; set; }
        internal int LayoutHeight { get; set; }
        internal int LayoutX { get; set; }
        internal int LayoutY { get; set; }

        /// <summary>
        /// Scales the margin edges and fixed size by factor through TileHelper.ScaleByFactor. Each
        /// edge goes through a local because ref cannot take a Padding property, and the margin is
        /// rebuilt afterwards. Fields are written directly, so the 0 to 10000 check and owner
        /// notification are skipped.
        /// </summary>
        internal virtual void Defaults(float factor)
        {
            int left = _margin.Left;
            int right = _margin.Right;
            int top = _margin.Top;
            int bottom = _margin.Bottom;
            TileHelper.ScaleByFactor(factor, ref left);
            TileHelper.ScaleByFactor(factor, ref right);
            TileHelper.ScaleByFactor(factor, ref top);
            TileHelper.ScaleByFactor(factor, ref bottom);
            _margin = new Padding(left, top, right, bottom);

            TileHelper.ScaleByFactor(factor, ref _width);
            TileHelper.ScaleByFactor(factor, ref _height);
        }

        internal void NotifyOwner()
        {
            if (_parent != null)
                _parent.PerformLayout();
        }

        internal abstract string GetXmlName();
        internal abstract void ArrangeElement(Graphics g, Tile tile, Rectangle bounds, Padding pad);
        internal abstract void PaintElement(Graphics g, Tile tile);

        /// <summary>
        /// Attributes are read before contents, the same order WriteXml writes them.
        /// </summary>
        internal void ReadXml(XmlNode node)
        {
            ReadAttributes(node);
            ReadContents(node);
        }

        /// <summary>
        /// Each missing attribute falls back to its default, so reading into an existing element
        /// leaves no old value behind. Values go through the public setters, so each change can
        /// notify the owner and the fixed size range checks apply to XML input as well.
        /// </summary>
        internal virtual void ReadAttributes(XmlNode node)
        {
            Description = XmlUtil.Read(node, "description", string.Empty);
            
            // margin
            TypeConverter conv;
            string value = XmlUtil.Read(node, "margin", string.Empty);
            if (value.Length > 0)
            {
                conv = TypeDescriptor.GetConverter(typeof(Padding));
                // The invariant culture matches WriteAttributes, so the margin string reads back
                // the same on any machine culture.
                Margin = (Padding)conv.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, value);
            }
            else ResetMargin();

            // alignment
            value = XmlUtil.Read(node, "alignment", string.Empty);
            // The alignment is stored as an enum name; Enum.Parse is case-sensitive here and
            // throws on a name it does not know.
            if (value.Length > 0)
                Alignment = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), value);
            else
                Alignment = ContentAlignment.MiddleCenter;

            // alignment of contents
            value = XmlUtil.Read(node, "alignmentOfContents", string.Empty);
            if (value.Length > 0)
                AlignmentOfContents = (ContentAlignment)Enum.Parse(typeof(ContentAlignment), value);
            else
                AlignmentOfContents = ContentAlignment.TopLeft;

            FixedWidth = XmlUtil.Read(node, "fixedWidth", 0);
            FixedHeight = XmlUtil.Read(node, "fixedHeight", 0);
        }

        internal virtual void ReadContents(XmlNode node)
        {
        }

        /// <summary>
        /// The node name comes from the subclass, so each element type writes its own tag.
        /// </summary>
        internal void WriteXml(XmlWriter writer)
        {
            // start element
            writer.WriteStartElement(GetXmlName());
            WriteAttributes(writer);
            WriteContents(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only values that differ from the defaults are written. For example, an Alignment of
        /// MiddleCenter writes no attribute, and ReadAttributes restores MiddleCenter when the
        /// attribute is absent.
        /// </summary>
        internal virtual void WriteAttributes(XmlWriter writer)
        {
            // common properties
            XmlUtil.Write(writer, "description", Description, string.Empty);

            if (ShouldSerializeMargin())
            {
                // Written with the invariant culture so ReadAttributes can parse it on any
                // machine.
                string value = TypeDescriptor.GetConverter(typeof(Padding)).ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, Margin);
                writer.WriteAttributeString("margin", value);
            }

            if (Alignment != ContentAlignment.MiddleCenter)
                writer.WriteAttributeString("alignment", Alignment.ToString());

            if (AlignmentOfContents != ContentAlignment.TopLeft)
                writer.WriteAttributeString("alignmentOfContents", AlignmentOfContents.ToString());

            XmlUtil.Write(writer, "fixedWidth", FixedWidth, 0);
            XmlUtil.Write(writer, "fixedHeight", FixedHeight, 0);
        }

        internal virtual void WriteContents(XmlWriter writer)
        {
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones the current <see cref="BaseElement"/> instance.
        /// </summary>
        /// <returns>Copy of the element</returns>
        public object Clone()
        {
            // Only the settings are copied. The clone has no owner, and its layout size and position
            // stay at zero.
            BaseElement elem = CreateInstance();
            // CreateInstance returns the concrete subclass, and CopySettingsFrom fills in the
            // shared settings along with any a subclass adds in its override.
            elem.CopySettingsFrom(this);
            return elem;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the <see cref="BaseElement"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region public

        [C1Category("Appearance")]
        [C1Description("BaseElement.Description", "Specifies the description for this element.")]
        [DefaultValue("")]
        public string Description
        {
            get { return _description; }
            // A null value is stored as the empty string, so Description is never null and matches
            // the empty default used in XML.
            set { _description = value == null ? string.Empty : value; }
        }

        [C1Category("Layout")]
        [C1Description("BaseElement.Margin", "The outer spacing of the element.")]
        [Localizable(true)]
        public Padding Margin
        {
            get { return _margin; }
            set
            {
                // The equality check keeps a set to the same value from causing a relayout.
                if (_margin != value)
                {
                    _margin = value;
                    NotifyOwner();
                }
            }
        }
        /// <summary>
        /// Used by WriteAttributes and by the designer to decide whether the margin differs from
        /// LayoutDefaults.NoMargin.
        /// </summary>
        protected bool ShouldSerializeMargin() { return Margin != LayoutDefaults.NoMargin; }
        /// <summary>
        /// Resets this property to its default value.
        /// </summary>
        public void ResetMargin() { Margin = LayoutDefaults.NoMargin; }

        [C1Category("Layout")]
        [C1Description("BaseElement.Alignment", "Specifies the alignment of element within its parent bounds.")]
        [DefaultValue(ContentAlignment.MiddleCenter)]
        public ContentAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                if (_alignment != value)
                {
                    _alignment = value;
                    NotifyOwner();
                }
            }
        }
        /// <summary>
        /// Sets the alignment without notifying the owner, so no relayout follows.
        /// </summary>
        internal void SetAlignment(ContentAlignment alignment) { _alignment = alignment; }

        [C1Category("Layout")]
        [C1Description("BaseElement.AlignmentOfContents", "Specifies the alignment of contents within the element.")]
        [DefaultValue(ContentAlignment.TopLeft)]
        public ContentAlignment AlignmentOfContents
        {
            get { return _alignContent; }
            set
            {
                if (_alignContent != value)
                {
                    _alignContent = value;
                    NotifyOwner();
                }
            }
        }

        [C1Category("Layout")]
        [C1Description("BaseElement.FixedWidth", "Specifies the fixed width of the contents, if appropriate. Set to 0 to calculate width dynamically.")]
        [DefaultValue(0)]
        public int FixedWidth
        {
            get { return _width; }
            set
            {
                // The accepted range is 0 to 10000 inclusive; values outside it go to the
                // TileHelper throw helpers before the field is touched.
                if (value < 0)
                    TileHelper.ThrowGreaterOrEqualRequired("FixedWidth", value, 0);
                if (value > 10000)
                    TileHelper.ThrowLessOrEqualRequired("FixedWidth", value, 10000);

                if (_width != value)
                {
                    _width = value;
                    NotifyOwner();
                }
            }
        }

        [C1Category("Layout")]
        [C1Description("BaseElement.FixedHeight", "Specifies the fixed height of the contents, if appropriate. Set to 0 to calculate height dynamically.")]
        [DefaultValue(0)]
        public int FixedHeight
        {
            get { return _height; }
            set
            {
                // Same 0 to 10000 bounds as FixedWidth, checked before any assignment.
                if (value < 0)
                    TileHelper.ThrowGreaterOrEqualRequired("FixedHeight", value, 0);
                if (value > 10000)
                    TileHelper.ThrowLessOrEqualRequired("FixedHeight", value, 10000);

                if (_height != value)
                {
                    _height = value;
                    // Changing the fixed height changes the space the element needs, so the owner
                    // is asked to lay out again.
                    NotifyOwner();
                }
            }
        }

        #endregion
    }

    #endregion
}
