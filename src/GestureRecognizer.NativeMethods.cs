/*
 * Declares the user32 and uxtheme entry points the recognizer calls to register a window for
 * touch, read and close touch or pointer frames, check cursor state and message extra info, and
 * drive panning feedback.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal partial class GestureRecognizer
{
    /// <summary>
    /// The attribute lets these calls skip the runtime's unmanaged-code permission check on each
    /// invocation.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        internal static extern void CloseTouchInputHandle(IntPtr lParam);
        [DllImport("user32.dll")]
        internal static extern bool GetCursorInfo(ref NativeStructs.CursorInfo pci);
        [DllImport("user32.dll")]
        internal static extern IntPtr GetMessageExtraInfo();
        /// <summary>
        /// SetLastError lets ThrowLastError read the failure code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool GetPointerFrameInfo(int pointerId, ref int pointerCount,
                                                         [In, Out, MarshalAs(UnmanagedType.LPArray)] NativeStructs.GestureSource[] pointerInput);
        /// <summary>
        /// Passing IntPtr.Zero only fills pointerCount, which sizes the array for the other
        /// overload.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool GetPointerFrameInfo(int pointerId, ref int pointerCount, IntPtr pointerInput);
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool SkipPointerFrameMessages(int pointerId);
        /// <summary>
        /// After a successful read, the handle is closed with CloseTouchInputHandle.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [In, Out] NativeStructs.TouchInput[] pInputs, int cbSize);
        [DllImport("user32.dll")]
        internal static extern bool RegisterTouchWindow(IntPtr hWnd, int flags);
        [DllImport("user32.dll")]
        internal static extern bool UnregisterTouchWindow(IntPtr hWnd);
        [DllImport("uxtheme.dll")]
        internal static extern bool BeginPanningFeedback(IntPtr hwnd);
        /// <summary>
        /// Callers pass device-pixel offsets, got by dividing logical offsets by the DPI scale.
        /// </summary>
        [DllImport("uxtheme.dll")]
        internal static extern bool UpdatePanningFeedback(IntPtr hwnd, int totalOverpanOffsetX, int totalOverpanOffsetY, bool inInertia);
        [DllImport("uxtheme.dll")]
        internal static extern bool EndPanningFeedback(IntPtr hwnd, bool animateBack);
    }
}
