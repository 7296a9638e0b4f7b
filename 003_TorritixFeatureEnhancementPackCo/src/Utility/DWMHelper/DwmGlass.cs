using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    /// <summary>
    /// The glass frame of one window.
    /// </summary>
    public sealed class DwmGlass
    {
        private readonly Window _window;
        private DwmMargins _margins;

        internal DwmGlass(Window window)
        {
            _window = window;
        }

        /// <summary>
        /// Extends the glass this far into the client area; -1 on every side covers the whole
        /// window. The window must have its handle (from SourceInitialized on).
        /// </summary>
        public DwmMargins Margins
        {
            get { return _margins; }
            set
            {
                _margins = value;
                if (Dwm.IsFeatureAvailable())
                {
                    IntPtr hwnd = new WindowInteropHelper(_window).Handle;
                    // Glass only shows through where WPF draws nothing.
                    _window.Background = Brushes.Transparent;
                    HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;
                    NativeMethods.SUCCEEDED(NativeMethods.DwmExtendFrameIntoClientArea(hwnd, ref value));
                }
            }
        }
    }
}
