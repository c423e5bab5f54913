/*
 * Tests how templates draw tile content, with every check made on pixels of the shown control.
 * Show builds a one-group control whose tiles all use the template. TileRect gives a tile's place,
 * and Find returns the box of a colour inside it with a tolerance of 8 per channel. Private
 * resource strips are swapped by reflection, so an image's width identifies which cell was drawn.
 * Slide shows are driven by calling AdvanceSlides with chosen times and by moving
 * tile.nextSlideTime, so no test waits for the real timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.Tile;
using Xunit;

/// <summary>
/// Templates drawing tile content through their elements, and slide shows, seen through the control.
/// </summary>
public class TemplateTests
{
	#region Helpers

	/// <summary>
	/// Colours of the 2 by 3 cells that Compound paints, indexed [row, column].
	/// </summary>
	private static readonly Color[,] Cells = { { Color.Red, Color.Lime, Color.Blue }, { Color.Yellow, Color.Cyan, Color.Fuchsia } };

	/// <summary>
	/// The template joins the control before any tile takes it, and the group joins before its
	/// tiles. Disposing the form also disposes the returned control.
	/// </summary>
	private static C1TileControl Show(Form form, Template template, params Tile[] tiles)
	{
		C1TileControl control = TestControls.Create();
		form.ClientSize = new Size(400, 300);
		form.Controls.Add(control);
		control.Dock = DockStyle.Fill;
		TestControls.ShowAwayFromPointer(form);
		control.Templates.Add(template);
		Group group = new Group();
		control.Groups.Add(group);
		foreach (Tile tile in tiles)
		{
			tile.Template = template;
			group.Tiles.Add(tile);
		}
		return control;
	}

	/// <summary>Where the tile shows in the control (no padding, no scrolling).</summary>
	private static Rectangle TileRect(C1TileControl control, Tile tile)
	{
		// With right-to-left the box is mirrored across the client width, so a tile at 0 to 120 in
		// a 400 wide control lies at 280 to 400.
		Rectangle rect = new Rectangle(tile.Group.X + tile.X, tile.Group.Y + tile.Y, tile.Width, tile.Height);
		if (control.RightToLeft == RightToLeft.Yes) rect.X = control.ClientSize.Width - rect.Right;
		return rect;
	}

	/// <summary>The box, relative to the area, around the pixels of the colour; Empty when there are none.</summary>
	private static Rectangle Find(Bitmap bitmap, Rectangle area, Color color)
	{
		// A right of -1 marks that no pixel matched.
		int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
		for (int y = area.Top; y < area.Bottom; y++)
			for (int x = area.Left; x < area.Right; x++)
			{
				Color c = bitmap.GetPixel(x, y);
				// A pixel counts as the colour when each channel is within 8, and alpha is not
				// compared.
				if (Math.Abs(c.R - color.R) > 8 || Math.Abs(c.G - color.G) > 8 || Math.Abs(c.B - color.B) > 8) continue;
				left = Math.Min(left, x); top = Math.Min(top, y); right = Math.Max(right, x); bottom = Math.Max(bottom, y);
			}
		// The box is relative to the area, and right + 1 makes it exclusive. Pixels at x 106 to
		// 115 in an area starting at 0 give X 106 and Width 10.
		return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left - area.X, top - area.Y, right + 1 - area.X, bottom + 1 - area.Y);
	}

	private static Bitmap Solid(Color color, int width, int height)
	{
		Bitmap bitmap = new Bitmap(width, height);
		using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
		return bitmap;
	}

	/// <summary>Cells of size by size, across or down; cell k is opaque in its first opaque(k) columns.</summary>
	private static Bitmap Strip(int cells, bool down, int size, Func<int, int> opaque)
	{
		// New bitmaps start fully transparent, so only the first opaque(k) columns of cell k are
		// black. With k => k + 1, cell 3 shows 4 columns.
		Bitmap bitmap = new Bitmap(down ? size : cells * size, down ? cells * size : size);
		for (int k = 0; k < cells; k++)
			for (int x = 0; x < opaque(k); x++)
				for (int y = 0; y < size; y++)
					bitmap.SetPixel(down ? x : k * size + x, down ? k * size + y : y, Color.Black);
		return bitmap;
	}

	private static PanelElement Fill(Color color, int size = 1000)
	{
		// A 1000 pixel panel anchored bottom-left covers any tile. A small size sits in the
		// bottom-left corner, so 10 in a 120 tile gives 0,110,10,10.
		return new PanelElement { Alignment = ContentAlignment.BottomLeft, FixedWidth = size, FixedHeight = size, BackColor = color };
	}

	#endregion

	[Fact]
	public void UserTemplateDrawsEachTilesOwnValuesWhereTheElementsPlaceThem()
	{
		// One template serves both tiles, and each tile draws its own Text1, ForeColor1 and
		// Image1.
		Template template = new Template();
		template.Elements.Add(new TextElement { TextSelector = TextSelector.Text1, ForeColorSelector = ForeColorSelector.ForeColor1, Alignment = ContentAlignment.TopLeft, Margin = new Padding(6, 5, 0, 0) });
		ImageElement image = new ImageElement { ImageSelector = ImageSelector.Image1, Alignment = ContentAlignment.BottomRight, Margin = new Padding(0, 0, 4, 3) };
		template.Elements.Add(image);
		Tile first = new Tile { BackColor = Color.Blue, Text1 = "AAAA", ForeColor1 = Color.Yellow, Image1 = Solid(Color.Red, 10, 8) };
		Tile second = new Tile { BackColor = Color.Blue, Text1 = "B", ForeColor1 = Color.White, Image1 = Solid(Color.Lime, 12, 12) };
		using (Form form = new Form())
		{
			C1TileControl control = Show(form, template, first, second);
			using (Bitmap bitmap = TestControls.Render(control))
			{
				Rectangle one = TileRect(control, first), two = TileRect(control, second);
				// The bottom-right image with a right margin of 4 and a bottom margin of 3 in a
				// 120 tile: x = 120 - 4 - 10 = 106 and y = 120 - 3 - 8 = 109.
				Assert.Equal(new Rectangle(106, 109, 10, 8), Find(bitmap, one, Color.Red));
				Assert.Equal(new Rectangle(104, 105, 12, 12), Find(bitmap, two, Color.Lime));
				Assert.Equal(Rectangle.Empty, Find(bitmap, one, Color.Lime));
				Rectangle yellow = Find(bitmap, one, Color.Yellow), white = Find(bitmap, two, Color.White);
				// Text positions are checked as ranges because glyphs start a little inside the
				// margin.
				Assert.InRange(yellow.X, 6, 9);
				Assert.InRange(yellow.Y, 5, 12);
				Assert.InRange(white.X, 6, 9);
				Assert.True(yellow.Width > 2 * white.Width, "each tile shows its own Text1");
				Assert.Equal(Rectangle.Empty, Find(bitmap, two, Color.Yellow));
			}

			// A changed setting renders the tiles again.
			image.Alignment = ContentAlignment.TopRight;
			// After the image moves to TopRight it is drawn at y 0, which shows the setting change
			// made the tile render again.
			using (Bitmap bitmap = TestControls.Render(control))
				Assert.Equal(new Rectangle(106, 0, 10, 8), Find(bitmap, TileRect(control, first), Color.Red));
		}
	}

	[Theory]
	[InlineData(ImageSelector.Default, IntValueSelector.Default, IntValueSelector.IntValue1, 0, "Red", 7)]
	[InlineData(ImageSelector.ImageOrSymbol, IntValueSelector.Default, IntValueSelector.IntValue1, 0, "Red", 7)]
	[InlineData(ImageSelector.Image3, IntValueSelector.Default, IntValueSelector.IntValue1, 0, "Lime", 9)]
	[InlineData(ImageSelector.Unbound, IntValueSelector.IntValue1, IntValueSelector.Default, 0, "Cyan", 10)]
	[InlineData(ImageSelector.Unbound, IntValueSelector.Unbound, IntValueSelector.IntValue2, 0, "Blue", 10)]
	[InlineData(ImageSelector.CommonImage2, IntValueSelector.Default, IntValueSelector.IntValue1, 0, "Fuchsia", 10)]
	[InlineData(ImageSelector.Number, IntValueSelector.IntValue4, IntValueSelector.IntValue1, 4, "Orange", 5)]
	[InlineData(ImageSelector.Number, IntValueSelector.IntValue4, IntValueSelector.IntValue1, 12, "Orange", 10)]
	[InlineData(ImageSelector.Stars, IntValueSelector.IntValue4, IntValueSelector.IntValue1, 9, "Orange", 6)]
	[InlineData(ImageSelector.Symbol, IntValueSelector.IntValue4, IntValueSelector.IntValue1, 0, "Orange", 3)]
	public void ImageSelectorsShowTheTilesImageCellOrValueInItsColour(ImageSelector selector, IntValueSelector rowSelector, IntValueSelector columnSelector, int value, string color, int width)
	{
		// Strips whose cell k shows k + 1 columns, and a symbol strip whose first cell shows 3.
		Type resources = typeof(C1TileControl).Assembly.GetType("TileResources");
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		// Cell k of each strip shows k + 1 columns, so the width found gives the cell. Numbers has
		// 10 cells across, stars has 6 down, and the symbol strip's first cell shows 3 columns.
		resources.GetField("numbersInstance", flags).SetValue(null, Strip(10, false, 10, k => k + 1));
		resources.GetField("starsInstance", flags).SetValue(null, Strip(6, true, 10, k => k + 1));
		resources.GetField("symbols32", flags).SetValue(null, Strip(2, false, 32, k => k == 0 ? 3 : 32));
		// ClearImageCache runs in the finally block, so it also runs when an assertion fails.
		try
		{
			Template template = new Template();
			template.Elements.Add(new ImageElement
			{
				ImageSelector = selector, RowIndexSelector = rowSelector, ColumnIndexSelector = columnSelector,
				ForeColorSelector = ForeColorSelector.ForeColor2, Alignment = ContentAlignment.TopLeft,
				Image = Compound(), ImageRows = 2, ImageColumns = 3,
			});
			Tile tile = new Tile
			{
				BackColor = Color.Black, ForeColor2 = Color.Orange, IntValue = 1, IntValue1 = 2, IntValue2 = 2, IntValue4 = value,
				Image = Solid(Color.Red, 7, 7), Image3 = Solid(Color.Lime, 9, 9),
			};
			using (Form form = new Form())
			{
				C1TileControl control = Show(form, template, tile);
				control.CommonImage2.Image = Compound();
				control.CommonImage2.ImageRows = 2;
				control.CommonImage2.ImageColumns = 3;
				// Number with 4 finds cell 4, 5 wide. Values 12 and 9 lie past the last cell of
				// their strips, and the expected widths 10 and 6 are those of the last cells. The
				// resource images are found in ForeColor2's orange.
				using (Bitmap bitmap = TestControls.Render(control))
				{
					Rectangle found = Find(bitmap, TileRect(control, tile), Color.FromName(color));
					Assert.Equal(0, found.X);
					Assert.Equal(width, found.Width);
				}
			}
		}
		finally
		{
			TileResources.ClearImageCache();
		}
	}

	/// <summary>
	/// A 30 by 20 bitmap of 2 rows and 3 columns of 10 pixel squares coloured from Cells, used for
	/// both the element's image and CommonImage2.
	/// </summary>
	private static Bitmap Compound()
	{
		Bitmap bitmap = new Bitmap(30, 20);
		using (Graphics g = Graphics.FromImage(bitmap))
			for (int row = 0; row < 2; row++)
				for (int column = 0; column < 3; column++)
					using (SolidBrush brush = new SolidBrush(Cells[row, column]))
						g.FillRectangle(brush, column * 10, row * 10, 10, 10);
		return bitmap;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PanelsArrangeChildrenWithSpacingAndDockingMirroredRightToLeft(bool rightToLeft)
	{
		Template template = new Template();
		template.Elements.Add(new PanelElement { Dock = DockStyle.Left, FixedWidth = 20, BackColor = Color.Yellow });
		template.Elements.Add(new PanelElement { Dock = DockStyle.Top, FixedHeight = 10, BackColor = Color.Orange });
		PanelElement row = new PanelElement { Alignment = ContentAlignment.TopRight, Margin = new Padding(0, 14, 6, 0), Padding = new Padding(2), ChildSpacing = 7, BackColorSelector = BackColorSelector.BackColor1 };
		row.Children.Add(new ImageElement { ImageSelector = ImageSelector.Image1, FixedWidth = 10, FixedHeight = 10 });
		row.Children.Add(new ImageElement { ImageSelector = ImageSelector.Image2, FixedWidth = 10, FixedHeight = 10 });
		template.Elements.Add(row);
		PanelElement column = new PanelElement { Orientation = LayoutOrientation.Vertical, Alignment = ContentAlignment.BottomLeft, Margin = new Padding(25, 0, 0, 4), ChildSpacing = 3 };
		column.Children.Add(new ImageElement { ImageSelector = ImageSelector.Image3, FixedWidth = 8, FixedHeight = 6 });
		column.Children.Add(new ImageElement { ImageSelector = ImageSelector.Image4, FixedWidth = 8, FixedHeight = 5 });
		template.Elements.Add(column);
		Tile tile = new Tile
		{
			BackColor = Color.Black, BackColor1 = Color.Gray,
			Image1 = Solid(Color.Red, 10, 10), Image2 = Solid(Color.Lime, 10, 10), Image3 = Solid(Color.Fuchsia, 8, 6), Image4 = Solid(Color.Cyan, 8, 5),
		};
		using (Form form = new Form())
		{
			C1TileControl control = Show(form, template, tile);
			control.RightToLeft = rightToLeft ? RightToLeft.Yes : RightToLeft.No;
			// The tile is 120 square. The yellow panel docks left, 20 wide, and the orange panel
			// docks top, filling the remaining 100. Aligned panels are placed against the whole
			// tile, not the area left by the docked panels. The gray row is 2 + 10 + 7 + 10 + 2 =
			// 31 wide, so it sits at 120 - 6 - 31 = 83. Its children start at 85 and 85 + 17 =
			// 102. The column is 6 + 3 + 5 = 14 high and ends at 116, so it starts at 102.
			var expected = new Dictionary<Color, Rectangle>
			{
				{ Color.Yellow, new Rectangle(0, 0, 20, 120) },
				{ Color.Orange, new Rectangle(20, 0, 100, 10) },
				{ Color.Gray, new Rectangle(83, 14, 31, 14) },
				{ Color.Red, new Rectangle(85, 16, 10, 10) },
				{ Color.Lime, new Rectangle(102, 16, 10, 10) },
				{ Color.Fuchsia, new Rectangle(25, 102, 8, 6) },
				{ Color.Cyan, new Rectangle(25, 111, 8, 5) },
			};
			using (Bitmap bitmap = TestControls.Render(control))
			{
				Rectangle rect = TileRect(control, tile);
				foreach (var pair in expected)
				{
					Rectangle want = pair.Value;
					// Mirrors the expected box within the tile, so the gray row at 83 to 114 moves
					// to 6.
					if (rightToLeft) want.X = rect.Width - want.Right;
					Assert.Equal(want, Find(bitmap, rect, pair.Key));
				}
			}
		}
	}

	[Fact]
	public void PaintEventFiresForEachDrawnTileAndDrawsInIt()
	{
		Template template = new Template();
		var seen = new List<TemplatePaintEventArgs>();
		template.Paint += (sender, e) =>
		{
			seen.Add(e);
			// The handler draws at the tile's own IntValue, and the square is found at that x
			// inside the tile, so e.Graphics starts at the tile's origin.
			e.Graphics.FillRectangle(Brushes.Red, e.Tile.IntValue, 50, 4, 4);
		};
		Tile first = new Tile { BackColor = Color.Black, IntValue = 10 };
		Tile second = new Tile { BackColor = Color.Black, IntValue = 30 };
		using (Form form = new Form())
		{
			C1TileControl control = Show(form, template, first, second);
			using (Bitmap bitmap = TestControls.Render(control))
			{
				// Paint fires once for each tile in layout order, and Slide is null when the
				// template has no slides.
				Assert.Equal(new[] { first, second }, seen.ConvertAll(e => e.Tile));
				Assert.All(seen, e => Assert.Null(e.Slide));
				Assert.Equal(new Rectangle(10, 50, 4, 4), Find(bitmap, TileRect(control, first), Color.Red));
				Assert.Equal(new Rectangle(30, 50, 4, 4), Find(bitmap, TileRect(control, second), Color.Red));
			}
		}
	}

	[Fact]
	public void SlidesAdvanceOnTheTimerThroughTheTransition()
	{
		Template template = new Template();
		template.Elements.Add(Fill(Color.Blue));
		// The topmost yellow square is drawn over whichever slide is showing.
		template.TopmostElements.Add(Fill(Color.Yellow, 10));
		var painted = new List<Slide>();
		template.Paint += (sender, e) => painted.Add(e.Slide);
		Slide red = new Slide { AdvanceVariance = 0, Transition = SlideTransition.None };
		red.Elements.Add(Fill(Color.Red));
		red.Elements.Add(Fill(Color.Black, 10));
		// A lime slide with a 1000 ms transition, so half a transition is 500 ms.
		Slide lime = new Slide { AdvanceVariance = 0, TransitionDuration = 1000 };
		PanelElement limeFill = Fill(Color.Lime);
		lime.Elements.Add(limeFill);
		Tile tile = new Tile();
		int renders = 0;
		tile.Paint += delegate { renders++; };
		using (Form form = new Form())
		{
			C1TileControl control = Show(form, template, tile);
			Func<Color, Rectangle> find = color => { using (Bitmap bitmap = TestControls.Render(control)) return Find(bitmap, TileRect(control, tile), color); };
			// With no slides the template's own blue fill covers the tile, and SlideIndex is -1.
			Assert.Equal(new Rectangle(0, 0, 120, 120), find(Color.Blue));
			Assert.Equal(-1, tile.SlideIndex);

			// Slides added to a template in use start the slide show.
			template.Slides.Add(red);
			template.Slides.Add(lime);
			Assert.Equal(new Rectangle(0, 0, 120, 120), find(Color.Red));
			Assert.Equal(0, tile.SlideIndex);
			Assert.Equal(new Rectangle(0, 110, 10, 10), find(Color.Yellow));
			// Three renders produced only two Paint calls, so tile content is reused until
			// something changes. The calls were null before the slides were added and red
			// afterwards.
			Assert.Equal(new Slide[] { null, red }, painted);

			// Not yet due: nothing renders again.
			long now = DateTime.UtcNow.Ticks;
			int before = renders;
			// One tick before the slide is due, AdvanceSlides does nothing, and the renders count
			// shows that the tile was not drawn again.
			control.AdvanceSlides(tile.nextSlideTime - 1);
			find(Color.Red);
			Assert.Equal(before, renders);

			// Half way through the push from the bottom both slides show, the topmost element over them.
			tile.nextSlideTime = now - 500 * TimeSpan.TicksPerMillisecond;
			control.AdvanceSlides(now);
			Rectangle top = find(Color.Red), bottom = find(Color.Lime);
			Assert.Equal(0, tile.SlideIndex);
			Assert.Equal(0, top.Y);
			Assert.Equal(top.Bottom, bottom.Y);
			Assert.InRange(top.Height, 10, 119);
			// The black square belongs to the red slide, so it moves with red's bottom edge.
			Assert.Equal(new Rectangle(0, top.Bottom - 10, 10, 10), find(Color.Black));
			Assert.Equal(120, bottom.Bottom);
			Assert.Equal(new Rectangle(0, 110, 10, 10), find(Color.Yellow));
			Assert.Equal(lime, painted[painted.Count - 1]);

			// Past the transition the next slide shows and waits its AdvanceSlideAfter.
			now = DateTime.UtcNow.Ticks;
			// Two seconds back is past the 1000 ms transition, so lime is shown in full and the
			// next change is due 4 to 6 seconds from now.
			tile.nextSlideTime = now - 2000 * TimeSpan.TicksPerMillisecond;
			control.AdvanceSlides(now);
			Assert.Equal(new Rectangle(0, 0, 120, 120), find(Color.Lime));
			Assert.Equal(1, tile.SlideIndex);
			Assert.InRange(tile.nextSlideTime - now, 4000 * TimeSpan.TicksPerMillisecond, 6000 * TimeSpan.TicksPerMillisecond);

			// A changed slide element renders again without postponing the next slide.
			long next = tile.nextSlideTime;
			// Changing a slide element draws the tile again but leaves nextSlideTime as it was.
			limeFill.BackColor = Color.Cyan;
			Assert.Equal(new Rectangle(0, 0, 120, 120), find(Color.Cyan));
			Assert.Equal(next, tile.nextSlideTime);

			// The slides wrap round; a slide without a transition replaces the other at once.
			tile.nextSlideTime = DateTime.UtcNow.Ticks - 1;
			control.AdvanceSlides(DateTime.UtcNow.Ticks);
			Assert.Equal(new Rectangle(0, 0, 120, 120), find(Color.Red));
			Assert.Equal(0, tile.SlideIndex);
		}
	}
}
