using System;
using System.ComponentModel;
using System.Xml;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents one slide of a template: elements that the tiles show in turn with the other
	/// slides, and the timing and transition of the change to it.
	/// </summary>
	[DefaultProperty("Elements")]
	public class Slide : IDisposable, ElementOwner
	{
		#region Fields

		private Template _template;
		private readonly ElementCollection _elements;
		private int _advanceSlideAfter = LayoutDefaults.FiveSecondsMs;
		private int _advanceVariance = LayoutDefaults.ShortDelayMs;
		private SlideTransition _transition = LayoutDefaults.SlideEntryTransition;
		private int _transitionDuration = LayoutDefaults.OneSecondMs;
		private double _transitionAcceleration = 1d;

		#endregion

		/// <summary>Initializes a new instance of the Slide class.</summary>
		public Slide()
		{
			_elements = new ElementCollection(this);
		}

		/// <summary>Releases the slide's elements and removes it from its template.</summary>
		public void Dispose()
		{
			Template template = _template;
			if (template != null && template.Slides.Contains(this))
				template.Slides.Remove(this);
			_template = null;
			_elements.Clear(true);
		}

		#region Object Model

		/// <summary>Gets the template that holds the slide.</summary>
		[Browsable(false)]
		public Template Template
		{
			get { return _template; }
		}

		/// <summary>Gets the elements of the slide.</summary>
		[C1Category("Appearance")]
		[C1Description("Slide.Elements", "The elements of the slide.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ElementCollection Elements
		{
			get { return _elements; }
		}

		/// <summary>Specifies how long the slide is shown, in milliseconds.</summary>
		[C1Category("Behavior"), DefaultValue(LayoutDefaults.FiveSecondsMs)]
		[C1Description("Slide.AdvanceSlideAfter", "Specifies how long the slide is shown, in milliseconds.")]
		public int AdvanceSlideAfter
		{
			get { return _advanceSlideAfter; }
			set
			{
				if (value < 0) TileHelper.ThrowGreaterOrEqualRequired("AdvanceSlideAfter", value, 0);
				_advanceSlideAfter = value;
			}
		}

		/// <summary>Specifies the largest random time, in milliseconds, added to AdvanceSlideAfter.</summary>
		[C1Category("Behavior"), DefaultValue(LayoutDefaults.ShortDelayMs)]
		[C1Description("Slide.AdvanceVariance", "Specifies the largest random time, in milliseconds, added to AdvanceSlideAfter.")]
		public int AdvanceVariance
		{
			get { return _advanceVariance; }
			set
			{
				if (value < 0) TileHelper.ThrowGreaterOrEqualRequired("AdvanceVariance", value, 0);
				_advanceVariance = value;
			}
		}

		/// <summary>Specifies how the slide replaces the previous one.</summary>
		[C1Category("Behavior"), DefaultValue(LayoutDefaults.SlideEntryTransition)]
		[C1Description("Slide.Transition", "Specifies how the slide replaces the previous one.")]
		public SlideTransition Transition
		{
			get { return _transition; }
			set { _transition = value; }
		}

		/// <summary>Specifies the duration of the transition, in milliseconds.</summary>
		[C1Category("Behavior"), DefaultValue(LayoutDefaults.OneSecondMs)]
		[C1Description("Slide.TransitionDuration", "Specifies the duration of the transition, in milliseconds.")]
		public int TransitionDuration
		{
			get { return _transitionDuration; }
			set
			{
				if (value < 0) TileHelper.ThrowGreaterOrEqualRequired("TransitionDuration", value, 0);
				_transitionDuration = value;
			}
		}

		/// <summary>Specifies the acceleration of the transition: 1 moves evenly, larger values start slowly.</summary>
		[C1Category("Behavior"), DefaultValue(1d)]
		[C1Description("Slide.TransitionAcceleration", "Specifies the acceleration of the transition: 1 moves evenly, larger values start slowly.")]
		public double TransitionAcceleration
		{
			get { return _transitionAcceleration; }
			set { _transitionAcceleration = value; }
		}

		#endregion

		#region ElementOwner

		Template ElementOwner.GetTemplate()
		{
			return _template;
		}

		ElementCollection ElementOwner.GetChildren()
		{
			return _elements;
		}

		/// <summary>
		/// The slide's elements changed: the tiles render their slides again and keep their place
		/// in the slide show.
		/// </summary>
		void ElementOwner.OnChildVisibilityChanged()
		{
			if (_template != null) _template.InvalidateView();
		}

		void ElementOwner.InvalidateView()
		{
			if (_template != null) _template.InvalidateView();
		}

		void ElementOwner.PerformLayout()
		{
			if (_template != null) _template.InvalidateView();
		}

		#endregion

		internal void SetTemplate(Template template)
		{
			_template = template;
		}

		#region Xml

		/// <summary>
		/// Reads the slide's timing and transition and its elements; missing settings read as their
		/// defaults.
		/// </summary>
		internal void ReadXml(XmlNode node)
		{
			AdvanceSlideAfter = XmlUtil.Read(node, "advanceSlideAfter", LayoutDefaults.FiveSecondsMs);
			AdvanceVariance = XmlUtil.Read(node, "advanceVariance", LayoutDefaults.ShortDelayMs);
			string value = XmlUtil.Read(node, "transition", string.Empty);
			if (value.Length > 0)
				Transition = (SlideTransition)Enum.Parse(typeof(SlideTransition), value);
			else
				Transition = LayoutDefaults.SlideEntryTransition;
			TransitionDuration = XmlUtil.Read(node, "transitionDuration", LayoutDefaults.OneSecondMs);
			value = XmlUtil.Read(node, "transitionAcceleration", string.Empty);
			TransitionAcceleration = value.Length > 0 ? XmlConvert.ToDouble(value) : 1d;
			TileHelper.LoadElements(node, _elements, "elements");
		}

		/// <summary>
		/// Writes the slide as a "slide" element; settings at their defaults and no elements are
		/// left out.
		/// </summary>
		internal void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("slide");
			XmlUtil.Write(writer, "advanceSlideAfter", _advanceSlideAfter, LayoutDefaults.FiveSecondsMs);
			XmlUtil.Write(writer, "advanceVariance", _advanceVariance, LayoutDefaults.ShortDelayMs);
			if (_transition != LayoutDefaults.SlideEntryTransition)
				writer.WriteAttributeString("transition", _transition.ToString());
			XmlUtil.Write(writer, "transitionDuration", _transitionDuration, LayoutDefaults.OneSecondMs);
			if (_transitionAcceleration != 1d)
				writer.WriteAttributeString("transitionAcceleration", XmlConvert.ToString(_transitionAcceleration));
			Template.WriteElements(writer, _elements, "elements");
			writer.WriteEndElement();
		}

		#endregion
	}
}
