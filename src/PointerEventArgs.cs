using System;

#nullable enable

/// <summary>Event arguments passed from <see cref="GestureRecognizer"/> for touch events.</summary>
internal class PointerEventArgs : EventArgs
{
    /// <summary>Initializes a new instance of the <see cref="PointerEventArgs"/> class.</summary>
    /// <param name="x">The x-coordinate of the touch point relative to the <see cref="System.Windows.Forms.Control"/>.</param>
    /// <param name="y">The y-coordinate of the touch point relative to the <see cref="System.Windows.Forms.Control"/>.</param>
    public PointerEventArgs(float x, float y)
    {
        // Coordinates arrive already multiplied by the DPI scale, so they are logical units rather
        // than device pixels.
        X = x;
        Y = y;
    }

    /// <summary>Gets the x-coordinate of the touch point relative to the <see cref="System.Windows.Forms.Control"/>.</summary>
    public float X { get; }

    /// <summary>Gets the y-coordinate of the touch point relative to the
    /// <see cref="System.Windows.Forms.Control"/>.</summary>
    public float Y { get; }
}
