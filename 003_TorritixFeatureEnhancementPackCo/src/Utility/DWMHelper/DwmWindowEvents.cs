using System;
using System.Windows;
using System.Windows.Interop;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    public delegate void DwmEventHandler(object sender, DwmEventArgs e);

    /// <summary>
    /// DWM notifications of one window; AddHandlers starts listening to the window's messages.
    /// </summary>
    public sealed class DwmWindowEvents
    {
        private readonly Window _window;

        internal DwmWindowEvents(Window window)
        {
            _window = window;
        }

        public event DwmEventHandler CompositionChanged;

        /// <summary>
        /// The window must have its handle (from SourceInitialized on).
        /// </summary>
        public void AddHandlers()
        {
            HwndSource.FromHwnd(new WindowInteropHelper(_window).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeMethods.WM_DWMCOMPOSITIONCHANGED && CompositionChanged != null)
            {
                CompositionChanged(_window, new DwmEventArgs(DwmEvent.CompositionChanged));
            }
            return IntPtr.Zero;
        }
    }
}
