using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using Torritix.FeatureEnhancementPack.BatteryInformation.Views;
using Torritix.FeatureEnhancementPack.Common.Framework;
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
using TorritixPowerExtLib;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.ViewModels
{
    /// <summary>
    /// The viewmodel of the state information of a battery.
    /// 
    /// Instance of this class represents the state information on a battery.
    /// </summary>
    public class BatteryViewModel : ViewModel
    {
        #region private fields

        private BatteryInfo _info;
        private int _id;
        private int _charge;
        private bool _isCharging;
        private BatteryHealthState _health = BatteryHealthState.StateUnknown;
        private BatteryChargeMode _chargeMode;
        private BatteryChargeModeModifyFlag _batteryChargeModeModifyState;
        private ObservableCollection<SelectionItem<BatteryChargeModeOption, BatteryChargeMode>> _availableChargeModes;
        private CustomChargeModeParameters _customChargeModeValue;
        /// <summary>
        /// Fields start with the localized unknown text, so a read that fails in the constructor
        /// still shows it. These initializers need Application.Current, so the class can only be
        /// built inside a running WPF application.
        /// </summary>
        private string _manufacturer = Application.Current.FindResource("localValueUnknown") as string;
        private string _serialNumber = Application.Current.FindResource("localValueUnknown") as string;
        private string _piecePartId = Application.Current.FindResource("localValueUnknown") as string;
        private BatteryConnection _connection;
        private BatteryType _batteryType;
        private bool _isTorritix;
        private DelegateCommand _SaveChargeModeCommand;
        private DelegateCommand _SelectChargeModeCommand;
        private bool _isNewInstancePending;

        private SelectLifespanPopup _lifespanSelect;
        private BatteryInformationFeatures _supportedInfoFeatures;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info">The state information instance to initialize inital state</param>
        public BatteryViewModel(BatteryInfo info)
        {
            // Set class member fields
            _info = info;

            if (info != null)
            {
                // An exception stops the assignments where it occurs. The properties after it keep
                // their field defaults, such as the localized unknown text or StateUnknown.
                try
                {
                    // Initialize the state-properties
                    Id = info.Id;
                    Health = info.Health;
                    Charge = info.ChargeLevel;
                    IsTorritix = info.IsTorritixBattery;
                    Manufacturer = info.Manufacturer;
                    SerialNumber = info.SerialNumber;
                    IsCharging = info.IsCharging;
                    PiecePartId = info.PiecePartId;
                    BatteryType = info.Type;
                    Connection = info.Connection;
                    BatteryChargeModeModifyState = info.ChargeModeModifyState;

                    // ChargeMode is matched by value against AvailableChargeModes when saving, so
                    // a mode that is not among the options disables the save command.
                    ChargeMode = info.ChargeMode.Value;
                }
                catch (Exception ex)
                {
                    // Catch exceptions from WMI and invalid values from WMI
                    App.ProcessError(AppErrorType.Error, ex, "GUI-BVM1",false);
                }

                // Access Lifespan options
                dynamic batOpts = null;
                try
                {
                    // The list is created before the options are read, so it exists even when that
                    // read fails. It stays null only when info is null, and both save methods
                    // check _info first.
                    AvailableChargeModes = new ObservableCollection<SelectionItem<BatteryChargeModeOption, BatteryChargeMode>>();

                    batOpts = info.ChargeModeOptions;
                }
                catch (Exception except)
                {
                    // Catch exceptions from WMI and invalid values from WMI
                    App.ProcessError(AppErrorType.Error, except, "GUI-BVM2",false);
                }

                if (batOpts != null)
                {
                    // If several options carry the Custom value, only the last one is kept here.
                    SelectionItem<BatteryChargeModeOption, BatteryChargeMode> customChargeModeOption = null;

                    // Process the lifespan options to view
                    foreach (BatteryChargeModeOption batOption in batOpts)
                    {
                        SelectionItem<BatteryChargeModeOption, BatteryChargeMode> option = null;

                        // Stay safe since this code uses COM-interop
                        try
                        {
                            option = new SelectionItem<BatteryChargeModeOption, BatteryChargeMode>
                            {
                                Item = batOption,
                                Value = batOption.Value
                            };
                        }
                        catch (Exception lifespanException)
                        {
                            // Catch exceptions from WMI and invalid values from WMI
                            App.ProcessError(AppErrorType.Error, lifespanException, "GUI-BVM3",false);
                        }
                        // An option that could not be read is left out.
                        if (option == null)
                        {
                            continue;
                        }
                        AvailableChargeModes.Add(option);

                        // Is this the Custom option
                        if (option.Value == BatteryChargeMode.Custom)
                        {
                            customChargeModeOption = option;
                        }
                    }
                    // Move Custom Charge mode allways to the end
                    if (customChargeModeOption != null)
                    {
                        int idx = AvailableChargeModes.IndexOf(customChargeModeOption);
                        // Move keeps the relative order of the other options, so only the Custom
                        // entry changes place.
                        AvailableChargeModes.Move(idx, AvailableChargeModes.Count - 1);

                        // Stay safe since this code uses COM-interop
                        try
                        {
                            // The option with the Custom value is expected to be a
                            // CustomChargeModeOption. If the cast or a read fails,
                            // CustomChargeModeValue stays null.
                            CustomChargeModeOption customChargeModeOptions = (CustomChargeModeOption)customChargeModeOption.Item;
                            // The limits and dead band are assigned before Start and Stop, so the
                            // setters' checks run against the device limits rather than the
                            // defaults (0 to 10, dead band 1). Start is assigned while Stop is
                            // still 0, so StartChanged pushes Stop up for a moment; the later Stop
                            // assignment overwrites it and clears that message. Example: min 40,
                            // max 100, dead band 5, start 60, stop 80; Stop briefly becomes 65,
                            // then 80, and ErrorMessage ends empty.
                            CustomChargeModeValue = 
                                new CustomChargeModeParameters
                                {
                                    DeadBand = customChargeModeOptions.DeadBand,
                                    MinValue = customChargeModeOptions.Minimum,
                                    MaxValue = customChargeModeOptions.Maximum,
                                    Start = customChargeModeOptions.Start,
                                    Stop = customChargeModeOptions.Stop
                                };
                        }
                        catch (Exception customException)
                        {
                            // Catch exceptions from WMI and invalid values from WMI
                            App.ProcessError(AppErrorType.Error, customException, "GUI-BVM4",false);
                        }
                    }

                }
            }
        }
        #endregion

        #region properties
        public BatteryInformationFeatures SupportedInfoFeatures
        {
            get
            {
                return _supportedInfoFeatures;
            }
            set
            {
                _supportedInfoFeatures = value;
                RaisePropertyChanged(() => SupportedInfoFeatures);
            }
        }

        /// <summary>
        /// Id of the battery
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        /// <summary>
        /// Actual charge level of a battery
        /// </summary>
        public int Charge
        {
            get
            {
                return _charge;
            }
            set
            {
                _charge = value;
                RaisePropertyChanged(() => Charge);
            }
        }

        /// <summary>
        /// Is there any current flowing to or from the battery
        /// </summary>
        public bool IsCharging
        {
            get
            {
                return _isCharging;
            }
            set
            {
                _isCharging = value;
                RaisePropertyChanged(() => IsCharging);
            }
        }

        /// <summary>
        /// Battery health states
        /// </summary>
        public BatteryHealthState Health
        {
            get
            {
                return _health;
            }
            set
            {
                _health = value;
                RaisePropertyChanged(() => Health);
            }
        }

        public BatteryChargeMode ChargeMode
        {
            get
            {
                return _chargeMode;
            }
            set
            {
                _chargeMode = value;
                RaisePropertyChanged(() => ChargeMode);
            }
        }

        /// <summary>
        /// Battery charge mode modify states
        /// </summary>
        public BatteryChargeModeModifyFlag BatteryChargeModeModifyState
        {
            get
            {
                return _batteryChargeModeModifyState;
            }
            set
            {
                _batteryChargeModeModifyState = value;
                RaisePropertyChanged(() => BatteryChargeModeModifyState);
            }
        }

        public ObservableCollection<SelectionItem<BatteryChargeModeOption, BatteryChargeMode>> AvailableChargeModes
        {
            get
            {
                return _availableChargeModes;
            }
            set
            {
                _availableChargeModes = value;
                RaisePropertyChanged(() => AvailableChargeModes);
            }
        }

        public CustomChargeModeParameters CustomChargeModeValue
        {
            get
            {
                return _customChargeModeValue;
            }
            set
            {
                _customChargeModeValue = value;
                RaisePropertyChanged(() => CustomChargeModeValue);
            }
        }

        public BatteryConnection Connection
        {
            get
            {
                return _connection;
            }
            set
            {
                _connection = value;
                RaisePropertyChanged(() => Connection);
            }
        }

        public BatteryType BatteryType
        {
            get
            {
                return _batteryType;
            }
            set
            {
                _batteryType = value;
                RaisePropertyChanged(() => BatteryType);
            }
        }

        public bool IsTorritix
        {
            get
            {
                return _isTorritix;
            }
            set
            {
                _isTorritix = value;
                RaisePropertyChanged(() => IsTorritix);
            }
        }

        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }
            set
            {
                _manufacturer = value;
                // A null or empty value from the device is replaced by the localized unknown text,
                // so the view does not show a blank.
                if (string.IsNullOrEmpty(_manufacturer))
                {
                    _manufacturer = Application.Current.FindResource("localValueUnknown") as string;
                }
                RaisePropertyChanged(() => Manufacturer);
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
                if (string.IsNullOrEmpty(_serialNumber))
                {
                    _serialNumber = Application.Current.FindResource("localValueUnknown") as string;
                }
                RaisePropertyChanged(() => SerialNumber);
            }
        }

        public string PiecePartId
        {
            get
            {
                return _piecePartId;
            }
            set
            {
                _piecePartId = value;
                if (string.IsNullOrEmpty(_piecePartId))
                {
                    _piecePartId = Application.Current.FindResource("localValueUnknown") as string;
                }
                RaisePropertyChanged(() => PiecePartId);
            }
        }

        /// <summary>
        /// is this a new instance set as active waiting for the old to remove first
        /// </summary>
        public bool IsNewInstancePending
        {
            get
            {
                return _isNewInstancePending;
            }
            set
            {
                _isNewInstancePending = value;
                RaisePropertyChanged(() => IsNewInstancePending);
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Supporting command SaveChargeModeCommand executes SaveChargeMode().
        /// This command is used to save a new ChargeMode to the battery management system.
        /// </summary>
        public ICommand SaveBatteryChargeModeCommand
        {
            get
            {
                if (_SaveChargeModeCommand == null)
                {
                    _SaveChargeModeCommand = new DelegateCommand(SaveChargeMode, CanSaveChargeMode);
                }
                return _SaveChargeModeCommand;
            }
        }

        /// <summary>
        /// Supporting command SelectChargeModeCommand executes SelectChargeMode().
        /// This command is used to open battery charge mode selecton popup dialog.
        /// </summary>
        public ICommand SelectBatteryChargeModeCommand
        {
            get
            {
                if (_SelectChargeModeCommand == null)
                {
                    _SelectChargeModeCommand = new DelegateCommand(SelectChargeMode);
                }
                return _SelectChargeModeCommand;
            }
        }
        /// <summary>
        /// Execute the command method - save a new charge mode to the battery management system.
        /// </summary>
        private void SaveChargeMode()
        {
            // Is battery state info supported
            if (_info != null)
            {
                // Get the selected option
                SelectionItem<BatteryChargeModeOption, BatteryChargeMode> selectedOption = 
                    AvailableChargeModes.FirstOrDefault(option => option.Value == ChargeMode);

                if ( selectedOption == null)
                {
                    // Nothing selected to save
                    return;
                }

                // If custom charge mode update the start and stop parameters from the dialog values
                if (selectedOption.Item.Value == BatteryChargeMode.Custom)
                {
                    CustomChargeModeOption customChargeModeOption = (CustomChargeModeOption)selectedOption.Item;

                    try
                    {
                        // Set start and stop in an order that keeps them valid
                        if (CustomChargeModeValue.Start > customChargeModeOption.Start)
                        {
                            // Convert.ToInt16 rounds a double to the nearest whole number, with
                            // ties to even (50.5 becomes 50). It throws OverflowException outside
                            // the Int16 range. Any exception here lands in the catch below, and
                            // the charge mode is still set afterwards.
                            customChargeModeOption.Stop = Convert.ToInt16(CustomChargeModeValue.Stop);
                            customChargeModeOption.Start = Convert.ToInt16(CustomChargeModeValue.Start);
                        }
                        else
                        {
                            customChargeModeOption.Start = Convert.ToInt16(CustomChargeModeValue.Start);
                            customChargeModeOption.Stop = Convert.ToInt16(CustomChargeModeValue.Stop);
                        }
                    }
                    catch (Exception chargeModeException)
                    {
                        // Catch exceptions from WMI and invalid values from WMI
                        App.ProcessError(chargeModeException, "GUI-BVM8");
                    }
                }

                try
                {
                    // Set charge mode on the battery and read back the active mode
                    _info.ChargeMode = selectedOption.Item;
                    // The mode is read back rather than assumed, so ChargeMode shows what the
                    // battery reports. If the write or read throws, ChargeMode keeps the user's
                    // selection.
                    ChargeMode = _info.ChargeMode.Value;

                }
                catch (Exception chargeMode)
                {
                    // Catch exceptions from WMI and invalid values from WMI
                    App.ProcessError(chargeMode, "GUI-BVM5");
                }
            }
        }

        /// <summary>
        /// Conditional execution of the save command
        /// </summary>
        /// <returns>True / False predicate value</returns>
        private bool CanSaveChargeMode()
        {
            // Default return value
            var returnValue = false;

            // Stay safe since this code uses COM-interop
            try
            {
                // BatteryInfo must not be null
                if (_info == null)
                {
                    return returnValue;
                }

                // No charge mode selected
                if (ChargeMode == 0)
                {
                    return returnValue;
                }

                // Get the selected option
                SelectionItem<BatteryChargeModeOption, BatteryChargeMode> selectedOption = 
                    AvailableChargeModes.FirstOrDefault(option => option.Value == ChargeMode);

                // The chosen option must not be null
                if (selectedOption == null)
                {
                    return returnValue;
                }

                // Allow modification
                returnValue = true;
            }
            catch (Exception chargeModeException)
            {
                // Catch exceptions from WMI and invalid values from WMI
                App.ProcessError(AppErrorType.Error, chargeModeException, "GUI-BVM6",false);
            }

            // Any exception while checking leaves saving disabled.
            return returnValue;
        }

        /// <summary>
        /// Open a charge mode selection dialog
        /// </summary>
        private void SelectChargeMode()
        {
            // If the view and viewmodel dont exist
            if (_lifespanSelect == null)
            {
                // Create a new view
                _lifespanSelect = new SelectLifespanPopup();

                // Set the data context to the viewmodel
                _lifespanSelect.DataContext = this;

                // The popup is created once with this viewmodel as its DataContext and reused
                // afterwards, so values edited in it, including custom start and stop, stay across
                // openings.
                MainWindow.ShowPopupDialog(_lifespanSelect);
            }
            else
            {
                // Show the dialog
                _lifespanSelect.Popup.Show();
            }
        }
        #endregion

        /// <summary>
        /// Updates the values of battery state that might change over use - charging / charge level
        /// </summary>
        /// <returns>True if there any state change in battery</returns>
        public bool UpdateChargeValues()
        {
            // Default return value
            bool returnValue = false;

            // Is battery info supported
            if (_info != null)
            {
                try
                {
                    // Check do we change battery state to detect a change
                    returnValue = (Charge != _info.ChargeLevel || IsCharging != _info.IsCharging);

                    // Set the new values for battery state
                    Charge = _info.ChargeLevel;
                    IsCharging = _info.IsCharging;
                }
                catch (Exception generalException)
                {
                    // Catch exceptions from WMI and invalid values from WMI
                    App.ProcessError(AppErrorType.Error, generalException, "GUI-BVM7",false);
                }
            }
            // False when info is null, or when the read throws before the comparison.
            return returnValue;
        }
    }
}
