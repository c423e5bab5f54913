#nullable enable

/// <summary>
/// Forwards mode, axis constraint and pivot to the wrapped tracker; only the initial centroid is
/// held here.
/// </summary>
internal class ManipulationStartDetector
{
    private GestureTracker _manipulationDevice;

    /// <summary>
    /// NaN until a caller records a starting centroid, so an unset start can be told apart from a
    /// real position of zero.
    /// </summary>
    private float _initialManipulatorsCentroidX = float.NaN;
    private float _initialManipulatorsCentroidY = float.NaN;

    internal ManipulationStartDetector(GestureTracker manipulationDevice)
    {
        _manipulationDevice = manipulationDevice;
    }

    public GestureMode Mode
    {
        get => (GestureMode)_manipulationDevice.GetStateFlags();
        set => _manipulationDevice.SetStateFlags((int)value);
    }

    public bool ConstrainToAxis
    {
        get => _manipulationDevice.ConstrainToAxis;
        set => _manipulationDevice.ConstrainToAxis = value;
    }

    public float ManipulatorsCentroidX
    {
        get => _manipulationDevice.PivotX;
        set => _manipulationDevice.PivotX = value;
    }

    public float ManipulatorsCentroidY
    {
        get => _manipulationDevice.PivotY;
        set => _manipulationDevice.PivotY = value;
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
