#nullable enable

/// <summary>
/// Forwards mode, axis constraint and pivot to the wrapped tracker; only the initial centroid is
/// held here.
/// </summary>
internal class ManipulationStartDetector
{
    private GestureTracker _tracker;

    /// <summary>
    /// NaN until a caller records a starting centroid, so an unset start can be told apart from a
    /// real position of zero.
    /// </summary>
    private float _initialManipulatorsCentroidX = float.NaN;
    private float _initialManipulatorsCentroidY = float.NaN;

    internal ManipulationStartDetector(GestureTracker tracker)
    {
        _tracker = tracker;
    }

    public GestureMode Mode
    {
        get => (GestureMode)_tracker.GetStateFlags();
        set => _tracker.SetStateFlags((int)value);
    }

    public bool ConstrainToAxis
    {
        get => _tracker.ConstrainToAxis;
        set => _tracker.ConstrainToAxis = value;
    }

    public float ManipulatorsCentroidX
    {
        get => _tracker.PivotX;
        set => _tracker.PivotX = value;
    }

    public float ManipulatorsCentroidY
    {
        get => _tracker.PivotY;
        set => _tracker.PivotY = value;
    }

    public float InitialManipulatorsCentroidX
    {
        get => _initialManipulatorsCentroidX;
        set => _initialManipulatorsCentroidX = value;
    }

    public float InitialManipulatorsCentroidY
    {
        get => _initialManipulatorsCentroidY;
        set => _initialManipulatorsCentroidY = value;
    }

    /// <summary>
    /// The glide's slowdown for translation after release, in pixels per square millisecond; NaN
    /// for no glide.
    /// </summary>
    public float TranslationDeceleration { get; set; } = 0.002f;

    /// <summary>
    /// The glide's slowdown for rotation after release; NaN, the default, for no glide.
    /// </summary>
    public float RotationDeceleration { get; set; } = float.NaN;
}
