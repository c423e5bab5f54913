/// <summary>
/// Plain mutable holder of a position, zoom, expansion and rotation; fields are public so callers can adjust
/// them in place.
/// </summary>
internal class TransformMatrix
{
    public float Left;
    public float Top;
    public float Zoom;
    public float Expansion;
    public float Rotation;
    internal TransformMatrix(float left, float top, float zoom, float expansion, float rotation)
    {
        Left = left;
        Top = top;
        Zoom = zoom;
        Expansion = expansion;
        Rotation = rotation;
    }
    /// <summary>
    /// Shared instance with zoom 1 and everything else 0; its fields stay writable, so changing
    /// them changes it for every user.
    /// </summary>
    internal static readonly TransformMatrix Identity = new TransformMatrix(0f, 0f, 1f, 0f, 0f);
}
