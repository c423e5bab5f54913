namespace C1.Win.Tile
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Diagnostics.CodeAnalysis;
	using C1.Win.Tile;

	/// <summary>
	/// Provides data for the event that occurs when a tile in the <see cref="C1.Win.Tile.C1TileControl"/> control changes.
	/// </summary>
	public class TileEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Set only by the constructor; there is no setter, and a null tile is stored as given.
		/// </summary>
		private Tile _tile;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="TileEventArgs"/> class with the specified tile.
		/// </summary>
		/// <param name="tile">Tile</param>
		public TileEventArgs(Tile tile)
		{
			// Stored without a null check, so handlers may get null.
			_tile = tile;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the tile.
		/// </summary>
		public Tile Tile
		{
			get
			{
				return _tile;
			}
		}
		#endregion
	}
}
