/// <summary>
/// Event data passed to a HitArea listener for one gesture step: the transform so far, the contact
/// centroid, the Start, Inertia and End flags, and offsets the listener may set.
/// TouchHandler.HandlePan starts a pan only once IsDirty is true.
/// </summary>
internal class GestureArgs
{
    private ManipulationStartDetector settings;
    private TransformMatrix transform;
    private TouchHandler.GestureFlags flags;
    private float originX;
    private float originY;
    private float offsetX;
    private float offsetY;
    private bool dirty;

    internal GestureArgs(ManipulationStartDetector settings, TransformMatrix transform, TouchHandler.GestureFlags flags, float originX, float originY)
    {
        this.settings = settings;
        this.transform = transform;
        this.flags = flags;
        this.originX = originX;
        this.originY = originY;
    }

    public ManipulationStartDetector Settings
    {
        get { return this.settings; }
    }

    public TransformMatrix Transform
    {
        get { return this.transform; }
    }

    public float OriginX
    {
        get { return this.originX; }
    }

    public float OriginY
    {
        get { return this.originY; }
    }

    public bool IsStart
    {
        get { return (this.flags & TouchHandler.GestureFlags.Start) != 0; }
    }

    public bool IsInertia
    {
        get { return (this.flags & TouchHandler.GestureFlags.Inertia) != 0; }
    }

    public bool IsEnd
    {
        get { return (this.flags & TouchHandler.GestureFlags.End) != 0; }
    }

    /// <summary>
    /// True once the listener has set a nonzero offset on this instance.
    /// </summary>
    public bool IsDirty
    {
        get { return this.dirty; }
    }

    public float OffsetX
    {
        get { return this.offsetX; }
        // Ignored on End events. Any nonzero value sets the dirty flag, and nothing here clears
        // it, so setting zero afterwards leaves IsDirty true.
        set
        {
            if (!this.IsEnd)
            {
                this.offsetX = value;
                if (value != 0f)
                    this.dirty = true;
            }
        }
    }

    public float OffsetY
    {
        get { return this.offsetY; }
        set
        {
            if (!this.IsEnd)
            {
                this.offsetY = value;
                if (value != 0f)
                    this.dirty = true;
            }
        }
    }
}
