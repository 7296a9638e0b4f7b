using System;
using System.Diagnostics;
using System.Reflection;
using BelsaZa;
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;

namespace Torritix.FeatureEnhancementPack.SmartSettings.ViewModels
{
    /// <summary>
    /// Backs the front page: each mode's availability and on/off state, read from and written to
    /// the Smart Settings provider, and the requests to edit a mode.
    /// </summary>
    internal class FrontPageViewModel : ViewModel
    {
        private SmartSettingsProvider _provider;
        private ModeInfo _airplaneMode, _outdoorsMode, _presentationMode, _videoMode;
        private bool _isAirplaneModeOn, _isOutdoorsModeOn, _isPresentationModeOn, _isVideoModeOn;

        /// <summary>
        /// Handled by the main view model to move to the edit page of the mode in Data1.
        /// </summary>
        public event EventHandler<EventArgs<SettingTypeCodes, SmartSettingsProvider>> ShowEditSettings;

        /// <summary>
        /// Invoked by the main view when the application really exits.
        /// </summary>
        public EventHandler ApplicationShutdown;

        /// <summary>
        /// While set, a mode change only updates this model: the provider was already switched by
        /// whoever started the change (App.AirplaneModeSync).
        /// </summary>
        public bool SyncOperation { get; set; }

        /// <summary>
        /// Set by the main view: marks the application as working while a mode switches.
        /// </summary>
        public Action<bool> SetWorking { get; set; }

        public FrontPageViewModel()
        {
            _provider = new SmartSettingsProvider();
            _airplaneMode = GetMode(SettingTypeCodes.AirplaneMode, ref _isAirplaneModeOn);
            _outdoorsMode = GetMode(SettingTypeCodes.OutdoorMode, ref _isOutdoorsModeOn);
            _presentationMode = GetMode(SettingTypeCodes.PresentationMode, ref _isPresentationModeOn);
            _videoMode = GetMode(SettingTypeCodes.VideoMode, ref _isVideoModeOn);

            EditOutdoorsModeCommand = new DelegateCommand(() => OnShowEditSettings(SettingTypeCodes.OutdoorMode));
            EditPresentationModeCommand = new DelegateCommand(() => OnShowEditSettings(SettingTypeCodes.PresentationMode));
            EditVideoModeCommand = new DelegateCommand(() => OnShowEditSettings(SettingTypeCodes.VideoMode));
            ApplicationShutdown = (sender, e) => _provider = null;
        }

        public bool IsAirplaneModeAvailable { get { return _airplaneMode != null; } }
        public bool IsOutdoorsModeAvailable { get { return _outdoorsMode != null; } }
        public bool IsPresentationModeAvailable { get { return _presentationMode != null; } }
        public bool IsVideoModeAvailable { get { return _videoMode != null; } }

        public bool IsAirplaneModeOn
        {
            get { return _isAirplaneModeOn; }
            set
            {
                _isAirplaneModeOn = SetMode(_airplaneMode, value);
                RaisePropertyChanged(() => IsAirplaneModeOn);
                RaisePropertyChanged(() => IsSmartSettingsOn);
            }
        }

        public bool IsOutdoorsModeOn
        {
            get { return _isOutdoorsModeOn; }
            set
            {
                _isOutdoorsModeOn = SetMode(_outdoorsMode, value);
                RaisePropertyChanged(() => IsOutdoorsModeOn);
                RaisePropertyChanged(() => IsSmartSettingsOn);
            }
        }

        public bool IsPresentationModeOn
        {
            get { return _isPresentationModeOn; }
            set
            {
                _isPresentationModeOn = SetMode(_presentationMode, value);
                RaisePropertyChanged(() => IsPresentationModeOn);
                RaisePropertyChanged(() => IsSmartSettingsOn);
            }
        }

        public bool IsVideoModeOn
        {
            get { return _isVideoModeOn; }
            set
            {
                _isVideoModeOn = SetMode(_videoMode, value);
                RaisePropertyChanged(() => IsVideoModeOn);
                RaisePropertyChanged(() => IsSmartSettingsOn);
            }
        }

        /// <summary>
        /// True while any mode is on; drives the tray icon and tooltip.
        /// </summary>
        public bool IsSmartSettingsOn
        {
            get { return IsAirplaneModeOn || IsOutdoorsModeOn || IsPresentationModeOn || IsVideoModeOn; }
        }

        public DelegateCommand EditOutdoorsModeCommand { get; private set; }
        public DelegateCommand EditPresentationModeCommand { get; private set; }
        public DelegateCommand EditVideoModeCommand { get; private set; }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Logs the error under the resource text of resourceKey and shows that text.
        /// </summary>
        public void SendErrorMessage(string resourceKey, Exception error, string appLocation)
        {
            App.TryWriteLog(resourceKey, error, appLocation, EventLogEntryType.Error);
            App.ShowWindowAlert(resourceKey);
        }

        /// <summary>
        /// Initializes the mode (desired value resynchronized with the hardware) and reads its state;
        /// null when the provider does not offer it.
        /// </summary>
        private ModeInfo GetMode(SettingTypeCodes modeType, ref bool isOn)
        {
            try
            {
                ModeInfo mode = _provider.GetMode(modeType);
                mode.Initialize();
                isOn = (bool)mode.ModeSetting.DesiredValue;
                return mode;
            }
            catch (Exception ex)
            {
                SendErrorMessage("localSmartSettingError", ex, "FPVM-1");
                return null;
            }
        }

        /// <summary>
        /// Switches the mode unless this is a sync; returns the state the mode is in afterwards.
        /// </summary>
        private bool SetMode(ModeInfo mode, bool value)
        {
            if (mode == null || SyncOperation) return value;

            SetWorking(true);
            try
            {
                try
                {
                    if (value) mode.TurnOn(); else mode.TurnOff();
                }
                catch (Exception ex)
                {
                    SendErrorMessage("localSmartSettingError", ex, "FPVM-2");
                }

                mode.ModeSetting.Reload();
                return (bool)mode.ModeSetting.DesiredValue;
            }
            finally
            {
                SetWorking(false);
            }
        }

        private void OnShowEditSettings(SettingTypeCodes modeType)
        {
            if (ShowEditSettings != null)
                ShowEditSettings(this, new EventArgs<SettingTypeCodes, SmartSettingsProvider> { Data1 = modeType, Data2 = _provider });
        }
    }
}
