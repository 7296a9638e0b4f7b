using System;
using System.Diagnostics;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    /// <summary>
    /// Entry point to the Desktop Window Manager: composition, colour scheme, glass and events per window.
    /// </summary>
    public static class Dwm
    {
        private static readonly CompositionHelper s_composition = new CompositionHelper();
        // Made on first use, so that the rest runs where WPF cannot load.
        private static DwmWindowMap<DwmGlass> s_glass;
        private static DwmWindowMap<DwmWindowEvents> s_events;

        public static CompositionHelper Composition
        {
            get { return s_composition; }
        }

        /// <summary>
        /// The current colour scheme; the default value when the DWM is not available.
        /// </summary>
        public static DwmColorization Colorization
        {
            get
            {
                uint color = 0;
                bool opaqueBlend = false;
                if (IsFeatureAvailable())
                    NativeMethods.SUCCEEDED(NativeMethods.DwmGetColorizationColor(out color, out opaqueBlend));
                return new DwmColorization(color, opaqueBlend);
            }
        }

        /// <summary>
        /// Glass settings of a window, e.g. Dwm.Glass[window].Margins.
        /// </summary>
        public static DwmWindowMap<DwmGlass> Glass
        {
            get { return s_glass ?? (s_glass = new DwmWindowMap<DwmGlass>(window => new DwmGlass(window))); }
        }

        /// <summary>
        /// DWM notifications of a window, e.g. Dwm.Events[window].CompositionChanged.
        /// </summary>
        public static DwmWindowMap<DwmWindowEvents> Events
        {
            get { return s_events ?? (s_events = new DwmWindowMap<DwmWindowEvents>(window => new DwmWindowEvents(window))); }
        }

        /// <summary>
        /// Failure kinds that SUCCEEDED throws when the alert does not take them; none by default.
        /// </summary>
        public static DwmExceptionTypes ThrowExceptionTypes { get; set; }

        /// <summary>
        /// The DWM exists from Windows Vista (NT 6.0) on.
        /// </summary>
        public static bool IsFeatureAvailable()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }

        /// <summary>
        /// Reports a failed DWM call to the trace listeners. Returns false when no listener is
        /// there to take the report.
        /// </summary>
        public static bool AlertUnhandledException(DwmException exception)
        {
            Trace.TraceError(exception.ToString());
            return Trace.Listeners.Count > 0;
        }
    }
}
