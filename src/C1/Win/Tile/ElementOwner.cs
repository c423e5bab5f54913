namespace C1.Win.Tile
{
	/// <summary>
	/// An object that holds tile elements: a <see cref="Template"/>, a <see cref="Slide"/> or a <see cref="PanelElement"/>.
	/// </summary>
	internal interface ElementOwner
	{
		/// <summary>Returns the template that the elements belong to, or null.</summary>
		Template GetTemplate();

		/// <summary>Returns the collection that holds the elements.</summary>
		ElementCollection GetChildren();

		/// <summary>Called when a child element's visibility changes.</summary>
		void OnChildVisibilityChanged();

		/// <summary>Called when the elements change, so the tiles that show them render again.</summary>
		void InvalidateView();

		/// <summary>Called when an element's layout settings change.</summary>
		void PerformLayout();
	}
}
