/*
 * Tests the XML round trip of a tile control. CreateSample builds two templates, a shown group and
 * a hidden group, and tiles with varied settings. The tests save it to a file or a UTF-8 string
 * and load it into a fresh control. They compare the two saved texts and individual properties,
 * and they compare rendered pixels one by one. Further tests check that tiles find templates by
 * index, that default values are left out of the XML and read back as defaults, and that Load
 * disposes what the target held before.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using C1.Win.Tile;
using Xunit;

public class XmlTests
{
	/// <summary>
	/// Two templates (the second with slides and topmost elements, the first with a panel holding
	/// children), a shown and a hidden group, and tiles of varied settings.
	/// </summary>
	private static C1TileControl CreateSample()
	{
		C1TileControl control = TestControls.Create();

		// Enabled is false and EnabledSelector is set, so the template's settings appear in the
		// XML and can be checked after loading.
		Template plain = new Template { Name = "plain", Enabled = false, EnabledSelector = IntValueSelector.IntValue1 };
		PanelElement panel = new PanelElement { Dock = DockStyle.Top, BackColor = Color.Navy, Orientation = LayoutOrientation.Vertical };
		panel.Children.Add(new TextElement { Text = "inside", ForeColor = Color.Yellow });
		panel.Children.Add(new ImageElement { Symbol = TileSymbol.Power });
		plain.Elements.Add(panel);
		plain.Elements.Add(new TextElement { TextSelector = TextSelector.Text1, Alignment = ContentAlignment.BottomLeft });
		control.Templates.Add(plain);

		Template sliding = new Template { Name = "sliding" };
		sliding.TopmostElements.Add(new TextElement { Text = "top" });
		// The first slide sets every slide setting, and the second keeps the values its
		// constructor gives.
		Slide first = new Slide { AdvanceSlideAfter = 2000, AdvanceVariance = 0, Transition = SlideTransition.None, TransitionDuration = 300, TransitionAcceleration = 2.5 };
		first.Elements.Add(new TextElement { Text = "one" });
		Slide second = new Slide();
		second.Elements.Add(new ImageElement { ImageSelector = ImageSelector.Image1 });
		sliding.Slides.Add(first);
		sliding.Slides.Add(second);
		control.Templates.Add(sliding);

		Group shown = new Group { Name = "shown", Text = "Shown" };
		control.Groups.Add(shown);
		// A 4 by 4 red image, so the loaded Image1 can be checked through one pixel.
		Bitmap image = new Bitmap(4, 4);
		using (Graphics g = Graphics.FromImage(image))
			g.Clear(Color.Red);
		shown.Tiles.Add(new Tile { Name = "a", Template = plain, Text1 = "first", BackColor = Color.FromArgb(255, 128, 0), HorizontalSize = 2, Checked = true });
		shown.Tiles.Add(new Tile { Name = "b", Template = sliding, Image1 = image, ShowSlides = false, IntValue1 = 7 });
		// Tile c has no template, and it must load back with a null Template.
		shown.Tiles.Add(new Tile { Name = "c", Text = "default template", ForeColor = Color.Lime, VerticalSize = 2 });
		Group hidden = new Group { Name = "hidden", Text = "Hidden", Visible = false };
		control.Groups.Add(hidden);
		hidden.Tiles.Add(new Tile { Name = "d", Template = sliding, Visible = false });
		return control;
	}

	/// <summary>
	/// Decodes the saved bytes as UTF-8. Equal strings from two controls mean both save the same
	/// content.
	/// </summary>
	private static string SaveToString(C1TileControl control)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			control.Save(stream);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	private static void Load(C1TileControl control, string xml)
	{
		using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			control.Load(stream);
	}

	/// <summary>
	/// The control is removed from the form before the form is disposed, so disposing the form does
	/// not dispose the control, which the test's using block still owns.
	/// </summary>
	private static Bitmap Draw(C1TileControl control)
	{
		using (Form form = TestControls.Show(control, 600, 400))
		{
			Bitmap bitmap = TestControls.Render(control);
			form.Controls.Remove(control);
			return bitmap;
		}
	}

	[Fact]
	public void SavedFileLoadsIntoAnotherControlThatShowsTheSameLayout()
	{
		// A unique name in the temp folder for each run. The finally block deletes the file even
		// when an assertion fails.
		string fileName = Path.Combine(Path.GetTempPath(), "XmlTests-" + Guid.NewGuid().ToString("N") + ".xml");
		try
		{
			using (C1TileControl source = CreateSample())
			using (C1TileControl target = TestControls.Create())
			{
				source.Save(fileName);
				target.Load(fileName);

				// Saving the loaded control gives the same text, so Load restored everything that
				// Save writes.
				Assert.Equal(SaveToString(source), SaveToString(target));
				Assert.Equal(new[] { "shown", "hidden" }, new[] { target.Groups[0].Name, target.Groups[1].Name });
				Assert.False(target.Groups[1].Visible);
				Assert.Equal("Shown", target.Groups[0].Text);
				TileCollection tiles = target.Groups[0].Tiles;
				Assert.Equal(3, tiles.Count);
				Assert.Equal("a", tiles[0].Name);
				Assert.True(tiles[0].Checked);
				Assert.Equal(2, tiles[0].HorizontalSize);
				Assert.Equal("first", tiles[0].Text1);
				Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), tiles[0].BackColor.ToArgb());
				Assert.False(tiles[1].ShowSlides);
				Assert.Equal(7, tiles[1].IntValue1);
				Assert.Equal(Color.Red.ToArgb(), ((Bitmap)tiles[1].Image1).GetPixel(1, 1).ToArgb());
				Assert.Null(tiles[2].Template);
				Assert.Equal("default template", tiles[2].Text);
				Assert.Equal(2, tiles[2].VerticalSize);
				Assert.False(target.Groups[1].Tiles[0].Visible);
				// Equal widths for every tile show that the loaded layout matches the source.
				for (int i = 0; i < 3; i++)
					Assert.Equal(source.Groups[0].Tiles[i].Width, tiles[i].Width);

				using (Bitmap expected = Draw(source))
				using (Bitmap actual = Draw(target))
				{
					// The renders must match pixel for pixel. At least 100 orange pixels must be
					// present, so the match is not just two empty drawings.
					int orange = 0;
					for (int y = 0; y < expected.Height; y++)
					{
						for (int x = 0; x < expected.Width; x++)
						{
							Color color = actual.GetPixel(x, y);
							Assert.Equal(expected.GetPixel(x, y), color);
							if (color.ToArgb() == Color.FromArgb(255, 128, 0).ToArgb()) orange++;
						}
					}
					Assert.True(orange > 100, "the loaded tile with the orange back colour is drawn");
				}
			}
		}
		finally
		{
			File.Delete(fileName);
		}
	}

	[Fact]
	public void TemplatesKeepTheirSettingsElementsTopmostElementsAndSlides()
	{
		using (C1TileControl source = CreateSample())
		using (C1TileControl target = TestControls.Create())
		{
			Load(target, SaveToString(source));

			Assert.Equal(2, target.Templates.Count);
			Template plain = target.Templates[0];
			Assert.Equal("plain", plain.Name);
			Assert.False(plain.Enabled);
			Assert.Equal(IntValueSelector.IntValue1, plain.EnabledSelector);
			Assert.Same(target, plain.TileControl);
			Assert.Equal(2, plain.Elements.Count);
			PanelElement panel = Assert.IsType<PanelElement>(plain.Elements[0]);
			Assert.Equal(DockStyle.Top, panel.Dock);
			Assert.Equal(LayoutOrientation.Vertical, panel.Orientation);
			Assert.Equal("inside", Assert.IsType<TextElement>(panel.Children[0]).Text);
			Assert.IsType<ImageElement>(panel.Children[1]);
			TextElement bound = Assert.IsType<TextElement>(plain.Elements[1]);
			Assert.Equal(TextSelector.Text1, bound.TextSelector);
			Assert.Equal(ContentAlignment.BottomLeft, bound.Alignment);
			Assert.Empty(plain.TopmostElements);
			Assert.Empty(plain.Slides);

			Template sliding = target.Templates[1];
			Assert.True(sliding.Enabled);
			Assert.Empty(sliding.Elements);
			Assert.Equal("top", Assert.IsType<TextElement>(Assert.Single(sliding.TopmostElements)).Text);
			Assert.Equal(2, sliding.Slides.Count);
			Slide first = sliding.Slides[0];
			Assert.Same(sliding, first.Template);
			Assert.Equal(2000, first.AdvanceSlideAfter);
			Assert.Equal(0, first.AdvanceVariance);
			Assert.Equal(SlideTransition.None, first.Transition);
			Assert.Equal(300, first.TransitionDuration);
			Assert.Equal(2.5, first.TransitionAcceleration);
			Assert.Equal("one", Assert.IsType<TextElement>(Assert.Single(first.Elements)).Text);
			Assert.Equal(ImageSelector.Image1, Assert.IsType<ImageElement>(Assert.Single(sliding.Slides[1].Elements)).ImageSelector);
		}
	}

	[Fact]
	public void TilesFindTheirTemplatesByIndexNotByName()
	{
		using (C1TileControl source = TestControls.Create())
		using (C1TileControl target = TestControls.Create())
		{
			// Two templates share a name, and the tiles refer to them in reverse order. Only
			// saving by index can keep the two apart.
			source.Templates.Add(new Template { Name = "same" });
			source.Templates.Add(new Template { Name = "same" });
			Group group = new Group();
			source.Groups.Add(group);
			group.Tiles.Add(new Tile { Template = source.Templates[1] });
			group.Tiles.Add(new Tile { Template = source.Templates[0] });
			group.Tiles.Add(new Tile());

			Load(target, SaveToString(source));

			TileCollection tiles = target.Groups[0].Tiles;
			Assert.Same(target.Templates[1], tiles[0].Template);
			Assert.Same(target.Templates[0], tiles[1].Template);
			// A tile without a template loads back with null.
			Assert.Null(tiles[2].Template);
		}
	}

	[Fact]
	public void DefaultsAreLeftOutAndReadBackAsDefaults()
	{
		using (C1TileControl source = TestControls.Create())
		using (C1TileControl target = TestControls.Create())
		{
			Template template = new Template();
			template.Slides.Add(new Slide());
			source.Templates.Add(template);
			Group group = new Group();
			source.Groups.Add(group);
			group.Tiles.Add(new Tile());

			string xml = SaveToString(source);
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			// Nodes whose values are all defaults carry no attributes. The paths also show the
			// layout of the saved document.
			foreach (string path in new[] { "/tileControl/templates/template", "/tileControl/templates/template/slides/slide", "/tileControl/groups/group", "/tileControl/groups/group/tiles/tile" })
				Assert.Empty(document.SelectSingleNode(path).Attributes);
			// Empty element lists are not written at all.
			Assert.Null(document.SelectSingleNode("//elements"));
			Assert.Null(document.SelectSingleNode("//topmostElements"));

			Load(target, xml);
			Template loaded = target.Templates[0];
			Assert.True(loaded.Enabled);
			Assert.Equal(IntValueSelector.Unbound, loaded.EnabledSelector);
			Slide slide = loaded.Slides[0];
			Slide fresh = new Slide();
			// A slide saved with defaults loads with the same values a new Slide has.
			Assert.Equal(new object[] { fresh.AdvanceSlideAfter, fresh.AdvanceVariance, fresh.Transition, fresh.TransitionDuration, fresh.TransitionAcceleration },
				new object[] { slide.AdvanceSlideAfter, slide.AdvanceVariance, slide.Transition, slide.TransitionDuration, slide.TransitionAcceleration });
			Assert.True(target.Groups[0].Visible);
			Assert.Equal(string.Empty, target.Groups[0].Text);
			Assert.Single(target.Groups[0].Tiles);
		}
	}

	[Fact]
	public void LoadDisposesAndReplacesTheExistingTemplatesAndGroups()
	{
		using (C1TileControl source = CreateSample())
		using (C1TileControl target = TestControls.Create())
		{
			Template oldTemplate = new Template();
			target.Templates.Add(oldTemplate);
			Group oldGroup = new Group();
			target.Groups.Add(oldGroup);
			oldGroup.Tiles.Add(new Tile { Template = oldTemplate });

			Load(target, SaveToString(source));

			// The old template is disposed and the old group is detached (TileControl null). Only
			// the loaded templates and groups remain.
			Assert.True(oldTemplate.IsDisposed);
			Assert.Null(oldGroup.TileControl);
			Assert.Equal(new[] { "plain", "sliding" }, new[] { target.Templates[0].Name, target.Templates[1].Name });
			Assert.Equal(2, target.Groups.Count);
			Assert.DoesNotContain(oldGroup, target.Groups);
		}
	}
}
