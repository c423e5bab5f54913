/*
 * Runs the glide after a gesture ends. TouchHandler sets the velocities and decelerations, calls
 * Start with the input time, then calls Update each frame. The first Update builds one
 * decelerating curve per axis and one for rotation. Each later Update samples them at the
 * milliseconds elapsed since Start and sends the total offset since the glide began to the owner's
 * Drag, or to FinishTouch once every curve has stopped or the call is forced. After that the
 * scroller stays inactive until the next Start.
 */
using System;

internal class FlingScroller
{
	private TouchHandler owner;
	private long sequenceStartTime;
	/// <summary>
	/// Deceleration and AngularDeceleration set to NaN turn off the translation and rotation curves.
	/// </summary>
	public float Deceleration;
	public float VelocityX;
	public float VelocityY;
	public float AngularDeceleration;
	public float AngularVelocity;
	
	private FlingCurve curveX;
	private FlingCurve curveY;
	private FlingCurve curveAngle;
	private bool initialized;
	private bool ended=true;
	
	public FlingScroller(TouchHandler owner)
	{
		this.owner = owner;
	}
	
	public bool IsActive
	{
        get
        {
            return !ended;
        }
	}
	
	/// <summary>
	/// Curves are cleared here and built on the next Update, so the velocity and deceleration
	/// fields may be set after Start.
	/// </summary>
	public void Start(long sequenceStartTime)
	{
		this.sequenceStartTime = sequenceStartTime;
		this.curveX = null;
		this.curveY = null;
		this.curveAngle = null;
		this.initialized = false;
		this.ended = false;
	}
	
	public void Update(long time, bool force)
	{
		if(!this.initialized){
			this.InitTransformation();
			this.initialized = true;
		}
		if (!this.ended){
			// Ticks become whole milliseconds since Start. A t of zero only acts when forced, and
			// a span beyond int range is clamped and ends the glide.
			long t = (time - this.sequenceStartTime) / TimeSpan.TicksPerMillisecond;
			if(t > 0 || (t==0 && force)){
			    if(t>Int32.MaxValue) {
			        t=Int32.MaxValue;
			        force=true; // end-of-time has to be forced
			    }
				this.CalculateTransformation((int)t, force);
			}
		}
	}

	private void InitTransformation()
	{
		if (!float.IsNaN(this.Deceleration))
		{
			float vx = this.VelocityX;
			float vy = this.VelocityY;
			float v = (float) Math.Sqrt(vx*vx + vy*vy);
			if(v > 0.00000001f){			
				// The speed is shared between the axes by the direction's components, e.g.
				// v=(3,4), Deceleration 10 gives slowdown rates 6 and 8.
				this.curveX = new FlingCurve(vx, Math.Abs(this.Deceleration*vx/v));
				this.curveY = new FlingCurve(vy, Math.Abs(this.Deceleration*vy/v));
			}
		}
		if (!float.IsNaN(this.AngularDeceleration))
		{
			// Used for rotation: AngularVelocity is the start rate and AngularDeceleration is the
			// slowdown rate.
			this.curveAngle = new FlingCurve(this.AngularVelocity, this.AngularDeceleration);
        }
	}
	
	/// <summary>
	/// dx, dy and dAngle are totals since the glide began, not per-frame steps. With no curves at
	/// all, the glide ends on its first sample with zero offsets.
	/// </summary>
	private void CalculateTransformation(int t, bool force)
	{
		float dx = 0;
		float dy = 0;
		bool ended = true;
		
		if (this.curveX != null){
			dx = this.curveX.Sample(t);
			// curveY is always built together with curveX, so checking curveX covers both.
			dy = this.curveY.Sample(t);
			ended &= this.curveX.IsFinished & this.curveY.IsFinished;
		}
			
		float dAngle = 0;
		if (this.curveAngle != null){
			dAngle = this.curveAngle.Sample(t);
			ended &= this.curveAngle.IsFinished;
		}
			
		if (ended | force){
			this.ended = true;
			this.owner.FinishTouch(dx, dy, dAngle);
		}else{
			this.owner.Drag(dx, dy, dAngle);
		}
	}

    /// <summary>
    /// Position under constant deceleration. With v=2 and dv=0.5 the duration is 4 ms, samples at
    /// t=0..3 give 0, 1.75, 3 and 3.75, and from t=4 on the curve holds at its peak of 4.
    /// </summary>
    private class FlingCurve
    {
        public float Origin;
        public float Acceleration;
        public int Duration;
        public float LastValue;
        public float Peak;
        public bool IsFinished;

        public FlingCurve(float v, float dv)
        {
            // A near-zero speed or deceleration, or a stop time above 1e8 ms, gives a finished
            // curve whose samples stay at zero.
            if (Math.Abs(v) < 0.00000001f || dv < 0.000000000000001f)
            {
                this.IsFinished = true;
                return;
            }
            float num = Math.Abs(v / dv);
            if (num > 100000000f)
            {
                this.IsFinished = true;
                return;
            }
            this.Origin = v;
            // Acceleration holds half the deceleration, with the sign opposing v, so Sample can
            // use (a*t + v)*t. Peak equals that expression at t = Duration.
            this.Acceleration = ((v > 0f) ? (-dv) : dv) * 0.5f;
            this.Duration = (int)num;
            this.Peak = v * num * 0.5f;
        }

        public float Sample(int t)
        {
            if (this.IsFinished) return this.LastValue;    // short cut
            float num;
            if (t < this.Duration)
            {
                num = (this.Acceleration * t + this.Origin) * t;
            }
            else
            {
                num = this.Peak;
                this.IsFinished = true;
            }
            this.LastValue = num;
            return num;
        }
    }
}
