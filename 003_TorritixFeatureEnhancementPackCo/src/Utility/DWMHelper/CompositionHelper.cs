/*
 * Wraps the Desktop Window Manager composition switches: reading and setting composition, querying
 * whether the machine is capable of it, toggling MMCSS scheduling and restarting composition.
 * Every native call is guarded by Dwm.IsFeatureAvailable(), so without DWM the setters and Restart
 * do nothing and the getters report false. The HRESULT passed to SUCCEEDED is evaluated but its
 * result is discarded, so native failures go unnoticed by callers.
 */
namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    public sealed class CompositionHelper
    {
        #region Data members

        private bool m_fDummy = false;
        private bool m_fMmCssEnabled = false;

        #endregion

        #region Constructors - internal CompositionHelper()

        /// <summary>
        /// Internal, so instances are created inside this assembly rather than by outside callers.
        /// </summary>
        internal CompositionHelper()
        {
        }

        #endregion


        #region Properties

        #region public bool Enabled

        public bool Enabled
        {
            get
            {
                // Seeded from m_fDummy, which is never assigned, so the getter yields false when
                // DWM is unavailable.
                bool fEnabled = m_fDummy;
                if (Dwm.IsFeatureAvailable())
                    NativeMethods.SUCCEEDED(NativeMethods.DwmIsCompositionEnabled(out fEnabled));
                return fEnabled;
            }
            set
            {
                if (Dwm.IsFeatureAvailable())
                    NativeMethods.SUCCEEDED(NativeMethods.DwmEnableComposition(value));
            }
        }

        #endregion

        #region public bool Capable

        public bool Capable
        {
            get
            {
                // Only pfCapable, the second ref value, is returned; isCompositionCapable is
                // filled in but ignored.
                bool isCompositionCapable = false;
                bool pfCapable = false;
                if (Dwm.IsFeatureAvailable())
                    NativeMethods.SUCCEEDED(NativeMethods.DwmpIsCompositionCapable(
                        ref isCompositionCapable,
                        ref pfCapable));
                return pfCapable;
            }
        }

        #endregion


        #region public bool MMCSSEnabled

        public bool MMCSSEnabled
        {
            get
            {
                // Returns the last value stored while DWM was available, not a value read from the
                // system, and stays false until such a set happens.
                return m_fMmCssEnabled;
            }
            set
            {
                if (Dwm.IsFeatureAvailable())
                {
                    NativeMethods.SUCCEEDED(NativeMethods.DwmEnableMMCSS(value));
                    // Stored even if DwmEnableMMCSS fails, since the SUCCEEDED result is not
                    // checked.
                    m_fMmCssEnabled = value;
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        public void Restart()
        {
            if (Dwm.IsFeatureAvailable())
                NativeMethods.SUCCEEDED(NativeMethods.DwmpRestartComposition());
        }

        #endregion
    }
}
