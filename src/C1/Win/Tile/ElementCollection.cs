using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents a collection of <see cref="Win.Tile.BaseElement"/> objects.
	/// The class does not add notification to changes (i.e. it is not binding-aware).
	/// </summary>
	public class ElementCollection : Collection<BaseElement>
	{
		ElementOwner _owner;

		internal ElementCollection(ElementOwner owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Removes all elements from the collection. Optionally, the elements are disposed.
		/// </summary>
		/// <param name="dispose">True to dispose elements, false to just remove them.</param>
		public void Clear(bool dispose)
		{
			if (dispose)
			{
				int count = Count;
				if (count > 0)
				{
					// Take a copy first so the elements can still be disposed once the collection
					// is empty. They are disposed only after they have been removed and their
					// Owner has been reset.
					BaseElement[] items = new BaseElement[count];
					Items.CopyTo(items, 0);

					this.Clear();

					for (int i = 0; i < count; i++) items[i].Dispose();
				}
			}
			else this.Clear();
		}

		/// <summary>
		/// Internal. Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which element should be inserted.</param>
		/// <param name="element">The element to insert.</param>
		protected override void InsertItem(int index, BaseElement element)
		{
			if (element == null) throw new ArgumentNullException("element");

			base.InsertItem(index, element);
			// Owner is set only after the base insert succeeds, so a bad index leaves the element
			// unattached.
			element.Owner = _owner;
			_owner.InvalidateView();
		}

		/// <summary>
		/// Internal. Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="element">The new element for the specified index.</param>
		protected override void SetItem(int index, BaseElement element)
		{
			if (element == null) throw new ArgumentNullException("element");

			BaseElement oldItem = Items[index];
			if (element != oldItem)
			{
				// The element being replaced is detached before the new one takes its slot.
				// Replacing an element with itself changes nothing and does not redraw.
				oldItem.Owner = null;

				base.SetItem(index, element);
				element.Owner = _owner;
				_owner.InvalidateView();
			}
		}

		/// <summary>
		/// Internal. Removes the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			BaseElement item = Items[index];

			base.RemoveItem(index);
			item.Owner = null;
			_owner.InvalidateView();
		}

		/// <summary>
		/// Internal. Removes all elements from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			int count = Items.Count;
			if (count > 0)
			{
				// The copy lets Owner be reset after the base list is emptied. Clearing an empty
				// collection does not redraw.
				BaseElement[] items = new BaseElement[count];
				Items.CopyTo(items, 0);

				base.ClearItems();

				for (int i = 0; i < count; i++) items[i].Owner = null;
				_owner.InvalidateView();
			}
		}
	}
}
