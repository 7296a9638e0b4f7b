using System;
using System.Runtime.InteropServices;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility
{
    /// <summary>
    /// Where the Windows taskbar sits; Edge is Undefined until Refresh has asked the shell.
    /// </summary>
    public class AppBarInfo
    {
        public enum ScreenEdge
        {
            Undefined = -1,
            Left = 0,
            Top = 1,
            Right = 2,
            Bottom = 3
        }

        private const int ABM_GETTASKBARPOS = 5;

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public int left, top, right, bottom;
            public IntPtr lParam;
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        public AppBarInfo()
        {
            Edge = ScreenEdge.Undefined;
        }

        public ScreenEdge Edge { get; private set; }

        /// <summary>
        /// Reads the taskbar edge; it stays Undefined when the shell gives no answer.
        /// </summary>
        internal void Refresh()
        {
            APPBARDATA data = new APPBARDATA() { cbSize = Marshal.SizeOf(typeof(APPBARDATA)) };
            if (SHAppBarMessage(ABM_GETTASKBARPOS, ref data) != IntPtr.Zero)
                Edge = (ScreenEdge)data.uEdge;
        }
    }
}
