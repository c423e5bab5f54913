/*
 * Connects one HitArea listener to gesture recognition for a touch sequence. Each frame,
 * ProcessFrame feeds Touches to a GestureTracker, which calls back BeginTouch, UpdateTouch and
 * StartFling; these wrap the transform in GestureArgs for the listener. On release, StartFling
 * either ends the gesture or starts a FlingScroller and registers with the engine. The engine's
 * Tick calls then drive Drag and finally FinishTouch, and HandlePan keeps the engine's pan in step
 * with every event.
 */
using System;
using System.Collections.Generic;

internal class TouchHandler
{
    private long startTicks;
    internal GestureRecognizer Engine;
    internal HitArea Listener;
    private GestureTracker tracker;
    private ManipulationStartDetector settings;
    private FlingScroller fling;
    private TransformMatrix transform;
    private float lastX;
    private float lastY;
    private bool panning;

    internal List<int> ActiveIds = new List<int>(3);
    internal List<TouchPoint> Touches = new List<TouchPoint>(3);

    internal TouchHandler(GestureRecognizer engine, HitArea listener)
    {
        this.Engine = engine;
        this.Listener = listener;
        this.tracker = new GestureTracker(this);
        this.settings = new ManipulationStartDetector(this.tracker);
        this.startTicks = engine.LastInputTime;
    }

    /// <summary>
    /// The tracker gets times in milliseconds since the handler was created. Earlier ticks are
    /// ignored, and a span beyond int range releases the gesture instead.
    /// </summary>
    internal void ProcessFrame(long ticks)
    {
        long elapsed = (ticks - this.startTicks) / TimeSpan.TicksPerMillisecond;
        if (elapsed < 0)
            return;
        if (elapsed > Int32.MaxValue)
        {
            this.Release(ticks);
            return;
        }
        this.tracker.Process((int)elapsed, this.Touches);
    }

    /// <summary>
    /// Clears the active contacts, ends a live gesture (which may start a glide), then forces any
    /// glide to finish at once.
    /// </summary>
    internal void Release(long ticks)
    {
        this.ActiveIds.Clear();
        if (this.tracker.IsActive)
            this.tracker.EndGesture();
        if (this.fling != null && this.fling.IsActive)
            this.fling.Update(ticks, true);
    }

    internal void BeginTouch(float x, float y)
    {
        // A new touch during a glide completes the glide first, at the engine's last input time.
        if (this.fling != null && this.fling.IsActive)
            this.fling.Update(this.Engine.LastInputTime, true);
        if (this.Listener != null)
        {
            GestureArgs args = new GestureArgs(this.settings, TransformMatrix.Identity, GestureFlags.Start, x, y);
            this.Listener.OnGestureStart(args);
            this.HandlePan(args);
        }
    }

    internal void UpdateTouch(float x, float y, TransformMatrix transform)
    {
        if (this.Listener != null)
        {
            GestureArgs args = new GestureArgs(this.settings, transform, GestureFlags.None, x, y);
            this.Listener.OnGestureUpdate(args);
            this.HandlePan(args);
        }
    }

    internal void StartFling(float x, float y, TransformMatrix transform)
    {
        if (this.Listener == null)
            return;

        // NaN in TranslationDeceleration or RotationDeceleration turns off the glide for
        // translation or rotation.
        bool noTranslation = !this.tracker.IsTranslating || float.IsNaN(this.settings.TranslationDeceleration);
        bool noRotation = !this.tracker.AllowRotate || float.IsNaN(this.settings.RotationDeceleration);
        // End is set on this update only when no glide follows; otherwise the glide's FinishTouch
        // sends the End.
        GestureArgs args = new GestureArgs(this.settings, transform, noTranslation & noRotation ? GestureFlags.End : GestureFlags.None, x, y);
        this.Listener.OnGestureUpdate(args);
        this.HandlePan(args);

        if (noTranslation & noRotation)
        {
            this.Engine.DetachHitArea(this.Listener);
            return;
        }

        if (this.Listener != null)
        {
            // The position and transform at release are the base to which the glide's total
            // offsets are added.
            this.lastX = x;
            this.lastY = y;
            this.transform = transform;
            if (this.fling == null)
                this.fling = new FlingScroller(this);
            // Start only resets the scroller; its curves are built on the first Update, after the
            // fields below are set.
            this.fling.Start(this.Engine.LastInputTime);
            this.fling.Deceleration = this.settings.TranslationDeceleration;
            this.fling.AngularDeceleration = this.settings.RotationDeceleration;
            if (!noTranslation)
            {
                float vx, vy;
                this.tracker.GetVelocity(out vx, out vy);
                this.fling.VelocityX = vx;
                this.fling.VelocityY = vy;
            }
            if (!noRotation)
                this.fling.AngularVelocity = this.tracker.GetAngularVelocity();
            // Registering with the engine is what makes Tick run on later frames.
            this.Engine.AddTarget(this);
        }
    }

    /// <summary>
    /// While the listener remains, each tick advances the glide; without a listener the handler
    /// unregisters.
    /// </summary>
    internal void Tick(long ticks)
    {
        if (this.Listener != null)
        {
            this.fling.Update(ticks, false);
            return;
        }
        this.Engine.RemoveTarget(this);
    }

    /// <summary>
    /// The glide's offsets are totals since release, so they are added to the saved release
    /// transform and position, not to the last update.
    /// </summary>
    internal void Drag(float dx, float dy, float dAngle)
    {
        if (this.Listener != null)
        {
            TransformMatrix current = this.transform;
            current = new TransformMatrix(current.Left + dx, current.Top + dy, current.Zoom, current.Expansion, current.Rotation + dAngle);
            GestureArgs args = new GestureArgs(this.settings, current, GestureFlags.Inertia, this.lastX + dx, this.lastY + dy);
            this.Listener.OnGestureUpdate(args);
            this.HandlePan(args);
        }
    }

    internal void FinishTouch(float dx, float dy, float dAngle)
    {
        // Unregistered first so no further Tick arrives; the hit area is detached only if no
        // contacts are active.
        this.Engine.RemoveTarget(this);
        if (this.Listener != null)
        {
            TransformMatrix current = this.transform;
            current = new TransformMatrix(current.Left + dx, current.Top + dy, current.Zoom, current.Expansion, current.Rotation + dAngle);
            GestureArgs args = new GestureArgs(this.settings, current, GestureFlags.End | GestureFlags.Inertia, this.lastX + dx, this.lastY + dy);
            this.Listener.OnGestureUpdate(args);
            this.HandlePan(args);
            if (this.ActiveIds.Count == 0)
                this.Engine.DetachHitArea(this.Listener);
        }
    }

    /// <summary>
    /// A pan begins only after a listener has set a nonzero offset and the engine accepts it. It
    /// then follows every event until an End event arrives or UpdatePan returns false.
    /// </summary>
    private void HandlePan(GestureArgs args)
    {
        if (this.panning)
        {
            if (args.IsEnd)
            {
                this.Engine.EndPan();
                this.panning = false;
                return;
            }
            if (!this.Engine.UpdatePan(args))
            {
                this.panning = false;
                return;
            }
        }
        else if (args.IsDirty && this.Engine.BeginPan(args))
        {
            this.panning = true;
        }
    }

    /// <summary>
    /// Bit flags; they are combined as End | Inertia for the last glide event.
    /// </summary>
    [Flags]
    internal enum GestureFlags : int
    {
        None = 0,
        Start = 1,
        End = 2,
        Inertia = 4,
    }
}
