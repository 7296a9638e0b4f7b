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
        private readonly Action<bool> _setWorking;

        public EditModeSettingsViewModel(ModeInfo mode, Action<string, Exception, string> sendErrorMessage, Action<bool> setWorking, bool isModeOn)
        {
            _mode = mode;
            _sendErrorMessage = sendErrorMessage;
            _setWorking = setWorking;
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
            _setWorking(true);
            try
            {
                if (IsModeOn) _mode.TurnOn();
            }
            catch (Exception ex)
            {
                _sendErrorMessage("localSmartSettingError", ex, "EMSVM-1");
            }
            finally
            {
                _setWorking(false);
            }

            base.Back();
        }
    }
}
