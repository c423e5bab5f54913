using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

#nullable enable

/// <summary>Provides an interface for capturing touch and key events.</summary>
internal partial class GestureRecognizer
{
    /// <summary>
    /// Timestamps in this class use 100-nanosecond ticks, so one millisecond is 10,000 ticks.
    /// </summary>
    private const long TicksPerMillisecond = 10000L;
    /// <summary>
    /// 200 ms as ticks, which is 2,000,000; a mouse point at the last touch position within this
    /// window counts as touch-made.
    /// </summary>
    private const long RecentTouchDelayInTicks = 200 * TicksPerMillisecond;

    /// <summary>
    /// Bit values tested against the flags of each raw touch input in the Windows 7 path.
    /// </summary>
    private const int TouchEventMove = 0x01;
    private const int TouchEventDown = 0x02;
    private const int TouchEventUp = 0x04;
    private const int TouchEventPrimary = 0x10;
    /// <summary>
    /// Tested together with the signature mask in the message extra info to spot mouse messages
    /// synthesized from touch.
    /// </summary>
    private const int TouchSignatureFlag = 0x80;

    private System.Windows.Forms.Control? _control;
    private Timer? _pollTimer;
    private IntPtr _hwnd;
    private long _lastInputTime;
    private int _lastX;
    private int _lastY;
    private long _lastQueryTime;
    private float _queryX;
    private float _queryY;

    private HitTestDelegate? _hitTest;

    private NativeStructs.TouchInput[]? _touchInputs;
    private int _maxTouchInputs;
    private NativeStructs.GestureSource[]? _pointerInputs;
    private int _maxPointerInputs;
    private int _overpanX;
    private int _overpanY;
    private bool _isDisposed;

    /// <summary>
    /// Bits packed into _flags; SetFlags reports whether a bit really changed, which some setters
    /// rely on.
    /// </summary>
    private const uint FHoverEnabled = 1u;
    private const uint FPanningEnabled = 2u;
    private const uint FPanFeedbackAnimatedBack = 4u;
    private const uint FPanActive = 8u;
    private const uint FLeftButtonDown = 16u;
    private const uint FAlternateInput = 32u;
    private const uint FPollingEnabled = 64u;
    private const uint FTouchRegistered = 128u;

    /// <summary>
    /// Starts at zero and is set to polling plus touch-registered only when the OS is Windows 7 or
    /// later.
    /// </summary>
    private uint _flags;

    // Static constructor that figures out what Windows OS is running and calculates the scale
    // factor for timestamps.
    static GestureRecognizer()
    {
        OperatingSystem os = Environment.OSVersion;
        if (os.Platform == PlatformID.Win32NT)
        {
            // Version 6.1 and 6.2 are the Windows 7 and Windows 8 kernel versions; on other
            // platforms both flags stay false.
            IsWindows7OrLater = os.Version.CompareTo(new System.Version(6, 1)) >= 0;
            IsWindows8OrLater = os.Version.CompareTo(new System.Version(6, 2)) >= 0;
        }

        if (!Stopwatch.IsHighResolution)
        {
            // Without a high-resolution counter the raw timestamp is used unscaled.
            _scale = 1.0;
        }
        else
        {
            // 10e6 equals 1e7, the number of 100 ns ticks per second; with a 10 MHz counter the
            // scale is exactly 1.
            _scale = 10e6 / Stopwatch.Frequency;
        }
    }

    /// <summary>Gets a flag indicating whether the current OS is Windows 7 or newer.</summary>
    public static readonly bool IsWindows7OrLater;

    /// <summary>Gets a flag indicating whether the current OS is Windows 8 or newer.</summary>
    public static readonly bool IsWindows8OrLater;

    /// <summary>Gets a flag indicating whether the system reports the cursor as suppressed.</summary>
    public static bool IsCursorSuppressed
    {
        get
        {
            NativeStructs.CursorInfo ci = new NativeStructs.CursorInfo()
            {
                Size = NativeStructs.CursorInfoSize
            };

            // Only a flags value of exactly CursorSuppressed returns true; a failed call returns false.
            if (NativeMethods.GetCursorInfo(ref ci) && ci.Flags == NativeStructs.CursorSuppressed)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>Returns the current time in 100-nanosecond units.</summary>
    /// <remarks>
    /// The units are derived from <see cref="Stopwatch.Frequency"/>.
    /// </remarks>
    public static long GetTimestampTicks()
    {
        long ticks = Stopwatch.GetTimestamp();
        // Scaled through double, so very large counter values lose low-order precision.
        return (long)(ticks * _scale);
    }

    private static double _scale;

    /// <summary>
    /// Device-to-logical factors; 96 DPI gives 1, 144 DPI gives about 0.667.
    /// </summary>
    private float _scaleX = 1;
    private float _scaleY = 1;

    /// <summary>
    /// Integer ratio applied to raw screen coordinates before PointToClient; 1/1 leaves them
    /// unchanged.
    /// </summary>
    private int _ratioNumeratorX = 1;
    private int _ratioDenominatorX = 1;
    private int _ratioNumeratorY = 1;
    private int _ratioDenominatorY = 1;

    private readonly List<TouchHandler> _targets = new List<TouchHandler>();
    private readonly List<TouchHandler> _tickingTargets = new List<TouchHandler>();
    /// <summary>
    /// Stored and returned only; nothing in this class reads it.
    /// </summary>
    private float _minimumDistance = 20;
    private float _contactWidth = 8;
    private float _tapTolerance = 5;
    private int _tapTimeout = 1000;

    /// <summary>Initializes a new instance of the <see cref="GestureRecognizer"/> class.</summary>
    /// <param name="control">The underlying control.</param>
    /// <param name="hitTest">A callback function used to hit-test a position.</param>
    public GestureRecognizer(System.Windows.Forms.Control control, HitTestDelegate hitTest)
    {
        if (control == null)
        {
            throw new ArgumentNullException("control");
        }
        if (hitTest == null)
        {
            throw new ArgumentNullException("hitTest");
        }

        // We only enable touch when the platform supports it.
        if (IsWindows7OrLater)
        {
            _control = control;

            _hitTest = hitTest;

            control.HandleCreated += OnHandleCreated;
            control.HandleDestroyed += OnHandleDestroyed;
            control.Disposed += OnDisposed;

            // Set once here; OnHandleCreated reads FTouchRegistered to decide whether to register
            // the window.
            SetFlags(FPollingEnabled | FTouchRegistered, true);
        }
    }

    /// <summary>Gets or sets a Boolean indicating whether hover feedback is left enabled when the
    /// system queries the gesture status.</summary>
    public bool IsHoverEnabled
    {
        get => GetFlags(FHoverEnabled);
        set => SetFlags(FHoverEnabled, value);
    }

    /// <summary>Gets or sets a Boolean indicating whether panning feedback is shown.</summary>
    public bool IsPanningEnabled
    {
        get => GetFlags(FPanningEnabled);
        set => SetFlags(FPanningEnabled, value);
    }

    /// <summary>Gets or sets a Boolean indicating whether the panning feedback animates back when it ends.</summary>
    public bool IsPanFeedbackAnimatedBack
    {
        get => GetFlags(FPanFeedbackAnimatedBack);
        set => SetFlags(FPanFeedbackAnimatedBack, value);
    }

    /// <summary>Gets or sets the contact width in pixels.</summary>
    public float ContactWidth
    {
        get => _contactWidth;
        set => _contactWidth = value;
    }

    /// <summary>Gets or sets the maximum amount in pixels by which a touch may move and still be
    /// considered a Tap event.</summary>
    public float TapTolerance
    {
        get => _tapTolerance;
        set => _tapTolerance = value;
    }

    /// <summary>
    /// Gets or sets the tap time in milliseconds. A touch must go up within this time to
    /// generate a Tap event; otherwise it generates a MissedTap event.
    /// </summary>
    public int TapTimeout
    {
        get => _tapTimeout;
        set => _tapTimeout = value;
    }

    /// <summary>
    /// Gets or sets the distance in pixels from the centroid or pivot within which a point is left
    /// out of angles and scales.
    /// </summary>
    public float MinimumDistance
    {
        get => _minimumDistance;
        set => _minimumDistance = value;
    }

    /// <summary>Gets or sets a Boolean indicating whether active targets are polled by a timer.</summary>
    public bool IsPollingEnabled
    {
        get => GetFlags(FPollingEnabled);
        set
        {
            // The timer is torn down only when the flag actually goes from set to clear.
            if (SetFlags(FPollingEnabled, value) && !value && _pollTimer != null)
            {
                _pollTimer.Dispose();
                _pollTimer = null;
            }
        }
    }

    /// <summary>Gets or sets a Boolean indicating whether the window is registered for touch input.</summary>
    public bool IsTouchRegistered
    {
        get => GetFlags(FTouchRegistered);
        set
        {
            // SetFlags returning false means no change, so repeated assignments do nothing.
            if (IsWindows7OrLater && SetFlags(FTouchRegistered, value))
            {
                // From Windows 8 on, pointer messages need no registration, so only the targets
                // are cleared when turning it off.
                if (IsWindows8OrLater)
                {
                    if (!value)
                    {
                        ResetTargets();
                    }
                }
                else if (_hwnd != IntPtr.Zero)
                {
                    if (value)
                    {
                        RegisterTouch();
                    }
                    else
                    {
                        NativeMethods.UnregisterTouchWindow(_hwnd);
                        ResetTargets();
                    }
                }
            }
        }
    }

    /// <summary>Fired when the system queries the gesture status at a point.</summary>
    public event EventHandler<PointerEventArgs>? QueryStatus;

    private void OnQueryStatus(PointerEventArgs e) => QueryStatus?.Invoke(this, e);

    /// <summary>Fired when a primary touch goes down while no target is active.</summary>
    public event EventHandler<PointerEventArgs>? Touch;

    private void OnTouch(PointerEventArgs e) => Touch?.Invoke(this, e);

    /// <summary>Fired when the touch down up pair is found within the threshold distance and time.</summary>
    public event EventHandler<PointerEventArgs>? Tap;

    private void OnTap(PointerEventArgs e) => Tap?.Invoke(this, e);

    /// <summary>Fired when the touch does not finish within the threshold distance and time.</summary>
    public event EventHandler<PointerEventArgs>? MissedTap;

    private void OnMissedTap(PointerEventArgs e) => MissedTap?.Invoke(this, e);

    /// <summary>Fired when a touch goes up without a preceding button down.</summary>
    public event EventHandler<PointerEventArgs>? DoubleTap;

    private void OnDoubleTap(PointerEventArgs e) => DoubleTap?.Invoke(this, e);

    /// <summary>Fired when a right button up is generated by touch.</summary>
    public event EventHandler<PointerEventArgs>? SecondaryTap;

    private void OnSecondaryTap(PointerEventArgs e) => SecondaryTap?.Invoke(this, e);

    /// <summary>Provides a method for setting the device DPI used to convert to logical units.</summary>
    /// <param name="dpiX">The x-axis DPI.</param>
    /// <param name="dpiY">The y-axis DPI.</param>
    public void SetDeviceDpi(float dpiX, float dpiY)
    {
        // A DPI of zero gives an infinite scale; the caller must pass positive values.
        _scaleX = 96f / dpiX;
        _scaleY = 96f / dpiY;
    }

    /// <summary>Provides a method for setting the ratios applied to incoming coordinates.</summary>
    /// <param name="numeratorX">The x-axis numerator.</param>
    /// <param name="denominatorX">The x-axis denominator.</param>
    /// <param name="numeratorY">The y-axis numerator.</param>
    /// <param name="denominatorY">The y-axis denominator.</param>
    public void SetScaleRatios(int numeratorX, int denominatorX, int numeratorY, int denominatorY)
    {
        // Denominators are used in integer division in ScaleX and ScaleY, so zero throws there.
        _ratioNumeratorX = numeratorX;
        _ratioDenominatorX = denominatorX;
        _ratioNumeratorY = numeratorY;
        _ratioDenominatorY = denominatorY;
    }

    /// <summary>Processes the Windows Message from the HWND for this control.</summary>
    /// <param name="message">The control's Windows message.</param>
    /// <returns>True if the message is processed; otherwise, false.</returns>
    public bool ProcessMessage(ref System.Windows.Forms.Message message)
    {
        if (!IsWindows7OrLater)
        {
            return false;
        }

        switch (message.Msg)
        {
            // The gesture query is always handled here and never passed on to the control.
            case NativeStructs.QuerySystemGestureStatusMessage:
                HandleGestureQuery(ref message);
                return true;

            case NativeStructs.LeftButtonDownMessage:
                SetFlags(FLeftButtonDown, true);
                break;

            case NativeStructs.LeftButtonUpMessage:
                HandleLeftButtonUp(ref message);
                // A handler may dispose the control; then the message is marked handled so nothing
                // further touches it.
                if (_control!.IsDisposed)
                {
                    message.Result = IntPtr.Zero;
                    return true;
                }
                break;

            case NativeStructs.RightButtonUpMessage:
                HandleRightButtonUp(ref message);
                if (_control!.IsDisposed)
                {
                    message.Result = IntPtr.Zero;
                    return true;
                }
                break;

            case NativeStructs.TouchMessage:
                // On Windows 8 and later touch arrives as pointer messages, so the legacy touch
                // message is ignored.
                if (!IsWindows8OrLater && HandleTouchMessage(ref message))
                {
                    return true;
                }
                break;

            case NativeStructs.PointerUpdateMessage:
            case NativeStructs.PointerDownMessage:
            case NativeStructs.PointerUpMessage:
                if (IsWindows8OrLater)
                {
                    HandlePointerMessage(ref message);
                }
                break;

            // The pointer leaving the window drops every target, since their contacts will get no
            // more up messages.
            case NativeStructs.PointerLeaveMessage:
                if (IsWindows8OrLater)
                {
                    ResetTargets();
                }
                break;

            default:
                break;
        }

        // All other messages, including handled pointer messages, still go on to the default
        // processing.
        return false;
    }

    /// <summary>Checks whether a mouse point was generated by a recent touch.</summary>
    /// <param name="p">The mouse point.</param>
    /// <returns>True if the point is a touch point; otherwise, false.</returns>
    public bool IsRecentTouchPoint(System.Drawing.Point p)
    {
        if (IsWindows7OrLater)
        {
            // Only the low 32 bits of the extra info carry the signature, so the value is
            // truncated to int.
            int extraInfo = (int)NativeMethods.GetMessageExtraInfo().ToInt64();
            if ((extraInfo & NativeStructs.SignatureMask) == NativeStructs.SignatureMask &&
                (extraInfo & TouchSignatureFlag) != 0)
            {
                return true;
            }

            // Exact position match within the recent-touch delay also counts, covering synthesized
            // messages without the signature.
            if (p.X == _lastX && p.Y == _lastY && GetTimestampTicks() - _lastInputTime < RecentTouchDelayInTicks)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>Lets every ticking target process the given time.</summary>
    /// <param name="timestamp">The current time in 100-nanosecond units.</param>
    public void FlushFrames(long timestamp)
    {
        if (!_isDisposed)
        {
            // Runs backwards so a target may remove itself from the list during its Tick.
            for (int i = _tickingTargets.Count - 1; i >= 0; i--)
            {
                _tickingTargets[i].Tick(timestamp);
            }
        }
    }

    /// <summary>Releases the target that belongs to the given hit area.</summary>
    /// <param name="area">The hit area whose target should be released.</param>
    public void CancelHitArea(HitArea area)
    {
        if (IsWindows7OrLater)
        {
            long ticks = GetTimestampTicks();
            // Releases only the last matching target, then stops.
            for (int i = _targets.Count - 1; i >= 0; i--)
            {
                TouchHandler target = _targets[i];
                if (target.Listener == area)
                {
                    target.Release(ticks);
                    return;
                }
            }
        }
    }

    internal bool IsPanActive
    {
        get => GetFlags(FPanActive);
        set => SetFlags(FPanActive, value);
    }

    internal bool BeginPan(GestureArgs args)
    {
        bool fResult = false;
        // Starts at most once per pan; the flag stays set until EndPan.
        if (IsPanningEnabled && _hwnd != IntPtr.Zero && !IsPanActive && NativeMethods.BeginPanningFeedback(_hwnd))
        {
            IsPanActive = true;
            // Offsets are converted back from logical to device pixels; at 144 DPI an offset of 10
            // becomes 15.
            _overpanX = (int)Math.Round(args.OffsetX / _scaleX);
            _overpanY = (int)Math.Round(args.OffsetY / _scaleY);
            NativeMethods.UpdatePanningFeedback(_hwnd, _overpanX, _overpanY, args.IsInertia);
            fResult = true;
        }
        return fResult;
    }

    internal bool UpdatePan(GestureArgs args)
    {
        bool fResult = false;
        if (_hwnd != IntPtr.Zero && IsPanActive)
        {
            int overpanX = (int)Math.Round(args.OffsetX / _scaleX);
            int overpanY = (int)Math.Round(args.OffsetY / _scaleY);

            // Feedback is sent only when the rounded pixel offset changes, to avoid redundant
            // native calls.
            if (overpanX != _overpanX || overpanY != _overpanY)
            {
                NativeMethods.UpdatePanningFeedback(_hwnd, overpanX, overpanY, args.IsInertia);
                _overpanX = overpanX;
                _overpanY = overpanY;
            }
            fResult = true;
        }
        return fResult;
    }

    internal void EndPan()
    {
        if (_hwnd != IntPtr.Zero && IsPanActive)
        {
            NativeMethods.EndPanningFeedback(_hwnd, IsPanFeedbackAnimatedBack);
        }
        // Cleared even without a window so a later BeginPan can start again.
        IsPanActive = false;
    }

    /// <summary>
    /// Runs on a thread-pool thread; the posted call moves FlushFrames onto the captured UI
    /// context.
    /// </summary>
    private void OnTimer(object? o)
    {
        // A null state means no synchronization context was current when the timer was made, so
        // ticks are dropped.
        if (o != null && _pollTimer != null)
        {
            try
            {
                ((SynchronizationContext)o).Post(obj => FlushFrames(GetTimestampTicks()), null);
            }
            catch (Exception)
            {
                // Ignored; the timer fires again shortly.
            }
        }
    }

    internal void AddTarget(TouchHandler target)
    {
        _tickingTargets.Add(target);

        // The timer starts only when the first ticking target arrives; later additions reuse it at
        // 5 ms.
        if (GetFlags(FPollingEnabled) && _tickingTargets.Count == 1)
        {
            if (_pollTimer != null)
            {
                _pollTimer.Change(5, 5);
            }
            else if (_control != null && !_control.IsDisposed)
            {
                // Captures the current context, so AddTarget must run on the UI thread for ticks
                // to land there.
                _pollTimer = new Timer(OnTimer, SynchronizationContext.Current, 5, 5);
            }
        }
    }

    internal void RemoveTarget(TouchHandler target)
    {
        for (int i = _tickingTargets.Count - 1; i >= 0; i--)
        {
            if (_tickingTargets[i] == target)
            {
                _tickingTargets.RemoveAt(i);

                if (_pollTimer != null && _tickingTargets.Count == 0)
                {
                    // Infinite due time pauses the timer without disposing it, so the next
                    // AddTarget can restart it.
                    _pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                return;
            }
        }
    }

    internal long LastInputTime => _lastInputTime;

    /// <summary>
    /// Multiplies first to keep precision; 100 with ratio 3/2 gives 150, and a large v can overflow
    /// int.
    /// </summary>
    private int ScaleX(int v) => v * _ratioNumeratorX / _ratioDenominatorX;

    private int ScaleY(int v) => v * _ratioNumeratorY / _ratioDenominatorY;

    private void OnHandleCreated(object? sender, EventArgs e)
    {
        // Cached so native calls can run without touching Control.Handle, which would create a
        // handle.
        _hwnd = _control!.Handle;
        if (!IsWindows8OrLater && IsTouchRegistered)
        {
            RegisterTouch();
        }
    }

    private void OnHandleDestroyed(object? sender, EventArgs e) => _hwnd = IntPtr.Zero;

    private void OnDisposed(object? sender, EventArgs e)
    {
        _isDisposed = true;
        if (_pollTimer != null)
        {
            _pollTimer.Dispose();
            _pollTimer = null;
        }
    }

    /// <summary>
    /// The flag value is passed to RegisterTouchWindow as is.
    /// </summary>
    private void RegisterTouch() => NativeMethods.RegisterTouchWindow(_hwnd, 3);

    private bool IsAlternateInput
    {
        get => GetFlags(FAlternateInput);
        set => SetFlags(FAlternateInput, value);
    }

    /// <summary>
    /// True only when every bit in the mask is set.
    /// </summary>
    private bool GetFlags(uint mask) => ((_flags & mask) == mask);

    // Sets a flag and returns whether any flag was actually changed.
    private bool SetFlags(uint mask, bool set)
    {
        if (set)
        {
            if ((_flags & mask) != mask)
            {
                _flags |= mask;
                return true;
            }
        }
        else
        {
            if ((_flags & mask) != 0)
            {
                _flags &= ~mask;
                return true;
            }
        }
        return false;
    }

    private void HandleGestureQuery(ref System.Windows.Forms.Message m)
    {
        // Screen coordinates packed in lParam are scaled, made client-relative and then converted
        // to logical units.
        System.Drawing.Point p = _control!.PointToClient(new System.Drawing.Point(ScaleX(GetX(m.LParam)), ScaleY(GetY(m.LParam))));
        _queryX = _scaleX * p.X;
        _queryY = _scaleY * p.Y;

        OnQueryStatus(new PointerEventArgs(_queryX, _queryY));

        // Result bits returned for the gesture query; the two extra bits are added only when hover
        // is off.
        int returnVal = NativeStructs.TabletDisablePenBarrelFeedback | NativeStructs.TabletDisableFlicks;
        if (!IsHoverEnabled)
        {
            returnVal |= NativeStructs.TabletDisablePenTapFeedback;
            returnVal |= NativeStructs.TabletDisablePressAndHold;
        }
        m.Result = new System.IntPtr(returnVal);

        _lastQueryTime = GetTimestampTicks();
        // A following left-button down sets this again; its absence at button-up is what marks a
        // double tap.
        SetFlags(FLeftButtonDown, false);

        if (IsWindows8OrLater && !IsAlternateInput)
        {
            SyncInputMode();
        }
    }

    private void HandleLeftButtonUp(ref System.Windows.Forms.Message m)
    {
        int extraInfo = (int)NativeMethods.GetMessageExtraInfo().ToInt64();
        // Only touch-generated mouse messages raise tap events; real mouse clicks pass through
        // untouched.
        if ((extraInfo & NativeStructs.SignatureMask) == NativeStructs.SignatureMask &&
            (extraInfo & TouchSignatureFlag) != 0)
        {
            _lastX = GetX(m.LParam);
            _lastY = GetY(m.LParam);
            float touchUpX = _scaleX * _lastX;
            float touchUpY = _scaleY * _lastY;
            PointerEventArgs args = new PointerEventArgs(touchUpX, touchUpY);

            if (GetFlags(FLeftButtonDown))
            {
                // A tap must end within TapTimeout of the query and strictly closer than
                // TapTolerance on each axis to the query point.
                if (ToMilliseconds(GetTimestampTicks() - _lastQueryTime) <= _tapTimeout && Math.Abs(touchUpX - _queryX) < _tapTolerance && Math.Abs(touchUpY - _queryY) < _tapTolerance)
                {
                    OnTap(args);
                }
                else
                {
                    OnMissedTap(args);
                }
            }
            else
            {
                // A touch up with no down since the last query is reported as a double tap.
                OnDoubleTap(args);
            }

            _lastInputTime = GetTimestampTicks();
        }
    }

    private void HandleRightButtonUp(ref System.Windows.Forms.Message m)
    {
        int extraInfo = (int)NativeMethods.GetMessageExtraInfo().ToInt64();
        if ((extraInfo & NativeStructs.SignatureMask) == NativeStructs.SignatureMask &&
            (extraInfo & TouchSignatureFlag) != 0)
        {
            _lastX = GetX(m.LParam);
            _lastY = GetY(m.LParam);
            OnSecondaryTap(new PointerEventArgs(_scaleX * _lastX, _scaleY * _lastY));
            _lastInputTime = GetTimestampTicks();
        }
    }

    private bool HandleTouchMessage(ref System.Windows.Forms.Message m)
    {
        // The low word of wParam holds the number of touch inputs in this message.
        int count = GetLowWord(m.WParam);
        // The buffer only grows, and may stay longer than count; count is passed so only that many
        // are filled.
        if (count > _maxTouchInputs)
        {
            _touchInputs = new NativeStructs.TouchInput[count];
            _maxTouchInputs = count;
        }
        if (!NativeMethods.GetTouchInputInfo(m.LParam, count, _touchInputs!, NativeStructs.TouchInputSize))
        {
            return false;
        }
        // The handle is closed only after a successful read; on failure the message goes to
        // default processing.
        NativeMethods.CloseTouchInputHandle(m.LParam);
        _lastInputTime = GetTimestampTicks();

        bool noTargetActive = PrepareTargets();
        for (int i = 0; i < count; i++)
        {
            NativeStructs.TouchInput input = _touchInputs![i];
            // Touch input coordinates are in hundredths of a pixel, so 12345 becomes 123 before
            // scaling.
            System.Drawing.Point p = _control!.PointToClient(new System.Drawing.Point(ScaleX(input.X / 100), ScaleY(input.Y / 100)));
            int flags = input.Flags;
            // Flag order matches ProcessContact: primary, down, move, up.
            ProcessContact(input.Id, p, noTargetActive,
                (flags & TouchEventPrimary) != 0,
                (flags & TouchEventDown) != 0,
                (flags & TouchEventMove) != 0,
                (flags & TouchEventUp) != 0);
        }

        // Backwards so targets can drop out while processing their frame.
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            _targets[i].ProcessFrame(_lastInputTime);
        }
        m.Result = IntPtr.Zero;
        _lastInputTime = GetTimestampTicks();
        return true;
    }

    private void HandlePointerMessage(ref System.Windows.Forms.Message m)
    {
        int pointerId = GetPointerId(m.WParam);
        int count = 0;
        // First call with a null buffer only asks for the frame's pointer count.
        if (!NativeMethods.GetPointerFrameInfo(pointerId, ref count, IntPtr.Zero))
        {
            // Throws only when a nonzero last error was recorded; otherwise processing goes on.
            ThrowLastError();
        }
        if (count > _maxPointerInputs)
        {
            _pointerInputs = new NativeStructs.GestureSource[count];
            _maxPointerInputs = count;
        }
        if (!NativeMethods.GetPointerFrameInfo(pointerId, ref count, _pointerInputs!))
        {
            ThrowLastError();
        }
        // The whole frame was just read, so the remaining messages of this frame are skipped to
        // avoid repeats.
        if (!NativeMethods.SkipPointerFrameMessages(pointerId))
        {
            ThrowLastError();
        }
        _lastInputTime = GetTimestampTicks();

        bool noTargetActive = PrepareTargets();
        for (int i = 0; i < count; i++)
        {
            NativeStructs.GestureSource source = _pointerInputs![i];
            // Pen and mouse pointers in the frame are ignored here.
            if (source.PointerType == NativeStructs.PointerKind.Touch)
            {
                System.Drawing.Point p = source.PixelLocation.ToPoint();
                p.X = ScaleX(p.X);
                p.Y = ScaleY(p.Y);
                p = _control!.PointToClient(p);
                NativeStructs.PointerFlags flags = source.PointerFlags;
                // These flags fill the primary, down, move and up slots of ProcessContact in that
                // order.
                ProcessContact(source.PointerId, p, noTargetActive,
                    (flags & NativeStructs.PointerFlags.Primary) != 0,
                    (flags & NativeStructs.PointerFlags.Down) != 0,
                    (flags & NativeStructs.PointerFlags.Update) != 0,
                    (flags & NativeStructs.PointerFlags.Up) != 0);
            }
        }

        // As for touch messages, every target handles the frame before its touches are cleared.
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            _targets[i].ProcessFrame(_lastInputTime);
        }

        if (IsAlternateInput)
        {
            SyncInputMode();
        }
    }

    // Clears the pending touches of every target and reports whether none of them has an active contact.
    private bool PrepareTargets()
    {
        bool noTargetActive = true;
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            TouchHandler target = _targets[i];
            // Must be read before any contact of this frame is applied, so a new touch sees the
            // earlier state.
            noTargetActive &= target.ActiveIds.Count == 0;
            target.Touches.Clear();
        }
        return noTargetActive;
    }

    private void ProcessContact(int id, System.Drawing.Point p, bool noTargetActive, bool isPrimary, bool isDown, bool isMove, bool isUp)
    {
        // Only the primary contact updates the last position used by IsRecentTouchPoint.
        if (isPrimary)
        {
            _lastX = p.X;
            _lastY = p.Y;
            if (noTargetActive && isDown)
            {
                OnTouch(new PointerEventArgs(_scaleX * _lastX, _scaleY * _lastY));
            }
        }

        // Move wins over up and down if more than one flag is set.
        if (isMove)
        {
            AddMove(id, _scaleX * p.X, _scaleY * p.Y);
        }
        else if (isUp)
        {
            RemoveContact(id);
        }
        else if (isDown)
        {
            AddContact(id, _scaleX * p.X, _scaleY * p.Y);
        }
    }

    /// <summary>
    /// Moves for ids not owned by any target are dropped.
    /// </summary>
    private void AddMove(int id, float x, float y)
    {
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            TouchHandler target = _targets[i];
            List<int> ids = target.ActiveIds;
            for (int j = ids.Count - 1; j >= 0; j--)
            {
                if (ids[j] == id)
                {
                    target.Touches.Add(new TouchPoint(id, x, y));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Only the id is removed; the target stays in the list even with no contacts left.
    /// </summary>
    private void RemoveContact(int id)
    {
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            List<int> ids = _targets[i].ActiveIds;
            for (int j = ids.Count - 1; j >= 0; j--)
            {
                if (ids[j] == id)
                {
                    ids.RemoveAt(j);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A down that hits no area is dropped, so its later moves and ups find no target.
    /// </summary>
    private void AddContact(int id, float x, float y)
    {
        // Hit-testing uses logical coordinates.
        HitArea? area = _hitTest!(x, y);
        if (area != null)
        {
            TouchHandler? target = null;
            for (int i = _targets.Count - 1; i >= 0; i--)
            {
                TouchHandler candidate = _targets[i];
                if (candidate.Listener == area)
                {
                    target = candidate;
                    break;
                }
            }
            if (target == null)
            {
                // Each hit area has at most one target; further contacts on the same area join it.
                target = new TouchHandler(this, area);
                _targets.Add(target);
            }
            target.ActiveIds.Add(id);
            target.Touches.Add(new TouchPoint(id, x, y));
        }
    }

    /// <summary>
    /// Releases every target that still holds a contact, as when touch input stops reaching the
    /// window; their hit areas get the end of their gestures. A target whose contacts have all
    /// lifted is left to finish its glide, since on Windows 8 every lift is followed by a pointer
    /// leave.
    /// </summary>
    private void ResetTargets()
    {
        long ticks = GetTimestampTicks();
        // Backwards, since a release detaches its target from the list.
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            if (_targets[i].ActiveIds.Count > 0)
            {
                _targets[i].Release(ticks);
            }
        }
    }

    /// <summary>
    /// Pointer input runs in the alternate input mode from the gesture query until the last
    /// contact lifts. Entering it takes the first call; each later call, after a pointer frame,
    /// ends the mode once no target holds a contact.
    /// </summary>
    private void SyncInputMode()
    {
        if (!IsAlternateInput)
        {
            IsAlternateInput = true;
            return;
        }
        bool anyActive = false;
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            anyActive |= _targets[i].ActiveIds.Count > 0;
        }
        if (!anyActive)
        {
            IsAlternateInput = false;
        }
    }

    internal void DetachHitArea(HitArea area)
    {
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            TouchHandler target = _targets[i];
            if (target.Listener == area)
            {
                // Clearing the listener stops the removed target from referring to the area any
                // more.
                target.Listener = null;
                _targets.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Casts to short so negative coordinates on multi-monitor setups keep their sign; 0xFFFF
    /// becomes -1.
    /// </summary>
    private static int GetHighWord(IntPtr value) => (short)((value.ToInt64() >> 16) & 0xFFFF);

    private static int GetLowWord(IntPtr value) => (short)(value.ToInt64() & 0xFFFF);

    private static int GetX(IntPtr lParam) => (short)(lParam.ToInt64() & 0xFFFF);

    private static int GetY(IntPtr lParam) => (short)((lParam.ToInt64() >> 16) & 0xFFFF);

    private static int GetPointerId(IntPtr wParam) => GetLowWord(wParam);

    private static void ThrowLastError()
    {
        int error = Marshal.GetLastWin32Error();
        if (error != 0)
        {
            throw new Win32Exception(error);
        }
    }

    /// <summary>
    /// Caps at int.MaxValue so a long gap never wraps to a negative and passes the tap timeout
    /// check.
    /// </summary>
    private static int ToMilliseconds(long ticks)
    {
        long milliseconds = ticks / TicksPerMillisecond;
        if (milliseconds < int.MaxValue)
        {
            return (int)milliseconds;
        }
        return int.MaxValue;
    }
}
