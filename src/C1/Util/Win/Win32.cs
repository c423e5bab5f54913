using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace C1.Util.Win
{
	/// <summary>
	/// The uxtheme calls that paint the themed scroll bar on Windows.
	/// </summary>
	internal static class Win32
	{
		/// <summary>A rectangle as Windows passes it: left, top, right and bottom edges.</summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			public RECT(Rectangle r)
			{
				left = r.Left;
				top = r.Top;
				right = r.Right;
				bottom = r.Bottom;
			}

			public int Width
			{
				get { return right - left; }
			}

			public int Height
			{
				get { return bottom - top; }
			}
		}

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		internal static extern IntPtr OpenThemeData(IntPtr hWnd, string classList);

		[DllImport("uxtheme.dll")]
		internal static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int partId, int stateId, ref RECT rect, IntPtr clipRect);

		[DllImport("uxtheme.dll")]
		internal static extern int CloseThemeData(IntPtr hTheme);
	}
}
