using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents the collection of the property mappings in the parent <see cref="C1.Win.Tile.C1TileControl"/>.
	/// </summary>
	public class MappingCollection : Collection<PropertyMapping>
	{
		C1TileControl _tileControl;

		internal MappingCollection(C1TileControl tileControl)
		{
			_tileControl = tileControl;
		}

		/// <summary>
		/// Gets the property mapping with the specified tile proerty.
		/// </summary>
		/// <param name="tileProperty">The tile property of the property mapping to return.</param>
		/// <returns>The <see cref="PropertyMapping"/> which tile property matches the specified tile property. If there is no such property mapping, the method returns null.</returns>
		public PropertyMapping this[TileProperty tileProperty]
		{
			get
			{
				int index = this.IndexOf(tileProperty);
				return index < 0 ? null : this[index];
			}
		}

		/// <summary>
		/// Determines whether the collection contains property mappings for the specified tile property.
		/// </summary>
		/// <param name="tileProperty">The tile property of the property mapping to locate.</param>
		/// <returns>True if the collection contains a property mappings with the specified tile property; otherwise false.</returns>
		public bool Contains(TileProperty tileProperty)
		{
			// TileProperty.None never matches, so it cannot be looked up or removed by property.
			if (tileProperty != TileProperty.None)
			{
				IList<PropertyMapping> items = Items;
				for (int i = 0; i < items.Count; i++)
					if (tileProperty == items[i].TileProperty) return true;
			}
			return false;
		}

		/// <summary>
		/// Searches for a property mappings with the specified tile property and returns the zero-based index of last occurrence.
		/// </summary>
		/// <param name="tileProperty">The tile property of the property mapping to locate.</param>
		/// <returns>The zero-based index of the last occurrence of a property mappings with the specified tile property within the collection, if found; otherwise, -1.</returns>
		public int IndexOf(TileProperty tileProperty)
		{
			if (tileProperty != TileProperty.None)
			{
				IList<PropertyMapping> items = Items;
				for (int i = items.Count - 1; i >= 0; i--)
					if (tileProperty == items[i].TileProperty) return i;
			}
			return -1;
		}

		/// <summary>
		/// Removes the latest property mapping with the specified tile property.
		/// </summary>
		/// <param name="tileProperty">The tile property of the property mapping to remove.</param>
		/// <returns>
		///	True if the property mapping is successfully removed of the collection; false if the collection doesn't contain a property mapping with the specified tile property.
		/// </returns>
		public bool Remove(TileProperty tileProperty)
		{
			int index = this.IndexOf(tileProperty);
			if (index < 0) return false;
			this.RemoveItem(index);
			return true;
		}

		/// <summary>
		/// Internal. Inserts a property mapping into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which property mapping should be inserted.</param>
		/// <param name="pm">The property mapping to insert.</param>
		protected override void InsertItem(int index, PropertyMapping pm)
		{
			if (pm == null) throw new ArgumentNullException("pm");
			// A mapping already attached to another control throws before the list changes.
			// Re-adding to this control is allowed.
			if (pm.TileControl != null && pm.TileControl != _tileControl) TileHelper.ThrowAlreadyAddedException("PropertyMapping");

			base.InsertItem(index, pm);
			SetMappingParent(pm);
		}

		/// <summary>
		/// Internal. Replaces the mapping at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the property mapping to replace.</param>
		/// <param name="pm">The new property mapping for the specified index.</param>
		protected override void SetItem(int index, PropertyMapping pm)
		{
			if (pm == null) throw new ArgumentNullException("pm");
			if (pm.TileControl != null && pm.TileControl != _tileControl) TileHelper.ThrowAlreadyAddedException("PropertyMapping");

			base.SetItem(index, pm);
			SetMappingParent(pm);
		}

		void SetMappingParent(PropertyMapping pm)
		{
			// Attach rebinds the lookup and resolves the data-field descriptor again against this
			// control's items.
			pm.Attach(_tileControl);
			_tileControl.InvalidateView();
		}

		/// <summary>
		/// Internal. Removes the property mapping at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the property mapping to remove.</param>
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			_tileControl.InvalidateView();
		}

		/// <summary>
		/// Internal. Removes all property mappings from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			base.ClearItems();
			_tileControl.InvalidateView();
		}
	}
}
