using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.Tile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Makes the controls the tests use. The first control made in the process meets the licence
/// check; its refusal is kept for the licence test, and the tests run on the controls made after it.
/// </summary>
internal static class TestControls
{
	private static bool _asked;
	internal static Exception FirstRefusal;

	internal static C1TileControl Create()
	{
		if (!_asked)
		{
			_asked = true;
			try
			{
				new C1TileControl().Dispose();
			}
			catch (Exception ex)
			{
				FirstRefusal = ex;
			}
		}
		return new C1TileControl();
	}

	/// <summary>Shows the control, filling a form of the given client size.</summary>
	internal static Form Show(C1TileControl control, int width, int height)
	{
		Form form = new Form();
		form.ClientSize = new Size(width, height);
		control.Dock = DockStyle.Fill;
		form.Controls.Add(control);
		ShowAwayFromPointer(form);
		return form;
	}

	/// <summary>
	/// Shows the form at the screen's corner with the pointer just beyond it, wherever an earlier
	/// test left the pointer, so that no tile is drawn hot.
	/// </summary>
	internal static void ShowAwayFromPointer(Form form)
	{
		form.StartPosition = FormStartPosition.Manual;
		form.Location = Point.Empty;
		Cursor.Position = new Point(form.Right, form.Bottom);
		form.Show();
		Application.DoEvents();
	}

	/// <summary>Paints the control into a new bitmap of its size.</summary>
	internal static Bitmap Render(C1TileControl control)
	{
		Bitmap bitmap = new Bitmap(control.Width, control.Height);
		control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
		return bitmap;
	}
}

public class LicenceTests
{
	[Fact]
	public void FirstControlIsRefusedAndLaterOnesRunBehindTheCheck()
	{
		using (C1TileControl control = TestControls.Create())
		{
			Assert.IsType<LicenseException>(TestControls.FirstRefusal);
			Assert.NotNull(control.Groups);
		}
	}
}
