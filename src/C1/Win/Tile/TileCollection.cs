using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents the collection of the tiles in the parent <see cref="Group"/>.
	/// </summary>
	public class TileCollection : Collection<Tile>
	{
		Group _group;

		internal TileCollection(Group group)
		{
			_group = group;
		}

		/// <summary>
		/// Gets the <see cref="Tile"/> with the specified name.
		/// If there are several tiles in the collection with the same name, the last one will be returned.
		/// </summary>
		/// <param name="name">The name of the tile to return.</param>
		/// <returns>The <see cref="Tile"/> which name matches the specified name. If there is no such tile, the method returns null.</returns>
		public Tile this[string name]
		{
			get
			{
				int index = this.IndexOf(name);
				return index < 0 ? null : this[index];
			}
		}

		/// <summary>
		/// Determines whether the collection contains a tile with the specified name.
		/// </summary>
		/// <param name="name">The name of the tile to locate.</param>
		/// <returns>True if the collection contains a tile with the specified name; otherwise false.</returns>
		public bool Contains(string name)
		{
			if (name != null)
			{
				IList<Tile> items = Items;
				for (int i = 0; i < items.Count; i++)
					if (name.Equals(items[i].Name)) return true;
			}
			return false;
		}

		/// <summary>
		/// Searches for a tile with the specified name and returns the zero-based index of last occurrence.
		/// </summary>
		/// <param name="name">The name of the tile to locate.</param>
		/// <returns>The zero-based index of the last occurrence of the tile with the specified name within the collection, if found; otherwise, -1.</returns>
		public int IndexOf(string name)
		{
			if (name != null)
			{
				IList<Tile> items = Items;
				for (int i = items.Count - 1; i >= 0; i--)
					if (name.Equals(items[i].Name)) return i;
			}
			return -1;
		}

		/// <summary>
		/// Removes the latest tile with the specified name.
		/// </summary>
		/// <param name="name">The name of the tile to remove.</param>
		/// <returns>
		///	True if the tile is successfully removed of the collection; false if the collection doesn't contain a tile with the specified name.
		/// </returns>
		public bool Remove(string name)
		{
			int index = this.IndexOf(name);
			if (index < 0) return false;
			this.RemoveItem(index);
			return true;
		}

		/// <summary>
		/// Removes all tiles from the collection. Optionally, the tiles are disposed.
		/// </summary>
		/// <param name="dispose">True to dispose tiles, false to just remove them.</param>
		public void Clear(bool dispose)
		{
			if (dispose)
			{
				int count = Count;
				if (count > 0)
				{
					// Take a copy so the tiles can be disposed after removal.
					Tile[] items = new Tile[count];
					Items.CopyTo(items, 0);

					Clear();

					for (int i = 0; i < count; i++) items[i].Dispose();
				}
			}
			else if (Count > 0) Clear();
		}

		internal void AddTile(Tile tile)
		{
			// This bypasses InsertItem. There is no null check, no already-added check, no naming
			// and no layout refresh.
			base.InsertItem(Count, tile);
			tile.SetOwnerGroup(_group);
		}

		internal void ClearAll()
		{
			// This bypasses ClearItems. Tiles keep their group link, and the layout is not
			// updated.
			base.ClearItems();
		}

		internal void SortItems(Comparison<Tile> comparer)
		{
			int count = Count;
			if (count > 1)
			{
				Tile[] items = new Tile[count];
				Items.CopyTo(items, 0);
				Array.Sort(items, comparer);
				// This only reorders through base.SetItem. The sort is not stable for equal keys.
				for (int i = 0; i < count; i++) base.SetItem(i, items[i]);
			}
		}

		/// <summary>
		/// Internal. Inserts a tile into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which tile should be inserted.</param>
		/// <param name="tile">The tile to insert.</param>
		protected override void InsertItem(int index, Tile tile)
		{
			if (tile == null) throw new ArgumentNullException("tile");
			// A tile that already has a group, this one included, throws before the list changes.
			if (tile.Group != null) TileHelper.ThrowAlreadyAddedException("Tile");

			MakeSureNoSelectedTile(tile, false);
			base.InsertItem(index, tile);
			SetTileParent(tile);
		}

		/// <summary>
		/// Internal. Replaces the tile at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the tile to replace.</param>
		/// <param name="tile">The new tile for the specified index.</param>
		protected override void SetItem(int index, Tile tile)
		{
			if (tile == null)  throw new ArgumentNullException("tile");

			Tile oldTile = Items[index];
			if (tile != oldTile)
			{
				if (tile.Group != null) TileHelper.ThrowAlreadyAddedException("Tile");
				MakeSureNoSelectedTile(tile, false);
				// The outgoing tile also gets its slide show reset through find=true.
				MakeSureNoSelectedTile(oldTile, true);
				base.SetItem(index, tile);
				// The old tile is detached only after it has left the list. The new tile is then
				// parented.
				oldTile.SetOwnerGroup(null);
				SetTileParent(tile);
			}
		}

		/// <summary>
		/// Internal. Removes the tile at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the tile to remove.</param>
		protected override void RemoveItem(int index)
		{
			Tile oldTile = Items[index];
			MakeSureNoSelectedTile(oldTile, true);
			base.RemoveItem(index);
			oldTile.SetOwnerGroup(null);
			_group.UpdateLayout(true, false);
		}

		/// <summary>
		/// Internal. Removes all tiles from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			int count = Items.Count;
			if (count > 0)
			{
				Tile[] items = new Tile[count];
				Items.CopyTo(items, 0);

				// A hidden group skips the per-tile reset, since MakeSureNoSelectedTile would do
				// nothing anyway.
				if (_group.Visible)
					for (int i = 0; i < count; i++)
						MakeSureNoSelectedTile(items[i], true);

				base.ClearItems();

				for (int i = 0; i < count; i++) items[i].SetOwnerGroup(null);

				_group.UpdateLayout(true, false);
			}
		}

		void SetTileParent(Tile tile)
		{
			// The tile is parented before naming and RefreshLayout.
			tile.SetOwnerGroup(_group);

			if (tile.Site == null && _group.Site != null)
			{
				IContainer container = _group.Site.Container;
				if (container != null) container.Add(tile, TileHelper.UniqueComponentName(container, tile.RawName));
			}

			tile.RefreshLayout();
		}

		void MakeSureNoSelectedTile(Tile tile, bool removed)
		{
			// Nothing happens for a hidden tile, a hidden group, or a group not yet in a control.
			if (tile.Visible && _group.Visible)
			{
				C1TileControl tileControl = _group.TileControl;
				if (tileControl != null)
				{
					if (tile.Checked) tileControl.ResetTileGenerator();
					if (removed) tile.ResetSlideShow();
				}
			}
		}
	}
}
