namespace C1.Win.Tile
{
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using C1.Win.Tile;

	/// <summary>
	/// Provides data for the template paint events of the <see cref="C1.Win.Tile.C1TileControl"/> control.
	/// </summary>
	public class TemplatePaintEventArgs : PaintEventArgs
	{
		#region Fields

		/// <summary>
		/// Both are read-only to handlers and set only through the constructors.
		/// </summary>
		private Tile _tile;
		/// <summary>
		/// Stays null when the three-argument constructor is used, so handlers must check it before
		/// use.
		/// </summary>
		private Slide _slide;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="TemplatePaintEventArgs"/> class 
		/// with the specified graphics, clip rectangle and tile.
		/// </summary>
		/// <param name="graphics">Graphics</param>
		/// <param name="clipRect">Clip rectangle</param>
		/// <param name="tile">Tile</param>
		public TemplatePaintEventArgs(Graphics graphics, Rectangle clipRect, Tile tile)
			: base(graphics, clipRect)
		{
			this._tile = tile;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplatePaintEventArgs"/> class 
		/// with the specified graphics, clip rectangle, tile and slide.
		/// </summary>
		/// <param name="graphics">Graphics</param>
		/// <param name="clipRect">Clip rectangle</param>
		/// <param name="tile">Tile</param>
		/// <param name="slide">Slide</param>
		public TemplatePaintEventArgs(Graphics graphics, Rectangle clipRect, Tile tile, Slide slide)
			: base(graphics, clipRect)
		{
			this._tile = tile;
			this._slide = slide;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the tile.
		/// </summary>
		public Tile Tile
		{
			get { return _tile; }
		}

		/// <summary>
		/// Gets the slide.
		/// </summary>
		public Slide Slide
		{
			get { return _slide; }
		}
		#endregion
	}
}
