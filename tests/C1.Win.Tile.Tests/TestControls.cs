using System;
using System.ComponentModel;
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
