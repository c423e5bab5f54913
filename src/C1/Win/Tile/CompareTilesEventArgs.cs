namespace C1.Win.Tile
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Diagnostics.CodeAnalysis;
	using C1.Win.Tile;

	/// <summary>
	/// Provides data for the event that occurs when comparing 2 tiles in the <see cref="C1.Win.Tile.C1TileControl"/> control.
	/// </summary>
	public class CompareTilesEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Both tiles are set only by internal code before the event is raised; handlers can only
		/// read them.
		/// </summary>
		private Tile _tile1;
		private Tile _tile2;
		/// <summary>
		/// Starts at 0; a handler that leaves it alone reports the two tiles as equal.
		/// </summary>
		private int _result;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CompareTilesEventArgs"/> class.
		/// </summary>
		public CompareTilesEventArgs()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the 1st tile.
		/// </summary>
		public Tile Tile1
		{
			get
			{
				return _tile1;
			}
			internal set
			{
				_tile1 = value;
			}
		}

		/// <summary>
		/// Gets the 2nd tile.
		/// </summary>
		public Tile Tile2
		{
			get
			{
				return _tile2;
			}
			internal set
			{
				_tile2 = value;
			}
		}

		/// <summary>
		/// Gets or sets the output value.
		/// </summary>
		public int Result
		{
			get
			{
				return _result;
			}
			// The one value a handler writes back; by the usual comparer rule it is negative, zero
			// or positive.
			set
			{
				_result = value;
			}
		}
		#endregion
	}
}
