using System;
using System.Collections.Generic;
using BelsaZa;

namespace Torritix.FeatureEnhancementPack.SmartSettings.ViewModels
{
    /// <summary>
    /// Edits the settings a mode applies; the page's check boxes write each setting's desired value.
    /// </summary>
    internal class EditModeSettingsViewModel : EditSettingsViewModel
    {
        private readonly ModeInfo _mode;
        private readonly Action<string, Exception, string> _sendErrorMessage;

        public EditModeSettingsViewModel(ModeInfo mode, Action<string, Exception, string> sendErrorMessage, bool isModeOn)
        {
            _mode = mode;
            _sendErrorMessage = sendErrorMessage;
            IsModeOn = isModeOn;
        }

        public bool IsModeOn { get; private set; }

        public IList<SettingInfo> Settings
        {
            get { return _mode.Settings; }
        }

        protected override SettingTypeCodes SettingType
        {
            get { return _mode.ModeType; }
        }

        /// <summary>
        /// A mode that is on is turned on again, so the edited settings take effect.
        /// </summary>
        protected override void Back()
        {
            try
            {
                if (IsModeOn) _mode.TurnOn();
            }
            catch (Exception ex)
            {
                _sendErrorMessage("localSmartSettingError", ex, "EMSVM-1");
            }

            base.Back();
        }
    }
}
