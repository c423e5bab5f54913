using System;
using System.Reflection;
using C1.Win.Localization;

namespace C1.Win.Tile.Localization
{
	/// <summary>
	/// Texts of the designer transactions that tiles open when they are moved.
	/// </summary>
	internal static class Strings
	{
		/// <summary>
		/// The transaction text for moving a tile to another group: {0} is the tile, {1} the old
		/// group and {2} the new one.
		/// </summary>
		internal static string MoveItemTransaction => StringsManager.GetString(typeof(DesignStrings), "MoveItemTransaction", "Move {0} from {1} to {2}");

		/// <summary>
		/// The transaction text for changing a tile's index in its group.
		/// </summary>
		internal static string SetIndexPropertyTransaction => StringsManager.GetString(typeof(DesignStrings), "SetIndexPropertyTransaction", "Set Index property");
	}
}
