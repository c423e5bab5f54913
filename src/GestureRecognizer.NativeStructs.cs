/*
 * Holds, inside GestureRecognizer, the message numbers, flag values, enums and structs that its
 * interop code passes to and reads back from native window messages and calls. The structs carry
 * no layout attribute, so the default sequential layout applies and their field order is the
 * layout the native side reads. CursorInfoSize and TouchInputSize are measured once from those
 * definitions, and callers hand them over as record sizes. NativePoint converts between native
 * point fields and System.Drawing.Point.
 */
using System;
using System.Runtime.InteropServices;

internal partial class GestureRecognizer
{
    internal static class NativeStructs
    {
        internal const int CursorSuppressed = 2;
        /// <summary>
        /// Both the masked bits and the touch flag must match for a mouse message to count as
        /// touch-generated.
        /// </summary>
        internal const int SignatureMask = unchecked((int)0xFF515700);
        /// <summary>
        /// The tablet flags are distinct powers of two (1, 8, 16, 65536), so any of them can be
        /// OR-ed into one value; all four together give 65561.
        /// </summary>
        internal const int TabletDisablePressAndHold = 1;
        internal const int TabletDisablePenTapFeedback = 8;
        internal const int TabletDisablePenBarrelFeedback = 16;
        internal const int TabletDisableFlicks = 65536;

        // Window messages
        internal const int LeftButtonDownMessage = 0x0201;
        internal const int LeftButtonUpMessage = 0x0202;
        internal const int RightButtonUpMessage = 0x0205;
        internal const int QuerySystemGestureStatusMessage = 0x02CC;
        internal const int TouchMessage = 0x0240;
        internal const int PointerUpdateMessage = 0x0245;
        internal const int PointerDownMessage = 0x0246;
        internal const int PointerUpMessage = 0x0247;
        internal const int PointerLeaveMessage = 0x024C;

        /// <summary>
        /// These ints repeat the matching PointerFlags members (New 1, InRange 2, InContact 4,
        /// FirstButton 16), so raw int fields can be masked with them without a cast; the two sets
        /// must be kept equal.
        /// </summary>
        internal const int PointerFlagNew = 1;
        internal const int PointerFlagInRange = 2;
        internal const int PointerFlagInContact = 4;
        internal const int PointerFlagFirstButton = 16;
        /// <summary>
        /// Also distinct bits; both together give 3.
        /// </summary>
        internal const int TouchWindowFineTouch = 1;
        internal const int TouchWindowWantPalm = 2;

        /// <summary>
        /// Evaluated once, on first use of NativeStructs, by Marshal.SizeOf over the current struct
        /// definitions, so adding or reordering a field changes the size passed to native code.
        /// </summary>
        internal static readonly int CursorInfoSize = Marshal.SizeOf<CursorInfo>();
        internal static readonly int TouchInputSize = Marshal.SizeOf<TouchInput>();

        /// <summary>
        /// Two 32-bit ints in X, Y order, which is why it can be embedded by value in GestureSource
        /// and keep the size the native layout expects.
        /// </summary>
        internal struct NativePoint
        {
            public int X;
            public int Y;

            public NativePoint(int x, int y)
            {
                X = x;
                Y = y;
            }

            /// <summary>
            /// Both conversions copy X and Y unchanged; no scaling or change of coordinate space
            /// happens here.
            /// </summary>
            public NativePoint(System.Drawing.Point point)
            {
                X = point.X;
                Y = point.Y;
            }

            public System.Drawing.Point ToPoint()
            {
                return new System.Drawing.Point(X, Y);
            }
        }

        /// <summary>
        /// Members are bits meant to be combined: a pointer that is new, in range and in contact
        /// reads New | InRange | InContact = 7.
        /// </summary>
        [Flags]
        internal enum PointerFlags : int
        {
            None = 0,
            New = 1,
            InRange = 2,
            InContact = 4,
            FirstButton = 16,
            SecondButton = 32,
            ThirdButton = 64,
            FourthButton = 128,
            FifthButton = 256,
            Primary = 8192,
            Confidence = 16384,
            Canceled = 32768,
            Down = 65536,
            Update = 131072,
            Up = 262144,
            Wheel = 524288,
            HWheel = 1048576,
            CaptureChanged = 2097152,
        }

        /// <summary>
        /// Not a flag set; numbering starts at 1, so default(PointerKind), which is 0, matches no
        /// member.
        /// </summary>
        internal enum PointerKind : int
        {
            Generic = 1,
            Touch = 2,
            Pen = 3,
            Mouse = 4,
        }

        [Flags]
        internal enum PanOptions : int
        {
            Horizontal = 1,
            Vertical = 2,
            Rotate = 4,
            Zoom = 16,
            Pan = 32,
            Inertia = 64,
            Overpan = 128,
            Snap = 256,
            Bounce = 8192,
            Cursor = 16384,
            Elastic = 32768,
        }

        /// <summary>
        /// Key and button bits combine; for example, Shift with the left button held gives 1 | 16 =
        /// 17.
        /// </summary>
        [Flags]
        internal enum InputModifiers : int
        {
            None = 0,
            Shift = 1,
            Control = 2,
            Alt = 4,
            Win = 8,
            Left = 16,
            Right = 32,
            Middle = 64,
        }

        /// <summary>
        /// Size must be set to CursorInfoSize before calling GetCursorInfo.
        /// </summary>
        internal struct CursorInfo
        {
            public int Size;
            public int Flags;
            /// <summary>
            /// IntPtr is four bytes in a 32-bit process and eight in a 64-bit one, so
            /// CursorInfoSize differs with process bitness.
            /// </summary>
            public IntPtr Cursor;
            public int X;
            public int Y;
        }

        /// <summary>
        /// Field order and sizes must match the native pointer layout, since arrays of it are
        /// marshalled directly.
        /// </summary>
        internal struct GestureSource
        {
            /// <summary>
            /// An int-backed enum, so it occupies the same four bytes an int field would.
            /// </summary>
            public PointerKind PointerType;
            public int PointerId;
            public int FrameId;
            public PointerFlags PointerFlags;
            /// <summary>
            /// These two IntPtr fields change width with process bitness, so the offset of every
            /// later field depends on it too.
            /// </summary>
            public IntPtr SourceDevice;
            public IntPtr Window;
            /// <summary>
            /// Screen coordinates in device pixels; the caller scales and converts them to client
            /// space.
            /// </summary>
            [MarshalAs(UnmanagedType.Struct)] public NativePoint PixelLocation;
            [MarshalAs(UnmanagedType.Struct)] public NativePoint HimetricLocation;
            [MarshalAs(UnmanagedType.Struct)] public NativePoint PixelLocationRaw;
            [MarshalAs(UnmanagedType.Struct)] public NativePoint HimetricLocationRaw;
            public uint Time;
            public uint HistoryCount;
            public uint InputData;
            public InputModifiers KeyStates;
            public long PerformanceCount;
            public int ButtonChangeType;
        }

        /// <summary>
        /// Layout must match the native touch input record; TouchInputSize is passed as its size.
        /// </summary>
        internal struct TouchInput
        {
            /// <summary>
            /// Hundredths of a screen pixel, which is why the handler divides by 100.
            /// </summary>
            public int X;
            public int Y;
            /// <summary>
            /// Like the other IntPtr fields, Source and ExtraInfo change width with process
            /// bitness, and TouchInputSize changes with them.
            /// </summary>
            public IntPtr Source;
            public int Id;
            public int Flags;
            public int Mask;
            public int Time;
            public IntPtr ExtraInfo;
            public int ContactX;
            public int ContactY;
        }
    }
}
