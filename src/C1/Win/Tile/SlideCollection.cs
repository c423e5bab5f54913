using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents the collection of <see cref="C1.Win.Tile.Template.Slides"/> of the parent <see cref="C1.Win.Tile.Template"/>.
	/// </summary>
	public class SlideCollection : Collection<Slide>
	{
		Template _template;

		internal SlideCollection(Template template)
		{
			_template = template;
		}

		/// <summary>
		/// Removes all slides from the collection. Optionally, the slides are disposed.
		/// </summary>
		/// <param name="dispose">True to dispose slides, false to just remove them.</param>
		public void Clear(bool dispose)
		{
			if (dispose)
			{
				int count = Count;
				if (count > 0)
				{
					// Take a copy so the slides can be disposed after they have left the
					// collection and been detached.
					Slide[] items = new Slide[count];
					Items.CopyTo(items, 0);

					this.Clear();

					for (int i = 0; i < count; i++) items[i].Dispose();
				}
			}
			else this.Clear();
		}

		/// <summary>
		/// Internal. Inserts a slide into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which slide should be inserted.</param>
		/// <param name="slide">The slide to insert.</param>
		protected override void InsertItem(int index, Slide slide)
		{
			if (slide == null) throw new ArgumentNullException("slide");

			// Parenting runs before the base insert, so a slide that already has a template throws
			// before the collection changes.
			SetTemplateParent(slide);
			base.InsertItem(index, slide);
			_template.OnSlidesChanged();
		}

		/// <summary>
		/// Internal. Replaces the slide at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the slide to replace.</param>
		/// <param name="slide">The new slide for the specified index.</param>
		protected override void SetItem(int index, Slide slide)
		{
			if (slide == null) throw new ArgumentNullException("slide");

			Slide oldItem = Items[index];
			if (slide != oldItem)
			{
				// The new slide is parented before the swap. The old one is detached only after it
				// is out of the list.
				SetTemplateParent(slide);

				base.SetItem(index, slide);
				SetOldSlideParent(oldItem);

				_template.OnSlidesChanged();
			}
		}

		/// <summary>
		/// Internal. Removes the slide at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the slide to remove.</param>
		protected override void RemoveItem(int index)
		{
			Slide item = Items[index];

			base.RemoveItem(index);
			SetOldSlideParent(item);

			_template.OnSlidesChanged();
		}

		/// <summary>
		/// Internal. Removes all slides from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			int count = Items.Count;
			if (count > 0)
			{
				Slide[] items = new Slide[count];
				Items.CopyTo(items, 0);

				base.ClearItems();

				// Each slide is detached after the base list is cleared. OnSlidesChanged runs
				// once, and not at all when the collection was empty.
				for (int i = 0; i < count; i++) SetOldSlideParent(items[i]);

				_template.OnSlidesChanged();
			}
		}

		void SetOldSlideParent(Slide slide)
		{
			slide.SetTemplate(null);
		}

		void SetTemplateParent(Slide slide)
		{
			// Any existing template throws, including this same template. A slide must be removed
			// before it can be added again.
			if (slide.Template != null) TileHelper.ThrowAlreadyAddedException("Slide");

			slide.SetTemplate(_template);
		}
	}
}
