using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Tile;

namespace TileExample
{
	/// <summary>
	/// A form with a tile control: two groups of tiles, some of them drawn by a template of their own.
	/// </summary>
	internal class TileForm : Form
	{
		public TileForm()
		{
			Text = "Tiles";
			ClientSize = new Size(640, 400);

			C1TileControl tiles = new C1TileControl();
			tiles.Dock = DockStyle.Fill;

			// A template with the tile's symbol at the top left and its text at the bottom.
			Template badge = new Template();
			badge.Name = "Badge";
			ImageElement symbol = new ImageElement();
			symbol.ImageSelector = ImageSelector.Symbol;
			symbol.Alignment = ContentAlignment.TopLeft;
			badge.Elements.Add(symbol);
			TextElement caption = new TextElement();
			caption.Alignment = ContentAlignment.BottomCenter;
			caption.FontSize = 12;
			badge.Elements.Add(caption);
			tiles.Templates.Add(badge);

			Group work = new Group();
			work.Text = "Work";
			tiles.Groups.Add(work);
			work.Tiles.Add(new Tile { Text = "Mail", BackColor = Color.SteelBlue, Symbol = TileSymbol.Power, IntValue = 3, Template = badge });
			work.Tiles.Add(new Tile { Text = "Calendar", BackColor = Color.DarkOrange, HorizontalSize = 2, Template = badge });
			work.Tiles.Add(new Tile { Text = "Notes", BackColor = Color.SeaGreen });

			Group play = new Group();
			play.Text = "Play";
			tiles.Groups.Add(play);
			play.Tiles.Add(new Tile { Text = "Music", BackColor = Color.Purple, Symbol = TileSymbol.Power, Template = badge });
			play.Tiles.Add(new Tile { Text = "Photos", BackColor = Color.Teal, Image = SystemIcons.Information.ToBitmap() });

			Controls.Add(tiles);
		}
	}

	internal static class Program
	{
		[STAThread]
		private static int Main()
		{
			Application.EnableVisualStyles();
			TileForm form;
			try
			{
				form = new TileForm();
			}
			catch (LicenseException ex)
			{
				Console.Error.WriteLine("The tile control refused to start: " + ex.Message);
				return 1;
			}
			Application.Run(form);
			return 0;
		}
	}
}
