/*
 * Defines a panel in a tile template that holds child elements, lays them out in a row or column,
 * docks nested panels against its edges, paints an optional background, and saves itself to and
 * loads itself from XML. Property setters call NotifyOwner when a value changes, except that
 * Visible and BackColor stay silent while their selector is bound, because those values can
 * instead be read per Tile. Layout starts in ArrangeElement, or in ArrangeDocked for docked
 * panels. Both split the children with _SeparateChildren, measure the flowing ones once with
 * _UpdateUndockedChildrenSizes, shrink or pad the panel by the leftover space, measure again under
 * a temporarily swapped padding, and then place the docked children. PaintElement relies on the
 * Layout* values that this pass leaves behind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
    /// <summary>
    /// Presents a rectangle element that is used to arrange child elements.
    /// </summary>
    [DefaultProperty("Children")]
    public class PanelElement : BaseElement, ElementOwner
    {
        #region Fields

        /// <summary>
        /// Interior spacing taken off the panel rectangle before children are placed. NoPadding is
        /// the default, and ShouldSerializePadding and ResetPadding both treat it as the unset
        /// state.
        /// </summary>
        private Padding _padding = LayoutDefaults.NoPadding;
        /// <summary>
        /// Child collection, assigned only in the constructor and never replaced, so the Children
        /// getter always returns the same instance.
        /// </summary>
        private ElementCollection _children;
        /// <summary>
        /// Unbound means the panel's own BackColor is painted. Any other value makes _GetBackColor
        /// read a color from the Tile being painted.
        /// </summary>
        private BackColorSelector _backColorSelector = BackColorSelector.Unbound;
        private LayoutOrientation _orientation;
        /// <summary>
        /// None keeps the panel in its parent's flow. Any other value makes the parent place it
        /// through ArrangeDocked.
        /// </summary>
        private DockStyle _dock = DockStyle.None;

        /// <summary>
        /// Gap inserted between consecutive laid-out children. The value 5 matches the DefaultValue
        /// attribute and the fallback used when reading XML.
        /// </summary>
        private int _childSpacing = 5;
        /// <summary>
        /// Color.Empty means PaintElement fills no background.
        /// </summary>
        private Color _backColor = Color.Empty;
        /// <summary>
        /// Decides visibility only while _visibleSelector is Unbound; see IsVisible.
        /// </summary>
        private bool _visible = true;
        /// <summary>
        /// When bound, visibility is decided per Tile by a nonzero integer value, so one template
        /// can show the panel on some tiles and hide it on others.
        /// </summary>
        private IntValueSelector _visibleSelector = IntValueSelector.Unbound;

        #endregion Fields 

        #region Constructors

        public PanelElement()
        {
            _children = new ElementCollection(this);
        }

        #endregion Constructors 

        #region Properties

        [C1Category("Behavior")]
        [C1Description("PanelElement.Visible", "Indicates whether the panel element is visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return _visible; }
            set
            {
                // While a selector is bound the flag does not affect what is drawn, so no
                // notification is raised. The value is still stored and takes effect once the
                // selector returns to Unbound, and that change notifies on its own.
                if (_visible != value)
                {
                    _visible = value;
                    if (_visibleSelector == IntValueSelector.Unbound)
                        NotifyOwner();
                }
            }
        }

        [C1Category("Behavior")]
        [C1Description("PanelElement.VisibleSelector", "Specifies which property of a Tile is checked to determine whether the panel is visible.")]
        [DefaultValue(IntValueSelector.Unbound)]
        public IntValueSelector VisibleSelector
        {
            get { return _visibleSelector; }
            set
            {
                if (_visibleSelector != value)
                {
                    _visibleSelector = value;
                    // Switching the source always notifies, because visibility may now be read
                    // from a different value.
                    NotifyOwner();
                }
            }
        }

        [C1Category("Appearance")]
        [C1Description("PanelElement.Children", "The collection of child elements contained in this panel element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("C1.Win.Tile.Design.ElementCollectionEditor", typeof(UITypeEditor))]
        public ElementCollection Children
        {
            // Read-only: designer content serialization edits the items of this one collection
            // rather than replacing it.
            get { return _children; }
        }

        [C1Category("Layout")]
        [C1Description("PanelElement.Orientation", "Indicates whether the child elements are arranged horizontally or vertically.")]
        [DefaultValue(LayoutOrientation.Horizontal)]
        public LayoutOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    // Orientation decides whether _UpdateUndockedChildrenSizes advances children
                    // along X or along Y, and which fixed dimension lets an image child stay in
                    // the flowing list.
                    NotifyOwner();
                }
            }
        }

        [C1Category("Layout")]
        [C1Description("PanelElement.ChildSpacing", "Specifies the amount of space between child elements.")]
        [DefaultValue(5)]
        public int ChildSpacing
        {
            get { return _childSpacing; }
            set
            {
                // Values below 0 or above 10000 go to the TileHelper throw helpers before anything
                // is stored. The equality check below then skips notification when the value is
                // unchanged.
                if (value < 0)
                    TileHelper.ThrowGreaterOrEqualRequired("ChildSpacing", value, 0);
                if (value > 10000)
                    TileHelper.ThrowLessOrEqualRequired("ChildSpacing", value, 10000);
                if (_childSpacing != value)
                {
                    _childSpacing = value;
                    NotifyOwner();
                }
            }
        }

        [C1Category("Appearance")]
        [C1Description("PanelElement.BackColor", "Specifies the background color of the panel element.")]
        [Localizable(true)]
        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                if (_backColor != value)
                {
                    _backColor = value;
                    // Same rule as Visible: while BackColorSelector is bound, _GetBackColor
                    // ignores this color, so a change notifies only when this color is the one
                    // actually painted.
                    if (_backColorSelector == BackColorSelector.Unbound)
                        NotifyOwner();
                }
            }
        }

        [C1Category("Appearance")]
        [C1Description("PanelElement.BackColorSelector", "Specifies which property of a Tile object behaves as the source of background color.")]
        [DefaultValue(BackColorSelector.Unbound)]
        public BackColorSelector BackColorSelector
        {
            get { return _backColorSelector; }
            set
            {
                if (_backColorSelector != value)
                {
                    _backColorSelector = value;
                    NotifyOwner();
                }
            }
        }

        [C1Category("Layout")]
        [C1Description("PanelElement.Padding", "The interior spacing of the panel element.")]
        [Localizable(true)]
        public Padding Padding
        {
            get { return _padding; }
            set
            {
                // Padding is a struct compared by value, so assigning an equal padding raises no
                // notification.
                if (_padding != value)
                {
                    _padding = value;
                    NotifyOwner();
                }
            }
        }

        [C1Category("Layout")]
        [C1Description("PanelElement.Dock", "Specifies which panel borders are docked to its parent element.")]
        [DefaultValue(DockStyle.None)]
        public DockStyle Dock
        {
            get { return _dock; }
            set
            {
                // A change between None and an edge moves the panel between the flowing and docked
                // lists in the parent's _SeparateChildren.
                if (_dock != value)
                {
                    _dock = value;
                    NotifyOwner();
                }
            }
        }

        #endregion Properties 

        #region Methods

        // Protected Methods

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The children are then cleared with Clear(true), and only
            // on explicit disposal, not on the finalizer path.
            base.Dispose(disposing);
            if (disposing)
                _children.Clear(true);
        }
        protected override BaseElement CreateInstance()
        {
            return new PanelElement();
        }
        protected override void CopySettingsFrom(BaseElement element)
        {
            base.CopySettingsFrom(element);
            // The cast assumes the source is a PanelElement and throws InvalidCastException
            // otherwise. Fields are copied directly instead of through the setters, so no
            // NotifyOwner calls happen during the copy.
            var pe = (PanelElement)element;
            _padding = pe._padding;
            _orientation = pe._orientation;
            _childSpacing = pe._childSpacing;
            _backColor = pe._backColor;
            _backColorSelector = pe._backColorSelector;
            _dock = pe._dock;
            _visible = pe._visible;
            _visibleSelector = pe._visibleSelector;
            // Each child is cloned, not shared, so the copy owns its own tree. The clones are
            // appended after any children this panel already holds.
            foreach (BaseElement child in pe._children)
                _children.Add((BaseElement)child.Clone());
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool ShouldSerializeBackColor()
        {
            // Follows the ShouldSerialize pattern: BackColor is persisted only when set.
            // WriteAttributes uses the same check to decide whether to write the backColor
            // attribute.
            return !BackColor.IsEmpty;
        }
        protected bool ShouldSerializePadding()
        {
            // NoPadding counts as the default, matching the field's initial value and
            // ResetPadding.
            return Padding != LayoutDefaults.NoPadding;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool ShouldSerializeChildren()
        {
            // Also decides whether WriteContents writes a children element at all.
            return _children.Count > 0;
        }

        // ElementOwner Interface Implementation

        Template ElementOwner.GetTemplate()
        {
            // A panel not attached to an owner has no template and returns null.
            if (Owner != null)
                return Owner.GetTemplate();
            return null;
        }
        ElementCollection ElementOwner.GetChildren()
        {
            return _children;
        }
        void ElementOwner.OnChildVisibilityChanged()
        {
            // A child's visibility matters only when this panel itself can appear: either its own
            // flag is true or a bound selector decides visibility per tile. A hidden, unbound
            // panel swallows the change.
            if (_visible || _visibleSelector != IntValueSelector.Unbound)
                NotifyOwner();
        }
        /// <summary>
        /// A child changed, so the tiles showing the panel's owner render again.
        /// </summary>
        void ElementOwner.InvalidateView()
        {
            if (Owner != null)
                Owner.InvalidateView();
        }
        /// <summary>
        /// A child's layout settings changed, which is a layout change of this panel too.
        /// </summary>
        void ElementOwner.PerformLayout()
        {
            NotifyOwner();
        }

        // Public Methods

        public void ResetBackColor()
        {
            // Goes through the setter, so the owner is notified when the color actually changes
            // and the selector is Unbound.
            BackColor = Color.Empty;
        }
        public void ResetPadding()
        {
            // Goes through the setter as well, unlike SetPaddingSilently, so a real change
            // notifies the owner.
            Padding = LayoutDefaults.NoPadding;
        }

        // Internal Methods

        internal override string GetXmlName()
        {
            // Element name under which the panel is written to and read back from XML.
            return "panelElement";
        }
        internal override void ReadAttributes(XmlNode node)
        {
            base.ReadAttributes(node);
            // Every attribute is assigned even when missing, falling back to the property
            // defaults, so reading a node fully resets the panel instead of merging into its
            // current state. Setters are used, so each changed value notifies the owner.
            Visible = XmlUtil.Read(node, "visible", true);
            var value = XmlUtil.Read(node, "visibleSelector", string.Empty);
            if (value.Length > 0)
                VisibleSelector = (IntValueSelector)Enum.Parse(typeof(IntValueSelector), value);
            else
                VisibleSelector = IntValueSelector.Unbound;
            value = XmlUtil.Read(node, "orientation", string.Empty);
            if (value.Length > 0)
                Orientation = (LayoutOrientation)Enum.Parse(typeof(LayoutOrientation), value);
            else
                Orientation = LayoutOrientation.Horizontal;
            // Going through the ChildSpacing setter means values outside 0 to 10000 in XML hit the
            // same range check as code assignments.
            ChildSpacing = XmlUtil.Read(node, "childSpacing", 5);
            value = XmlUtil.Read(node, "backColor", string.Empty);
            if (value.Length > 0)
                BackColor = TileHelper.StringToColor(value);
            else
                ResetBackColor();
            value = XmlUtil.Read(node, "backColorSelector", string.Empty);
            if (value.Length > 0)
                BackColorSelector = (BackColorSelector)Enum.Parse(typeof(BackColorSelector), value);
            else
                BackColorSelector = BackColorSelector.Unbound;
            value = XmlUtil.Read(node, "padding", string.Empty);
            if (value.Length > 0)
            {
                // Padding is parsed with the invariant culture, so the text written by
                // WriteAttributes reads back the same whatever the machine's list separator.
                TypeConverter tc = TypeDescriptor.GetConverter(typeof(Padding));
                Padding = (Padding)tc.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, value);
            }
            else
                ResetPadding();
            value = XmlUtil.Read(node, "dock", string.Empty);
            if (value.Length > 0)
                Dock = (DockStyle)Enum.Parse(typeof(DockStyle), value);
            else
                Dock = DockStyle.None;
        }
        internal override void ReadContents(XmlNode node)
        {
            base.ReadContents(node);
            // Existing children are cleared first, so reading into a populated panel replaces its
            // children instead of appending. They are loaded from the nested children element that
            // WriteContents writes.
            _children.Clear(true);
            TileHelper.LoadElements(node, _children, "children");
        }
        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            // Visible and childSpacing pass their defaults, true and 5, to XmlUtil.Write. The
            // other attributes are written only when they differ from their defaults, using enum
            // names that ReadAttributes parses back.
            XmlUtil.Write(writer, "visible", Visible, true);
            if (VisibleSelector != IntValueSelector.Unbound)
                writer.WriteAttributeString("visibleSelector", VisibleSelector.ToString());
            if (Orientation != LayoutOrientation.Horizontal)
                writer.WriteAttributeString("orientation", Orientation.ToString());
            XmlUtil.Write(writer, "childSpacing", ChildSpacing, 5);
            if (ShouldSerializeBackColor())
                writer.WriteAttributeString("backColor", TileHelper.ColorToString(BackColor));
            if (BackColorSelector != BackColorSelector.Unbound)
                writer.WriteAttributeString("backColorSelector", BackColorSelector.ToString());
            if (ShouldSerializePadding())
            {
                // Uses the invariant culture, matching the parse in ReadAttributes.
                string value = TypeDescriptor.GetConverter(typeof(Padding)).ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, Padding);
                writer.WriteAttributeString("padding", value);
            }
            if (Dock != DockStyle.None)
                writer.WriteAttributeString("dock", Dock.ToString());
        }
        internal override void WriteContents(XmlWriter writer)
        {
            base.WriteContents(writer);
            // An empty panel writes no children element. ReadContents then still clears the
            // children and loads nothing.
            if (ShouldSerializeChildren())
            {
                writer.WriteStartElement("children");
                foreach (BaseElement child in Children)
                    child.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        internal override void Defaults(float dpi)
        {
            base.Defaults(dpi);

            // Each padding side and the child spacing are scaled for the given dpi through
            // TileHelper.ScaleByFactor. A new Padding is built because its constructor takes left,
            // top, right, bottom in that order. Fields are written directly, so no notification
            // fires and ChildSpacing's range check is not applied to the scaled value.
            var padding = _padding;
            int padLeft = padding.Left;
            int padRight = padding.Right;
            int padTop = padding.Top;
            int padBottom = padding.Bottom;
            TileHelper.ScaleByFactor(dpi, ref padLeft);
            TileHelper.ScaleByFactor(dpi, ref padRight);
            TileHelper.ScaleByFactor(dpi, ref padTop);
            TileHelper.ScaleByFactor(dpi, ref padBottom);
            _padding = new Padding(padLeft, padTop, padRight, padBottom);
            TileHelper.ScaleByFactor(dpi, ref _childSpacing);
            // Recurses so that every child, nested panels included, scales its own settings.
            foreach (BaseElement child in _children)
                child.Defaults(dpi);
        }

        internal void SetPaddingSilently(Padding padding)
        {
            // Bypasses the setter, so NotifyOwner is not called. The arrange methods use this to
            // swap in an enlarged padding for a second measuring pass and then restore the
            // original without starting another layout.
            _padding = padding;
        }

        /// <summary>
        /// Walks the nested panels so that every image element clears its cached image cells.
        /// </summary>
        internal void RefreshImages()
        {
            foreach (BaseElement child in _children)
            {
                var imageElement = child as ImageElement;
                if (imageElement != null)
                {
                    imageElement.ClearImageCache();
                }
                else
                {
                    var panelElement = child as PanelElement;
                    // Nested panels are walked recursively; children of any other type are passed
                    // over.
                    if (panelElement != null)
                        panelElement.RefreshImages();
                }
            }
        }

        internal override void PaintElement(Graphics graphics, Tile tile)
        {
            // An empty color, whether from an unset BackColor or from an empty tile color, means
            // no background is filled and only the children are drawn.
            Color bc = _GetBackColor(tile);
            if (!bc.IsEmpty)
            {
                Brush b = new SolidBrush(bc);
                // The fill covers the panel's whole laid-out rectangle, padding included, since
                // padding only narrows the area given to children.
                graphics.FillRectangle(b, LayoutX, LayoutY, LayoutWidth, LayoutHeight);
                b.Dispose();
            }

            foreach (BaseElement item in _children)
            {
                // Children that collapsed during arrangement, including those _SeparateChildren
                // zeroed and those that returned early without room, have a zero or negative size
                // and are skipped.
                if (item.LayoutWidth > 0 && item.LayoutHeight > 0)
                    item.PaintElement(graphics, tile);
            }
        }
        /// <summary>
        /// Lays out a panel docked to one edge of rect, which is passed by reference, and then cuts
        /// the used strip off rect. _UpdateDockedChildrenSizes calls this in child order, so each
        /// later docked sibling gets only what remains.
        /// </summary>
        internal void ArrangeDocked(Graphics graphics, Tile tile, ref Rectangle rect)
        {
            // An empty rect or a hidden panel collapses the panel to zero size and leaves rect
            // untouched, so later siblings keep the full area.
            if (rect.Width <= 0 || rect.Height <= 0 || !IsVisible(tile))
            {
                LayoutWidth = 0;
                LayoutHeight = 0;
                return;
            }
            List<BaseElement> undockedChildren = new List<BaseElement>();
            List<BaseElement> dockedChildren = new List<BaseElement>();
            _SeparateChildren(tile, undockedChildren, dockedChildren);

            bool stretchableWidth = false, stretchableHeight = false;
            // The panel starts as the whole rect; the switch below narrows it to the docked edge.
            LayoutWidth = rect.Width;
            LayoutHeight = rect.Height;
            LayoutX = rect.X;
            LayoutY = rect.Y;
            // Works on a local copy, so the right-to-left swap below never changes the stored
            // Dock.
            DockStyle dock = Dock;
            // Left and Right docking are swapped in right-to-left layout.
            if (tile.IsRightToLeft)
            {
                if (dock == DockStyle.Left)
                    dock = DockStyle.Right;
                else if (dock == DockStyle.Right)
                    dock = DockStyle.Left;
            }
            switch (dock)
            {
                case DockStyle.Left:
                    // With a fixed width the panel keeps at most that width at the left edge.
                    // Without one it starts at full width and is shrunk to its content later. If
                    // nothing flows inside it, the width drops to zero and the method returns
                    // before rect is changed.
                    if (FixedWidth > 0)
                    {
                        LayoutWidth = Math.Min(LayoutWidth, FixedWidth);
                    }
                    else
                    {
                        if (undockedChildren.Count == 0)
                        {
                            LayoutWidth = 0;
                            return;
                        }
                        stretchableWidth = true;
                    }
                    break;
                case DockStyle.Right:
                    if (FixedWidth > 0)
                    {
                        // The right-aligned position comes from moving to the right side and back
                        // by the clamped width. Example: rect X 10, width 200, FixedWidth 50 gives
                        // LayoutX 210, then width 50, then LayoutX 160.
                        LayoutX += LayoutWidth;
                        LayoutWidth = Math.Min(LayoutWidth, FixedWidth);
                        LayoutX -= LayoutWidth;
                    }
                    else
                    {
                        if (undockedChildren.Count == 0)
                        {
                            LayoutWidth = 0;
                            return;
                        }
                        stretchableWidth = true;
                    }
                    break;
                case DockStyle.Top:
                    if (FixedHeight > 0)
                    {
                        LayoutHeight = Math.Min(LayoutHeight, FixedHeight);
                    }
                    else
                    {
                        if (undockedChildren.Count == 0)
                        {
                            LayoutHeight = 0;
                            return;
                        }
                        stretchableHeight = true;
                    }
                    break;
                case DockStyle.Bottom:
                    if (FixedHeight > 0)
                    {
                        // Same pattern vertically. Example: rect Y 0, height 120, FixedHeight 40
                        // gives LayoutY 80 and height 40.
                        LayoutY += LayoutHeight;
                        LayoutHeight = Math.Min(LayoutHeight, FixedHeight);
                        LayoutY -= LayoutHeight;
                    }
                    else
                    {
                        if (undockedChildren.Count == 0)
                        {
                            LayoutHeight = 0;
                            return;
                        }
                        stretchableHeight = true;
                    }
                    break;
            }
            // First pass: the flowing children are measured inside the full panel rectangle. The
            // result is the leftover width and height, which can be zero or negative when the
            // content overflows.
            Rectangle rc0 = new Rectangle(LayoutX, LayoutY, LayoutWidth, LayoutHeight);
            Size size = _UpdateUndockedChildrenSizes(graphics, tile, rc0, undockedChildren);

            // Leftover space is used only when positive. Along a stretchable axis the panel
            // shrinks to its content. Along a fixed axis the panel keeps its size, and the
            // leftover is added to a working padding on the side chosen by AlignmentOfContents.
            if (size.Width > 0 || size.Height > 0)
            {
                Padding paddingWorking = Padding;
                Padding paddingSaved = paddingWorking;

                if (size.Width > 0)
                {
                    if (stretchableWidth)
                    {
                        // Example: a Left-docked panel given width 200 whose content leaves 80
                        // unused ends with width 120. For Right docking, LayoutX also advances by
                        // 80, so the panel stays flush with the right edge.
                        LayoutWidth -= size.Width;
                        if (dock == DockStyle.Right)
                            LayoutX += size.Width;
                    }
                    else
                    {
                        switch (AlignmentOfContents)
                        {
                            case ContentAlignment.TopLeft:
                            case ContentAlignment.MiddleLeft:
                            case ContentAlignment.BottomLeft:
                                paddingWorking.Right += size.Width;
                                break;
                            case ContentAlignment.TopCenter:
                            case ContentAlignment.MiddleCenter:
                            case ContentAlignment.BottomCenter:
                                // Centering splits the leftover and gives the odd pixel to the
                                // right side: a leftover of 31 adds 15 on the left and 16 on the
                                // right.
                                paddingWorking.Left += size.Width / 2;
                                paddingWorking.Right += size.Width - size.Width / 2;
                                break;
                            case ContentAlignment.TopRight:
                            case ContentAlignment.MiddleRight:
                            case ContentAlignment.BottomRight:
                                paddingWorking.Left += size.Width;
                                break;
                        }
                    }
                }
                if (size.Height > 0)
                {
                    if (stretchableHeight)
                    {
                        LayoutHeight -= size.Height;
                        if (dock == DockStyle.Bottom)
                            LayoutY += size.Height;
                    }
                    else
                    {
                        switch (AlignmentOfContents)
                        {
                            case ContentAlignment.TopLeft:
                            case ContentAlignment.TopCenter:
                            case ContentAlignment.TopRight:
                                paddingWorking.Bottom += size.Height;
                                break;
                            case ContentAlignment.MiddleLeft:
                            case ContentAlignment.MiddleCenter:
                            case ContentAlignment.MiddleRight:
                                paddingWorking.Top += size.Height / 2;
                                paddingWorking.Bottom += size.Height - size.Height / 2;
                                break;
                            case ContentAlignment.BottomLeft:
                            case ContentAlignment.BottomCenter:
                            case ContentAlignment.BottomRight:
                                paddingWorking.Top += size.Height;
                                break;
                        }
                    }
                }
                // Second pass with the working padding in place, so children are positioned inside
                // the final rectangle. The silent setter keeps the temporary padding from
                // notifying, and paddingSaved puts the real padding back afterwards.
                rc0 = new Rectangle(LayoutX, LayoutY, LayoutWidth, LayoutHeight);
                SetPaddingSilently(paddingWorking);
                _UpdateUndockedChildrenSizes(graphics, tile, rc0, undockedChildren);
                SetPaddingSilently(paddingSaved);
            }
            // Cuts the panel's final size off rect. For Left and Top the origin moves past the
            // panel; for Right and Bottom only the size shrinks, because the panel sits at the far
            // side. Example: rect (0,0,200,100) with a Left-docked width of 50 leaves
            // (50,0,150,100).
            switch (dock)
            {
                case DockStyle.Left:
                    rect.Width -= LayoutWidth;
                    rect.X += LayoutWidth;
                    break;
                case DockStyle.Right:
                    rect.Width -= LayoutWidth;
                    break;
                case DockStyle.Top:
                    rect.Height -= LayoutHeight;
                    rect.Y += LayoutHeight;
                    break;
                case DockStyle.Bottom:
                    rect.Height -= LayoutHeight;
                    break;
            }
            // Docked children are placed last, inside the final panel rectangle, so they work
            // within the space the panel kept after shrinking.
            _UpdateDockedChildrenSizes(graphics, tile, rc0, dockedChildren);
        }
        /// <summary>
        /// Places a panel that flows inside its parent. A set FixedWidth or FixedHeight is passed
        /// to TileHelper.ArrangeHorizontal or ArrangeVertical. An unset one stretches across rect,
        /// less this panel's margin and parentMargin, and is then shrunk to the content.
        /// </summary>
        internal override void ArrangeElement(Graphics graphics, Tile tile, Rectangle rect, Padding parentMargin)
        {
            if (rect.Width <= 0 || rect.Height <= 0 || !IsVisible(tile))
            {
                LayoutWidth = 0;
                LayoutHeight = 0;
                return;
            }

            // A FixedWidth or FixedHeight of zero means the panel is sized from rect and its
            // content.
            LayoutWidth = FixedWidth;
            LayoutHeight = FixedHeight;
            List<BaseElement> undockedChildren = new List<BaseElement>();
            List<BaseElement> dockedChildren = new List<BaseElement>();
            _SeparateChildren(tile, undockedChildren, dockedChildren);
            // With no flowing children, a panel missing either fixed dimension has nothing to size
            // from and keeps a zero dimension, so the parent's PaintElement skips it. Its docked
            // children are not arranged in that case.
            if (undockedChildren.Count == 0)
            {
                if (LayoutWidth == 0 || LayoutHeight == 0)
                    return;
            }
            bool stretchableWidth = false, stretchableHeight = false;

            bool rtl = tile.IsRightToLeft;
            // The margin is mirrored in right-to-left layout, so the left margin applies on the
            // right side.
            var tileMargin = TileHelper.MirrorPadding(Margin, rtl);

            if (LayoutWidth > 0)
            {
                TileHelper.ArrangeHorizontal(this, rtl, rect, parentMargin);
            }
            else
            {
                LayoutX = rect.X + tileMargin.Left + parentMargin.Left;
                // Example: rect width 300, margin 10 on each side and parentMargin 5 on each side
                // give LayoutX = rect.X + 15 and LayoutWidth 270. A non-positive width returns
                // with the panel collapsed.
                LayoutWidth = rect.Width - tileMargin.Horizontal - parentMargin.Horizontal;
                if (LayoutWidth <= 0)
                    return;
                stretchableWidth = true;
            }
            if (LayoutHeight > 0)
            {
                TileHelper.ArrangeVertical(this, rect, parentMargin);
            }
            else
            {
                LayoutY = rect.Y + tileMargin.Top + parentMargin.Top;
                LayoutHeight = rect.Height - tileMargin.Vertical - parentMargin.Vertical;
                if (LayoutHeight <= 0)
                    return;
                stretchableHeight = true;
            }
            Rectangle rc0 = new Rectangle(LayoutX, LayoutY, LayoutWidth, LayoutHeight);
            Size size = _UpdateUndockedChildrenSizes(graphics, tile, rc0, undockedChildren);

            if (size.Width > 0 || size.Height > 0)
            {
                Padding paddingWorking = Padding;
                Padding paddingSaved = paddingWorking;

                if (size.Width > 0)
                {
                    if (stretchableWidth)
                    {
                        // The helper is called again now that LayoutWidth holds a positive
                        // shrunken value, so horizontal placement is redone for the content width.
                        LayoutWidth -= size.Width;
                        TileHelper.ArrangeHorizontal(this, rtl, rect, parentMargin);
                    }
                    else
                    {
                        switch (AlignmentOfContents)
                        {
                            case ContentAlignment.TopLeft:
                            case ContentAlignment.MiddleLeft:
                            case ContentAlignment.BottomLeft:
                                paddingWorking.Right += size.Width;
                                break;
                            case ContentAlignment.TopCenter:
                            case ContentAlignment.MiddleCenter:
                            case ContentAlignment.BottomCenter:
                                paddingWorking.Left += size.Width / 2;
                                paddingWorking.Right += size.Width - size.Width / 2;
                                break;
                            case ContentAlignment.TopRight:
                            case ContentAlignment.MiddleRight:
                            case ContentAlignment.BottomRight:
                                paddingWorking.Left += size.Width;
                                break;
                        }
                    }
                }
                if (size.Height > 0)
                {
                    if (stretchableHeight)
                    {
                        LayoutHeight -= size.Height;
                        TileHelper.ArrangeVertical(this, rect, parentMargin);
                    }
                    else
                    {
                        switch (AlignmentOfContents)
                        {
                            case ContentAlignment.TopLeft:
                            case ContentAlignment.TopCenter:
                            case ContentAlignment.TopRight:
                                paddingWorking.Bottom += size.Height;
                                break;
                            case ContentAlignment.MiddleLeft:
                            case ContentAlignment.MiddleCenter:
                            case ContentAlignment.MiddleRight:
                                paddingWorking.Top += size.Height / 2;
                                paddingWorking.Bottom += size.Height - size.Height / 2;
                                break;
                            case ContentAlignment.BottomLeft:
                            case ContentAlignment.BottomCenter:
                            case ContentAlignment.BottomRight:
                                paddingWorking.Top += size.Height;
                                break;
                        }
                    }
                }
                // The rectangle is rebuilt because LayoutX, LayoutY, LayoutWidth and LayoutHeight may have
                // changed above.
                rc0 = new Rectangle(LayoutX, LayoutY, LayoutWidth, LayoutHeight);
                SetPaddingSilently(paddingWorking);
                _UpdateUndockedChildrenSizes(graphics, tile, rc0, undockedChildren);
                SetPaddingSilently(paddingSaved);
            }
            // rc0 is the second-pass rectangle when there was positive leftover, otherwise the
            // first-pass one.
            _UpdateDockedChildrenSizes(graphics, tile, rc0, dockedChildren);
        }

        // Private Methods

        private void _SeparateChildren(Tile tile, List<BaseElement> undockedChildren, List<BaseElement> dockedChildren)
        {
            // Sorts children into those that flow in a row or column and those arranged afterwards
            // against the panel rectangle. Any child with nothing to show has its size zeroed, so
            // PaintElement skips it. Children that are not text, image or panel elements are added
            // to neither list.
            ElementCollection items = _children;
            for (int i = 0; i < items.Count; i++)
            {
                BaseElement item = items[i];
                var textElement = item as TextElement;
                if (textElement != null)
                {
                    // A text element flows when both its dimensions are fixed or it has non-empty
                    // text for this tile; otherwise it collapses. The && binds tighter than the
                    // ||.
                    if (textElement.FixedWidth > 0 && textElement.FixedHeight > 0 || textElement.GetText(tile).Length > 0)
                        undockedChildren.Add(item);
                    else
                    {
                        item.LayoutWidth = 0;
                        item.LayoutHeight = 0;
                    }
                    continue;
                }
                var imageElement = item as ImageElement;
                if (imageElement != null)
                {
                    ForeImageLayout layout = imageElement.ImageLayout;
                    // A ClipNoPadding image that has an image goes to the docked list.
                    // _UpdateDockedChildrenSizes then arranges it against the full panel
                    // rectangle, with the panel's padding passed as parentMargin.
                    if (layout == ForeImageLayout.ClipNoPadding)
                    {
                        if (imageElement.GetImage(tile) != null)
                            dockedChildren.Add(item);
                        else
                        {
                            item.LayoutWidth = 0;
                            item.LayoutHeight = 0;
                        }
                        continue;
                    }
                    // An image flows when its extent along the layout direction is known. That
                    // holds when both dimensions are fixed, for NoFit, for a fixed width in a
                    // horizontal panel or a fixed height in a vertical one, or for any fixed
                    // dimension with ScaleInner or ScaleOuter. Other images go to the docked list.
                    bool fixedWidth = imageElement.FixedWidth > 0;
                    bool fixedHeight = imageElement.FixedHeight > 0;
                    // An image missing for this tile collapses unless both dimensions are fixed;
                    // in that case the reserved box still flows.
                    if ((!fixedWidth || !fixedHeight) && imageElement.GetImage(tile) == null)
                    {
                        item.LayoutWidth = 0;
                        item.LayoutHeight = 0;
                    }
                    else if (fixedWidth && fixedHeight ||
                      layout == ForeImageLayout.NoFit ||
                      fixedWidth && Orientation == LayoutOrientation.Horizontal ||
                      fixedHeight && Orientation == LayoutOrientation.Vertical ||
                      (fixedWidth || fixedHeight) && (layout == ForeImageLayout.ScaleInner || layout == ForeImageLayout.ScaleOuter))
                        undockedChildren.Add(item);
                    else
                        dockedChildren.Add(item);
                    continue;
                }
                var panelElement = item as PanelElement;
                if (panelElement != null)
                {
                    // Hidden nested panels collapse. Visible ones flow when Dock is None and are
                    // otherwise laid out against an edge by ArrangeDocked.
                    if (!panelElement.IsVisible(tile))
                    {
                        item.LayoutWidth = 0;
                        item.LayoutHeight = 0;
                    }
                    else if (panelElement.Dock == DockStyle.None)
                        undockedChildren.Add(item);
                    else
                        dockedChildren.Add(item);
                }
            }
        }
        /// <summary>
        /// Lays out the flowing children one after another inside the padded rect and returns the
        /// space left over. In a horizontal panel that is the remaining width and the height minus
        /// the tallest counted child. In a vertical panel it is the width minus the widest counted
        /// child and the remaining height. Callers check it against zero to decide whether to
        /// shrink or pad.
        /// </summary>
        private Size _UpdateUndockedChildrenSizes(Graphics graphics, Tile tile, Rectangle rect, List<BaseElement> children)
        {
            bool rtl = tile.IsRightToLeft;
            // Padding is mirrored, so left and right padding swap in right-to-left layout.
            var tileMargin = TileHelper.MirrorPadding(Padding, rtl);
            // rect is a copy, so the narrowing here and the advancing below never reach the
            // caller's rectangle.
            rect.Width -= tileMargin.Horizontal;
            rect.X += tileMargin.Left;
            rect.Height -= tileMargin.Vertical;
            rect.Y += tileMargin.Top;
            if (Orientation == LayoutOrientation.Horizontal)
            {
                int maxBottom = 0;
                for (int i = 0; i < children.Count; i++)
                {
                    int spacing = ChildSpacing;
                    // Spacing is inserted before every child except the first. If that child then
                    // collapses, the spacing is taken back, so hidden children leave no double
                    // gap.
                    if (i > 0)
                    {
                        // In right-to-left layout the X origin is not advanced; only the width
                        // shrinks, so each child is arranged in the remaining area measured from
                        // the same origin.
                        if (!rtl)
                            rect.X += spacing;
                        rect.Width -= spacing;
                    }
                    BaseElement child = children[i];
                    ContentAlignment origAlignment = child.Alignment;
                    //restricting x to the left
                    switch (origAlignment)
                    {
                        case ContentAlignment.TopCenter:
                        case ContentAlignment.TopRight:
                            child.SetAlignment(ContentAlignment.TopLeft);
                            break;
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.MiddleRight:
                            child.SetAlignment(ContentAlignment.MiddleLeft);
                            break;
                        case ContentAlignment.BottomCenter:
                        case ContentAlignment.BottomRight:
                            child.SetAlignment(ContentAlignment.BottomLeft);
                            break;
                    }
                    // Each child is arranged with an empty parent margin, and its own margin is
                    // added to the advance below. Alignment is restored immediately, so the
                    // template's setting is unchanged afterwards.
                    child.ArrangeElement(graphics, tile, rect, Padding.Empty);
                    child.SetAlignment(origAlignment);
                    if (child.LayoutWidth <= 0 || child.LayoutHeight <= 0)
                    {
                        if (i > 0)
                        {
                            if (!rtl)
                                rect.X -= spacing;
                            rect.Width += spacing;
                        }
                        continue;
                    }
                    // Example: spacing 5, inner width 200, two children 50 and 60 wide without
                    // margins. The width goes 200, 150, 145, 85, so the returned width is 85.
                    int colWidth = child.LayoutWidth + child.Margin.Horizontal;
                    if (!rtl)
                        rect.X += colWidth;
                    rect.Width -= colWidth;

                    var imageChild = child as ImageElement;
                    if (imageChild != null)
                    {
                        ForeImageLayout layout = imageChild.ImageLayout;
                        // Image children sized from the panel in the cross direction do not count
                        // toward maxBottom. Only NoFit images, images with a fixed height, and
                        // fixed-width ScaleInner or ScaleOuter images raise it.
                        if (layout != ForeImageLayout.NoFit &&
                          child.FixedHeight == 0 && (child.FixedWidth == 0 || layout != ForeImageLayout.ScaleInner && layout != ForeImageLayout.ScaleOuter))
                            continue;
                    }
                    maxBottom = Math.Max(maxBottom, child.LayoutHeight + child.Margin.Vertical);
                }
                // Continuing the example, heights of 40 and 30 in an inner height of 100 give
                // maxBottom 40 and a result of Size(85, 60).
                return new Size(rect.Width, rect.Height - maxBottom);
            }
            // Vertical orientation repeats the loop along Y. Right-to-left needs no special case
            // here because children advance downward.
            int maxRight = 0;
            for (int i = 0; i < children.Count; i++)
            {
                int spacing = ChildSpacing;
                if (i > 0)
                {
                    rect.Y += spacing;
                    rect.Height -= spacing;
                }
                BaseElement child = children[i];
                ContentAlignment origAlignment = child.Alignment;
                //restricting y to the top
                switch (origAlignment)
                {
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        child.SetAlignment(ContentAlignment.TopLeft);
                        break;
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        child.SetAlignment(ContentAlignment.TopCenter);
                        break;
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        child.SetAlignment(ContentAlignment.TopRight);
                        break;
                }
                child.ArrangeElement(graphics, tile, rect, Padding.Empty);
                child.SetAlignment(origAlignment);
                if (child.LayoutWidth <= 0 || child.LayoutHeight <= 0)
                {
                    if (i > 0)
                    {
                        rect.Y -= spacing;
                        rect.Height += spacing;
                    }
                    continue;
                }
                int rowHeight = child.LayoutHeight + child.Margin.Vertical;
                rect.Y += rowHeight;
                rect.Height -= rowHeight;

                var imageChild = child as ImageElement;
                if (imageChild != null)
                {
                    ForeImageLayout layout = imageChild.ImageLayout;
                    if (layout != ForeImageLayout.NoFit &&
                      child.FixedWidth == 0 && (child.FixedHeight == 0 || layout != ForeImageLayout.ScaleInner && layout != ForeImageLayout.ScaleOuter))
                        continue;
                }
                maxRight = Math.Max(maxRight, child.LayoutWidth + child.Margin.Horizontal);
            }
            // Leftover width is the inner width minus the widest counted child, including its
            // margin.
            return new Size(rect.Width - maxRight, rect.Height);
        }
        private void _UpdateDockedChildrenSizes(Graphics graphics, Tile tile, Rectangle rect, List<BaseElement> children)
        {
            // Docked panels share one padded rectangle passed by reference, so each takes an edge
            // strip and leaves less for the next, in collection order. Other docked children, such
            // as images, are arranged against the full panel rectangle with the padding supplied
            // as parentMargin.
            var tileMargin = TileHelper.MirrorPadding(Padding, tile.IsRightToLeft);
            Rectangle rectInner = rect;
            rectInner.X += tileMargin.Left;
            rectInner.Width -= tileMargin.Horizontal;
            rectInner.Y += tileMargin.Top;
            rectInner.Height -= tileMargin.Vertical;
            foreach (var child in children)
            {
                var childPanel = child as PanelElement;
                if (childPanel != null)
                {
                    if (childPanel.Dock != DockStyle.None)
                        childPanel.ArrangeDocked(graphics, tile, ref rectInner);
                    else
                        child.ArrangeElement(graphics, tile, rect, tileMargin);
                }
                else
                    child.ArrangeElement(graphics, tile, rect, tileMargin);
            }
        }

        private bool IsVisible(Tile tile)
        {
            // Default reads tile.IntValue, and IntValue1 to IntValue5 read the matching tile
            // value; any nonzero value shows the panel. Unbound falls back to the Visible flag,
            // and values not listed count as visible.
            switch (VisibleSelector)
            {
                case IntValueSelector.Default:
                    return tile.IntValue != 0;
                case IntValueSelector.Unbound:
                    return Visible;
                case IntValueSelector.IntValue1:
                    return tile.IntValue1 != 0;
                case IntValueSelector.IntValue2:
                    return tile.IntValue2 != 0;
                case IntValueSelector.IntValue3:
                    return tile.IntValue3 != 0;
                case IntValueSelector.IntValue4:
                    return tile.IntValue4 != 0;
                case IntValueSelector.IntValue5:
                    return tile.IntValue5 != 0;
                default:
                    return true;
            }
        }

        private Color _GetBackColor(Tile tile)
        {
            // Unbound paints the panel's own BackColor. Default asks the tile for its background
            // color, and BackColor1 to BackColor5 read the matching tile properties. Any value not
            // listed reaches the Color.Magenta return below.
            switch (BackColorSelector)
            {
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
            return Color.Magenta;
        }
        #endregion Methods 
    }
}
