using System;

namespace C1.Framework
{
	/// <summary>
	/// The widths of the four sides of a frame, such as a border or a margin.
	/// </summary>
	internal struct Thickness
	{
		private int _left, _top, _right, _bottom;

		/// <summary>Initializes a thickness with the same width on all four sides.</summary>
		public Thickness(int all)
			: this(all, all, all, all)
		{
		}

		/// <summary>Initializes a thickness with the given side widths.</summary>
		public Thickness(int left, int top, int right, int bottom)
		{
			_left = left;
			_top = top;
			_right = right;
			_bottom = bottom;
		}

		/// <summary>Gets the left width.</summary>
		public int Left
		{
			get { return _left; }
		}

		/// <summary>Gets the top width.</summary>
		public int Top
		{
			get { return _top; }
		}

		/// <summary>Gets the right width.</summary>
		public int Right
		{
			get { return _right; }
		}

		/// <summary>Gets the bottom width.</summary>
		public int Bottom
		{
			get { return _bottom; }
		}

		/// <summary>Gets the horizontal total, the left plus the right width.</summary>
		public int Width
		{
			get { return _left + _right; }
		}

		/// <summary>Gets the vertical total, the top plus the bottom width.</summary>
		public int Height
		{
			get { return _top + _bottom; }
		}

		/// <summary>Makes a thickness with the same width on all four sides.</summary>
		public static explicit operator Thickness(int all)
		{
			return new Thickness(all);
		}
	}
}
