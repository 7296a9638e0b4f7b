using System;
using System.Runtime.InteropServices;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility
{
    /// <summary>
    /// Finds the notification area (system tray) of the taskbar.
    /// </summary>
    public static class SysTrayUtility
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        /// <summary>
        /// Fills appBar with the taskbar's edge and returns the top-left screen corner of the tray;
        /// (0,0) when there is no tray window.
        /// </summary>
        public static System.Drawing.Point GetTrayLocation(AppBarInfo appBar)
        {
            appBar.Refresh();
            IntPtr taskbar = FindWindowEx(IntPtr.Zero, IntPtr.Zero, "Shell_TrayWnd", null);
            IntPtr tray = FindWindowEx(taskbar, IntPtr.Zero, "TrayNotifyWnd", null);
            DwmRect rect;
            if (tray == IntPtr.Zero || NativeMethods.GetWindowRect(tray, out rect) == 0)
                return System.Drawing.Point.Empty;
            return new System.Drawing.Point(rect.Left, rect.Top);
        }
    }
}
