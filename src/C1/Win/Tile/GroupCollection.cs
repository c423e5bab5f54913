using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;

namespace C1.Win.Tile
{
	/// <summary>
	/// Represents the collection of the groups in the parent <see cref="C1.Win.Tile.C1TileControl"/>.
	/// </summary>
	public class GroupCollection : Collection<Group>
	{
		C1TileControl _tileControl;

		internal GroupCollection(C1TileControl tileControl)
		{
			_tileControl = tileControl;
		}

		/// <summary>
		/// Gets the <see cref="Group"/> with the specified name.
		/// If there are several groups in the collection with the same name, the last one will be returned.
		/// </summary>
		/// <param name="name">The name of the group to return.</param>
		/// <returns>The <see cref="Group"/> which name matches the specified name. If there is no such group, the method returns null.</returns>
		public Group this[string name]
		{
			get
			{
				int index = this.IndexOf(name);
				return index < 0 ? null : this[index];
			}
		}

		/// <summary>
		/// Determines whether the collection contains a groups with the specified name.
		/// </summary>
		/// <param name="name">The name of the group to locate.</param>
		/// <returns>True if the collection contains a group with the specified name; otherwise false.</returns>
		public bool Contains(string name)
		{
			if (name != null)
			{
				IList<Group> items = Items;
				for (int i = 0; i < items.Count; i++)
					if (name.Equals(items[i].Name)) return true;
			}
			return false;
		}

		/// <summary>
		/// Searches for a group with the specified name and returns the zero-based index of last occurrence.
		/// </summary>
		/// <param name="name">The name of the group to locate.</param>
		/// <returns>The zero-based index of the last occurrence of the group with the specified name within the collection, if found; otherwise, -1.</returns>
		public int IndexOf(string name)
		{
			if (name != null)
			{
				IList<Group> items = Items;
				for (int i = items.Count - 1; i >= 0; i--)
					if (name.Equals(items[i].Name)) return i;
			}
			return -1;
		}

		/// <summary>
		/// Removes the last group with the specified name.
		/// </summary>
		/// <param name="name">The name of the group to remove.</param>
		/// <returns>
		///	True if the group is successfully removed of the collection; false if the collection doesn't contain a group with the specified name.
		/// </returns>
		public bool Remove(string name)
		{
			int index = this.IndexOf(name);
			if (index < 0) return false;
			this.RemoveItem(index);
			return true;
		}

		/// <summary>
		/// Removes all groups from the collection. Optionally, the groups are disposed.
		/// </summary>
		/// <param name="dispose">True to dispose groups, false to just remove them.</param>
		public void Clear(bool dispose)
		{
			if (dispose)
			{
				int count = Count;
				if (count > 0)
				{
					// Take a copy so each group can be detached and disposed after the collection
					// is empty.
					Group[] items = new Group[count];
					Items.CopyTo(items, 0);

					Clear();

					for (int i = 0; i < count; i++)
					{
						Group group = items[i];
						// The group is detached from the control before Dispose, so disposal does
						// not work against a live control.
						group.SetTileControl(null);
						group.Dispose();
					}
				}
			}
			else if (Count > 0) Clear();
		}

		internal void AddInternal(Group group)
		{
			// This bypasses InsertItem. There is no null check, no checked-tile reset, no designer
			// naming and no layout update, so the caller must pass a valid group.
			base.InsertItem(Count, group);
			group.SetTileControl(_tileControl);
		}

		internal void RemoveAtIndex(int index)
		{
			// This bypasses RemoveItem. Checked tiles and slide shows are not reset, and the
			// current tile is not updated.
			base.RemoveItem(index);
		}

		internal void SortItems(Comparison<Group> comparer)
		{
			int count = Count;
			if (count > 1)
			{
				Group[] items = new Group[count];
				Items.CopyTo(items, 0);
				Array.Sort(items, comparer);
				// base.SetItem only reorders. It does not reset checked tiles or parent the groups
				// again. Array.Sort is not stable, so groups that compare equal may swap.
				for (int i = 0; i < count; i++) base.SetItem(i, items[i]);
			}
		}

		/// <summary>
		/// Internal. Inserts a group into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which group should be inserted.</param>
		/// <param name="group">The group to insert.</param>
		protected override void InsertItem(int index, Group group)
		{
			if (group == null) throw new ArgumentNullException("group");
			// A group owned by a different control throws before the list changes. Re-adding a
			// group that already belongs to this control is allowed.
			if (group.TileControl != null && group.TileControl != _tileControl) TileHelper.ThrowAlreadyAddedException("Group");

			// The check runs before the insert, so a visible checked tile in the incoming group
			// resets the tile generator even if the insert then fails on its index.
			MakeSureNoSelectedTile(group, false);
			base.InsertItem(index, group);
			SetGroupParent(group);
		}

		/// <summary>
		/// Internal. Replaces the group at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the group to replace.</param>
		/// <param name="group">The new group for the specified index.</param>
		protected override void SetItem(int index, Group group)
		{
			if (group == null) throw new ArgumentNullException("group");

			Group oldGroup = Items[index];
			if (group != oldGroup)
			{
				if (group.TileControl != null && group.TileControl != _tileControl) TileHelper.ThrowAlreadyAddedException("Group");
				MakeSureNoSelectedTile(group, false);
				// The outgoing group is checked with find=true, so every visible tile in it also
				// has its slide show reset.
				MakeSureNoSelectedTile(oldGroup, true);
				base.SetItem(index, group);
				SetGroupParent(group);
			}
		}

		/// <summary>
		/// Internal. Removes the group at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the group to remove.</param>
		protected override void RemoveItem(int index)
		{
			MakeSureNoSelectedTile(Items[index], true);
			base.RemoveItem(index);
			// The current tile is updated only after the group has left the list, so the removed
			// group cannot be picked.
			_tileControl._UpdateCurrentTile(false, false);
		}

		/// <summary>
		/// Internal. Removes all groups from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// Mouse actions under way and the tile generator are reset before the groups are
			// cleared. The current tile is updated after. Groups removed this way keep their
			// TileControl link.
			_tileControl.CancelMouseActions();
			_tileControl.ResetTileGenerator();
			base.ClearItems();
			_tileControl._UpdateCurrentTile(false, false);
		}

		void SetGroupParent(Group group)
		{
			group.SetTileControl(_tileControl);

			// Designer naming happens only when the control is sited and the group is not. The
			// name is made unique within the container, based on RawName.
			if (group.Site == null && _tileControl.Site != null)
			{
				IContainer container = _tileControl.Site.Container;
				if (container != null) container.Add(group, TileHelper.UniqueComponentName(container, group.RawName));
			}

			group.UpdateLayout(true, true);
		}

		/// <summary>
		/// A hidden group does nothing. With find=false the scan stops at the first visible checked
		/// tile, which only needs one generator reset. With find=true every visible tile is scanned
		/// and its slide show reset.
		/// </summary>
		void MakeSureNoSelectedTile(Group group, bool removed)
		{
			if (group.Visible)
			{
				TileCollection tiles = group.Tiles;
				for (int i = 0; i < tiles.Count; i++)
				{
					Tile tile = tiles[i];
					if (tile.Visible)
					{
						if (tile.Checked)
						{
							_tileControl.ResetTileGenerator();
							if (!removed) break;
						}
						if (removed) tile.ResetSlideShow();
					}
				}
			}
		}
	}
}
