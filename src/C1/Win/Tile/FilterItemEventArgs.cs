namespace C1.Win.Tile
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Diagnostics.CodeAnalysis;
	using C1.Win.Tile;

	/// <summary>
	/// Provides data for the event that occurs when filtering out items by tiles container 
	/// (i.e. group or tile control) in the <see cref="C1.Win.Tile.C1TileControl"/> control.
	/// </summary>
	public class FilterItemEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Holds the data item being checked; it is an object because any bound item type can show
		/// up here.
		/// </summary>
		private object _item;
		/// <summary>
		/// False by default, so every item stays unless a handler sets Skip to true.
		/// </summary>
		private bool _skip;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterItemEventArgs"/> class.
		/// </summary>
		public FilterItemEventArgs()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the item.
		/// </summary>
		public object Item
		{
			get
			{
				return _item;
			}
			internal set
			{
				_item = value;
			}
		}
		#endregion

		#region Public
		/// <summary>
		/// Gets or sets the value indicating whether the item should be skipped.
		/// </summary>
		public bool Skip
		{
			get { return _skip; }
			set { _skip = value; }
		}
		#endregion
	}
}
