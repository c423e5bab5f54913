/*
 * Checks where C1TileControl puts groups and tiles, both through their X, Y, Width and Height and
 * through pixels of the rendered control. The defaults are cells 120 pixels wide and high, with 10
 * pixel spacing, below 35 pixel captions. AddGroup and AddTile build the content on a shown
 * control, and each assertion follows a change directly, so the layout is current by the time a
 * property is read. The last two tests check ownership: disposing a group, and adding a tile owned
 * by another group.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Tile;
using Xunit;

public class LayoutTests
{
	/// <summary>
	/// columns and rows give the tile's size in cells, one by one by default.
	/// </summary>
	private static Tile AddTile(Group group, Color color, int columns = 1, int rows = 1)
	{
		Tile tile = new Tile();
		tile.BackColor = color;
		tile.HorizontalSize = columns;
		tile.VerticalSize = rows;
		group.Tiles.Add(tile);
		return tile;
	}

	private static Group AddGroup(C1TileControl control, string text)
	{
		Group group = new Group();
		group.Text = text;
		control.Groups.Add(group);
		return group;
	}

	/// <summary>
	/// A form with two groups shows each caption and each tile, in its colour, where the layout places it.
	/// </summary>
	[Fact]
	public void GroupsAndTilesAreDrawnWhereTheLayoutPlacesThem()
	{
		C1TileControl control = TestControls.Create();
		control.BackColor = Color.Black;
		control.ForeColor = Color.White;
		using (Form form = TestControls.Show(control, 600, 400))
		{
			Group first = AddGroup(control, "First");
			Tile red = AddTile(first, Color.Red);
			Tile wide = AddTile(first, Color.Blue, 2);
			Group second = AddGroup(control, "Second");
			Tile green = AddTile(second, Color.Lime);

			// Rows of 120 + 10 below a 35 pixel caption: 400 pixels hold two rows.
			Assert.Equal(new Point(0, 35), new Point(red.X, red.Y));
			// red takes column 0, row 0, and the two-column tile takes the next row: y = 35 + 130
			// = 165, width = 2 × 120 + 10 = 250.
			Assert.Equal(new Rectangle(0, 165, 250, 120), new Rectangle(wide.X, wide.Y, wide.Width, wide.Height));
			// The first group is two columns, 250 pixels, wide, and the next group starts
			// GroupSpacing after it.
			Assert.Equal(250 + control.GroupSpacing, second.X);

			using (Bitmap bitmap = TestControls.Render(control))
			{
				// Each sample point sits inside its tile: (60, 95) in red's 0..120 by 35..155, and
				// (240, 225) in the wide tile's 0..250 by 165..285.
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(60, 95).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(240, 225).ToArgb());
				Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(second.X + 60, 95).ToArgb());
				Assert.True(HasColor(bitmap, new Rectangle(0, 0, 100, 35), Color.White), "the caption is drawn");
			}
		}
	}

	private static bool HasColor(Bitmap bitmap, Rectangle area, Color color)
	{
		// Scans column by column and stops at the first match; an empty area returns false.
		for (int x = area.Left; x < area.Right; x++)
			for (int y = area.Top; y < area.Bottom; y++)
				if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb()) return true;
		return false;
	}

	[Fact]
	public void AutomaticLayoutFlowsTilesIntoTheFirstFreeCells()
	{
		C1TileControl control = TestControls.Create();
		using (TestControls.Show(control, 600, 400))
		{
			Group group = AddGroup(control, string.Empty);
			Tile big = AddTile(group, Color.Red, 2, 2);
			Tile tall = AddTile(group, Color.Red, 1, 5);
			Tile small = AddTile(group, Color.Red);

			// Two rows: the 2x2 tile takes columns 0-1, the tall one is cut to two rows.
			Assert.Equal(new Point(0, 35), new Point(big.X, big.Y));
			// The tall tile goes to column 2, at x = 2 × 130 = 260, and its height is two rows, 2
			// × 120 + 10 = 250; small takes column 3 at 390.
			Assert.Equal(new Rectangle(260, 35, 120, 250), new Rectangle(tall.X, tall.Y, tall.Width, tall.Height));
			Assert.Equal(new Point(390, 35), new Point(small.X, small.Y));

			// Without spacing 365 pixels hold three rows of 120.
			control.CellSpacing = 0;
			control.CellWidth = 100;
			// Three rows now fit, so tall is 360 high at x 200, and small flows into column 0, row
			// 2: y = 35 + 2 × 120 = 275.
			Assert.Equal(new Rectangle(200, 35, 100, 360), new Rectangle(tall.X, tall.Y, tall.Width, tall.Height));
			Assert.Equal(new Point(0, 275), new Point(small.X, small.Y));
		}
	}

	[Fact]
	public void WithoutAutomaticLayoutTilesSitAtTheirCells()
	{
		C1TileControl control = TestControls.Create();
		using (TestControls.Show(control, 600, 400))
		{
			control.AutomaticLayout = false;
			Group group = AddGroup(control, string.Empty);
			Tile tile = AddTile(group, Color.Red);
			tile.LeftCell = 3;
			tile.TopCell = 2;
			// LeftCell 3 and TopCell 2 give (260, 165) = ((3 − 1) × 130, 35 + (2 − 1) × 130), so
			// cell numbers count from one.
			Assert.Equal(new Point(260, 165), new Point(tile.X, tile.Y));

			Group next = AddGroup(control, string.Empty);
			// The group reaches its rightmost tile's edge, 260 + 120 = 380, with the empty leading
			// cells included.
			Assert.Equal(380 + control.GroupSpacing, next.X);
		}
	}

	[Fact]
	public void VerticalOrientationStacksGroupsAndFlowsTilesAlongRows()
	{
		C1TileControl control = TestControls.Create();
		using (TestControls.Show(control, 400, 600))
		{
			control.Orientation = LayoutOrientation.Vertical;
			Group first = AddGroup(control, "A");
			Tile[] tiles = { AddTile(first, Color.Red), AddTile(first, Color.Red), AddTile(first, Color.Red, 3), AddTile(first, Color.Red) };
			Group second = AddGroup(control, "B");

			// 400 pixels hold three columns; the wide tile cannot share the first row.
			Assert.Equal(new Point(130, 35), new Point(tiles[1].X, tiles[1].Y));
			Assert.Equal(new Point(0, 165), new Point(tiles[2].X, tiles[2].Y));
			Assert.Equal(new Point(260, 35), new Point(tiles[3].X, tiles[3].Y));
			// Vertical groups stack: the second starts GroupSpacing below the first one's bottom
			// edge.
			Assert.Equal(new Point(0, first.Y + first.Height + control.GroupSpacing), new Point(second.X, second.Y));
		}
	}

	[Fact]
	public void RightToLeftMirrorsTilesAndPadding()
	{
		C1TileControl control = TestControls.Create();
		control.BackColor = Color.Black;
		using (TestControls.Show(control, 600, 400))
		{
			control.Padding = new Padding(30, 0, 10, 0);
			control.RightToLeft = RightToLeft.Yes;
			Group group = AddGroup(control, string.Empty);
			AddTile(group, Color.Red);
			using (Bitmap bitmap = TestControls.Render(control))
			{
				// The content starts at the right, inside the right padding, which becomes the left one.
				Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(600 - 30 - 5, 100).ToArgb());
				// Red at 565 and black at 575 put the tile's right edge at 570, 30 pixels in;
				// black at 445 fits a 120 pixel tile spanning 450 to 570.
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(600 - 30 + 5, 100).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(600 - 30 - 125, 100).ToArgb());
			}
		}
	}

	[Fact]
	public void HiddenTilesAndGroupsTakeNoRoomAndRemovedGroupsLeaveNoGap()
	{
		C1TileControl control = TestControls.Create();
		using (TestControls.Show(control, 600, 400))
		{
			Group first = AddGroup(control, string.Empty);
			Tile hidden = AddTile(first, Color.Red);
			Tile shown = AddTile(first, Color.Red);
			Group second = AddGroup(control, string.Empty);
			hidden.Visible = false;
			// The hidden tile takes no cell, so shown moves into the first one.
			Assert.Equal(new Point(0, 35), new Point(shown.X, shown.Y));

			first.Visible = false;
			// A hidden group takes no room; shown again, it is 120 wide and pushes second back
			// out.
			Assert.Equal(0, second.X);
			first.Visible = true;
			Assert.Equal(120 + control.GroupSpacing, second.X);
			control.Groups.Remove(first);
			// Removing the group closes the gap as well.
			Assert.Equal(0, second.X);
		}
	}

	[Fact]
	public void TilesShowTheirImageListImageAndTheDefaultTemplateText()
	{
		C1TileControl control = TestControls.Create();
		control.TileForeColor = Color.White;
		using (TestControls.Show(control, 600, 400))
		using (ImageList images = new ImageList())
		{
			Bitmap yellow = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(yellow)) g.Clear(Color.Yellow);
			images.Images.Add("sun", yellow);
			control.ImageList = images;
			Group group = AddGroup(control, string.Empty);
			Tile byKey = AddTile(group, Color.Black);
			byKey.ImageKey = "sun";
			Tile byIndex = AddTile(group, Color.Black);
			byIndex.ImageIndex = 0;
			byIndex.Text = "Text";
			using (Bitmap bitmap = TestControls.Render(control))
			{
				// The default template centres the image and writes the text at the bottom left.
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(60, 35 + 60).ToArgb());
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(60, 165 + 60).ToArgb());
				// White appears in the bottom-left 60 by 30 corner only of the tile that has text.
				Assert.True(HasColor(bitmap, new Rectangle(0, 165 + 90, 60, 30), Color.White));
				Assert.False(HasColor(bitmap, new Rectangle(0, 35 + 90, 60, 30), Color.White));
			}
		}
	}

	[Fact]
	public void DisposingAGroupTakesItOutOfItsControlAndLeavesItsTiles()
	{
		C1TileControl control = TestControls.Create();
		Group group = AddGroup(control, string.Empty);
		Tile tile = AddTile(group, Color.Red);
		// Disposing the group removes it from Groups and clears its TileControl, but leaves its
		// tiles undisposed.
		group.Dispose();
		Assert.Empty(control.Groups);
		Assert.Null(group.TileControl);
		Assert.False(tile.IsDisposed);
	}

	[Fact]
	public void ATileOfAnotherGroupIsRefusedAndStaysInItsGroup()
	{
		C1TileControl control = TestControls.Create();
		Group first = AddGroup(control, string.Empty);
		Group second = AddGroup(control, string.Empty);
		Tile tile = AddTile(first, Color.Red);
		// A tile already in a group cannot be added to another; the call throws, and both groups
		// stay as they were.
		Assert.Throws<InvalidOperationException>(() => second.Tiles.Add(tile));
		Assert.Empty(second.Tiles);
		Assert.Same(first, tile.Group);
	}
}
