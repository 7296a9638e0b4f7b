using System;
using System.Runtime.InteropServices;

namespace Torritix.FeatureEnhancementPack.Common
{
    /// <summary>
    /// Win32 message and result values that the property sheet code sends and returns.
    /// </summary>
    public static class User32Defines
    {
        public const uint PSM_CHANGED = (uint)PSM.CHANGED;
        public const uint PSM_UNCHANGED = (uint)PSM.UNCHANGED;
        public const int S_OK = 0;
    }

    /// <summary>
    /// Header of an in-memory dialog template. With DS.SETFONT the point size is the last field and
    /// the face name follows the struct directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct DLGTEMPLATE
    {
        public DS style;
        public uint dwExtendedStyle;
        public ushort cdit;
        public short x;
        public short y;
        public short cx;
        public short cy;
        public ushort menu;
        public ushort windowClass;
        public ushort title;
        public ushort fontPointSize;
    }
}
