/*
 * Keeps the battery window's state in step with a battery provider: up to six battery slots, the
 * system charge text, and the charging and adapter flags. Provider events and the refresh command
 * stamp a timestamp and start a one-shot timer. That timer waits until a quiet period has passed,
 * then reloads the batteries into the slots and recomputes the power state. Unless
 * ZeroBatteriesPresent is then set, a second timer repeats the power-state update about once a
 * second. Application shutdown stops both timers and drops the provider, so any later load does
 * nothing.
 */
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;
using TorritixPowerExtLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.ViewModels
{
    /// <summary>
    /// Represents the MainWindow.xaml
    /// </summary>
    internal class MainViewModel : Common.Framework.ViewModels.ViewModel
    {
        #region Constructors

        /// <summary>
        /// Connects to the provider and its events, sets up the charge polling and starts the first load.
        /// </summary>
        public MainViewModel()
        {
            // Two separate locks: _powerlock pairs power-state updates with the shutdown stop,
            // while _batterylock guards the _batteryTicks timestamp shared by the event handlers
            // and the refresh timer.
            _powerlock = new Object();
            _batterylock = new Object();

            _provider = new BatteryInfoProvider();
            _provider.OnBatteryAdded += Provider_OnBatteryAdded;
            _provider.OnBatteryRemoved += Provider_OnBatteryRemoved;
            _provider.OnBatteryHealthStateChanged += Provider_OnBatteryHealthStateChanged;

            // Polls charge values about once a second; it starts only after a load finds
            // batteries, and it is stopped whenever a battery is added or removed.
            _powerRefresh = new DispatcherTimer();
            _powerRefresh.Interval = TimeSpan.FromMilliseconds(1024);
            _powerRefresh.Tick += UpdateSystemPowerState;

            // Shutdown stops both timers and clears _provider.
            App.OnShutdown += OnApplicationShutdown;

            lock (_batterylock)
            {
                // Stamping the time here makes the first load wait its full delay, just like a
                // refresh started by an event.
                _batteryTicks = Environment.TickCount;
            }

            // Uses the default 1024 ms delay with 512 ms ticks; a tick at about 1024 ms elapsed
            // still counts as too early, so the first load comes on roughly the third tick, near
            // 1536 ms.
            RefreshBatteryInformation();
        }

        #endregion Constructors

        ///////////////////////////////////////////////////////////////////////


        #region Members     

        private BatteryInfoProvider _provider;
        private DelegateCommand _OrderBatteryCommand;
        private DelegateCommand _BatteryInfoRefresh;
        private DispatcherTimer _powerRefresh;
        private Object _powerlock;
        private DispatcherTimer _batteryRefresh;
        private Object _batterylock;
        /// <summary>
        /// Environment.TickCount of the latest battery event or refresh request; each new event
        /// pushes a pending reload further out.
        /// </summary>
        private int _batteryTicks;

        /// <summary>
        /// Slots for up to six batteries; the Battery1..Battery6 setters stamp the slot number onto
        /// the view model's Id.
        /// </summary>
        private BatteryViewModel _battery1;
        private BatteryViewModel _battery2;
        private BatteryViewModel _battery3;
        private BatteryViewModel _battery4;
        private BatteryViewModel _battery5;
        private BatteryViewModel _battery6;

        #endregion Members


        ///////////////////////////////////////////////////////////////////////


        #region Properties        

        /// <summary>
        /// Gets or sets Battery1
        /// </summary>
        public BatteryViewModel Battery1
        {
            get
            {
                return _battery1;
            }
            set
            {
                if (value != null)
                {
                    // Overwrites whatever Id the view model arrived with, so Id always equals the
                    // slot number; UpdateSystemPowerState relies on this to raise the name of the
                    // right property.
                    value.Id = 1;
                }
                _battery1 = value;
                RaisePropertyChanged(() => Battery1);
            }
        }

        /// <summary>
        /// Gets or sets Battery2
        /// </summary>
        public BatteryViewModel Battery2
        {
            get
            {
                return _battery2;
            }
            set
            {
                if (value != null)
                {
                    value.Id = 2;
                }
                _battery2 = value;
                RaisePropertyChanged(() => Battery2);
            }
        }

        /// <summary>
        /// Gets or sets Battery3
        /// </summary>
        public BatteryViewModel Battery3
        {
            get
            {
                return _battery3;
            }
            set
            {
                if (value != null)
                {
                    value.Id = 3;
                }
                _battery3 = value;
                RaisePropertyChanged(() => Battery3);
            }
        }

        /// <summary>
        /// Gets or sets Battery4
        /// </summary>
        public BatteryViewModel Battery4
        {
            get
            {
                return _battery4;
            }
            set
            {
                if (value != null)
                {
                    value.Id = 4;
                }
                _battery4 = value;
                RaisePropertyChanged(() => Battery4);
            }
        }

        /// <summary>
        /// Gets or sets Battery5
        /// </summary>
        public BatteryViewModel Battery5
        {
            get
            {
                return _battery5;
            }
            set
            {
                if (value != null)
                {
                    value.Id = 5;
                }
                _battery5 = value;
                RaisePropertyChanged(() => Battery5);
            }
        }

        /// <summary>
        /// Gets or sets Battery6
        /// </summary>
        public BatteryViewModel Battery6
        {
            get
            {
                return _battery6;
            }
            set
            {
                if (value != null)
                {
                    value.Id = 6;
                }
                _battery6 = value;
                RaisePropertyChanged(() => Battery6);
            }
        }

        /// <summary>
        /// Text such as "87%", built from the provider's system charge level.
        /// </summary>
        private string _systemChargeLevel;
        public string SystemChargeLevel
        {
            get { return _systemChargeLevel; }
            set
            {
                _systemChargeLevel = value;
                RaisePropertyChanged(() => SystemChargeLevel);
            }
        }

        private PowerChargerState _powerStatus;
        /// <summary>
        /// Derived in UpdateSystemPowerState from IsSystemCharging and IsPowerAdapterConnected
        /// rather than read from the provider.
        /// </summary>
        public PowerChargerState PowerStatus
        {
            get { return _powerStatus; }
            set
            {
                _powerStatus = value;
                RaisePropertyChanged(() => PowerStatus);
            }
        }

        private bool _isSystemCharging;
        public bool IsSystemCharging
        {
            get { return _isSystemCharging;}
            set
            {
                _isSystemCharging = value;
                RaisePropertyChanged(() => IsSystemCharging);
            }
        }

        private bool _isPowerAdapterConnected;
        public bool IsPowerAdapterConnected
        {
            get { return _isPowerAdapterConnected; }
            set
            {
                _isPowerAdapterConnected = value;
                RaisePropertyChanged(() => IsPowerAdapterConnected);
            }
        }

        private bool _isSimulationMode;
        public bool IsSimulationMode
        {
            get { return _isSimulationMode; }
            set
            {
                _isSimulationMode = value;
                RaisePropertyChanged(() => IsSimulationMode);
            }
        }

        /// <summary>
        /// True when no batteries are reported or none of them has a health state set; while it is
        /// true, the power timer is not started.
        /// </summary>
        private bool _zeroBatteriesPresent;
        public bool ZeroBatteriesPresent
        {
            get { return _zeroBatteriesPresent; }
            set
            {
                _zeroBatteriesPresent = value;
                RaisePropertyChanged(() => ZeroBatteriesPresent);
            }
        }

        #endregion Properties


        ///////////////////////////////////////////////////////////////////////


        #region Methods

        private List<BatteryViewModel> Batteries
        {
            get
            {
                // Builds a fresh list of the occupied slots in slot order, skipping empty slots;
                // changing the list leaves the slots alone, but the view models in it are the same
                // objects.
                List<BatteryViewModel> batteries = new List<BatteryViewModel>();                

                if (Battery1 != null)
                {
                    batteries.Add(Battery1);
                }

                if (Battery2 != null)
                {
                    batteries.Add(Battery2);
                }

                if (Battery3 != null)
                {
                    batteries.Add(Battery3);
                }

                if (Battery4 != null)
                {
                    batteries.Add(Battery4);
                }

                if (Battery5 != null)
                {
                    batteries.Add(Battery5);
                }

                if (Battery6 != null)
                {
                    batteries.Add(Battery6);
                }

                return batteries;
            }

            // First clears every slot past the new count, then fills the slots from the start of
            // the list; elements beyond the sixth are dropped. For example, going from three
            // batteries to one nulls Battery2..Battery6 and puts element 0 in Battery1 with Id 1.
            set
            {
                int batteryCount = value.Count();

                if (batteryCount < 1)
                {
                    Battery1 = null;
                }

                if (batteryCount < 2)
                {
                    Battery2 = null;
                }

                if (batteryCount < 3)
                {
                    Battery3 = null;
                }

                if (batteryCount < 4)
                {
                    Battery4 = null;
                }

                if (batteryCount < 5)
                {
                    Battery5 = null;
                }

                if (batteryCount < 6)
                {
                    Battery6 = null;
                }

                if (batteryCount >= 1)
                {
                    Battery1 = value.ElementAt(0);
                }

                if (batteryCount >= 2)
                {
                    Battery2 = value.ElementAt(1);
                }

                if (batteryCount >= 3)
                {
                    Battery3 = value.ElementAt(2);
                }

                if (batteryCount >= 4)
                {
                    Battery4 = value.ElementAt(3);
                }

                if (batteryCount >= 5)
                {
                    Battery5 = value.ElementAt(4);
                }

                if (batteryCount >= 6)
                {
                    Battery6 = value.ElementAt(5);
                }
            }
        }

        /// <summary>
        /// Timer Tick adapter for the parameterless overload.
        /// </summary>
        private void UpdateSystemPowerState(object sender, EventArgs ea)
        {
            UpdateSystemPowerState();
        }

        private void UpdateSystemPowerState()
        {
            // Shutdown takes the same lock before stopping the timer, so the two do not
            // interleave.
            lock (_powerlock)
            {
                bool isCharging = false;

                foreach (BatteryViewModel battery in this.Batteries)
                {
                    // Batteries without a health state count as absent: they are neither refreshed
                    // nor counted toward charging.
                    if (battery.Health != BatteryHealthState.NotSet)
                    {
                        if (battery.UpdateChargeValues())
                        {
                            // Because Id equals the slot number, a change in slot 2 raises
                            // "Battery2" and rebinds that slot.
                            RaisePropertyChanged(string.Format("Battery{0}", battery.Id));
                        }

                        // A single charging battery is enough to mark the whole system as
                        // charging.
                        if (!isCharging && battery.IsCharging)
                        {
                            isCharging = true;
                        }
                    }
                }

                // Provider read failures are reported without ending the update; whichever
                // property was not yet updated keeps its previous value.
                try
                {
                    IsPowerAdapterConnected = this._provider.IsPluggedIn;
                    // For example, a level of 87 becomes "87%".
                    SystemChargeLevel = string.Format("{0}%", _provider.SystemChargeLevel);
                }
                catch (Exception ex)
                {
                    App.ProcessError(AppErrorType.Error, ex, "GUI-MVM4", false);
                }

                IsSystemCharging = isCharging;

                // Charging takes priority over the adapter flag; a connected adapter with no
                // charging battery maps to Unknown, and no adapter maps to BatteryPower.
                if (IsSystemCharging)
                {
                    PowerStatus = PowerChargerState.ACPowerCharging;
                }
                else if (IsPowerAdapterConnected)
                {
                    // Our model didn't have a "ACPowerNotCharging" so overloading w/ "Unknown"
                    PowerStatus = PowerChargerState.Unknown;
                }
                else
                {
                    PowerStatus = PowerChargerState.BatteryPower;
                }
            }
        }

        /// <summary>
        /// Loads the battery information from provider into viewmodels
        /// </summary>
        private void LoadBatteryInformation()
        {
            // _provider is cleared on shutdown, so a refresh tick that fires afterwards does
            // nothing.
            if (_provider == null)
            {
                return;
            }

            // With no batteries reported, the slots are cleared and ZeroBatteriesPresent is set.
            if (_provider.BatteryCount > 0)
            {
                dynamic info = null;
                BatteryInformationFeatures availableInfoFeatures = BatteryInformationFeatures.BatteryInfoSupportUnknown;

                // If the battery list read fails, info stays null and the slots and
                // ZeroBatteriesPresent keep their previous values; if only the features read
                // fails, the batteries load with BatteryInfoSupportUnknown.
                try
                {
                    info = _provider.BatteryInformation;
                    availableInfoFeatures = _provider.AvailableBatteryInformationFeatures;
                }
                catch (Exception ex)
                {
                    App.ProcessError(AppErrorType.FatalError, ex, "GUI-MVM1");
                }

                if (info != null)
                {
                    List<BatteryViewModel> batteries = new List<BatteryViewModel>();

                    foreach(dynamic battery in info)
                    {
                        // Each element must be a BatteryInfo; a failed cast throws here, outside
                        // the try.
                        BatteryInfo batteryInfo = (BatteryInfo)battery;
                        BatteryViewModel batteryVm = new BatteryViewModel(batteryInfo);
                        // Assigning local var because we don't have this information until we iterate over
                        // batteries. Also no info on battery model
                        batteryVm.SupportedInfoFeatures = availableInfoFeatures;
                        batteries.Add(batteryVm);
                    }

                    // Sorts from lowest to highest
                    batteries.Sort(delegate(BatteryViewModel lower, BatteryViewModel higher)
                    {
                        // Subtraction comparer, negative when lower.Id is smaller; for example,
                        // Ids 3, 1, 2 sort to 1, 2, 3 before the slot setters renumber them 1..n.
                        return lower.Id - higher.Id;
                    });

                    // Computed before the slots are assigned; an empty info sequence also gives
                    // true, because All holds for an empty list.
                    ZeroBatteriesPresent = batteries.All(battery => battery.Health == BatteryHealthState.NotSet);
                    // The Batteries setter places the sorted list into slots and renumbers it.
                    Batteries = batteries;
                }
            }
            else
            {
                ZeroBatteriesPresent = true;
                Batteries = new List<BatteryViewModel>();
            }
        }

        /// <summary>
        /// Starts a timer to initiate a refresh of battery information
        /// </summary>
        private void RefreshBatteryInformation(int msDelay = 1024)
        {
            // IsWorking stays true until the timer's load has run.
            App.IsWorking = true;

            // Each call replaces the field with a new timer; callers start one only when the
            // current timer is disabled, and the tick handler disables whatever timer the field
            // then holds.
            _batteryRefresh = new DispatcherTimer();
            // Checks twice a second whether the quiet period has passed; msDelay is the quiet time
            // required, not the tick interval.
            _batteryRefresh.Interval = TimeSpan.FromMilliseconds(512);
            _batteryRefresh.Tick += delegate(object d, EventArgs e)
            {
                lock (_batterylock)
                {
                    // Debounce: events that keep resetting _batteryTicks keep this tick returning
                    // early. With msDelay 2048, a load needs more than 2048 ms without events,
                    // typically the fifth tick after the last event.
                    if (Environment.TickCount - _batteryTicks <= msDelay)
                    {
                        return;
                    }
                }

                LoadBatteryInformation();
                UpdateSystemPowerState();

                // Polling resumes only when batteries with health are present, since add and
                // remove events stopped it.
                if (!_zeroBatteriesPresent)
                {
                    _powerRefresh.Start();
                }

                App.IsWorking = false;

                // One-shot: disabling after the load lets the next event start a new refresh.
                _batteryRefresh.IsEnabled = false;
            };

            _batteryRefresh.Start();
        }

        private void Provider_OnBatteryRemoved()
        {
            lock (_batterylock)
            {
                // Stops polling so the old slot view models are not updated while a reload is
                // pending.
                _powerRefresh.Stop();
                Batteries.ForEach(
                   delegate(BatteryViewModel battery)
                   {
                       // Flags the current view models before the reload replaces them with new
                       // instances.
                       battery.IsNewInstancePending = true;
                   });
                // Resetting the timestamp postpones a refresh that is already waiting, so a burst
                // of events ends in one reload.
                _batteryTicks = Environment.TickCount;
            }

            // Only one refresh waits at a time; if one is already pending, its own delay stays in
            // effect and only the timestamp moves.
            if (!_batteryRefresh.IsEnabled)
            {
                // Removal waits for 2048 ms without events before reloading.
                RefreshBatteryInformation(2048);
            }
        }

        private void Provider_OnBatteryAdded()
        {
            lock (_batterylock)
            {
                // Mirrors the removal handler: stop polling, flag the view models, restamp, and
                // wait 2048 ms.
                _powerRefresh.Stop();
                Batteries.ForEach(
                   delegate(BatteryViewModel battery)
                   {
                       battery.IsNewInstancePending = true;
                   });
                _batteryTicks = Environment.TickCount;
            }

            if (!_batteryRefresh.IsEnabled)
            {
                RefreshBatteryInformation(2048);
            }
        }

        private void Provider_OnBatteryHealthStateChanged()
        {
            lock (_batterylock)
            {
                // Health changes and the refresh command only move the timestamp; polling keeps
                // running and the view models are not flagged.
                _batteryTicks = Environment.TickCount;
            }

            if (!_batteryRefresh.IsEnabled)
            {
                // A shorter 512 ms quiet period than for add or remove.
                RefreshBatteryInformation(512);
            }
        }

        private void OnApplicationShutdown(object sender, System.EventArgs ea)
        {
            if (_powerRefresh != null)
            {
                lock (_powerlock)
                {
                    // Make sure there are no rogue threads
                    _powerRefresh.Stop();
                }
            }

            // A pending battery refresh would otherwise restart the power timer after shutdown.
            if (_batteryRefresh != null)
            {
                _batteryRefresh.Stop();
            }

            // Loosely couplied so make sure we can't end up in a stale state
            _provider = null;
        }

        private void LaunchOrderBatteryUrl()
        {
            // Declared outside the try so the catch can attach it; it stays empty if the provider
            // read fails.
            string urlString = string.Empty;

            try
            {
                urlString = _provider.OrderBatteryUrl;

                // A null or empty URL does nothing and reports no error.
                if (!string.IsNullOrEmpty(urlString))
                {
                    // Cover both YYY.YYY.YYY.YYY and FQDN formats of URL's
                    if (Regex.IsMatch(urlString, @"^(((http|https)://)|www\.)+([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?")
                        || Regex.IsMatch(urlString, @"^(mailto\:)+([a-zA-Z0-9_\.]+)@([a-zA-Z0-9_\.\-]+)\.([A-Za-z]{2,4})+?"))
                    {
                        // Only strings that match the web pattern (an http, https or www prefix
                        // with a dotted host) or the mailto pattern are passed to Process.Start.
                        Process.Start(urlString);
                    }
                    else
                    {    
                        string error = "String " + urlString + " is not a valid link";
                        // A string that matches neither pattern becomes an error in the same
                        // reporting path as provider failures.
                        throw new Exception(error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Attaching the URL to the exception data lets the report show which value was
                // rejected.
                ex.Data.Add("URL", urlString);
                App.ProcessError(ex, "GUI-MVM3");
            }
        }

        #endregion Methods        


        ///////////////////////////////////////////////////////////////////////


        #region Commands

        public ICommand OrderBatteryCommand
        {
          get
          {
            if (_OrderBatteryCommand == null)
            {
              // Created on first access and then cached, so every binding gets the same command
              // instance.
              _OrderBatteryCommand = new DelegateCommand(LaunchOrderBatteryUrl);
            }

            return _OrderBatteryCommand;
          }
        }

        public ICommand BatteryRefreshCommand
        {
          get
          {
            if (_BatteryInfoRefresh == null)
            {
              // The refresh command reuses the health-change handler: it restamps the time and
              // starts a 512 ms refresh unless one is already waiting.
              _BatteryInfoRefresh = new DelegateCommand(Provider_OnBatteryHealthStateChanged);
            }

            return _BatteryInfoRefresh;
          }
        }

        #endregion Commands  
    }
}
