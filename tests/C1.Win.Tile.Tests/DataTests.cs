/*
 * Binds C1TileControl to a DataTable, List or BindingList and checks, through the Layout string,
 * which tiles and groups the PropertyMappings produce and with what values. Each test creates a
 * control from TestControls.Create, adds mappings built by Map, assigns DataSource and then reads
 * Groups and Tiles, so generation happens as soon as the source or a mapping is set. Later tests
 * cover the FilterItem, FormatValue, CompareGroups and CompareTiles events, lookups through a
 * second source, value conversion, and changes made to the source or the mappings after binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using C1.Win.Tile;
using Xunit;

/// <summary>
/// Tiles generated from a data source through property mappings.
/// </summary>
public class DataTests
{
	/// <summary>
	/// Its property names are the DataField strings the tests map, so a mapping on "Name" reads
	/// Item.Name.
	/// </summary>
	public class Item
	{
		public string Name { get; set; }
		public string Kind { get; set; }
		public int Count { get; set; }
		public Image Picture { get; set; }
	}

	/// <summary>
	/// V is typed object so that one mapping on "V" can be fed a value of any type, which the
	/// theories use to try conversions.
	/// </summary>
	public class Row
	{
		public object V { get; set; }
	}

	private static PropertyMapping Map(string field, TileProperty property)
	{
		return new PropertyMapping { DataField = field, TileProperty = property };
	}

	private static Item NewItem(string name, string kind, int count)
	{
		return new Item { Name = name, Kind = kind, Count = count };
	}

	/// <summary>Each group as "caption:text,text".</summary>
	private static string Layout(C1TileControl control)
	{
		// Groups are joined with a space, and a group with empty text starts with a bare colon, so
		// one unnamed group holding a and b gives ":a,b".
		return string.Join(" ", control.Groups.Select(g => g.Text + ":" + string.Join(",", g.Tiles.Select(t => t.Text))));
	}

	[Fact]
	public void DataTableWithMappingsGivesTilesInGroups()
	{
		using (C1TileControl control = TestControls.Create())
		{
			DataTable table = new DataTable();
			table.Columns.Add("Kind", typeof(string));
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("Count", typeof(int));
			table.Columns.Add("Color", typeof(string));
			table.Columns.Add("Picture", typeof(int));
			table.Rows.Add("fruit", "apple", 3, "Red", 1);
			table.Rows.Add("veg", "leek", 5, "Green", 2);
			// The last row leaves Color and Picture as DBNull; only apple and leek are checked
			// below.
			table.Rows.Add("fruit", "pear", 7, DBNull.Value, DBNull.Value);
			control.PropertyMappings.Add(Map("Kind", TileProperty.Group));
			control.PropertyMappings.Add(Map("Name", TileProperty.Text));
			control.PropertyMappings.Add(Map("Count", TileProperty.IntValue));
			control.PropertyMappings.Add(Map("Color", TileProperty.BackColor));
			control.PropertyMappings.Add(Map("Picture", TileProperty.ImageIndex));

			control.DataSource = table;

			// Groups come in the order their Kind value first appears: fruit from row one, then
			// veg from row two, and pear joins fruit.
			Assert.Equal("fruit:apple,pear veg:leek", Layout(control));
			Tile apple = control.Groups[0].Tiles[0], leek = control.Groups[1].Tiles[0];
			// The string "Red" becomes Color.Red, and the int column becomes ImageIndex.
			Assert.Equal(new object[] { 3, Color.Red, 1 }, new object[] { apple.IntValue, apple.BackColor, apple.ImageIndex });
			Assert.Equal(new object[] { 5, Color.Green, 2 }, new object[] { leek.IntValue, leek.BackColor, leek.ImageIndex });
			// Generated tiles are laid out as well: each has a non-zero width, and the second
			// group sits to the right of the first.
			Assert.True(apple.Width > 0 && control.Groups[1].X > control.Groups[0].X);
		}
	}

	[Fact]
	public void ListWithoutGroupMappingFillsTheEmptyGroupAndUserItemsSurvive()
	{
		using (C1TileControl control = TestControls.Create())
		using (Bitmap picture = new Bitmap(4, 4))
		{
			Group mine = new Group { Text = "mine" };
			mine.Tiles.Add(new Tile { Text = "u1" });
			control.Groups.Add(mine);
			// GetGroup leaves a group named kept after mine, as the layout below shows; the end of
			// the test checks that it is still the same object after rebinding.
			Group kept = control.GetGroup("kept");
			control.PropertyMappings.Add(Map("Name", TileProperty.Text));
			control.PropertyMappings.Add(Map("Picture", TileProperty.Image));
			List<Item> list = new List<Item> { NewItem("a", "x", 1), NewItem("b", "y", 2) };
			list[1].Picture = picture;

			// Without a Group mapping the tiles go into the group with empty text, which comes
			// after the two user groups.
			control.DataSource = list;
			Group plain = control.GetGroup(string.Empty);
			Assert.Equal("mine:u1 kept: :a,b", Layout(control));
			// An Image mapping hands the very same Image object to the tile.
			Assert.Same(picture, plain.Tiles[1].Image);

			plain.Tiles.Add(new Tile { Text = "u2" });
			// Rebinding replaces only generated tiles: a and b go, c comes, and the hand-added u2
			// stays ahead of it.
			control.DataSource = new List<Item> { NewItem("c", "z", 3) };
			Assert.Equal("mine:u1 kept: :u2,c", Layout(control));
			Assert.Same(kept, control.Groups[1]);
		}
	}

	[Fact]
	public void FilterItemSkipsAndFormatValueReplaces()
	{
		using (C1TileControl control = TestControls.Create())
		{
			Group mine = new Group { Text = "mine" };
			control.Groups.Add(mine);
			control.PropertyMappings.Add(Map("Kind", TileProperty.Group));
			control.PropertyMappings.Add(Map("Name", TileProperty.Text));
			// Items with Count 0 are left out, so b gets no tile.
			control.FilterItem += (s, e) => e.Skip = ((Item)e.Item).Count == 0;
			control.FormatValue += (s, e) =>
			{
				Item item = (Item)e.Item;
				// Text gets "#" and the count appended, so a becomes a#1. For item c the Group
				// mapping's value is swapped for the Group object mine, so c goes there instead of
				// into k.
				if (e.TileProperty == TileProperty.Text) e.Value = e.Value + "#" + item.Count;
				else if (item.Name == "c") e.Value = mine;
			};

			control.DataSource = new List<Item> { NewItem("a", "k", 1), NewItem("b", "k", 0), NewItem("c", "k", 2) };

			// a lands in k as a#1, b is skipped, and c lands in mine as c#2; mine is listed first
			// because it existed before binding.
			Assert.Equal("mine:c#2 k:a#1", Layout(control));
		}
	}

	/// <summary>
	/// Each row gives the key column type, the value fed in and the expected text. An int 5 matches
	/// a long key, and a string "5" is converted to the int key. 9 has no row and "x" cannot
	/// convert, so both give "". DBNull matches the row whose key is DBNull.
	/// </summary>
	public static IEnumerable<object[]> LookupValues()
	{
		yield return new object[] { typeof(long), 5, "five" };
		yield return new object[] { typeof(int), "5", "five" };
		yield return new object[] { typeof(int), 9, "" };
		yield return new object[] { typeof(int), "x", "" };
		yield return new object[] { typeof(int), DBNull.Value, "none" };
	}

	[Theory]
	[MemberData(nameof(LookupValues))]
	public void LookupConvertsAcrossValueTypes(Type keyType, object value, string expected)
	{
		using (C1TileControl control = TestControls.Create())
		{
			DataTable names = new DataTable();
			names.Columns.Add("Id", keyType);
			names.Columns.Add("Title", typeof(string));
			names.Rows.Add(3, "three");
			names.Rows.Add(5, "five");
			names.Rows.Add(DBNull.Value, "none");
			PropertyMapping mapping = Map("V", TileProperty.Text);
			mapping.Lookup.DataSource = names;
			mapping.Lookup.ValueMember = "Id";
			mapping.Lookup.DisplayMember = "Title";
			control.PropertyMappings.Add(mapping);

			// With no Group mapping, the only tile lands in Groups[0].
			control.DataSource = new List<Row> { new Row { V = value } };

			Assert.Equal(expected, control.Groups[0].Tiles[0].Text);
		}
	}

	[Fact]
	public void LookupWorksOnceSetUpAndIsCopiedByClone()
	{
		using (C1TileControl control = TestControls.Create())
		{
			List<Item> kinds = new List<Item> { NewItem("Fruits", "f", 0), NewItem("Vegetables", "v", 0) };
			PropertyMapping mapping = Map("Kind", TileProperty.Group);
			control.PropertyMappings.Add(mapping);
			control.DataSource = new List<Item> { NewItem("a", "v", 1) };
			// The lookup is configured after binding and applies at once; with only ValueMember
			// set, the group keeps the raw value v.
			mapping.Lookup.DataSource = kinds;
			mapping.Lookup.ValueMember = "Kind";
			Assert.Equal("v", control.Groups[0].Text);

			// Setting DisplayMember regenerates the caption from the matching row's Name.
			mapping.Lookup.DisplayMember = "Name";
			Assert.Equal("Vegetables", control.Groups[0].Text);

			control.PropertyMappings.Clear();
			// The clone replaces the original mapping, yet the caption stays Vegetables, so Clone
			// carries the lookup's source and members.
			control.PropertyMappings.Add((PropertyMapping)mapping.Clone());
			Assert.Equal("Vegetables", control.Groups[0].Text);
		}
	}

	[Fact]
	public void CompareEventsOrderGroupsAndTiles()
	{
		using (C1TileControl control = TestControls.Create())
		{
			control.PropertyMappings.Add(Map("Kind", TileProperty.Group));
			control.PropertyMappings.Add(Map("Name", TileProperty.Text));
			control.PropertyMappings.Add(Map("Count", TileProperty.IntValue));
			// Groups sort in reverse ordinal text order, putting k2 before k1, and tiles sort by
			// ascending IntValue.
			control.CompareGroups += (s, e) => e.Result = string.CompareOrdinal(e.Group2.Text, e.Group1.Text);
			control.CompareTiles += (s, e) => e.Result = e.Tile1.IntValue - e.Tile2.IntValue;

			control.DataSource = new List<Item> { NewItem("a", "k1", 3), NewItem("b", "k2", 1), NewItem("c", "k1", 1), NewItem("d", "k1", 2) };

			// k1 holds a with 3, c with 1 and d with 2, which sort to c, d, a.
			Assert.Equal("k2:b k1:c,d,a", Layout(control));
		}
	}

	[Fact]
	public void ListChangesShowUp()
	{
		DataTable table = new DataTable();
		table.Columns.Add("Name", typeof(string));
		table.Rows.Add("r1");
		BindingList<Item> list = new BindingList<Item> { NewItem("a", "k1", 1), NewItem("b", "k2", 2) };
		int filtered = 0;
		using (C1TileControl control = TestControls.Create())
		using (C1TileControl other = TestControls.Create())
		{
			control.PropertyMappings.Add(Map("Kind", TileProperty.Group));
			control.PropertyMappings.Add(Map("Name", TileProperty.Text));
			control.DataSource = list;
			// Attached after binding, so it counts only items filtered because of later list
			// changes.
			control.FilterItem += (s, e) => filtered++;
			list.Add(NewItem("c", "k1", 3));
			Assert.Equal("k1:a,c k2:b", Layout(control));
			list.RemoveAt(0);
			list[0] = NewItem("B", "k2", 2);
			// After a is removed and b is replaced by B, the list reads B (k2), c (k1), and the
			// groups follow that order.
			Assert.Equal("k2:B k1:c", Layout(control));
			// Setting a property on a plain Item raises no list notification; ResetItem is what
			// makes the control pick up C.
			list[1].Name = "C";
			list.ResetItem(1);
			Assert.Equal("k2:B k1:C", Layout(control));

			other.PropertyMappings.Add(Map("Name", TileProperty.Text));
			other.DataSource = table;
			// A row added to the bound DataTable also shows up.
			table.Rows.Add("r2");
			Assert.Equal(":r1,r2", Layout(other));

			// Once disposed, the control no longer reacts to the list: adding d runs no FilterItem
			// handler.
			control.Dispose();
			filtered = 0;
			list.Add(NewItem("d", "k1", 4));
			Assert.Equal(0, filtered);
		}
	}

	[Fact]
	public void MappingAndDataSourceChangesRegenerate()
	{
		using (C1TileControl control = TestControls.Create())
		using (Bitmap bitmap = new Bitmap(200, 200))
		{
			// The source is bound before any mapping exists; each mapping added later regenerates
			// the tiles.
			control.DataSource = new List<Item> { NewItem("a", "k1", 1), NewItem("b", "k2", 2) };
			PropertyMapping text = Map("Name", TileProperty.Text);
			control.PropertyMappings.Add(text);
			control.PropertyMappings.Add(Map("Kind", TileProperty.Group));
			Assert.Equal("k1:a k2:b", Layout(control));

			text.DataField = "Kind";
			Assert.Equal("k1:k1 k2:k2", Layout(control));
			// The mapping now fills ToolTipText, so Text is empty: "k1: k2:".
			text.TileProperty = TileProperty.ToolTipText;
			Assert.Equal("k1: k2:", Layout(control));
			// Removing the Group mapping by its TileProperty puts both tiles into the unnamed
			// group, both with empty text.
			control.PropertyMappings.Remove(TileProperty.Group);
			Assert.Equal(":,", Layout(control));
			control.PropertyMappings.Clear();
			control.PropertyMappings.Add(Map("Count", TileProperty.Text));
			control.DataSource = new List<Item> { NewItem("c", "k3", 7) };
			Assert.Equal(":7", Layout(control));

			// Clearing Groups empties the collection; drawing then regenerates the tiles from the
			// source, bringing back ":7".
			control.Groups.Clear();
			Assert.Empty(control.Groups);
			control.DrawToBitmap(bitmap, new Rectangle(0, 0, 200, 200));
			Assert.Equal(":7", Layout(control));
		}
	}

	/// <summary>
	/// Encoded PNG bytes of a 3 by 2 bitmap, used to check that an Image mapping decodes a byte
	/// array.
	/// </summary>
	private static byte[] Png()
	{
		using (Bitmap bitmap = new Bitmap(3, 2))
		using (MemoryStream stream = new MemoryStream())
		{
			bitmap.Save(stream, ImageFormat.Png);
			return stream.ToArray();
		}
	}

	/// <summary>
	/// Each row gives the mapped property, the source value and the expected result. A template is
	/// found by name; 0.6 selects t2 at index 1, and 7, beyond both templates, gives null. A colour
	/// comes from a name or an ARGB int. "42" and 2.5 give 42 and 2, and "x" gives 0. "False" hides
	/// the tile, PNG bytes give a 3 by 2 image, and DBNull gives empty text.
	/// </summary>
	public static IEnumerable<object[]> Conversions()
	{
		yield return new object[] { TileProperty.Template, "t2", "t2" };
		yield return new object[] { TileProperty.Template, 0.6, "t2" };
		yield return new object[] { TileProperty.Template, 7, null };
		yield return new object[] { TileProperty.BackColor, "Red", Color.Red.ToArgb() };
		yield return new object[] { TileProperty.BackColor, unchecked((int)0xFF102030), unchecked((int)0xFF102030) };
		yield return new object[] { TileProperty.IntValue, "42", 42 };
		yield return new object[] { TileProperty.IntValue, 2.5, 2 };
		yield return new object[] { TileProperty.IntValue, "x", 0 };
		yield return new object[] { TileProperty.Visible, "False", false };
		yield return new object[] { TileProperty.Image, Png(), new Size(3, 2) };
		yield return new object[] { TileProperty.Text, DBNull.Value, "" };
	}

	[Theory]
	[MemberData(nameof(Conversions))]
	public void ApplyToConvertsValues(TileProperty property, object value, object expected)
	{
		using (C1TileControl control = TestControls.Create())
		{
			control.Templates.Add(new Template { Name = "t1" });
			control.Templates.Add(new Template { Name = "t2" });
			control.PropertyMappings.Add(Map("V", property));

			control.DataSource = new List<Row> { new Row { V = value } };

			Tile tile = control.Groups[0].Tiles[0];
			// Reads the Tile property named like the TileProperty member, so each member used here
			// needs a Tile property of the same name.
			object actual = typeof(Tile).GetProperty(property.ToString()).GetValue(tile);
			// Templates, colours and images are reduced to name, ARGB and size so that
			// Assert.Equal compares them by value.
			if (actual is Template) actual = ((Template)actual).Name;
			if (actual is Color) actual = ((Color)actual).ToArgb();
			if (actual is Image) actual = ((Image)actual).Size;
			Assert.Equal(expected, actual);
		}
	}
}
