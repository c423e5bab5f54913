using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Win.Tile.Localization;

namespace C1.Win.Tile
{
	public partial class C1TileControl
	{
		#region Fields

		private MappingCollection _mappings;
		private object _dataSource;
		private IList _list;
		private IBindingList _bindingList;
		private PropertyDescriptorCollection _itemProperties;
		private readonly List<Tile> _generatedTiles = new List<Tile>();
		private readonly List<Group> _generatedGroups = new List<Group>();
		private bool _generatorPending;
		private bool _generating;

		#endregion

		private void InitializeData()
		{
			_mappings = new MappingCollection(this);
		}

		/// <summary>Stops listening to the bound list, so the list does not hold the control.</summary>
		private void DisposeData()
		{
			if (_bindingList != null)
			{
				_bindingList.ListChanged -= OnListChanged;
				_bindingList = null;
			}
		}

		#region Object Model

		/// <summary>
		/// Gets or sets the list that tiles are generated from: a DataTable, a BindingList or any
		/// IList or IListSource. Each item gives one tile, filled through PropertyMappings.
		/// </summary>
		[C1Category("Data"), DefaultValue(null)]
		[C1Description("C1TileControl.DataSource", "The list that tiles are generated from, one tile for each item.")]
		[AttributeProvider(typeof(IListSource))]
		[RefreshProperties(RefreshProperties.Repaint)]
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				if (ReferenceEquals(_dataSource, value)) return;
				if (_bindingList != null) _bindingList.ListChanged -= OnListChanged;
				_dataSource = value;
				_list = value is IListSource ? ((IListSource)value).GetList() : value as IList;
				_bindingList = _list as IBindingList;
				if (_bindingList != null) _bindingList.ListChanged += OnListChanged;
				_itemProperties = _list == null ? null : ListBindingHelper.GetListItemProperties(_list);
				for (int n = 0; n < _mappings.Count; n++)
					_mappings[n].ResetLookup();
				GenerateTiles();
			}
		}

		/// <summary>Gets the mappings of data fields onto the properties of generated tiles.</summary>
		[C1Category("Data")]
		[C1Description("C1TileControl.PropertyMappings", "The mappings of data fields onto the properties of generated tiles.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public MappingCollection PropertyMappings
		{
			get { return _mappings; }
		}

		/// <summary>
		/// Returns the group with the given caption, making and adding one when there is none. A
		/// group made while tiles are generated is dropped with them when it is left empty; one made
		/// at other times is kept like any group the user adds.
		/// </summary>
		public Group GetGroup(string text)
		{
			if (text == null) text = string.Empty;
			for (int n = 0; n < _groups.Count; n++)
			{
				if (_groups[n].Text == text) return _groups[n];
			}
			Group group = new Group();
			group.Text = text;
			_groups.AddInternal(group);
			if (_generating) _generatedGroups.Add(group);
			else RefreshLayout(true);
			return group;
		}

		/// <summary>Occurs for each item of the data source before a tile is made for it; Skip leaves it out.</summary>
		[C1Category("Data")]
		[C1Description("C1TileControl.FilterItem", "Occurs for each item of the data source before a tile is made for it.")]
		public event EventHandler<FilterItemEventArgs> FilterItem;

		/// <summary>Occurs for each mapped value before it is applied to a tile; a handler may replace Value.</summary>
		[C1Category("Data")]
		[C1Description("C1TileControl.FormatValue", "Occurs for each mapped value before it is applied to a tile.")]
		public event EventHandler<FormatValueEventArgs> FormatValue;

		/// <summary>Occurs when generated groups are ordered; the handler compares two groups.</summary>
		[C1Category("Data")]
		[C1Description("C1TileControl.CompareGroups", "Occurs when generated groups are ordered; the handler compares two groups.")]
		public event EventHandler<CompareGroupsEventArgs> CompareGroups;

		/// <summary>Occurs when generated tiles are ordered; the handler compares two tiles.</summary>
		[C1Category("Data")]
		[C1Description("C1TileControl.CompareTiles", "Occurs when generated tiles are ordered; the handler compares two tiles.")]
		public event EventHandler<CompareTilesEventArgs> CompareTiles;

		/// <summary>Raises the FilterItem event.</summary>
		protected virtual void OnFilterItem(FilterItemEventArgs e)
		{
			if (FilterItem != null) FilterItem(this, e);
		}

		/// <summary>Raises the FormatValue event.</summary>
		protected virtual void OnFormatValue(FormatValueEventArgs e)
		{
			if (FormatValue != null) FormatValue(this, e);
		}

		/// <summary>Raises the CompareGroups event.</summary>
		protected virtual void OnCompareGroups(CompareGroupsEventArgs e)
		{
			if (CompareGroups != null) CompareGroups(this, e);
		}

		/// <summary>Raises the CompareTiles event.</summary>
		protected virtual void OnCompareTiles(CompareTilesEventArgs e)
		{
			if (CompareTiles != null) CompareTiles(this, e);
		}

		#endregion

		#region Generator

		/// <summary>The properties of the items of the bound list, where mappings find their fields.</summary>
		internal PropertyDescriptorCollection _ItemProperties
		{
			get { return _itemProperties; }
		}

		/// <summary>
		/// A mapping changed: the tiles are generated again, or, without a data source, rendered again.
		/// </summary>
		internal void InvalidateView()
		{
			if (_list != null) GenerateTiles();
			else InvalidateTiles(null, false);
		}

		/// <summary>
		/// The groups or their checked tiles changed under the generator: it runs again before the
		/// next paint.
		/// </summary>
		internal void ResetTileGenerator()
		{
			_generatorPending = true;
			Invalidate();
		}

		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded
				|| e.ListChangedType == ListChangedType.PropertyDescriptorDeleted
				|| e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
			{
				_itemProperties = ListBindingHelper.GetListItemProperties(_list);
				for (int n = 0; n < _mappings.Count; n++)
					_mappings[n].ResetLookup();
			}
			GenerateTiles();
		}

		/// <summary>Runs the generator if the groups changed under it since it last ran.</summary>
		private void EnsureGeneratedTiles()
		{
			if (_generatorPending)
			{
				_generatorPending = false;
				if (_list != null) GenerateTiles();
			}
		}

		/// <summary>
		/// Drops the tiles and groups made before, then makes one tile for each item that FilterItem
		/// does not skip, fills it through the mappings and FormatValue, orders groups and tiles
		/// through CompareGroups and CompareTiles, and lays the control out.
		/// </summary>
		private void GenerateTiles()
		{
			_generatorPending = false;
			DropGeneratedTiles();
			if (_list != null)
			{
				_generating = true;
				try
				{
					FilterItemEventArgs filter = new FilterItemEventArgs();
					for (int i = 0; i < _list.Count; i++)
					{
						object item = _list[i];
						filter.Item = item;
						filter.Skip = false;
						OnFilterItem(filter);
						if (filter.Skip) continue;

						Tile tile = new Tile();
						for (int n = 0; n < _mappings.Count; n++)
						{
							PropertyMapping mapping = _mappings[n];
							FormatValueEventArgs format = mapping.FormatValue(item);
							OnFormatValue(format);
							mapping.ApplyTo(tile, format.Value);
						}
						if (tile.Group == null) GetGroup(string.Empty).Tiles.AddTile(tile);
						_generatedTiles.Add(tile);
					}
				}
				finally
				{
					_generating = false;
				}
				SortGenerated();
			}
			RefreshLayout(true);
			InvalidateTiles(null, false);
		}

		private void SortGenerated()
		{
			if (CompareGroups != null)
			{
				CompareGroupsEventArgs e = new CompareGroupsEventArgs();
				_groups.SortItems(delegate(Group group1, Group group2)
				{
					e.Group1 = group1;
					e.Group2 = group2;
					e.Result = 0;
					OnCompareGroups(e);
					return e.Result;
				});
			}
			if (CompareTiles != null)
			{
				CompareTilesEventArgs e = new CompareTilesEventArgs();
				Comparison<Tile> comparison = delegate(Tile tile1, Tile tile2)
				{
					e.Tile1 = tile1;
					e.Tile2 = tile2;
					e.Result = 0;
					OnCompareTiles(e);
					return e.Result;
				};
				for (int n = 0; n < _groups.Count; n++)
					_groups[n].Tiles.SortItems(comparison);
			}
		}

		/// <summary>
		/// Removes and disposes the tiles the generator made, then removes the groups it made that
		/// are left empty.
		/// </summary>
		private void DropGeneratedTiles()
		{
			if (_generatedTiles.Count > 0)
			{
				HashSet<Tile> generated = new HashSet<Tile>(_generatedTiles);
				for (int g = 0; g < _groups.Count; g++)
				{
					TileCollection tiles = _groups[g].Tiles;
					List<Tile> kept = new List<Tile>();
					bool changed = false;
					for (int n = 0; n < tiles.Count; n++)
					{
						if (generated.Contains(tiles[n])) changed = true;
						else kept.Add(tiles[n]);
					}
					if (!changed) continue;
					tiles.ClearAll();
					foreach (Tile tile in kept) tiles.AddTile(tile);
				}
				foreach (Tile tile in _generatedTiles)
				{
					tile.ResetSlideShow();
					tile.SetOwnerGroup(null);
					tile.Dispose();
				}
				_generatedTiles.Clear();
			}
			foreach (Group group in _generatedGroups)
			{
				int index = _groups.IndexOf(group);
				if (index >= 0 && group.Tiles.Count == 0)
				{
					_groups.RemoveAtIndex(index);
					group.SetTileControl(null);
					group.Dispose();
				}
			}
			_generatedGroups.Clear();
		}

		#endregion
	}
}
