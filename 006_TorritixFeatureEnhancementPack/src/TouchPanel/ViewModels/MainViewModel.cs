/*
 * Presents the touch panel's input mode, orientation, power commands, display brightness, system
 * volume, wireless settings and general settings as bindable state, and writes user changes back
 * through one shared TouchProvider. The constructor asks the provider which features exist. It
 * fills each section's selection list and its Available and Enabled flags, then registers property
 * callbacks so that later changes reach the provider or SmartSettingsApplication. Brightness and
 * volume are held as integer steps (0 to 31 and 0 to 22) and converted to and from the provider's
 * 0-100 percentages. Lock, unlock, suspend and resume events re-send the airplane mode value once
 * the system comes back, and Dispose detaches those system event handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;
using Torritix.FeatureEnhancementPack.TouchPanel.Domain;
using PelviNix;
using Microsoft.Win32;
using System.Threading;

namespace Torritix.FeatureEnhancementPack.TouchPanel.ViewModels
{
    using System.Windows;
    using System.Media;

    /// <summary>
    /// ViewModel used for displaying input/orientation mode settings, and allowing user to choose new input/orientation mode options.
    /// </summary>
    internal class MainViewModel: ViewModel, IDisposable
    {
        #region Constants...
        /// <summary>
        /// Windows 8 reports OS version 6.2. The IsNetworkFlyoutEnabled setter compares
        /// Environment.OSVersion against these two numbers and keeps the network flyout disabled
        /// from that version on.
        /// </summary>
        private const int Win8_MajorVersion = 6;
        private const int Win8_MinorVersion = 2;
        /// <summary>
        /// These are the highest steps for VolumeValue and BrightnessValue. The Level properties
        /// scale them to percentages, so one volume step is about 4.5% (100/22) and one brightness
        /// step about 3.2% (100/31). The icon calculations also divide them by the icon count to
        /// choose an image.
        /// </summary>
        private const int MAX_VOLUME_VALUE = 22;
        private const int MAX_BRIGHTNESS_VALUE = 31;
        #endregion

        #region Enums...
        /// <summary>
        /// Records which system event should re-send airplane mode. None means nothing is pending.
        /// OnSystemUnlock is set after the session is locked or disconnected. OnSystemResume is set
        /// after a suspend that happened while nothing else was pending. Only ResumeActiveModes
        /// sets it back to None.
        /// </summary>
        private enum ResumeActiveModeEvent
        {
            None,
            OnSystemUnlock,
            OnSystemResume,
        }
        #endregion

        #region Fields...
        /// <summary>
        /// Captured in the constructor before any property setter runs, because the
        /// IsNetworkFlyoutEnabled setter reads it.
        /// </summary>
        private OperatingSystem osInfo;
        private ObservableCollection<SelectionItem<InputModeOption>> _inputSelections;
        private SelectionItem _selectedInputItem;
        private ObservableCollection<SelectionItem<OrientationModeOption>> _orientationSelections;
        private SelectionItem<OrientationModeOption> _selectedOrientationItem;
        private ObservableCollection<SelectionItem<PowerCommandOption>> _powerCommands;
        /// <summary>
        /// Holds five fixed brightness icons, ordered so that the first item is the one shown for
        /// the highest brightness. CalculateBrightnessSelectedItem indexes into this list.
        /// </summary>
        private ObservableCollection<SelectionItem> _brightnessSelections;
        private SelectionItem _selectedBrightnessItem;
        /// <summary>
        /// Holds three volume level icons, ordered from loudest to quietest. The mute icon is held
        /// separately in _muteSelection.
        /// </summary>
        private ObservableCollection<SelectionItem> _volumeSelections;
        private SelectionItem _selectedVolumeItem;
        /// <summary>
        /// Brightness as a step from 0 to MAX_BRIGHTNESS_VALUE. BrightnessLevel derives the
        /// provider's percentage from this value rather than storing the percentage itself.
        /// </summary>
        private int _brightnessValue;
        private bool _isVolumeMuted;
        /// <summary>
        /// Volume as a step from 0 to MAX_VOLUME_VALUE. VolumeLevel converts it to and from the
        /// provider's percentage.
        /// </summary>
        private int _volumeValue;
        /// <summary>
        /// The flyout Enabled fields are set to true by the constructor only after the matching
        /// section has loaded successfully. A section that is missing or fails to load therefore
        /// leaves its Enabled flag at the default false.
        /// </summary>
        private bool _isVolumeFlyoutEnabled;
        private bool _isBrightnessFlyoutEnabled;
        private bool _isInputFlyoutEnabled;
        private bool _isOrientationFlyoutEnabled;
        private bool _isPowerFlyoutEnabled;
        private bool _isNetworkFlyoutEnabled;
        private bool _isSettingsFlyoutEnabled;
        private bool _isLedScreenOnWhenStylusRemoved;
        private bool _isAirplaneModeOn;
        private bool _isWirelessOn;
        private bool _isTabletHardwareLockOn;
        /// <summary>
        /// The Available flags say whether a section or setting exists on this machine and loaded
        /// without error. The constructor sets each one explicitly on every path, to false whenever
        /// the feature flag is absent, the list is too short or a provider call throws.
        /// </summary>
        private bool _isInputFlyoutAvailable;
        private bool _isBrightnessFlyoutAvailable;
        private bool _isVolumeFlyoutAvailable;
        private bool _isOrientationFlyoutAvailable;
        private bool _isPowerFlyoutAvailable;
        private bool _isNetworkFlyoutAvailable;
        private bool _isSettingsFlyoutAvailable;
        private bool _isAirplaneModeSettingAvailable;
        private bool _isWirelessOnOffSettingAvailable;
        private bool _isNetworksSettingAvailable;
        private bool _isLedScreenOnSettingAvailable;
        private bool _isTabletHardwareLockSettingAvailable;
        /// <summary>
        /// Each SettingEnabled flag is set to true together with its SettingAvailable flag when the
        /// provider lists that setting. Nothing in this class sets them back to false after the
        /// constructor's initial reset.
        /// </summary>
        private bool _isAirplaneModeSettingEnabled;
        private bool _isWirelessOnOffSettingEnabled;
        private bool _isNetworksSettingEnabled;
        private bool _isLedScreenOnSettingEnabled;
        private bool _isTabletHardwareLockSettingEnabled;
        private bool _isPenLedIndicatorOn;
        private bool _isPenLedIndicatorSettingAvailable;
        private bool _isPenLedIndicatorSettingEnabled;
        /// <summary>
        /// Each command is created lazily by its property getter and then cached, so every binding
        /// receives the same command instance.
        /// </summary>
        private DelegateCommand _increaseBrightnessCommand;
        private DelegateCommand _decreaseBrightnessCommand;
        private DelegateCommand _decreaseVolumeCommand;
        private DelegateCommand _increaseVolumeCommand;
        private DelegateCommand _launchNetworksCommand;
        /// <summary>
        /// Shared by all instances of this class through the static Provider property.
        /// OnApplicationShutdown sets it back to null, so the next access to Provider builds a new
        /// one.
        /// </summary>
        private static TouchProvider __provider = null;
        /// <summary>
        /// The icon shown instead of any VolumeSelections entry while IsVolumeMuted is true. It is
        /// kept out of VolumeSelections, so the step-to-index calculation in
        /// CalculateVolumeSelectedItem covers only the three level icons.
        /// </summary>
        private SelectionItem _muteSelection;
        /// <summary>
        /// The pending resume action. It is written by the SystemEvents handlers and by
        /// ResumeActiveModes, and those writes are made while holding _resumelock.
        /// </summary>
        private ResumeActiveModeEvent _resume;
        private Object _resumelock;
        #endregion

        /// <summary>
        /// Handler for Application.Shutdown
        /// </summary>
        public EventHandler<EventArgs> ApplicationShutdown;

        #region Properties...
        /// <summary>
        /// Collection of input selections.
        /// </summary>
        public ObservableCollection<SelectionItem<InputModeOption>> InputSelections
        {
            get { return _inputSelections; }
            // The collection setters raise no PropertyChanged, so a binding sees only the
            // collection it first read. The constructor assigns each collection once, before any
            // view can bind to this instance.
            set { _inputSelections = value; }
        }

        /// <summary>
        /// Currently selected input model.
        /// </summary>
        public SelectionItem SelectedInputItem
        {
            get { return _selectedInputItem; }
            set
            {
                // Assigned by the constructor to the item that matches the provider's current
                // input mode. OnInputSelectionChanged assigns it again, but only after the
                // provider has accepted a new mode.
                _selectedInputItem = value;
                this.RaisePropertyChanged(() => this.SelectedInputItem);
            }
        }

        /// <summary>
        /// Collection of orientations selections.
        /// </summary>
        public ObservableCollection<SelectionItem<OrientationModeOption>> OrientationSelections
        {
            get { return _orientationSelections; }
            set { _orientationSelections = value; }
        }

        /// <summary>
        /// Currently selected orientation model.
        /// </summary>
        public SelectionItem<OrientationModeOption> SelectedOrientationItem
        {
            get { return _selectedOrientationItem; }
            set
            {
                // Set by the constructor to the item that matches the provider's current
                // orientation. OnOrientationSelectionChanged replaces it only after the provider
                // accepts a new orientation.
                _selectedOrientationItem = value;
                this.RaisePropertyChanged(() => this.SelectedOrientationItem);
            }
        }

        /// <summary>
        /// Collection of power commands that can be issued.
        /// </summary>
        public ObservableCollection<SelectionItem<PowerCommandOption>> PowerCommands
        {
            get { return _powerCommands; }
            set { _powerCommands = value; }
        }

        /// <summary>
        /// Collection of brightness selections.
        /// </summary>
        public ObservableCollection<SelectionItem> BrightnessSelections
        {
            get { return _brightnessSelections; }
            set { _brightnessSelections = value; }
        }

        /// <summary>
        /// Currently selected brightness level.
        /// </summary>
        public SelectionItem SelectedBrightnessItem
        {
            get { return _selectedBrightnessItem; }
            set
            {
                // Assigned only by CalculateBrightnessSelectedItem, which picks one of the five
                // icons from BrightnessValue.
                _selectedBrightnessItem = value;
                this.RaisePropertyChanged(() => this.SelectedBrightnessItem);
            }
        }

        /// <summary>
        /// Collection of volume selections.
        /// </summary>
        public ObservableCollection<SelectionItem> VolumeSelections
        {
            get { return _volumeSelections; }
            set { _volumeSelections = value; }
        }

        /// <summary>
        /// Currently selected volume level.
        /// </summary>
        public SelectionItem SelectedVolumeItem
        {
            get { return _selectedVolumeItem; }
            set
            {
                // Assigned only by CalculateVolumeSelectedItem. It may hold _muteSelection, which
                // is not a member of VolumeSelections.
                _selectedVolumeItem = value;
                this.RaisePropertyChanged(() => this.SelectedVolumeItem);
            }
        }

        /// <summary>
        /// Current Display Brightness Value (from 0 to 31)
        /// </summary>
        public int BrightnessValue
        {
            get { return _brightnessValue; }
            set
            {
                // Setting this raises PropertyChanged. Once the constructor has registered
                // OnBrightnessChanged for this property, each change is pushed to the display as a
                // percentage through BrightnessLevel.
                _brightnessValue = value;
                this.RaisePropertyChanged(() => this.BrightnessValue);
            }
        }

        /// <summary>
        /// Command used to increase the display brightness setting.
        /// </summary>
        public DelegateCommand IncreaseBrightnessCommand
        {
            get
            {
                if (this._increaseBrightnessCommand == null)
                {
                    this._increaseBrightnessCommand = new DelegateCommand(this.IncreaseBrightness);
                }
                return this._increaseBrightnessCommand;
            }
        }

        /// <summary>
        /// Command used to decrease the display brightness setting.
        /// </summary>
        public DelegateCommand DecreaseBrightnessCommand
        {
            get
            {
                if (this._decreaseBrightnessCommand == null)
                {
                    this._decreaseBrightnessCommand = new DelegateCommand(this.DecreaseBrightness);
                }
                return this._decreaseBrightnessCommand;
            }
        }

        /// <summary>
        /// Toggle value for System Volume Mute value
        /// </summary>
        public bool IsVolumeMuted
        {
            get { return _isVolumeMuted; }
            set
            {
                // Once OnVolumeMuteChanged is registered, assigning this property sends the mute
                // state to the provider and swaps the displayed icon. IncreaseVolume and
                // DecreaseVolume assign false before stepping, so every volume press leaves the
                // output unmuted.
                _isVolumeMuted = value;
                this.RaisePropertyChanged(() => this.IsVolumeMuted);
            }
        }

        /// <summary>
        /// Command used to decrease the system volume.
        /// </summary>
        public DelegateCommand DecreaseVolumeCommand
        {
            get
            {
                if (this._decreaseVolumeCommand == null)
                {
                    this._decreaseVolumeCommand = new DelegateCommand(this.DecreaseVolume);
                }
                return this._decreaseVolumeCommand;
            }
        }

        /// <summary>
        /// Command used to increase the system volume.
        /// </summary>
        public DelegateCommand IncreaseVolumeCommand
        {
            get
            {
                if (this._increaseVolumeCommand == null)
                {
                    this._increaseVolumeCommand = new DelegateCommand(this.IncreaseVolume);
                }
                return this._increaseVolumeCommand;
            }
        }

        /// <summary>
        /// Command bound to the networks action.
        /// </summary>
        public DelegateCommand LaunchNetworksCommand
        {
            get
            {
                if (this._launchNetworksCommand == null)
                {
                    this._launchNetworksCommand = new DelegateCommand(this.LaunchNetworks);
                }
                return this._launchNetworksCommand;
            }
        }

        /// <summary>
        /// Current System Volume value (from 0 to 22)
        /// </summary>
        public int VolumeValue
        {
            get { return _volumeValue; }
            set
            {
                // Once OnVolumeChanged is registered, every assignment to this property is
                // converted to a percentage and sent to the provider, followed by a beep.
                _volumeValue = value;
                this.RaisePropertyChanged(() => this.VolumeValue);
            }
        }

        /// <summary>
        /// Determines if Volume Flyout is enabled
        /// </summary>
        public bool IsVolumeFlyoutEnabled
        {
            get { return _isVolumeFlyoutEnabled; }
            set
            {
                // The constructor sets this to true only after both the volume level and the mute
                // state have been read without error.
                _isVolumeFlyoutEnabled = value;
                this.RaisePropertyChanged(() => this.IsVolumeFlyoutEnabled);
            }
        }

        /// <summary>
        /// Determines if Brightness Flyout is enabled
        /// </summary>
        public bool IsBrightnessFlyoutEnabled
        {
            get { return _isBrightnessFlyoutEnabled; }
            set
            {
                _isBrightnessFlyoutEnabled = value;
                this.RaisePropertyChanged(() => this.IsBrightnessFlyoutEnabled);
            }
        }

        /// <summary>
        /// Determines if Input Flyout is enabled
        /// </summary>
        public bool IsInputFlyoutEnabled
        {
            get { return _isInputFlyoutEnabled; }
            set
            {
                _isInputFlyoutEnabled = value;
                this.RaisePropertyChanged(() => this.IsInputFlyoutEnabled);
            }
        }

        /// <summary>
        /// Determines if Orientation Flyout is enabled
        /// </summary>
        public bool IsOrientationFlyoutEnabled
        {
            get { return _isOrientationFlyoutEnabled; }
            set
            {
                _isOrientationFlyoutEnabled = value;
                this.RaisePropertyChanged(() => this.IsOrientationFlyoutEnabled);
            }
        }

        /// <summary>
        /// Determines if Power Flyout is enabled
        /// </summary>
        public bool IsPowerFlyoutEnabled
        {
            get { return _isPowerFlyoutEnabled; }
            set
            {
                // Set to true together with IsPowerFlyoutAvailable when at least one known power
                // command has loaded.
                _isPowerFlyoutEnabled = value;
                this.RaisePropertyChanged(() => this.IsPowerFlyoutEnabled);
            }
        }

        /// <summary>
        /// Determines if Networks Flyout is enabled
        /// </summary>
        public bool IsNetworkFlyoutEnabled
        {
            get { return _isNetworkFlyoutEnabled; }
            set
            {
                // From Windows 8 (6.2) on, the value passed in is discarded, the field is forced
                // to false and no PropertyChanged is raised. On earlier versions the value is
                // stored and announced. Version(6, 2) has an undefined build number, so any 6.2
                // build compares as greater or equal and any 6.1 build as smaller.
                if (osInfo.Version >= new Version(Win8_MajorVersion, Win8_MinorVersion))
                {
                    _isNetworkFlyoutEnabled = false;
                }
                else
                {
                    _isNetworkFlyoutEnabled = value;
                    this.RaisePropertyChanged(() => this.IsNetworkFlyoutEnabled);
                }
            }
        }

        /// <summary>
        /// Determines if Settings Flyout is enabled
        /// </summary>
        public bool IsSettingsFlyoutEnabled
        {
            get { return _isSettingsFlyoutEnabled; }
            set
            {
                // Set to true by the constructor when at least one of the tablet lock, pen LED or
                // stylus wake settings was found.
                _isSettingsFlyoutEnabled = value;
                this.RaisePropertyChanged(() => this.IsSettingsFlyoutEnabled);
            }
        }

        /// <summary>
        /// Determines if LED Screen will be on when Stylus is removed
        /// </summary>
        public bool IsLedScreenOnWhenStylusRemoved
        {
            get { return _isLedScreenOnWhenStylusRemoved; }
            set
            {
                // Mirrors the provider's SystemWakeOnStylus setting. After the constructor
                // registers OnLedScreenChanged, each assignment is written to that setting.
                _isLedScreenOnWhenStylusRemoved = value;
                this.RaisePropertyChanged(()=>this.IsLedScreenOnWhenStylusRemoved);
            }
        }

        /// <summary>
        /// Airplane mode state shown in the UI. After the constructor registers
        /// OnAirplaneModeChanged, assigning this property also switches the provider's setting or
        /// SmartSettingsApplication, and that includes the assignment made by
        /// OnApplicationShutdown.
        /// </summary>
        public bool IsAirplaneModeOn
        {
            get { return _isAirplaneModeOn; }
            set
            {
                _isAirplaneModeOn = value;
                this.RaisePropertyChanged(() => this.IsAirplaneModeOn);
            }
        }

        /// <summary>
        /// Wireless radio state. OnAirplaneModeChanged refreshes it after switching airplane mode.
        /// Once OnWirelessChanged is registered, each assignment is written to the WifiOnOff
        /// setting.
        /// </summary>
        public bool IsWirelessOn
        {
            get { return _isWirelessOn; }
            set
            {
                _isWirelessOn = value;
                this.RaisePropertyChanged(() => this.IsWirelessOn);
            }
        }

        /// <summary>
        /// Mirrors the provider's DisableTabletButtons setting. After OnTabletHardwareLockChanged
        /// is registered, changes are written back to that setting.
        /// </summary>
        public bool IsTabletHardwareLockOn
        {
            get { return _isTabletHardwareLockOn; }
            set
            {
                _isTabletHardwareLockOn = value;
                this.RaisePropertyChanged(() => this.IsTabletHardwareLockOn);
            }
        }

        /// <summary>
        /// Becomes true only when at least two input options have loaded and the provider's current
        /// mode is among them.
        /// </summary>
        public bool IsInputFlyoutAvailable
        {
            get { return _isInputFlyoutAvailable; }
            set
            {
                _isInputFlyoutAvailable = value;
                this.RaisePropertyChanged(() => this.IsInputFlyoutAvailable);
            }
        }

        /// <summary>
        /// True only when the provider's brightness level was read and converted without an
        /// exception.
        /// </summary>
        public bool IsBrightnessFlyoutAvailable
        {
            get { return _isBrightnessFlyoutAvailable; }
            set
            {
                _isBrightnessFlyoutAvailable = value;
                this.RaisePropertyChanged(()=> this.IsBrightnessFlyoutAvailable);
            }
        }

        /// <summary>
        /// True only when both the volume level and the mute state were read without an exception.
        /// </summary>
        public bool IsVolumeFlyoutAvailable
        {
            get { return _isVolumeFlyoutAvailable; }
            set
            {
                _isVolumeFlyoutAvailable = value;
                this.RaisePropertyChanged(() => this.IsVolumeFlyoutAvailable);
            }
        }

        /// <summary>
        /// Becomes true only when at least two orientation options have loaded and the provider's
        /// current orientation matches one of them.
        /// </summary>
        public bool IsOrientationFlyoutAvailable
        {
            get { return _isOrientationFlyoutAvailable; }
            set
            {
                _isOrientationFlyoutAvailable = value;
                this.RaisePropertyChanged(() => this.IsOrientationFlyoutAvailable);
            }
        }

        /// <summary>
        /// True when at least one power command other than UnknownCommand has loaded. A single
        /// command is enough here, while the input and orientation lists need two options.
        /// </summary>
        public bool IsPowerFlyoutAvailable
        {
            get { return _isPowerFlyoutAvailable; }
            set
            {
                _isPowerFlyoutAvailable = value;
                this.RaisePropertyChanged(() => this.IsPowerFlyoutAvailable);
            }
        }

        /// <summary>
        /// Set to true by the constructor only when an AirplaneMode or WifiOnOff entry was found
        /// under TouchWirelessSettings.
        /// </summary>
        public bool IsNetworkFlyoutAvailable
        {
            get { return _isNetworkFlyoutAvailable; }
            set
            {
                _isNetworkFlyoutAvailable = value;
                this.RaisePropertyChanged(() => this.IsNetworkFlyoutAvailable);
            }
        }

        /// <summary>
        /// True only when at least one entry of the tablet lock, pen LED or stylus wake type was
        /// found under TouchGeneralSettings.
        /// </summary>
        public bool IsSettingsFlyoutAvailable
        {
            get { return _isSettingsFlyoutAvailable; }
            set
            {
                _isSettingsFlyoutAvailable = value;
                this.RaisePropertyChanged(() => this.IsSettingsFlyoutAvailable);
            }
        }

        /// <summary>
        /// True once the provider lists an AirplaneMode entry under TouchWirelessSettings.
        /// OnApplicationShutdown also checks this flag before turning airplane mode off.
        /// </summary>
        public bool IsAirplaneModeSettingAvailable
        {
            get { return _isAirplaneModeSettingAvailable; }
            set
            {
                _isAirplaneModeSettingAvailable = value;
                this.RaisePropertyChanged(() => this.IsAirplaneModeSettingAvailable);
            }
        }

        /// <summary>
        /// True once the provider lists a WifiOnOff entry under TouchWirelessSettings. The
        /// OnWirelessChanged callback is registered only in that case.
        /// </summary>
        public bool IsWirelessOnOffSettingAvailable
        {
            get { return _isWirelessOnOffSettingAvailable; }
            set
            {
                _isWirelessOnOffSettingAvailable = value;
                this.RaisePropertyChanged(() => this.IsWirelessOnOffSettingAvailable);
            }
        }

        public bool IsNetworksSettingAvailable
        {
            get { return _isNetworksSettingAvailable; }
            set
            {
                _isNetworksSettingAvailable = value;
                this.RaisePropertyChanged(() => this.IsNetworksSettingAvailable);
            }
        }

        /// <summary>
        /// True once a SystemWakeOnStylus entry appears under TouchGeneralSettings. That entry is
        /// what IsLedScreenOnWhenStylusRemoved controls.
        /// </summary>
        public bool IsLedScreenOnSettingAvailable
        {
            get { return _isLedScreenOnSettingAvailable; }
            set
            {
                _isLedScreenOnSettingAvailable = value;
                this.RaisePropertyChanged(() => this.IsLedScreenOnSettingAvailable);
            }
        }

        /// <summary>
        /// True once a DisableTabletButtons entry appears under TouchGeneralSettings.
        /// </summary>
        public bool IsTabletHardwareLockSettingAvailable
        {
            get { return _isTabletHardwareLockSettingAvailable; }
            set
            {
                _isTabletHardwareLockSettingAvailable = value;
                this.RaisePropertyChanged(() => this.IsTabletHardwareLockSettingAvailable);
            }
        }

        public bool IsAirplaneModeSettingEnabled
        {
            get { return _isAirplaneModeSettingEnabled; }
            set
            {
                _isAirplaneModeSettingEnabled = value;
                this.RaisePropertyChanged(() => this.IsAirplaneModeSettingEnabled);
            }
        }

        public bool IsWirelessOnOffSettingEnabled
        {
            get { return _isWirelessOnOffSettingEnabled; }
            set
            {
                _isWirelessOnOffSettingEnabled = value;
                this.RaisePropertyChanged(() => this.IsWirelessOnOffSettingEnabled);
            }
        }

        public bool IsNetworksSettingEnabled
        {
            get { return _isNetworksSettingEnabled; }
            set
            {
                _isNetworksSettingEnabled = value;
                this.RaisePropertyChanged(() => this.IsNetworksSettingEnabled);
            }
        }

        public bool IsLedScreenOnSettingEnabled
        {
            get { return _isLedScreenOnSettingEnabled; }
            set
            {
                _isLedScreenOnSettingEnabled = value;
                this.RaisePropertyChanged(()=>this.IsLedScreenOnSettingEnabled);
            }
        }

        public bool IsTabletHardwareLockSettingEnabled
        {
            get { return _isTabletHardwareLockSettingEnabled; }
            set
            {
                _isTabletHardwareLockSettingEnabled = value;
                this.RaisePropertyChanged(() => this.IsTabletHardwareLockSettingEnabled);
            }
        }

        public bool IsPenLedIndicatorOn
        {
            get { return _isPenLedIndicatorOn; }
            set
            {
                _isPenLedIndicatorOn = value;
                this.RaisePropertyChanged(() => this.IsPenLedIndicatorOn);
            }
        }

        /// <summary>
        /// True once a StylusRemovedLED entry appears under TouchGeneralSettings. That entry is
        /// what IsPenLedIndicatorOn controls.
        /// </summary>
        public bool IsPenLedIndicatorSettingAvailable
        {
            get { return _isPenLedIndicatorSettingAvailable; }
            set
            {
                _isPenLedIndicatorSettingAvailable = value;
                this.RaisePropertyChanged(() => this.IsPenLedIndicatorSettingAvailable);
            }
        }

        public bool IsPenLedIndicatorSettingEnabled
        {
            get { return _isPenLedIndicatorSettingEnabled; }
            set
            {
                _isPenLedIndicatorSettingEnabled = value;
                this.RaisePropertyChanged(() => this.IsPenLedIndicatorSettingEnabled);
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Create/Query Touch Provider Object - Singleton
        /// </summary>
        private static TouchProvider Provider
        {
            // Creates the provider on first use and caches it in the static field. If construction
            // throws, the error is reported, an alert is shown and application shutdown is
            // requested, but execution continues and null is returned. The field stays null, so
            // the next access tries again and shows the alert again if that attempt also fails.
            get
            {
                if (__provider == null)
                {
                    try
                    {
                        __provider = new TouchProvider();
                    }
                    catch (Exception exc)
                    {
                        App.ProcessError(exc, "MVM-1", "Create touch provider instance");
                        App.ShowWindowAlert("localMsgFatalApplicationError", MessageBoxImage.Exclamation);
                        Application.Current.Shutdown();
                    }
                }
                return __provider;
            }
        }

        /// <summary>
        /// System Display Brightness Level (0%-100%)
        /// </summary>
        public short BrightnessLevel
        {
            get
            {
                // Converts the step to a truncated percentage, for example step 23 gives 23 / 31 *
                // 100 = 74.19, which is returned as 74. The decimal cast avoids integer division,
                // which would make every step below 31 read as 0.
                short result = (short)((BrightnessValue / (decimal)MAX_BRIGHTNESS_VALUE) * 100);
                return result;
            }
            set
            {
                // Converts a percentage to the nearest step and assigns it through BrightnessValue
                // so the change is announced, for example 75 gives 0.75 * 31 = 23.25, which rounds
                // to 23. Reading the value back yields 74, so a round trip can lose a point. This
                // setter does no clamping, so the constructor clamps first.
                short step = (short)Math.Round(((decimal)value / 100) * MAX_BRIGHTNESS_VALUE);
                this.BrightnessValue = step;
            }
        }

        /// <summary>
        /// System Volume Level (0%-100%)
        /// </summary>
        public short VolumeLevel
        {
            get
            {
                // Step 9 gives 9 / 22 * 100 = 40.9, which is truncated to 40. The decimal cast
                // keeps the division fractional.
                short result = (short)((VolumeValue / (decimal)MAX_VOLUME_VALUE) * 100);
                return result;
            }
            set
            {
                // An input of 40 gives 0.4 * 22 = 8.8, which rounds to step 9, and 50 gives
                // exactly 11. As with brightness, values outside 0 to 100 are not clamped here.
                short step = (short)Math.Round(((decimal)value / 100) * MAX_VOLUME_VALUE);
                this.VolumeValue = step;
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MainViewModel()
        {
            // These fields must be set before any property setter runs, because
            // IsNetworkFlyoutEnabled reads osInfo. _resumelock must also exist before the
            // SystemEvents handlers are attached at the end of the constructor.
            this.osInfo = Environment.OSVersion;
            this._resume = ResumeActiveModeEvent.None;
            this._resumelock = new object();

            // Initialize Property Changed Event Handler
            PropertyChangedHandler<MainViewModel> handler = new PropertyChangedHandler<MainViewModel>(this);

            // Query the features...
            TouchPanelFeatures features = TouchPanelFeatures.TouchNoSupport;
            // If the feature query fails, shutdown is requested, but the constructor keeps running
            // with features still at TouchNoSupport. Each section below then takes whichever
            // branch that value selects.
            try
            {
                features = Provider.AvailableFeatures;
            }
            catch (Exception exc)
            {
				App.ProcessError(exc, "MVM-2", "Query supported touch/tablet features");
                App.ShowWindowAlert("localMsgFatalApplicationError", MessageBoxImage.Exclamation);
                Application.Current.Shutdown();
            }

            #region Input Mode
            this.InputSelections = new ObservableCollection<SelectionItem<InputModeOption>>();
            // The options arrive as a dynamic value, and the foreach casts each element to
            // InputModeOption. Entries with the value NoTouchAvailable are not added to the list.
            if (features.HasFlag(TouchPanelFeatures.TouchInputMode))
            {
                try
                {
                    dynamic inputModes = Provider.InputModeOptions;
                    if (inputModes != null)
                    {
                        foreach (InputModeOption option in inputModes)
                        {
                            if (option.Value != InputModeValue.NoTouchAvailable)
                            {
                                // The image path is built from the enum member name, so a value
                                // named X maps to \Resources\Styles\Images\Input\X.png.
                                string imageSource = String.Format(@"\Resources\Styles\Images\Input\{0}.png", option.Value.ToString());
                                this.InputSelections.Add(new SelectionItem<InputModeOption>() { Item = option, ImageSource = imageSource, IsEnabled = true });
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-3", String.Format("Setup {0} Option(s)", TouchPanelFeatures.TouchInputMode));
                    // A failure partway through discards the items already added, so the flyout is
                    // never offered with a partial option list.
                    this.InputSelections.Clear();
                }

                // With zero or one option there is nothing to switch between. The flyout is
                // offered only when at least two options exist and the provider's current setting
                // matches one of them by Value.
                if (this.InputSelections.Count > 1)
                {
                    InputModeOption setting = null;
                    try
                    {
                        setting = Provider.InputModeSetting;
                    }
                    catch (Exception exc)
                    {
						App.ProcessError(exc, "MVM-4", String.Format("Query {0} Value", TouchPanelFeatures.TouchInputMode));
                    }
                    if (setting != null)
                    {
                        // FirstOrDefault returns null when the provider reports a value that is
                        // not in the list, such as one filtered out above, and that case makes the
                        // flyout unavailable.
                        this.SelectedInputItem = this.InputSelections.FirstOrDefault(option => option.Item.Value == setting.Value);
                        if (this.SelectedInputItem != null)
                        {
                            // The current item is marked as selected before any IsSelected
                            // callback is registered, so this initial mark is not sent back to the
                            // provider as if it were a user change.
                            this.SelectedInputItem.IsSelected = true;
                            this.IsInputFlyoutEnabled = true;
                            this.IsInputFlyoutAvailable = true;
                            foreach (var inputSelection in this.InputSelections)
                            {
                                // One handler is registered per item to watch its IsSelected
                                // property. Each foreach iteration has its own inputSelection
                                // variable, so every lambda refers to its own item.
                                // OnInputSelectionChanged acts only when the item it receives is
                                // selected.
                                new PropertyChangedHandler<SelectionItem<InputModeOption>>(inputSelection).RegisterHandler(() => inputSelection.IsSelected, OnInputSelectionChanged);
                            }
                        }
                        else
                        {
                            this.IsInputFlyoutAvailable = false;
                        }
                    }
                    else
                    {
                        this.IsInputFlyoutAvailable = false;
                    }
                }
                else
                {
                    this.IsInputFlyoutAvailable = false;
                }
            }
            else
            {
                this.IsInputFlyoutAvailable = false;
            }
            #endregion

            #region Orientation Mode
            this.OrientationSelections = new ObservableCollection<SelectionItem<OrientationModeOption>>();
            // The orientation list is built the same way as the input list. NoOrientationAvailable
            // is skipped, a failure empties the list, at least two options are needed, and the
            // current setting is marked before the IsSelected handlers are attached.
            if (features.HasFlag(TouchPanelFeatures.TouchOrientationMode))
            {
                try
                {
                    dynamic orientationModes = Provider.OrientationModeOptions;
                    if (orientationModes != null)
                    {
                        foreach (OrientationModeOption option in orientationModes)
                        {
                            if (option.Value != OrientationModeValue.NoOrientationAvailable)
                            {
                                string imageSource = String.Format(@"\Resources\Styles\Images\Orientation\{0}.png", option.Value.ToString());
                                this.OrientationSelections.Add(new SelectionItem<OrientationModeOption>() { Item = option, ImageSource = imageSource, IsEnabled = true });
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-5", String.Format("Setup {0} Option(s)", TouchPanelFeatures.TouchOrientationMode));
                    this.OrientationSelections.Clear();
                }

                if (this.OrientationSelections.Count > 1)
                {
                    OrientationModeOption setting = null;
                    try
                    {
                        setting = Provider.OrientationModeSetting;
                    }
                    catch (Exception exc)
                    {
						App.ProcessError(exc, "MVM-6", String.Format("Query {0} Value", TouchPanelFeatures.TouchOrientationMode));
                    }
                    if (setting != null)
                    {
                        this.SelectedOrientationItem = this.OrientationSelections.FirstOrDefault(option => option.Item.Value == setting.Value);
                        if (this.SelectedOrientationItem != null)
                        {
                            this.SelectedOrientationItem.IsSelected = true;
                            this.IsOrientationFlyoutEnabled = true;
                            this.IsOrientationFlyoutAvailable = true;
                            foreach (var option in this.OrientationSelections)
                            {
                                new PropertyChangedHandler<SelectionItem<OrientationModeOption>>(option).RegisterHandler(() => option.IsSelected, OnOrientationSelectionChanged);
                            }
                        }
                        else
                        {
                            this.IsOrientationFlyoutAvailable = false;
                        }
                    }
                    else
                    {
                        this.IsOrientationFlyoutAvailable = false;
                    }
                }
                else
                {
                    this.IsOrientationFlyoutAvailable = false;
                }
            }
            else
            {
                this.IsOrientationFlyoutAvailable = false;
            }
            #endregion

            #region Power Commands
            this.PowerCommands = new ObservableCollection<SelectionItem<PowerCommandOption>>();
            // Power commands differ from the lists above: any option loaded is enough, and there
            // is no current setting to match.
            if (features.HasFlag(TouchPanelFeatures.TouchPowerCommands))
            {
                try
                {
                    dynamic powerCommandModes = Provider.PowerCommandOptions;
                    if (powerCommandModes != null)
                    {
                        foreach (PowerCommandOption command in powerCommandModes)
                        {
                            if (command.Command != PowerCommand.UnknownCommand)
                            {
                                string imageSource = String.Format(@"\Resources\Styles\Images\Power\{0}.png", command.Command.ToString());
                                // UnknownCommand entries are skipped. IsEnabled comes from
                                // CanExecuteNow as read at this moment, and nothing in this class
                                // reads that value again.
                                this.PowerCommands.Add(new SelectionItem<PowerCommandOption>() { Item = command, ImageSource = imageSource, IsEnabled = command.CanExecuteNow });
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-7", String.Format("Setup {0}", TouchPanelFeatures.TouchPowerCommands));
                    this.PowerCommands.Clear();
                }

                if (this.PowerCommands.Count > 0)
                {
                    this.IsPowerFlyoutAvailable = true;
                    this.IsPowerFlyoutEnabled = true;
                }
                else
                {
                    this.IsPowerFlyoutAvailable = false;
                }
            }
            else
            {
                this.IsPowerFlyoutAvailable = false;
            }
            #endregion

            #region Display Brightness
            // The five icons are added whether or not brightness is supported.
            // CalculateBrightnessSelectedItem maps steps 0 to 31 onto indexes 4 to 0.
            this.BrightnessSelections = new ObservableCollection<SelectionItem>();
            this.BrightnessSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Brightness\a. brightness 1.png" });
            this.BrightnessSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Brightness\b. brightness 2.png" });
            this.BrightnessSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Brightness\c. brightness 3.png" });
            this.BrightnessSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Brightness\d. brightness 4.png" });
            this.BrightnessSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Brightness\e. brightness 5.png" });

            if (features.HasFlag(TouchPanelFeatures.TouchDisplayBrightness))
            {
                try
                {
                    // The provider's level is clamped to 0..100 before conversion, so the
                    // resulting step stays within 0..31, the range the icon calculation can index.
                    // For example, 120 is treated as 100 and becomes step 31, and -5 becomes step
                    // 0.
                    this.BrightnessLevel = (short)Math.Max(Math.Min(Provider.DisplayBrightnessLevel, (short)100), (short)0);
                    this.IsBrightnessFlyoutEnabled = true;
                    this.IsBrightnessFlyoutAvailable = true;
                    this.CalculateBrightnessSelectedItem();
                    // Registered last, after the initial value has been stored, so loading the
                    // current level does not write it straight back to the provider.
                    handler.RegisterHandler(() => this.BrightnessValue, OnBrightnessChanged);
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-8", String.Format("Setup {0} Value", TouchPanelFeatures.TouchDisplayBrightness));
                    this.IsBrightnessFlyoutAvailable = false;
                }
            }
            else
            {
                this.IsBrightnessFlyoutAvailable = false;
            }
            #endregion

            #region System Volume
            this.VolumeSelections = new ObservableCollection<SelectionItem>();
            this.VolumeSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Volume\a. volume 1.png" });
            this.VolumeSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Volume\b. volume 2.png"  });
            this.VolumeSelections.Add(new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Volume\c. volume 3.png" });
            // Three level icons plus a separate mute icon. CalculateVolumeSelectedItem maps steps
            // 0 to 22 onto indexes 2 to 0, or shows the mute icon instead.
            this._muteSelection = new SelectionItem() { ImageSource = @"\Resources\Styles\Images\Volume\d. mute.png" };


            if (features.HasFlag(TouchPanelFeatures.TouchSystemVolume))
            {
                // id records which provider read is in progress, so the error text names it. It
                // holds " (Volume)" during the level read, " (Mute)" during the mute read, and is
                // empty once both reads have succeeded.
                string id = String.Empty;
                try
                {
                    id = " (Volume)";
                    this.VolumeLevel = (short)Math.Max(Math.Min(Provider.SystemVolumeLevel, (short)100), (short)0);
                    id = " (Mute)";
                    this.IsVolumeMuted = Provider.SystemVolumeMute;
                    id = String.Empty;
                    this.IsVolumeFlyoutAvailable = true;
                    this.IsVolumeFlyoutEnabled = true;
                    this.CalculateVolumeSelectedItem();
                    // Both callbacks are attached only after the initial level and mute state are
                    // stored, so loading them does not write back to the provider.
                    handler.RegisterHandler(() => this.VolumeValue, OnVolumeChanged);
                    handler.RegisterHandler(() => this.IsVolumeMuted, OnVolumeMuteChanged);
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-9", String.Format("Setup {0}{1} Value", TouchPanelFeatures.TouchSystemVolume, id));
                    this.IsVolumeFlyoutAvailable = false;
                }
            }
            else
            {
                this.IsVolumeFlyoutAvailable = false;
            }
            #endregion

            #region Airplane Mode, WiFi
            if (features.HasFlag(TouchPanelFeatures.TouchWirelessSettings))
            {
                // Every wireless flag starts at false, so a setting that is missing from the
                // provider's list, or a failure partway through reading it, leaves that control
                // hidden. These assignments happen before any handler is registered, so none of
                // them is sent to the device.
                this.IsAirplaneModeSettingAvailable = false;
                this.IsAirplaneModeSettingEnabled = false;
                this.IsAirplaneModeOn = false;
                this.IsWirelessOnOffSettingAvailable = false;
                this.IsWirelessOnOffSettingEnabled = false;
                this.IsWirelessOn = false;
                this.IsNetworksSettingEnabled = false;
                this.IsNetworksSettingAvailable = false;
                try
                {
                    // OtherTouchSettings holds settings for several features. Only entries tagged
                    // TouchWirelessSettings are used here, and the general section below reads the
                    // same list again for its own feature.
                    dynamic settings = Provider.OtherTouchSettings;
                    if (settings != null)
                    {
                        foreach (OtherSetting setting in settings)
                        {
                            if (setting.SettingFeature == TouchPanelFeatures.TouchWirelessSettings)
                            {
                                switch (setting.SettingType)
                                {
                                    case OtherSettingTypeCodes.AirplaneMode:
                                        this.IsAirplaneModeSettingAvailable = true;
                                        this.IsAirplaneModeSettingEnabled = true;
                                        // When SmartSettingsApplication is installed, its stored
                                        // airplane value takes precedence over the provider's
                                        // setting. OnAirplaneModeChanged writes to the same place
                                        // in that case.
                                        if (SmartSettingsApplication.IsInstalled)
                                        {
                                            this.IsAirplaneModeOn = SmartSettingsApplication.AirplaneModeValue;
                                        }
                                        else
                                        {
                                            this.IsAirplaneModeOn = setting.Value;
                                        }
                                        handler.RegisterHandler(() => this.IsAirplaneModeOn, OnAirplaneModeChanged);
                                        break;
                                    case OtherSettingTypeCodes.WifiOnOff:
                                        this.IsWirelessOnOffSettingAvailable = true;
                                        this.IsWirelessOnOffSettingEnabled = true;
                                        this.IsWirelessOn = setting.Value;
                                        handler.RegisterHandler(() => this.IsWirelessOn, OnWirelessChanged);
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-10", String.Format("Setup {0} Option(s)", TouchPanelFeatures.TouchWirelessSettings));
                }

                // The flyout is shown when either wireless setting was found, including settings
                // found before an exception ended the scan. On Windows 8 and later the
                // IsNetworkFlyoutEnabled setter ignores this true and keeps the value false, while
                // IsNetworkFlyoutAvailable still becomes true.
                if (this.IsAirplaneModeSettingAvailable || this.IsWirelessOnOffSettingAvailable)
                {
                    this.IsNetworkFlyoutEnabled = true;
                    this.IsNetworkFlyoutAvailable = true;
                }
                else
                {
                    this.IsNetworkFlyoutAvailable = false;
                }
            }
            else
            {
                this.IsNetworkFlyoutAvailable = false;
            }
            #endregion

            #region Miscellaneous Settings
            if (features.HasFlag(TouchPanelFeatures.TouchGeneralSettings))
            {
                // All general settings start at false for the same reason as the wireless ones.
                // These assignments run before any handler is registered, so none of them reaches
                // the device.
                this.IsLedScreenOnSettingAvailable = false;
                this.IsLedScreenOnSettingEnabled = false;
                this.IsLedScreenOnWhenStylusRemoved = false;
                this.IsTabletHardwareLockSettingAvailable = false;
                this.IsTabletHardwareLockSettingEnabled = false;
                this.IsTabletHardwareLockOn = false;
                this.IsPenLedIndicatorSettingAvailable = false;
                this.IsPenLedIndicatorSettingEnabled = false;
                this.IsPenLedIndicatorOn = false;
                try
                {
                    dynamic settings = Provider.OtherTouchSettings;
                    if (settings != null)
                    {
                        foreach (OtherSetting setting in settings)
                        {
                            if (setting.SettingFeature == TouchPanelFeatures.TouchGeneralSettings)
                            {
                                switch (setting.SettingType)
                                {
                                    // The three general settings map as follows:
                                    // DisableTabletButtons to IsTabletHardwareLockOn,
                                    // StylusRemovedLED to IsPenLedIndicatorOn, and
                                    // SystemWakeOnStylus to IsLedScreenOnWhenStylusRemoved. Each
                                    // callback is registered after its initial value is stored.
                                    case OtherSettingTypeCodes.DisableTabletButtons:
                                        this.IsTabletHardwareLockSettingAvailable = true;
                                        this.IsTabletHardwareLockSettingEnabled = true;
                                        this.IsTabletHardwareLockOn = setting.Value;
                                        handler.RegisterHandler(() => this.IsTabletHardwareLockOn, OnTabletHardwareLockChanged);
                                        break;
                                    case OtherSettingTypeCodes.StylusRemovedLED:
                                        this.IsPenLedIndicatorSettingAvailable = true;
                                        this.IsPenLedIndicatorSettingEnabled = true;
                                        this.IsPenLedIndicatorOn = setting.Value;
                                        handler.RegisterHandler(() => this.IsPenLedIndicatorOn, OnPenLedIndicatorChanged);
                                        break;
                                    case OtherSettingTypeCodes.SystemWakeOnStylus:
                                        this.IsLedScreenOnSettingAvailable = true;
                                        this.IsLedScreenOnSettingEnabled = true;
                                        this.IsLedScreenOnWhenStylusRemoved = setting.Value;
                                        handler.RegisterHandler(() => this.IsLedScreenOnWhenStylusRemoved, OnLedScreenChanged);
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-11", String.Format("Setup {0} Option(s)", TouchPanelFeatures.TouchGeneralSettings));
                }

                // The settings flyout is offered when any one of the three general settings was
                // found, including settings found before a failure ended the scan.
                if (this.IsTabletHardwareLockSettingAvailable || this.IsPenLedIndicatorSettingAvailable || this.IsLedScreenOnSettingAvailable)
                {
                    this.IsSettingsFlyoutEnabled = true;
                    this.IsSettingsFlyoutAvailable = true;
                }
                else
                {
                    this.IsSettingsFlyoutAvailable = false;
                }
            }
            else
            {
                this.IsSettingsFlyoutAvailable = false;
            }
            #endregion

            #region Event Registration
            // Register for Application Shutdown so that we can turn off Airplane Mode (if on)
            this.ApplicationShutdown += new EventHandler<EventArgs>(this.OnApplicationShutdown);

            // Register for System Events (from Microsoft.Win32.SystemEvents)
            SystemEvents.PowerModeChanged += this.SystemEvents_PowerModeChanged;
            // ApplicationShutdown is a plain delegate field, so OnApplicationShutdown runs only
            // when the owner invokes it. SystemEvents events are static, so these subscriptions
            // keep this instance referenced until Dispose removes them.
            SystemEvents.SessionSwitch += this.SystemEvents_SessionSwitch;          
            #endregion
        }

        /// <summary>
        /// Turn Airplane Mode off at shutdown, if it was turned on.  This will be skipped when SmartSettings is running.
        /// </summary>
        private void OnApplicationShutdown(object sender, EventArgs ea)
        {
            // Airplane mode is switched off only when the setting exists, is currently on, and
            // SmartSettingsApplication is not running. Assigning false goes through the registered
            // OnAirplaneModeChanged callback, which needs the provider, so this step has to come
            // before the provider reference is cleared below.
            if (this.IsAirplaneModeSettingAvailable && this.IsAirplaneModeOn && !SmartSettingsApplication.IsRunning)
                this.IsAirplaneModeOn = false;
            // Dispose detaches the SystemEvents handlers, so no lock or resume event can reach
            // this instance once shutdown has started.
            this.Dispose();
            if (__provider != null)
                __provider = null;
        }

        /// <summary>
        /// Networks action; performs no action.
        /// </summary>
        private void LaunchNetworks()
        {
        }

        /// <summary>
        /// Called when the input selection is changed by the user.
        /// </summary>
        /// <param name="setting">The selected option.</param>
        private void OnInputSelectionChanged(SelectionItem<InputModeOption> setting)
        {
            // A deselected item is ignored, and only the newly selected item is written to the
            // provider. SelectedInputItem is updated only after the provider accepts the value, so
            // after a failure it still points at the previous item.
            if (setting.IsSelected)
            {
                try
                {
                    Provider.InputModeSetting = setting.Item;
                    this.SelectedInputItem = setting;
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-12", String.Format("Set {0} Value {1}", TouchPanelFeatures.TouchInputMode, setting.Item.Value));
                }
            }
        }

        /// <summary>
        /// Called when the orientation selection is changed by the user.
        /// </summary>
        /// <param name="setting">The option selected.</param>
        private void OnOrientationSelectionChanged(SelectionItem<OrientationModeOption> setting)
        {
            // Follows the same rules as OnInputSelectionChanged: deselections are ignored, and
            // SelectedOrientationItem changes only after the provider accepts the new orientation.
            if (setting.IsSelected)
            {
                try
                {
                    Provider.OrientationModeSetting = setting.Item;
                    this.SelectedOrientationItem = setting;
                }
                catch (Exception exc)
                {
					App.ProcessError(exc, "MVM-13", String.Format("Set {0} Value {1}", TouchPanelFeatures.TouchOrientationMode, setting.Item.Value));
                }
            }
        }

        /// <summary>
        /// Execute a Power Command
        /// </summary>
        public void ExecutePowerCommand(SelectionItem<PowerCommandOption> option)
        {
            // Runs the command without checking the item's IsEnabled. A failure is reported with
            // the command name and is not rethrown, so the caller receives no indication of it.
            try
            {
                option.Item.Execute();
            }
            catch (Exception exc)
            {
				App.ProcessError(exc, "MVM-14", String.Format("Execute {0} - {1}", TouchPanelFeatures.TouchPowerCommands, option.Item.Command));
            }
        }

        /// <summary>
        /// Called when BrightnessValue is changed so that we can update the Display Brightness Level.
        /// </summary>
        private void OnBrightnessChanged(MainViewModel obj)
        {
            // BrightnessLevel is derived from the new step, so the provider receives a percentage,
            // for example step 16 sends 51 (16 / 31 * 100 = 51.6, truncated). If the provider
            // throws, the icon is not recalculated and the error is only reported.
            try
            {
                Provider.DisplayBrightnessLevel = this.BrightnessLevel;
                this.CalculateBrightnessSelectedItem();
            }
            catch (Exception exc)
            {
				App.ProcessError(exc, "MVM-1", String.Format("Set {0} Value to {1}", TouchPanelFeatures.TouchDisplayBrightness, this.BrightnessLevel));
            }
        }

        /// <summary>
        /// Calculate Brightness Selected Item so that the correct UI image is displayed
        /// </summary>
        private void CalculateBrightnessSelectedItem()
        {
            // With five icons, max is 4 and the divisor is 31 / 4 = 7 in integer arithmetic. The
            // index counts down from the brightest icon: step 31 gives 4 - round(4.43) = 0, step
            // 11 gives 4 - round(1.57) = 2, and step 3 gives 4 - round(0.43) = 4. The index stays
            // within 0..4 only for steps 0 to 31.
            int max = this.BrightnessSelections.Count - 1;
            int index = max - (int)Math.Round((this.BrightnessValue / (double)(MAX_BRIGHTNESS_VALUE / max)));
            this.SelectedBrightnessItem = this.BrightnessSelections[index];
        }

        /// <summary>
        /// Increase Brightness Value by 1
        /// </summary>
        private void IncreaseBrightness()
        {
            // Stops at MAX_BRIGHTNESS_VALUE. Each change goes through the BrightnessValue setter,
            // so OnBrightnessChanged pushes it to the display.
            if (this.BrightnessValue < MAX_BRIGHTNESS_VALUE)
                this.BrightnessValue += 1;
        }

        /// <summary>
        /// Decrease Brightness Value by 1
        /// </summary>
        private void DecreaseBrightness()
        {
            // The floor is 1, not 0, so from step 1 this command does nothing. Step 0 can still
            // come from the provider's initial level or from a direct assignment to
            // BrightnessValue or BrightnessLevel.
            if (this.BrightnessValue > 1)
                this.BrightnessValue -= 1;
        }

        /// <summary>
        /// Called when VolumeValue is changed so that we can update the System Volume Level.
        /// </summary>
        private void OnVolumeChanged(MainViewModel obj)
        {
            // VolumeLevel is derived from the new step, for example step 9 sends 40 (9 / 22 * 100
            // = 40.9, truncated). The beep plays only after the provider has accepted the level
            // and the icon has been updated.
            try
            {
                Provider.SystemVolumeLevel = this.VolumeLevel;               
                this.CalculateVolumeSelectedItem();
                SystemSounds.Beep.Play();
            }
            catch (Exception exc)
            {
				App.ProcessError(exc, "MVM-15", String.Format("Set {0} Value to {1}", TouchPanelFeatures.TouchSystemVolume, this.VolumeLevel));
            }
        }

        /// <summary>
        /// Called when IsVolumeMuted is changed so that we can tell Windows to (Un)Mute the Speakers/Audio Output
        /// </summary>
        private void OnVolumeMuteChanged(MainViewModel obj)
        {
            try
            {
                // Sends the mute flag first and then recalculates the icon, which switches to
                // _muteSelection while muted and back to a level icon when unmuted.
                Provider.SystemVolumeMute = this.IsVolumeMuted;
                this.CalculateVolumeSelectedItem();
            }
            catch (Exception exc)
            {
				App.ProcessError(exc, "MVM-16", String.Format("Set {0} (Mute) Value to {1}", TouchPanelFeatures.TouchSystemVolume, this.IsVolumeMuted));
            }
        }

        /// <summary>
        /// Calculate Volume Selected Item so that the correct UI image is displayed
        /// </summary>
        private void CalculateVolumeSelectedItem()
        {
            // The mute check comes first, so while muted the step value is ignored for display and
            // the level icon returns unchanged once the output is unmuted.
            if (this.IsVolumeMuted)
                this.SelectedVolumeItem = this._muteSelection;
            else
            {
                // With three icons, max is 2 and the divisor is 22 / 2 = 11. Step 22 gives 2 -
                // round(2.0) = 0, step 16 gives 2 - round(1.45) = 1, and step 5 gives 2 -
                // round(0.45) = 2. Steps 0 to 22 keep the index within 0..2.
                int max = this.VolumeSelections.Count - 1;
                int index = max - (int)Math.Round((this.VolumeValue / (double)(MAX_VOLUME_VALUE / max)));
                this.SelectedVolumeItem = this.VolumeSelections[index];
            }
        }

        /// <summary>
        /// Decrease Volume Value by 1
        /// </summary>
        private void DecreaseVolume()
        {
            // Unmuting comes first, so every press leaves the output unmuted. The floor is 1, as
            // with brightness, and the beep plays even when the value is already at the limit.
            // When the step does change, OnVolumeChanged plays its own beep as well.
            this.IsVolumeMuted = false;
            if (this.VolumeValue > 1)
                this.VolumeValue -= 1;
            SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Increase Volume Value by 1
        /// </summary>
        private void IncreaseVolume()
        {
            // Follows the same order as DecreaseVolume: unmute, step up to at most
            // MAX_VOLUME_VALUE, then beep even if the value was already at the maximum.
            this.IsVolumeMuted = false;
            if (this.VolumeValue < MAX_VOLUME_VALUE)
                this.VolumeValue += 1;
            SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Called when IsAirplaneModeOn is changed so that we can enable/disable Airplane Mode.  If SmartSettings is installed,
        /// the value is passed to SmartSettings instead.
        /// </summary>
        private void OnAirplaneModeChanged(MainViewModel obj)
        {
            // The requested value is captured before any provider call, so the error message names
            // the action that was attempted.
            var airplaneModeOn = this.IsAirplaneModeOn;
            try
            {
                // Get AirplaneMode and Wireless Settings
                OtherSetting airplaneMode = null;
                OtherSetting wirelessMode = null;
                // Unlike the constructor, this scan does not filter by SettingFeature. It picks up
                // the AirplaneMode and WifiOnOff entries and stops as soon as one of each has been
                // seen.
                dynamic settings = Provider.OtherTouchSettings;
                if (settings != null)
                {
                    foreach (OtherSetting setting in settings)
                    {
                        if (setting.SettingType == OtherSettingTypeCodes.AirplaneMode)
                            airplaneMode = setting;
                        else if (setting.SettingType == OtherSettingTypeCodes.WifiOnOff)
                            wirelessMode = setting;
                        if (airplaneMode != null && wirelessMode != null)
                            break;
                    }
                    // Without an AirplaneMode entry nothing is switched, and IsWirelessOn is left
                    // as it was.
                    if (airplaneMode != null)
                    {
                        // Turn on/off Airplane Mode
                        if (SmartSettingsApplication.IsInstalled)
                        {
                            // With SmartSettingsApplication installed, the value is sent to it and
                            // the provider's AirplaneMode setting is not touched.
                            SmartSettingsApplication.AirplaneModeValue = airplaneModeOn;
                        }
                        else
                        {
                            if (airplaneModeOn) airplaneMode.TurnOn();
                            else airplaneMode.TurnOff();
                        }

						// Update UI with the current wireless state...
						if (wirelessMode != null)
						{
							// IsWirelessOn is refreshed from the WifiOnOff entry read above. Its
							// setter raises PropertyChanged, so the OnWirelessChanged callback,
							// when registered, writes that same value back to the WifiOnOff
							// setting.
							this.IsWirelessOn = wirelessMode.Value;
						}
					}
                }
            }
            catch (Exception exc)
            {
				App.ProcessError(exc, "MVM-19", String.Format("{0} {1}", (airplaneModeOn) ? "TurnOn" : "TurnOff", OtherSettingTypeCodes.AirplaneMode));
            }
        }

        /// <summary>
        /// Called when IsWirelessOn is changed so that we can turn Wireless (radio) off/on.
        /// </summary>
        private void OnWirelessChanged(MainViewModel obj)
        {
            // The wireless, tablet lock, pen LED and stylus wake callbacks all delegate to
            // ChangeSettingState, passing the property's current value.
            this.ChangeSettingState(OtherSettingTypeCodes.WifiOnOff, this.IsWirelessOn);
        }

        /// <summary>
        /// Called when IsTabletHardwareLockOn is changed so that we can enable/disable Tablet Hardware Lock.
        /// </summary>
        private void OnTabletHardwareLockChanged(MainViewModel obj)
        {
            this.ChangeSettingState(OtherSettingTypeCodes.DisableTabletButtons, this.IsTabletHardwareLockOn);
        }

        /// <summary>
        /// Called when IsPenLedIndicatorOn is changed so that we can enable/disable the LED Indicator on pen.
        /// </summary>
        private void OnPenLedIndicatorChanged(MainViewModel obj)
        {
            this.ChangeSettingState(OtherSettingTypeCodes.StylusRemovedLED, this.IsPenLedIndicatorOn);
        }

        /// <summary>
        /// Called when IsLedScreenOnWhenStylusRemoved is changed so that we can enable/disable LED Screen On action.
        /// </summary>
        private void OnLedScreenChanged(MainViewModel obj)
        {
            this.ChangeSettingState(OtherSettingTypeCodes.SystemWakeOnStylus, this.IsLedScreenOnWhenStylusRemoved);
        }

        /// <summary>
        /// Turn the first setting of the given type on or off.
        /// </summary>
        private void ChangeSettingState(OtherSettingTypeCodes type, Boolean state)
        {
            try
            {
                dynamic settings = Provider.OtherTouchSettings;
                if (settings != null)
                {
                    foreach (OtherSetting setting in settings)
                    {
                        // Only the first entry of the requested type is switched, whatever its
                        // SettingFeature. If no entry matches, nothing happens and nothing is
                        // reported.
                        if (setting.SettingType == type)
                        {
                            if (state)
                            {
                                setting.TurnOn();
                            }
                            else
                            {
                                setting.TurnOff();
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
				// A failure is reported with the attempted action and type, and the bound property
				// keeps the value that was just assigned to it.
				App.ProcessError(exc, "MVM-17", String.Format("{0} {1}", (state) ? "TurnOn" : "TurnOff", type));
            }
        }

        /// <summary>
        /// Handle Power Mode Change Events from Microsoft.Win32.SystemEvents
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                // Only Suspend and Resume are handled, and every other power mode falls through
                // the switch without effect.
                switch (e.Mode)
                {
                    case PowerModes.Suspend: // The operating system is about to be suspended.
                        App.TryWriteLog("localSystemSleepHibernate", EventLogEntryType.Information);
                        // OnSystemResume is recorded only if nothing is pending, so a lock that
                        // happened before the suspend takes precedence. After a lock and then a
                        // suspend, _resume stays OnSystemUnlock, Resume does nothing, and the
                        // later unlock calls ResumeActiveModes.
                        lock (this._resumelock)
                        {
                            if (this._resume == ResumeActiveModeEvent.None)
                                this._resume = ResumeActiveModeEvent.OnSystemResume;
                        }
                        break;

                    case PowerModes.Resume: // The operating system is resuming from suspension.
                        App.TryWriteLog("localSystemResume", EventLogEntryType.Information);
                        // Resume acts only if the matching Suspend recorded OnSystemResume.
                        // ResumeActiveModes then clears the pending value.
                        if (this._resume == ResumeActiveModeEvent.OnSystemResume)
                            this.ResumeActiveModes();
                        break;
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and not rethrown, so they never propagate out of this
                // SystemEvents callback.
                App.TryWriteLog("localErrorPowerModeChange", exc, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Handle Session Switch Events from Microsoft.Win32.SystemEvents
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            try
            {
                string format = String.Empty;
                switch (e.Reason)
                {
                    // Lock and console disconnect are treated alike. The log text comes from an
                    // application resource used as a format string, with the reason as {0}. If the
                    // resource is missing or is not a string, TryFindResource yields null and
                    // nothing is logged.
                    case SessionSwitchReason.SessionLock: // The session is being locked or disconnected.
                    case SessionSwitchReason.ConsoleDisconnect:
                        format = Application.Current.TryFindResource("localSystemSessionLock") as string;
                        if (!String.IsNullOrEmpty(format))
                        {
                            App.TryWriteLogText(String.Format(format, e.Reason), EventLogEntryType.Information);
                        }
                        lock (this._resumelock)
                        {
							// Set unconditionally, replacing any pending OnSystemResume, so after
							// a lock only an unlock re-sends airplane mode.
							this._resume = ResumeActiveModeEvent.OnSystemUnlock;
                        }
                        break;

                    case SessionSwitchReason.ConsoleConnect: // Someone is logging back in.
                    case SessionSwitchReason.SessionUnlock:
                        format = Application.Current.TryFindResource("localSystemSessionUnlock") as string;
                        if (!String.IsNullOrEmpty(format))
                        {
                            App.TryWriteLogText(String.Format(format, e.Reason), EventLogEntryType.Information);
                        }
                        // Only a pending OnSystemUnlock triggers the resume, so an unlock without
                        // a prior lock seen by this instance does nothing beyond logging.
                        if (this._resume == ResumeActiveModeEvent.OnSystemUnlock)
                            this.ResumeActiveModes();
                        break;

                    // Every other reason, such as logon or logoff, is only logged and leaves
                    // _resume unchanged.
                    default:
                        format = Application.Current.TryFindResource("localSystemSessionSwitch") as string;
                        if (!String.IsNullOrEmpty(format))
                        {
                            App.TryWriteLogText(String.Format(format, e.Reason), EventLogEntryType.Information);
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                App.TryWriteLog("localErrorSessionSwitch", exc, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Recover from Lock/Suspend-Hibernate State.  Re-enable Airplane Mode (SmartSettings is not running)
        /// </summary>
        private void ResumeActiveModes()
        {
            // Airplane mode is re-sent only when the UI state says it is on and
            // SmartSettingsApplication is not running. Calling OnAirplaneModeChanged directly
            // repeats the switch-on without assigning IsAirplaneModeOn, so no PropertyChanged is
            // raised.
            if (this.IsAirplaneModeOn)
            {
                if (!SmartSettingsApplication.IsRunning)
                {
                    // Turn Airplane Mode ON when resuming due to being locked/session switch or suspend/hibernate...
                    App.TryWriteLog("localTouchPanelResumeAirplaneMode", EventLogEntryType.Information);
                    this.OnAirplaneModeChanged(this);
                }
            }
            // The pending event is cleared whether or not anything was re-sent, so one lock or
            // suspend leads to at most one resume attempt.
            lock (this._resumelock)
            {
                this._resume = ResumeActiveModeEvent.None;
            }
        }

        /// <summary>
        /// Handle Cleanup
        /// </summary>
        public void Dispose()
        {
            // Only the static SystemEvents subscriptions are released here. The shared provider is
            // cleared separately in OnApplicationShutdown, after this call.
            SystemEvents.PowerModeChanged -= this.SystemEvents_PowerModeChanged;
            SystemEvents.SessionSwitch -= this.SystemEvents_SessionSwitch;
        }
    }
}
