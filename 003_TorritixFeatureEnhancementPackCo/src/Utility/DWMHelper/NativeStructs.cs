/*
 * Sequential-layout structs that mirror native Win32 and DWM structures so they can be passed to
 * native calls. Field order and field types fix the byte layout, so reordering or retyping a field
 * changes what the native side reads.
 */
using System;
using System.Runtime.InteropServices;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    // Native structures of the NativeMethods imports, in their Win32 layout.

    [StructLayout(LayoutKind.Sequential)]
    internal struct DwmSize
    {
        public int Width, Height;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DwmRect
    {
        /// <summary>
        /// These are edge coordinates, not a width and height: SysTrayUtility fills this with
        /// GetWindowRect and reads Left and Top as the tray's top-left screen corner.
        /// </summary>
        public int Left, Top, Right, Bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ThumbnailProperties
    {
        public int Flags;
        public DwmRect Destination, Source;
        /// <summary>
        /// A single byte, so with sequential layout three padding bytes come before the four-byte
        /// Visible field.
        /// </summary>
        public byte Opacity;
        /// <summary>
        /// UnmanagedType.Bool marshals each bool as a four-byte Win32 BOOL, not as one byte.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)] public bool Visible;
        [MarshalAs(UnmanagedType.Bool)] public bool SourceClientAreaOnly;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct BlurBehind
    {
        public int Flags;
        [MarshalAs(UnmanagedType.Bool)] public bool Enable;
        public IntPtr RegionBlur;
        [MarshalAs(UnmanagedType.Bool)] public bool TransitionOnMaximized;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct UnsignedRatio
    {
        /// <summary>
        /// A rate given as a fraction: for example, 60000 over 1001 gives about 59.94.
        /// </summary>
        public uint Numerator, Denominator;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct PresentParameters
    {
        /// <summary>
        /// Holds the struct's own byte size, which the caller fills in the way AppBarInfo sets
        /// cbSize from Marshal.SizeOf.
        /// </summary>
        public int Size;
        [MarshalAs(UnmanagedType.Bool)] public bool Queue;
        public ulong RefreshStart;
        public int Buffer;
        [MarshalAs(UnmanagedType.Bool)] public bool UseSourceRate;
        public UnsignedRatio RateSource;
        public int RefreshesPerFrame;
        public int Sampling;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct TimingInfo
    {
        public int Size;
        public UnsignedRatio RateRefresh;
        public ulong QpcRefreshPeriod;
        public UnsignedRatio RateCompose;
        public ulong QpcVBlank, Refresh;
        public uint DXRefresh;
        public ulong QpcCompose, Frame;
        public uint DXPresent;
        public ulong RefreshFrame, FrameSubmitted;
        public uint DXPresentSubmitted;
        public ulong FrameConfirmed;
        public uint DXPresentConfirmed;
        public ulong RefreshConfirmed;
        public uint DXRefreshConfirmed;
        public ulong FramesLate;
        public uint FramesOutstanding;
        public ulong FrameDisplayed, QpcFrameDisplayed, RefreshFrameDisplayed, FrameComplete, QpcFrameComplete,
            FramePending, QpcFramePending, FramesDisplayed, FramesComplete, FramesPending, FramesAvailable,
            FramesDropped, FramesMissed, RefreshNextDisplayed, RefreshNextPresented, RefreshesDisplayed,
            RefreshesPresented, RefreshStarted, PixelsReceived, PixelsDrawn, BuffersEmpty;
    }
}
