/*
 * Carries the details of a DWM notification to event handlers. The single-argument constructor
 * records the event kind and snapshots the live state that matches it: whether composition is on
 * for CompositionChanged, and the current colorization for ColorizationChanged. Other fields keep
 * their defaults. The two overloads chain to that constructor first and then store an explicit
 * colorization or maximized flag.
 */
using System;
using System.Globalization;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    public class DwmEventArgs : EventArgs
    {
        #region Data members

        private DwmEvent m_dweEvent;
        private bool m_fCompositionEnabled;
        private DwmColorization m_ciColorization;
        private bool m_fMaximized;

        #endregion 


        #region Constructors

        #region DwmEventArgs(DwmEvent @event)

        public DwmEventArgs(DwmEvent @event)
        {
            m_dweEvent = @event;

            // Any other event kind captures no state here, so CompositionEnabled stays false and
            // Colorization keeps its default value.
            switch (m_dweEvent)
            {
                case DwmEvent.CompositionChanged:
                    m_fCompositionEnabled = Dwm.Composition.Enabled;
                    break;
                case DwmEvent.ColorizationChanged:
                    m_ciColorization = Dwm.Colorization;
                    break;
            }
        }

        #endregion

        #region DwmEventArgs(DwmEvent @event, DwmColorization color)

        public DwmEventArgs(DwmEvent @event, DwmColorization color)
            : this(@event)
        {
            // Runs after the chained constructor, so for ColorizationChanged the supplied color
            // replaces the snapshot taken from Dwm.Colorization.
            m_ciColorization = color;
        }

        #endregion

        #region DwmEventArgs(DwmEvent @event, bool isMaximized)

        public DwmEventArgs(DwmEvent @event, bool isMaximized)
            : this(@event)
        {
            // Maximized is set only through this overload; the other constructors leave it false.
            m_fMaximized = isMaximized;
        }

        #endregion

        #endregion


        #region Properties

        public DwmEvent Event
        {
            get
            {
                return m_dweEvent;
            }
        }

        public bool CompositionEnabled
        {
            get
            {
                return m_fCompositionEnabled;
            }
        }

        public DwmColorization Colorization
        {
            get
            {
                return m_ciColorization;
            }
        }

        public bool Maximized
        {
            get
            {
                return m_fMaximized;
            }
        }

        #endregion



        public override string ToString()
        {
            // Doubled braces print literally, giving for example {Event = ColorizationChanged};
            // only the event kind appears, not the captured state.
            return string.Format(
                CultureInfo.InvariantCulture,
                "{{Event = {0}}}",
                m_dweEvent);
        }
    }
}
