#nullable enable

/// <summary>
/// A part of a control that takes touch gestures: the recognizer's hit test returns it for a
/// touch point, and the gesture's steps go to it.
/// </summary>
internal interface HitArea
{
    /// <summary>A gesture starts on the area; the area chooses through args.Settings which motions it takes.</summary>
    void OnGestureStart(GestureArgs args);

    /// <summary>A step of the gesture, or of its glide after release; the area may report overpan in args.OffsetX and OffsetY.</summary>
    void OnGestureUpdate(GestureArgs args);
}

/// <summary>
/// Returns the hit area under a point in logical coordinates, or null.
/// </summary>
internal delegate HitArea? HitTestDelegate(float x, float y);

/// <summary>
/// The four motions a gesture tracker can follow, as its mode bits.
/// </summary>
[System.Flags]
internal enum GestureMode
{
    None = 0,
    TranslateX = 1,
    TranslateY = 2,
    Scale = 4,
    Rotate = 8,
}
