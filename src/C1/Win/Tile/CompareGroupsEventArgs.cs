namespace C1.Win.Tile
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Diagnostics.CodeAnalysis;
	using C1.Win.Tile;

	/// <summary>
	/// Provides data for the event that occurs when comparing 2 groups in the <see cref="C1.Win.Tile.C1TileControl"/> control.
	/// </summary>
	public class CompareGroupsEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Set only by internal code before the event is raised; handlers read them but cannot
		/// replace them.
		/// </summary>
		private Group _group1;
		private Group _group2;
		/// <summary>
		/// Defaults to 0, meaning equal, when no handler sets it.
		/// </summary>
		private int _result;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="CompareGroupsEventArgs"/> class.
		/// </summary>
		public CompareGroupsEventArgs()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the 1st group.
		/// </summary>
		public Group Group1
		{
			get
			{
				return _group1;
			}
			internal set
			{
				_group1 = value;
			}
		}

		/// <summary>
		/// Gets the 2nd group.
		/// </summary>
		public Group Group2
		{
			get
			{
				return _group2;
			}
			internal set
			{
				_group2 = value;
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
			// Written by the handler: negative puts Group1 first, positive puts Group2 first.
			set
			{
				_result = value;
			}
		}
		#endregion
	}
}
