using System;
using System.Runtime.InteropServices;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    public enum DwmEvent
    {
        CompositionChanged,
        ColorizationChanged
    }

    /// <summary>
    /// Kinds of failure that NativeMethods.SUCCEEDED may throw.
    /// </summary>
    [Flags]
    public enum DwmExceptionTypes
    {
        None = 0,
        DesktopWindowManager = 1
    }

    /// <summary>
    /// A failed DWM call; inner is null for a result that is no error.
    /// </summary>
    public class DwmException : Exception
    {
        public DwmException(Exception inner)
            : base(inner == null ? "The DWM call succeeded." : inner.Message, inner)
        {
        }
    }

    /// <summary>
    /// The colour scheme: colour as 0xAARRGGBB and whether it is blended opaque.
    /// </summary>
    public struct DwmColorization
    {
        public DwmColorization(uint color, bool opaqueBlend)
        {
            Color = color;
            OpaqueBlend = opaqueBlend;
        }

        public uint Color { get; }
        public bool OpaqueBlend { get; }
    }

    /// <summary>
    /// Native MARGINS: how far the glass reaches into each side of the client area.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DwmMargins
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;

        public DwmMargins(int all)
        {
            Left = Right = Top = Bottom = all;
        }
    }
}
