using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	/// <summary>
	/// Defines the content of the tiles that use it: elements drawn in each tile, elements drawn
	/// over the slides, and the slides that the tiles cycle through.
	/// </summary>
#if (!SILVERLIGHT && !WPF)
	[DesignTimeVisible(false), ToolboxItem(false), DefaultProperty("Elements"), DefaultEvent("Paint")]
#endif
	public class Template : Component, ElementOwner
	{
		#region Fields

		private C1TileControl _tileControl;
		private readonly ElementCollection _elements;
		private readonly ElementCollection _topmostElements;
		private readonly SlideCollection _slides;
		private string _name = string.Empty;
		private bool _enabled = true;
		private IntValueSelector _enabledSelector = IntValueSelector.Unbound;
		private bool _isDisposed;

		#endregion

		/// <summary>Initializes a new instance of the Template class.</summary>
		public Template()
		{
			_elements = new ElementCollection(this);
			_topmostElements = new ElementCollection(this);
			_slides = new SlideCollection(this);
		}

		/// <summary>Releases the resources used by the template, its elements and its slides.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !_isDisposed)
			{
				_isDisposed = true;
				_slides.Clear(true);
				_topmostElements.Clear(true);
				_elements.Clear(true);
				C1TileControl tileControl = _tileControl;
				if (tileControl != null)
				{
					TemplateCollection templates = tileControl.Templates;
					if (templates.Contains(this)) templates.Remove(this);
					_tileControl = null;
					tileControl.InvalidateView();
				}
			}
			base.Dispose(disposing);
		}

		#region Object Model

		/// <summary>Gets a value indicating whether the template has been disposed of.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDisposed
		{
			get { return _isDisposed; }
		}

		/// <summary>Gets or sets the name of the template.</summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				ISite site = Site;
				return site == null ? _name : site.Name;
			}
			set
			{
				_name = value ?? string.Empty;
			}
		}

		internal string RawName
		{
			get { return _name; }
		}

		/// <summary>Gets a reference to the C1TileControl that owns the template.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1TileControl TileControl
		{
			get { return _tileControl; }
		}

		/// <summary>Gets the elements drawn in each tile that uses the template.</summary>
		[C1Category("Appearance")]
		[C1Description("Template.Elements", "The elements drawn in each tile that uses the template.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ElementCollection Elements
		{
			get { return _elements; }
		}

		/// <summary>Gets the elements drawn over the slides.</summary>
		[C1Category("Appearance")]
		[C1Description("Template.TopmostElements", "The elements drawn over the slides.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ElementCollection TopmostElements
		{
			get { return _topmostElements; }
		}

		/// <summary>Gets the slides that the tiles using the template cycle through.</summary>
		[C1Category("Appearance")]
		[C1Description("Template.Slides", "The slides that the tiles using the template cycle through.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SlideCollection Slides
		{
			get { return _slides; }
		}

		/// <summary>Indicates whether the tiles using the template are enabled, when EnabledSelector is Unbound.</summary>
		[C1Category("Behavior"), DefaultValue(true)]
		[C1Description("Template.Enabled", "Indicates whether the tiles using the template are enabled, when EnabledSelector is Unbound.")]
		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					InvalidateView();
				}
			}
		}

		/// <summary>Specifies which integer value of a tile tells whether it is enabled; Unbound uses Enabled.</summary>
		[C1Category("Behavior"), DefaultValue(IntValueSelector.Unbound)]
		[C1Description("Template.EnabledSelector", "Specifies which integer value of a tile tells whether it is enabled; Unbound uses Enabled.")]
		public IntValueSelector EnabledSelector
		{
			get { return _enabledSelector; }
			set
			{
				if (_enabledSelector != value)
				{
					_enabledSelector = value;
					InvalidateView();
				}
			}
		}

		/// <summary>Occurs when the template has drawn a tile or one of its slides.</summary>
		[C1Category("Appearance")]
		[C1Description("Template.Paint", "Occurs when the template has drawn a tile or one of its slides.")]
		public event EventHandler<TemplatePaintEventArgs> Paint;

		/// <summary>Raises the Paint event.</summary>
		protected virtual void OnPaint(TemplatePaintEventArgs e)
		{
			if (Paint != null) Paint(this, e);
		}

		#endregion

		#region ElementOwner

		Template ElementOwner.GetTemplate()
		{
			return this;
		}

		ElementCollection ElementOwner.GetChildren()
		{
			return _elements;
		}

		void ElementOwner.OnChildVisibilityChanged()
		{
			InvalidateView();
		}

		void ElementOwner.PerformLayout()
		{
			InvalidateView();
		}

		/// <summary>
		/// Makes every tile that uses the template render again.
		/// </summary>
		internal void InvalidateView()
		{
			C1TileControl tileControl = _tileControl;
			if (tileControl != null)
				tileControl.InvalidateTiles(this, false);
		}

		void ElementOwner.InvalidateView()
		{
			InvalidateView();
		}

		#endregion

		#region Internals

		internal void _SetTileControl(C1TileControl tileControl)
		{
			_tileControl = tileControl;
		}

		/// <summary>
		/// The slides changed, so every tile that uses the template starts its slide show again.
		/// </summary>
		internal void OnSlidesChanged()
		{
			C1TileControl tileControl = _tileControl;
			if (tileControl != null)
				tileControl.InvalidateTiles(this, true);
		}

		/// <summary>
		/// Draws one slide of the tile: the tile's background and the slide's elements.
		/// </summary>
		internal void DrawSlide(Graphics g, Tile tile, Slide slide)
		{
			Rectangle bounds = new Rectangle(0, 0, tile.Width, tile.Height);
			FillBackground(g, tile, bounds);
			DrawElements(g, tile, slide.Elements, bounds);
			OnPaint(new TemplatePaintEventArgs(g, bounds, tile, slide));
		}

		/// <summary>
		/// Draws the tile when it shows no slide: its background, the elements, then the topmost elements.
		/// </summary>
		internal void DrawWithoutSlides(Graphics g, Tile tile)
		{
			Rectangle bounds = new Rectangle(0, 0, tile.Width, tile.Height);
			FillBackground(g, tile, bounds);
			DrawElements(g, tile, _elements, bounds);
			DrawElements(g, tile, _topmostElements, bounds);
			OnPaint(new TemplatePaintEventArgs(g, bounds, tile));
		}

		/// <summary>
		/// Draws the bitmap of the current slide with the topmost elements over it.
		/// </summary>
		internal void DrawSlideBitmap(Graphics g, Tile tile, Bitmap slide)
		{
			Rectangle bounds = new Rectangle(0, 0, tile.Width, tile.Height);
			if (slide != null)
				g.DrawImageUnscaled(slide, 0, 0);
			DrawElements(g, tile, _topmostElements, bounds);
		}

		/// <summary>
		/// Draws the step alpha, from 0 to 1, of the transition from the previous slide's bitmap to
		/// the next one, with the topmost elements over it.
		/// </summary>
		internal void DrawTransition(Graphics g, Tile tile, Bitmap prev, Bitmap next, SlideTransition transition, double alpha)
		{
			Rectangle bounds = new Rectangle(0, 0, tile.Width, tile.Height);
			switch (transition)
			{
				case SlideTransition.PushFromBottom:
					int offset = (int)Math.Round(alpha * bounds.Height);
					if (prev != null)
						g.DrawImageUnscaled(prev, 0, -offset);
					if (next != null)
						g.DrawImageUnscaled(next, 0, bounds.Height - offset);
					break;
				default:
					if (next != null)
						g.DrawImageUnscaled(next, 0, 0);
					break;
			}
			DrawElements(g, tile, _topmostElements, bounds);
		}

		private static void FillBackground(Graphics g, Tile tile, Rectangle bounds)
		{
			using (SolidBrush brush = new SolidBrush(tile.GetBackColor()))
				g.FillRectangle(brush, bounds);
		}

		/// <summary>
		/// Lays the elements out in the bounds and paints them. Panels docked to an edge share the
		/// bounds one after another; every other element is placed in the whole bounds by its own
		/// alignment and margin.
		/// </summary>
		internal static void DrawElements(Graphics g, Tile tile, ElementCollection elements, Rectangle bounds)
		{
			Rectangle rest = bounds;
			for (int n = 0; n < elements.Count; n++)
			{
				BaseElement element = elements[n];
				PanelElement panel = element as PanelElement;
				if (panel != null && panel.Dock != DockStyle.None)
					panel.ArrangeDocked(g, tile, ref rest);
				else
					element.ArrangeElement(g, tile, bounds, Padding.Empty);
			}
			for (int n = 0; n < elements.Count; n++)
			{
				BaseElement element = elements[n];
				if (element.LayoutWidth > 0 && element.LayoutHeight > 0)
					element.PaintElement(g, tile);
			}
		}

		/// <summary>
		/// Drops the fonts cached by the text elements, so they follow a new control font.
		/// </summary>
		internal void ResetFonts()
		{
			ResetFonts(_elements);
			ResetFonts(_topmostElements);
			for (int n = 0; n < _slides.Count; n++)
				ResetFonts(_slides[n].Elements);
		}

		private static void ResetFonts(ElementCollection elements)
		{
			foreach (BaseElement element in elements)
			{
				TextElement text = element as TextElement;
				if (text != null)
					text.DisposeFont();
				PanelElement panel = element as PanelElement;
				if (panel != null)
					ResetFonts(panel.Children);
			}
		}

		#endregion

		#region Xml

		/// <summary>
		/// Reads the template's settings, elements, topmost elements and slides; missing settings
		/// read as their defaults.
		/// </summary>
		internal void ReadXml(XmlNode node)
		{
			Name = XmlUtil.Read(node, "name", string.Empty);
			Enabled = XmlUtil.Read(node, "enabled", true);
			string value = XmlUtil.Read(node, "enabledSelector", string.Empty);
			if (value.Length > 0)
				EnabledSelector = (IntValueSelector)Enum.Parse(typeof(IntValueSelector), value);
			else
				EnabledSelector = IntValueSelector.Unbound;
			TileHelper.LoadElements(node, _elements, "elements");
			TileHelper.LoadElements(node, _topmostElements, "topmostElements");
			XmlNode slides = node["slides"];
			if (slides != null)
			{
				foreach (XmlNode child in slides.ChildNodes)
				{
					if (child.NodeType != XmlNodeType.Element) continue;
					Slide slide = new Slide();
					slide.ReadXml(child);
					_slides.Add(slide);
				}
			}
		}

		/// <summary>
		/// Writes the template as a "template" element; settings at their defaults and empty
		/// collections are left out.
		/// </summary>
		internal void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("template");
			XmlUtil.Write(writer, "name", Name, string.Empty);
			XmlUtil.Write(writer, "enabled", _enabled, true);
			if (_enabledSelector != IntValueSelector.Unbound)
				writer.WriteAttributeString("enabledSelector", _enabledSelector.ToString());
			WriteElements(writer, _elements, "elements");
			WriteElements(writer, _topmostElements, "topmostElements");
			if (_slides.Count > 0)
			{
				writer.WriteStartElement("slides");
				for (int n = 0; n < _slides.Count; n++)
					_slides[n].WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the elements inside a child element of the given name, which TileHelper.LoadElements
		/// reads back; nothing is written for no elements.
		/// </summary>
		internal static void WriteElements(XmlWriter writer, ElementCollection elements, string name)
		{
			if (elements.Count == 0) return;
			writer.WriteStartElement(name);
			foreach (BaseElement element in elements)
				element.WriteXml(writer);
			writer.WriteEndElement();
		}

		#endregion
	}
}
