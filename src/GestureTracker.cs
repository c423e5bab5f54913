/*
 * Turns frames of touch contacts into one continuous gesture: translation of the contact centroid,
 * scale and expansion from the spread about the centroid, and rotation about the centroid or a
 * pivot. TouchHandler calls Process with each frame's elapsed milliseconds and contacts. Process
 * matches contacts by Id, starts a gesture on the first new contact, tracks motion, re-bases
 * references when contacts come or go, and ends the gesture when none remain. The owner is told
 * through BeginTouch, UpdateTouch and StartFling. During tracking a short queue of timed motion
 * samples is kept, from which GetVelocity and GetAngularVelocity compute the release velocity.
 */
using System;
using System.Collections.Generic;

internal class GestureTracker
{
    /// <summary>
    /// Samples more than this many milliseconds older than the newest one are dropped, so the
    /// release velocity reflects only recent motion.
    /// </summary>
    private const int QUICK_POINTS_MS = 200;
    /// <summary>
    /// Upper bound on queued samples. It is also the number of consecutive idle frames after which
    /// the queue is emptied.
    /// </summary>
    private const int POINT_QUEUE_MAX = 24;

    /// <summary>
    /// Bits of flags: the low four (MODE_MASK) choose which transform parts are enabled and are
    /// what GetStateFlags and SetStateFlags expose; the higher bits hold tracking state.
    /// </summary>
    private const int TRANSLATE_X = 1;
    private const int TRANSLATE_Y = 2;
    private const int SCALE = 4;
    private const int ROTATE = 8;
    private const int MODE_MASK = 15;
    private const int CONSTRAIN_AXIS = 16;
    private const int AXIS_LOCKED = 32;
    private const int ACTIVE = 256;
    private const int PIVOT_ROTATE = 512;
    private const int PIVOT_TRACK = 1024;

    private const float TWO_PI = 6.2831855f;

    private TouchHandler owner;
    private List<TrackedPoint> trackedItems;
    private Queue<MotionSample> pointQueue;

    private int lastTime;
    private int lastTimePoint;
    private int idleSampleCount;
    private float currentX, currentY;
    private float startX, startY;
    private float currentDispX, currentDispY;
    private float currentScale;
    private float currentExpansion;
    private float currentAngle;
    private int flags;

    internal float PivotX = float.NaN;
    internal float PivotY = float.NaN;

    public GestureTracker(TouchHandler owner)
    {
        this.owner = owner;
        this.trackedItems = new List<TrackedPoint>();
        this.pointQueue = new Queue<MotionSample>(POINT_QUEUE_MAX);
    }

    internal int GetStateFlags()
    {
        return this.flags & MODE_MASK;
    }

    /// <summary>
    /// Replaces the four mode bits and keeps the rest; any bits of value outside MODE_MASK are ORed
    /// in as well.
    /// </summary>
    internal void SetStateFlags(int value)
    {
        this.flags = (this.flags & ~MODE_MASK) | value;
    }

    private bool TranslateXEnabled
    {
        get { return this.HasFlag(TRANSLATE_X); }
        set { this.SetFlag(TRANSLATE_X, value); }
    }

    private bool TranslateYEnabled
    {
        get { return this.HasFlag(TRANSLATE_Y); }
        set { this.SetFlag(TRANSLATE_Y, value); }
    }

    internal bool IsTranslating
    {
        get { return (this.flags & (TRANSLATE_X | TRANSLATE_Y)) != 0; }
    }

    private bool ScaleEnabled
    {
        get { return this.HasFlag(SCALE); }
        set { this.SetFlag(SCALE, value); }
    }

    internal bool AllowRotate
    {
        get { return this.HasFlag(ROTATE); }
        set { this.SetFlag(ROTATE, value); }
    }

    internal bool ConstrainToAxis
    {
        get { return this.HasFlag(CONSTRAIN_AXIS); }
        set { this.SetFlag(CONSTRAIN_AXIS, value); }
    }

    private bool AxisLocked
    {
        get { return this.HasFlag(AXIS_LOCKED); }
        set { this.SetFlag(AXIS_LOCKED, value); }
    }

    internal bool IsActive
    {
        get { return this.HasFlag(ACTIVE); }
        set { this.SetFlag(ACTIVE, value); }
    }

    private bool RotateAroundPivot
    {
        get { return this.HasFlag(PIVOT_ROTATE); }
        set { this.SetFlag(PIVOT_ROTATE, value); }
    }

    private bool TrackPivotDistances
    {
        get { return this.HasFlag(PIVOT_TRACK); }
        set { this.SetFlag(PIVOT_TRACK, value); }
    }

    private bool HasFlag(int flag)
    {
        return (this.flags & flag) == flag;
    }

    private void SetFlag(int flag, bool value)
    {
        if (value)
        {
            if ((this.flags & flag) != flag)
                this.flags |= flag;
        }
        else if ((this.flags & flag) != 0)
        {
            this.flags &= ~flag;
        }
    }

    /// <summary>
    /// Time is in milliseconds since the handler started; while a gesture is active, a frame older
    /// than the last one is dropped.
    /// </summary>
    public void Process(int time, IEnumerable<TouchPoint> points)
    {
        if (this.IsActive && time < this.lastTime)
            return;

        List<TrackedPoint> added, removed;
        int count, moved;
        this.Classify(points, out added, out removed, out count, out moved);

        if (moved == 0 && added == null && removed == null)
        {
            // While contacts are held still, a zero-motion sample is queued so the computed
            // velocity decays. After more than POINT_QUEUE_MAX such frames in a row the queue is
            // emptied, and the release velocity becomes zero.
            if (this.IsActive && count > 0 && this.pointQueue.Count > 0)
            {
                this.EnqueueSample(new MotionSample(time), true);
                this.NotifyMove();
            }
            return;
        }

        // While idle, only a new contact starts a gesture; a frame that only moves or lifts
        // contacts is ignored.
        if (!this.IsActive)
        {
            if (added != null)
            {
                this.ApplyChanges(added, removed);
                this.BeginGesture(time);
                return;
            }
        }
        else
        {
            if (!this.AllowRotate)
            {
                this.RotateAroundPivot = false;
                this.TrackPivotDistances = false;
            }
            else
            {
                // Pivot rotation needs both pivot coordinates set. Multi-touch pivot distances are
                // tracked only when translation is off, so rotation is then measured about the
                // pivot instead of the centroid.
                this.RotateAroundPivot = !float.IsNaN(this.PivotX) && !float.IsNaN(this.PivotY);
                this.TrackPivotDistances = this.RotateAroundPivot && !this.IsTranslating;
            }

            // Motion is tracked before contacts are added or removed, so it is measured against
            // references for the same set of contacts.
            if (moved > 0)
                this.Track(time);

            if (added != null || removed != null)
            {
                this.ApplyChanges(added, removed);
                if (this.trackedItems.Count == 0)
                {
                    this.EndGesture();
                    return;
                }
                this.lastTime = time;
                // Re-basing after a contact change keeps the jump in the centroid from counting as
                // movement. For example, lifting one of two fingers moves the centroid to the
                // remaining finger without panning.
                this.ResetReferences();
            }
            this.NotifyMove();
        }
    }

    /// <summary>
    /// Hands the accumulated transform to the owner's StartFling while the motion queue still holds
    /// recent samples, then marks the tracker idle.
    /// </summary>
    public void EndGesture()
    {
        this.owner.StartFling(this.currentX, this.currentY, new TransformMatrix(this.currentDispX, this.currentDispY, this.currentScale, this.currentExpansion, this.currentAngle));
        this.IsActive = false;
        this.trackedItems.Clear();
    }

    private void NotifyMove()
    {
        this.owner.UpdateTouch(this.currentX, this.currentY, new TransformMatrix(this.currentDispX, this.currentDispY, this.currentScale, this.currentExpansion, this.currentAngle));
    }

    /// <summary>
    /// Weighted mean of per-interval speeds in units per millisecond. The k-th interval has weight
    /// k, so newer motion counts more, and 2/(n(n-1)) divides by the sum of the weights. E.g.
    /// samples at 0, 10 and 20 ms with X deltas 5 and 10 give (0.5*1 + 1.0*2)/3 ≈ 0.83. Fewer than
    /// two samples give zero.
    /// </summary>
    internal void GetVelocity(out float vx, out float vy)
    {
        vx = 0f;
        vy = 0f;
        if (this.pointQueue.Count > 1)
        {
            int count = 0;
            int prevTime = 0;
            foreach (MotionSample sample in this.pointQueue)
            {
                if (count > 0)
                {
                    float weight = (float)count / (sample.Time - prevTime);
                    vx += sample.DeltaX * weight;
                    vy += sample.DeltaY * weight;
                }
                prevTime = sample.Time;
                count++;
            }
            float norm = 2f / (count * (count - 1));
            vx *= norm;
            vy *= norm;
        }
    }

    internal float GetAngularVelocity()
    {
        if (this.pointQueue.Count > 1)
        {
            // Each angle is first brought within pi of the oldest sample's angle; the same recency
            // weighting as in GetVelocity follows.
            float first = this.pointQueue.Peek().DeltaAngle;
            int count = 0;
            int prevTime = 0;
            float sum = 0f;
            foreach (MotionSample sample in this.pointQueue)
            {
                if (count > 0)
                    sum += NormalizeAngle(sample.DeltaAngle, first) * count / (sample.Time - prevTime);
                prevTime = sample.Time;
                count++;
            }
            return sum * 2f / (count * (count - 1));
        }
        return 0f;
    }

    /// <summary>
    /// Shifts the angle by one full turn either way if that brings it closer to reference, e.g.
    /// reference 3.0 and angle -3.0 give about 3.28.
    /// </summary>
    private static float NormalizeAngle(float angle, float reference)
    {
        float plus = angle + TWO_PI;
        float minus = angle - TWO_PI;
        float distance = Math.Abs(reference - angle);
        if (Math.Abs(reference - plus) < distance)
            angle = plus;
        else if (Math.Abs(reference - minus) < distance)
            angle = minus;
        return angle;
    }

    /// <summary>
    /// Starts removed as a copy of all tracked contacts and strikes out each id seen in this frame,
    /// so what remains was lifted. Known contacts that moved get their Touch updated in place and
    /// are counted in moved. Unknown ids become new TrackedPoints in added. An empty removed list
    /// is returned as null.
    /// </summary>
    private void Classify(IEnumerable<TouchPoint> points, out List<TrackedPoint> added, out List<TrackedPoint> removed, out int count, out int moved)
    {
        moved = 0;
        count = 0;
        added = null;
        removed = this.trackedItems.Count > 0 ? new List<TrackedPoint>(this.trackedItems) : null;

        foreach (TouchPoint point in points)
        {
            int id = point.Id;
            if (removed != null)
            {
                for (int i = removed.Count - 1; i >= 0; i--)
                {
                    if (removed[i].Id == id)
                    {
                        removed.RemoveAt(i);
                        break;
                    }
                }
            }
            count++;

            bool found = false;
            foreach (TrackedPoint item in this.trackedItems)
            {
                if (item.Id == id)
                {
                    if (item.Touch.X != point.X || item.Touch.Y != point.Y)
                    {
                        item.Touch = point;
                        moved++;
                    }
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                TrackedPoint item = new TrackedPoint(id);
                item.Touch = point;
                if (added == null)
                    added = new List<TrackedPoint>(10);
                added.Add(item);
            }
        }

        if (removed != null && removed.Count == 0)
            removed = null;
    }

    private void ApplyChanges(List<TrackedPoint> added, List<TrackedPoint> removed)
    {
        List<TrackedPoint> items = this.trackedItems;
        if (removed != null)
        {
            // Iterating backward keeps RemoveAt from skipping the next element.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                int id = items[i].Id;
                bool found = false;
                for (int j = 0; j < removed.Count; j++)
                {
                    if (removed[j].Id == id)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                    items.RemoveAt(i);
            }
        }
        if (added != null)
        {
            for (int i = 0; i < added.Count; i++)
                items.Add(added[i]);
        }
    }

    /// <summary>
    /// The start point is the centroid. Accumulated displacement, scale, expansion and angle are
    /// reset, and any earlier axis lock is undone so both axes are available again.
    /// </summary>
    private void BeginGesture(int time)
    {
        float x, y;
        this.GetCentroid(out x, out y);
        this.startX = this.currentX = x;
        this.startY = this.currentY = y;
        this.lastTime = time;
        this.IsActive = true;
        this.owner.BeginTouch(this.currentX, this.currentY);
        this.pointQueue.Clear();
        this.currentDispX = 0f;
        this.currentDispY = 0f;
        this.currentScale = 1f;
        this.currentExpansion = 0f;
        this.currentAngle = 0f;
        if (this.ConstrainToAxis)
        {
            this.AxisLocked = false;
            this.TranslateXEnabled = true;
            this.TranslateYEnabled = true;
        }
    }

    /// <summary>
    /// Callers reach this only with at least one tracked contact, so the count is not zero here.
    /// </summary>
    private void GetCentroid(out float x, out float y)
    {
        x = 0f;
        y = 0f;
        foreach (TrackedPoint item in this.trackedItems)
        {
            x += item.Touch.X;
            y += item.Touch.Y;
        }
        int count = this.trackedItems.Count;
        x /= count;
        y /= count;
    }

    private void Track(int time)
    {
        float x, y;
        this.GetCentroid(out x, out y);

        // Without ConstrainToAxis the lock is taken at once and both axes are kept. With it, the
        // first move beyond ContactWidth on either axis keeps only the dominant axis. E.g. from a
        // start of (0,0) to (30,10) with width 20, Y is disabled and y snaps back to the start.
        if (!this.AxisLocked)
        {
            if (!this.ConstrainToAxis)
            {
                this.AxisLocked = true;
            }
            else
            {
                float distX = Math.Abs(x - this.startX);
                float distY = Math.Abs(y - this.startY);
                float threshold = this.owner.Engine.ContactWidth;
                if (distX > threshold || distY > threshold)
                {
                    if (distX > distY)
                    {
                        this.TranslateYEnabled = false;
                        y = this.startY;
                        this.currentDispY = 0f;
                    }
                    else
                    {
                        this.TranslateXEnabled = false;
                        x = this.startX;
                        this.currentDispX = 0f;
                    }
                    this.AxisLocked = true;
                }
            }
        }

        float dx = x - this.currentX;
        float dy = y - this.currentY;
        float dAngle = 0f;
        // Scale and rotation come from the spread about the centroid when there are two or more
        // contacts; a single contact can only rotate around the pivot.
        if (this.trackedItems.Count > 1 && (this.flags & (SCALE | ROTATE)) != 0)
            dAngle = this.ComputeMultiTouch(x, y);
        else if (this.trackedItems.Count == 1 && this.RotateAroundPivot)
            dAngle = this.ComputePivotRotation(x, y, ref dx, ref dy);

        this.currentAngle += dAngle;
        // Disabled axes are zeroed after the rotation step, because ComputePivotRotation may
        // rewrite dx and dy.
        if (!this.TranslateXEnabled)
            dx = 0f;
        if (!this.TranslateYEnabled)
            dy = 0f;
        this.currentDispX += dx;
        this.currentDispY += dy;

        // The first sample of a gesture is preceded by a zero-delta sample at the previous time,
        // so the first real delta has a time interval for the velocity.
        if (this.pointQueue.Count == 0)
            this.EnqueueSample(new MotionSample(this.lastTime), false);
        this.EnqueueSample(new MotionSample(dx, dy, dAngle, time), false);

        this.lastTime = time;
        this.currentX = x;
        this.currentY = y;
    }

    /// <summary>
    /// Re-bases the centroid and each contact's offset and distance from it, plus the offsets from
    /// the pivot when those are tracked, so the next ComputeMultiTouch measures change from this
    /// layout.
    /// </summary>
    private void ResetReferences()
    {
        float x, y;
        this.GetCentroid(out x, out y);
        this.startX = this.currentX = x;
        this.startY = this.currentY = y;

        foreach (TrackedPoint item in this.trackedItems)
        {
            float dx = item.Touch.X - x;
            float dy = item.Touch.Y - y;
            item.DeltaX = dx;
            item.DeltaY = dy;
            item.Distance = (float)Math.Sqrt(dx * dx + dy * dy);
            if (this.TrackPivotDistances)
            {
                dx = item.Touch.X - this.PivotX;
                dy = item.Touch.Y - this.PivotY;
                item.PivotDeltaX = dx;
                item.PivotDeltaY = dy;
                item.PivotDistance = (float)Math.Sqrt(dx * dx + dy * dy);
            }
            else
            {
                item.PivotDeltaX = 0f;
                item.PivotDeltaY = 0f;
                item.PivotDistance = 0f;
            }
        }
    }

    private void EnqueueSample(MotionSample sample, bool idle)
    {
        int time = sample.Time;
        Queue<MotionSample> queue = this.pointQueue;
        // At most one sample is queued per timestamp.
        if (time == this.lastTimePoint && queue.Count > 0)
            return;

        if (idle)
        {
            this.idleSampleCount++;
            if (this.idleSampleCount > POINT_QUEUE_MAX)
            {
                queue.Clear();
                return;
            }
        }
        else
        {
            this.idleSampleCount = 0;
        }

        // Evicts for capacity first, then removes everything more than QUICK_POINTS_MS older than
        // the new sample.
        if (queue.Count >= POINT_QUEUE_MAX)
            queue.Dequeue();
        while (queue.Count > 0 && time - queue.Peek().Time > QUICK_POINTS_MS)
            queue.Dequeue();

        queue.Enqueue(sample);
        this.lastTimePoint = time;
    }

    /// <summary>
    /// Points closer to the centroid than the engine's MinimumDistance are skipped, since angles and
    /// ratios from tiny spreads jump around.
    /// </summary>
    private float ComputeMultiTouch(float x, float y)
    {
        // The angle is the average rotation of each contact about the centroid, or about the pivot
        // when pivot distances are tracked. Scale is multiplied by the ratio of the summed
        // distances, and expansion adds their mean change. E.g. two contacts moving from 50 to 60
        // away from the centroid give scale ×1.2 and expansion +10.
        float angleSum = 0f;
        int angleCount = 0;
        float oldDistanceSum = 0f;
        float newDistanceSum = 0f;
        int distanceCount = 0;
        float minDistance = this.owner.Engine.MinimumDistance;

        foreach (TrackedPoint item in this.trackedItems)
        {
            float dx = item.Touch.X - x;
            float dy = item.Touch.Y - y;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);
            float pivotDx, pivotDy, pivotDistance;
            if (this.TrackPivotDistances)
            {
                pivotDx = item.Touch.X - this.PivotX;
                pivotDy = item.Touch.Y - this.PivotY;
                pivotDistance = (float)Math.Sqrt(pivotDx * pivotDx + pivotDy * pivotDy);
            }
            else
            {
                pivotDx = 0f;
                pivotDy = 0f;
                pivotDistance = 0f;
            }

            if (item.Distance >= minDistance && distance >= minDistance)
            {
                if (!this.TrackPivotDistances && this.AllowRotate)
                {
                    angleSum += AngleBetween(item.DeltaX, item.DeltaY, dx, dy);
                    angleCount++;
                }
                if (this.ScaleEnabled)
                {
                    oldDistanceSum += item.Distance;
                    newDistanceSum += distance;
                    distanceCount++;
                }
            }

            if (this.TrackPivotDistances && item.PivotDistance >= minDistance && pivotDistance >= minDistance)
            {
                angleSum += AngleBetween(item.PivotDeltaX, item.PivotDeltaY, pivotDx, pivotDy);
                angleCount++;
            }

            // References are updated on every call, so each frame measures only the change since
            // the previous one.
            item.DeltaX = dx;
            item.DeltaY = dy;
            item.Distance = distance;
            item.PivotDeltaX = pivotDx;
            item.PivotDeltaY = pivotDy;
            item.PivotDistance = pivotDistance;
        }

        if (distanceCount > 0 && oldDistanceSum > 0f)
        {
            this.currentScale *= newDistanceSum / oldDistanceSum;
            this.currentExpansion += (newDistanceSum - oldDistanceSum) / distanceCount;
        }

        if (angleCount <= 0)
            return 0f;
        return angleSum / angleCount;
    }

    /// <summary>
    /// Single-contact rotation: the angle the centroid sweeps around the pivot. When translating,
    /// the translation is replaced by the change in distance from the pivot along the new
    /// direction. E.g. pivot (0,0), moving from (10,0) to (0,20) gives an angle of pi/2 with dx=0
    /// and dy=10. Closer than MinimumDistance to the pivot, no rotation is reported and dx and dy
    /// stay as given.
    /// </summary>
    private float ComputePivotRotation(float x, float y, ref float dx, ref float dy)
    {
        float oldDx = this.currentX - this.PivotX;
        float oldDy = this.currentY - this.PivotY;
        float oldDistance = (float)Math.Sqrt(oldDx * oldDx + oldDy * oldDy);
        float newDx = x - this.PivotX;
        float newDy = y - this.PivotY;
        float newDistance = (float)Math.Sqrt(newDx * newDx + newDy * newDy);
        float minDistance = this.owner.Engine.MinimumDistance;

        if (oldDistance >= minDistance && newDistance >= minDistance)
        {
            if (this.IsTranslating)
            {
                float factor = 1f - oldDistance / newDistance;
                dx = newDx * factor;
                dy = newDy * factor;
            }
            return AngleBetween(oldDx, oldDy, newDx, newDy);
        }
        return 0f;
    }

    /// <summary>
    /// Difference of the two directions wrapped into [-pi, pi], e.g. (1,0) to (0,1) gives pi/2.
    /// </summary>
    private static float AngleBetween(float x1, float y1, float x2, float y2)
    {
        float angle = (float)(Math.Atan2(y2, x2) - Math.Atan2(y1, x1));
        if (angle > (float)Math.PI)
            angle -= TWO_PI;
        if (angle < -(float)Math.PI)
            angle += TWO_PI;
        return angle;
    }

    /// <summary>
    /// Per-contact state. The Delta and Distance fields are offsets from the centroid or the pivot
    /// as of the last reset or multi-touch step.
    /// </summary>
    private class TrackedPoint
    {
        public readonly int Id;
        public TouchPoint Touch;
        public float DeltaX;
        public float DeltaY;
        public float Distance;
        public float PivotDeltaX;
        public float PivotDeltaY;
        public float PivotDistance;

        public TrackedPoint(int id)
        {
            this.Id = id;
        }
    }

    private struct MotionSample
    {
        public float DeltaX;
        public float DeltaY;
        public float DeltaAngle;
        public int Time;

        /// <summary>
        /// Zero-motion sample, used for idle frames and to seed the queue's time.
        /// </summary>
        public MotionSample(int time)
            : this(0f, 0f, 0f, time)
        {
        }

        public MotionSample(float deltaX, float deltaY, float deltaAngle, int time)
        {
            this.DeltaX = deltaX;
            this.DeltaY = deltaY;
            this.DeltaAngle = deltaAngle;
            this.Time = time;
        }
    }
}
