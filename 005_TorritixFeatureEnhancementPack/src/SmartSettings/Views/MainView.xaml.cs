/*
 * Runs the settings app's main window, which lives mostly hidden behind a system tray icon and
 * appears near the taskbar when asked for. The window has a fixed base size of 353 by 426, scaled
 * down in steps of 0.1 when the work area is too small. It slides between a front page and an edit
 * page in a transition presenter. A WMI watcher on a registry value lets another process close it.
 * ShowInTaskbar doubles as the hide-or-exit switch: OnExpand sets it true, so Close only hides the
 * window, while OnExit clears it first, so OnClosing does the real cleanup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;

using WinForms = System.Windows.Forms;

using PropertyChangedHandler = Torritix.FeatureEnhancementPack.Common.Framework.Domain.PropertyChangedHandler<Torritix.FeatureEnhancementPack.Common.Framework.ViewModels.ViewModel>;
using EventArgs = System.EventArgs;

using ViewModel = Torritix.FeatureEnhancementPack.Common.Framework.ViewModels.ViewModel;

using TranslateTransition = Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter.TranslateTransition;
using Transition = Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter.Transition;

using DWM = Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper.Dwm;
using DwmMargins = Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper.DwmMargins;
using DwmEventArgs = Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper.DwmEventArgs;
using DwmEventHandler = Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper.DwmEventHandler;

using Torritix.FeatureEnhancementPack.Common.Framework.Domain;

using BelsaZa;
using System.IO;
using Torritix.FeatureEnhancementPack.SmartSettings.ViewModels;

using Torritix.FeatureEnhancementPack.SmartSettings.Domain;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility;

namespace Torritix.FeatureEnhancementPack.SmartSettings.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Defaults to 1. Every change runs ScaleFactorChanged, which resizes the window. The
        /// snapping in the CLR setter below applies only when the value goes through that setter,
        /// not through SetValue or a binding.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty =
            DependencyProperty.Register("ScaleFactor", typeof(double), typeof(MainView), new FrameworkPropertyMetadata((double)1, ScaleFactorChanged));

        public double ScaleFactor
        {
            get
            {
                return (double)GetValue(ScaleFactorProperty);
            }
            set
            {
                // Zero or negative values are ignored and the current scale is kept. Other values
                // snap down to the tenth below, clamped to 0.5..1.0. For example, 1.3 becomes 1.0,
                // 0.87 becomes 0.8 and 0.42 becomes 0.5.
                if (value > 0)
                {
                    // limit the sizes of the UI so it fits
                    if (value >= 1.0) value = 1.0;
                    else if (value >= 0.9) value = 0.9;
                    else if (value >= 0.8) value = 0.8;
                    else if (value >= 0.7) value = 0.7;
                    else if (value >= 0.6) value = 0.6;
                    else value = 0.5;

                    SetValue(ScaleFactorProperty, value);
                }
            }
        }

        private static void ScaleFactorChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
        {
            MainView instanceAsWindow = instance as MainView;
            if (instanceAsWindow != null)
            {
                // Derives the size from the base 353x426. At 0.8 this gives 282.4 x 340.8.
                double newScale = (double)args.NewValue;
                instanceAsWindow.Width = 353.0 * newScale;
                instanceAsWindow.Height = 426.0 * newScale;
                // Setting Min and Max equal to the new size fixes the window at exactly this size,
                // so the user cannot resize it.
                instanceAsWindow.MinWidth = instanceAsWindow.Width;
                instanceAsWindow.MinHeight = instanceAsWindow.Height;
                instanceAsWindow.MaxHeight = instanceAsWindow.Height;
                instanceAsWindow.MaxWidth = instanceAsWindow.Width;
            }
        }

        public void PositionWindow(bool useActual = true)
        {
            // Gap kept between the window and the work area edges, in WPF units.
            double margin = 8; // 8 pixels from border
            AppBarInfo appbar = new AppBarInfo();
            // The call also fills appbar, whose Edge is read below to choose the corner.
            System.Drawing.Point p = SysTrayUtility.GetTrayLocation(appbar);

            // The constructor passes false because ActualWidth and ActualHeight are still 0 before
            // the first layout.
            double w = useActual ? ActualWidth : Width;
            double h = useActual ? ActualHeight : Height;

            // Shrinks only from full scale, so a scale already lowered is not recomputed. Example:
            // with a work area 400 high and h = 426, 400 / 434 is about 0.92. That snaps to 0.9,
            // giving 317.7 x 383.4.
            if (ScaleFactor == 1.0 && SystemParameters.WorkArea.Height < h + margin)
            {
                // resize UI to fit vertically
                ScaleFactor = SystemParameters.WorkArea.Height / (h + margin);
                // get new reading here
                w = useActual ? ActualWidth : Width;
                // The sizes are re-read because ScaleFactorChanged has just changed Width and
                // Height.
                h = useActual ? ActualHeight : Height;
            }

            // A taskbar at the top puts the window in the top-right corner, and one on the left
            // puts it bottom-left. Bottom, right or any other edge value puts it bottom-right.
            if (appbar.Edge == AppBarInfo.ScreenEdge.Top)
            {
                Top = SystemParameters.WorkArea.Top + margin;
                Left = SystemParameters.WorkArea.Right - w - margin;
            }
            else if (appbar.Edge == AppBarInfo.ScreenEdge.Left)
            {
                Top = SystemParameters.WorkArea.Bottom - h - margin;
                Left = SystemParameters.WorkArea.Left + margin;
            }
            else
            {
                Top = SystemParameters.WorkArea.Bottom - h - margin;
                Left = SystemParameters.WorkArea.Right - w - margin;
            }
        }

        private bool _loaded;
        private WinForms.NotifyIcon _trayIcon;
        private MainViewModel _mainViewModel;
        private EditSettingsView _editSettingsView;
        private FrontPageView _frontPageView;
        private DispatcherTimer _cursorChangeTimer;
        private TranslateTransition _translateTransition;

        /// <summary>
        /// The order matters. The front page goes into ViewTransitionPresenter only after
        /// InitializeComponent has created that XAML element. The tray icon must exist before
        /// Loaded assigns the DataContext, because OnDataContextChanged calls UpdateNotifyIcon on
        /// it.
        /// </summary>
        public MainView()
        {
            _loaded = false;
            _cursorChangeTimer = null;
            _autoExitWatcher = null;
            _translateTransition = new TranslateTransition { Duration = new Duration(TimeSpan.FromMilliseconds(200)) };
            _editSettingsView = new EditSettingsView();
            InitializeComponent();

            _frontPageView = new FrontPageView();
            ViewTransitionPresenter.Content = _frontPageView;

            DataContextChanged += OnDataContextChanged;

            // Uses Width and Height, since the window has not been measured yet.
            PositionWindow(false);

            InitializeNotifyIcon();
            Loaded += MainView_Loaded;
            StateChanged += MainView_StateChanged;
            App.Instance.WorkingStateChanged += OnApplicationIsWorkingChanged;
        }

        /// <summary>
        /// Any restore out of minimized assigns the unscaled base size. The Min and Max limits set
        /// by ScaleFactorChanged still cap the size WPF actually uses. OnExpand then repositions
        /// and shows the window.
        /// </summary>
        private void MainView_StateChanged(object sender, EventArgs e)
        {
            if (WindowState != WindowState.Minimized)
            {
                Width = 353;
                Height = 426;
                OnExpand(sender, e);
            }
        }

        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {
            // Guard so the view model and the WMI watcher are not created a second time if Loaded
            // is raised again.
            if (_loaded) return;

            ShowInTaskbar = false;
            
            // Assigning the DataContext triggers OnDataContextChanged, which wires up the front
            // page, the tray icon and the edit transition.
            DataContext = new MainViewModel();
            // A stored value of 0, which is also the default, means no saved scale, so the current
            // one is kept.
            double scalefactor = App.ReadSetting<double>("ScaleFactor", 0, false);
            if (scalefactor != 0) ScaleFactor = scalefactor;

            try
            {
                // WQL string literals need backslashes doubled, so
                // SOFTWARE\Torritix\FeatureEnhancementPack goes in as
                // SOFTWARE\\Torritix\\FeatureEnhancementPack. The event fires on any change to
                // that single value.
                string watchquery = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", 
                    REG_AUTOEXIT_HIVE, REG_AUTOEXIT_KEYPATH.Replace("\\", "\\\\"), REG_AUTOEXIT_VALUENAME);
                WqlEventQuery registryChangeQuery = new WqlEventQuery(watchquery);
                _autoExitWatcher = new ManagementEventWatcher(registryChangeQuery);
                _autoExitWatcher.EventArrived += new EventArrivedEventHandler(OnAutoExit);
                _autoExitWatcher.Start();
            }
            catch (Exception ex)
            {
                // With the watcher null, OnClosing skips stopping it and the app runs on without
                // remote exit. The failure is logged with a localized message.
                _autoExitWatcher = null;
                string message = this.FindResource("localSmartSettingErrorAutoExitWatcher").ToString();
                App.TryWriteLogText(message, ex, "GUI-MV1", EventLogEntryType.Error);
            }

            _loaded = true;
        }

        /// <summary>
        /// Shared by the tray Open item, tray clicks and restore from minimized. Setting
        /// ShowInTaskbar to true marks the window as shown, so a later header Close hides it
        /// instead of exiting.
        /// </summary>
        void OnExpand(object sender, EventArgs e)
        {
            WindowState = WindowState.Normal;
            PositionWindow();
            Show();
            ShowInTaskbar = true;
            Activate();
            
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Expects DataContext to be a MainViewModel, which MainView_Loaded assigns.
            _mainViewModel = (MainViewModel)DataContext;

            // Set the DataContext 
            _frontPageView.DataContext = _mainViewModel.FrontPageViewModel;
            // Front page busy reports go to the App-level working flag. This window listens to
            // App's WorkingStateChanged, subscribed in the constructor, to show the wait cursor.
            _mainViewModel.FrontPageViewModel.SetWorking = working => App.Instance.IsWorking = working;

            // Set-up notify icon from model values
            UpdateNotifyIcon();

            // Hook up notification handler
            PropertyChangedHandler handler = new PropertyChangedHandler(_mainViewModel.FrontPageViewModel);
            // Only changes to IsSmartSettingsOn refresh the tray icon and tooltip through this
            // handler.
            handler.RegisterHandler( 
                () => _mainViewModel.FrontPageViewModel.IsSmartSettingsOn, 
                OnIsSmartSettingsOnChanged);

            // Hook-up events
            _mainViewModel.TransitionToEdit += OnTransitionToEdit;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        /// <summary>
        /// The menu runs Open (bold), separator, Run at start (checkable), Reset, Help, separator,
        /// Exit. Labels come from the app's localized resources. The icon image itself is set later
        /// by UpdateNotifyIcon.
        /// </summary>
        private void InitializeNotifyIcon()
        {
            // Create the context menu strip
            WinForms.ContextMenuStrip trayMenuStrip = new WinForms.ContextMenuStrip() { ShowImageMargin = false, ShowCheckMargin = true, TabStop = true };

            WinForms.ToolStripMenuItem trayStripItem = new WinForms.ToolStripMenuItem();
            trayStripItem.Text = App.Current.Resources["localMenuOpen"].ToString();
            trayStripItem.Font = new System.Drawing.Font(trayMenuStrip.Font, System.Drawing.FontStyle.Bold);
            trayStripItem.Click += OnExpand;
            trayMenuStrip.Items.Add(trayStripItem);

            WinForms.ToolStripSeparator trayStripSeparator = new WinForms.ToolStripSeparator();
            trayMenuStrip.Items.Add(trayStripSeparator);

            trayStripItem = new WinForms.ToolStripMenuItem();
            trayStripItem.Text = App.Current.Resources["localMenuRunAtStart"].ToString(); 
            trayStripItem.CheckOnClick = true;
            // Starts from the current App.StartupAtLogon. CheckOnClick toggles the check on each
            // click, which raises CheckedChanged, and that writes the new state back.
            trayStripItem.Checked = App.StartupAtLogon;
            trayStripItem.CheckedChanged += RunAtStart_CheckedChanged;
            trayMenuStrip.Items.Add(trayStripItem);

            trayStripItem = new WinForms.ToolStripMenuItem();
            trayStripItem.Text = App.Current.Resources["localMenuReset"].ToString(); 
            trayStripItem.Click += ResetPopupMessages_Click;
            trayMenuStrip.Items.Add(trayStripItem);

            trayStripItem = new WinForms.ToolStripMenuItem();
            trayStripItem.Text = App.Current.Resources["localMenuHelp"].ToString();
            trayStripItem.Click += OnDisplayHelp;
            trayMenuStrip.Items.Add(trayStripItem);

            trayStripSeparator = new WinForms.ToolStripSeparator();
            trayMenuStrip.Items.Add(trayStripSeparator);

            trayStripItem = new WinForms.ToolStripMenuItem();
            trayStripItem.Text = App.Current.Resources["localMenuExit"].ToString();
            trayStripItem.Click += OnExit;
            trayMenuStrip.Items.Add(trayStripItem);

            _trayIcon = new WinForms.NotifyIcon();
            _trayIcon.Text = Title;
            _trayIcon.ContextMenuStrip = trayMenuStrip;
            _trayIcon.Visible = true;
            _trayIcon.MouseClick += OnTrayIconSingleClick;
            _trayIcon.MouseDoubleClick += OnTrayIconDoubleClick;
        }

        private void ContextMenuStrip_Leave(object sender, EventArgs e)
        {
            _trayIcon.ContextMenuStrip.Hide();
        }

        private void OnTrayIconSingleClick(object sender, WinForms.MouseEventArgs args)
        {
            // Only the left button expands the window; the right button is left to the
            // NotifyIcon's context menu.
            if (args.Button == WinForms.MouseButtons.Left)
            {
                OnExpand(sender, args);
            }
        }

        private void ResetPopupMessages_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure is logged with its message only, and the menu action simply does
                // nothing.
                App.ClearSettings();
            }
            catch (Exception ex)
            {
                App.TryWriteLogText(ex.Message, EventLogEntryType.Error);
            }
        }

        private void RunAtStart_CheckedChanged(object sender, EventArgs e)
        {
            WinForms.ToolStripMenuItem senderItem = sender as WinForms.ToolStripMenuItem;
            if (senderItem != null)
            {
                // Copies the menu item's new check state into App.StartupAtLogon.
                if (senderItem.Checked == true)
                    App.StartupAtLogon = true;
                else
                    App.StartupAtLogon = false;
            }
        }

        //
        // Show/hide UI with window
        //
        private void OnTrayIconDoubleClick(object sender, WinForms.MouseEventArgs args)
        {
            // A double-click also raises MouseClick first, so OnExpand can run twice. It only
            // shows and activates the window, so a second call does no harm.
            if (args.Button == WinForms.MouseButtons.Left)
                OnExpand(sender, args);
        }

        private void Header_Drag(object sender, EventArgs e)
        {
            // WPF's DragMove needs the left mouse button to be down, or it throws
            // InvalidOperationException.
            DragMove();
        }

        private void Header_Minimize(object sender, EventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Header_Close(object sender, EventArgs e)
        {
            Close();
        }

        private void OnExit(object sender, EventArgs e)
        {
            // Clearing ShowInTaskbar before Close is what sends OnClosing down the real shutdown
            // path instead of hiding.
            ShowInTaskbar = false;
            Close();
        }

        /// <summary>
        /// Together these name the watched value
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\FeatureEnhancementPack\ShutDown.
        /// </summary>
        const string REG_AUTOEXIT_HIVE = "HKEY_LOCAL_MACHINE";
        const string REG_AUTOEXIT_KEYPATH = @"SOFTWARE\Torritix\FeatureEnhancementPack";
        const string REG_AUTOEXIT_VALUENAME = "ShutDown";
        private ManagementEventWatcher _autoExitWatcher;
        private void OnAutoExit(object sender, EventArrivedEventArgs e) 
        {
            // WMI raises this on a background thread for any change to the value. The value is
            // re-read, and only true triggers exit, which BeginInvoke marshals to the UI thread.
            string fullname = string.Format(@"{0}\{1}\{2}", REG_AUTOEXIT_HIVE, REG_AUTOEXIT_KEYPATH, REG_AUTOEXIT_VALUENAME);
            bool shutdown = App.ReadSetting<bool>(fullname, false, true);
            if (shutdown)
                this.Dispatcher.BeginInvoke(new EventHandler(OnExit), sender, new System.EventArgs());
        }

        protected override void OnClosing (CancelEventArgs e)
        {
            // Each cleanup step has its own try, so one failing does not stop the others.
            // base.OnClosing runs only on this real exit path.
            if (!(ShowInTaskbar)) // do not ignore when exiting
            {
                // remove registry watcher for cross feature exit
                if (_autoExitWatcher != null)
                {
                    try
                    {
                        _autoExitWatcher.Stop();
                    }
                    catch { }
                }

                // Instruct view model to dispose of settings 
                try
                {
                    ((FrontPageViewModel)_frontPageView.DataContext).ApplicationShutdown.Invoke(this, new EventArgs());
                }
                catch { }

                // Dispose of notifyIcon object
                try
                {
                    // Hiding the icon keeps a stale tray icon from lingering after the process
                    // ends.
                    if (_trayIcon != null) _trayIcon.Visible = false;
                }
                catch { }

                base.OnClosing(e);
            }
            else
            {
                // Cancelling keeps the window object and tray icon alive. The window is hidden and
                // ShowInTaskbar is reset until the next OnExpand.
                e.Cancel = true;
                Hide();
                ShowInTaskbar = false;
            }
        }

        private void OnIsSmartSettingsOnChanged(object _)
        {
            UpdateNotifyIcon();
        }

        private void OnApplicationIsWorkingChanged(object sender, EventArgs<bool> e)
        {
            // The wait cursor appears only after 384 ms, so short operations do not flicker it.
            // The tick handler disables the timer, making it fire once.
            if (e.Data)
            {
                _cursorChangeTimer = new DispatcherTimer(DispatcherPriority.Send);
                _cursorChangeTimer.Interval = TimeSpan.FromMilliseconds(384);
                _cursorChangeTimer.Tick += (_, __) =>
                {
                    _cursorChangeTimer.IsEnabled = false;

                    Mouse.OverrideCursor = Cursors.Wait;
                };
                _cursorChangeTimer.Start();
            }
            else
            {
                // When work ends, a pending timer is stopped before it fires and any wait cursor
                // override is cleared.
                if (_cursorChangeTimer != null)
                {
                    _cursorChangeTimer.IsEnabled = false;
                    _cursorChangeTimer = null;
                }

                Mouse.OverrideCursor = null;
            }
        }

        private void UpdateNotifyIcon()
        {
            // set notify icon from this model state
            string icon = _mainViewModel.FrontPageViewModel.IsSmartSettingsOn ? "icon_on" : "icon";
            // Icon name "icon_on" when smart settings are on, otherwise "icon". The tooltip is
            // rebuilt from Title each time so lines do not pile up.
            _trayIcon.Icon = App.GetIcon(icon);

            _trayIcon.Text = Title;

            // An airplane mode line is added on its own. After it at most one of outdoor,
            // presentation or video is added, in that priority. With airplane and presentation
            // both on, the tooltip reads Title, then Airplane, then Presentation, one per line.
            if (_mainViewModel.FrontPageViewModel.IsSmartSettingsOn)
            {
                try
                {
                    if (_mainViewModel.FrontPageViewModel.IsAirplaneModeOn)
                    {
                        _trayIcon.Text += System.Environment.NewLine + App.Current.Resources["localAirplaneMode"].ToString();
                    }

                    if (_mainViewModel.FrontPageViewModel.IsOutdoorsModeOn)
                    {
                        _trayIcon.Text += Environment.NewLine + App.Current.Resources["localOutdoorMode"].ToString();
                    }
                    else if (_mainViewModel.FrontPageViewModel.IsPresentationModeOn)
                    {
                        _trayIcon.Text += Environment.NewLine + App.Current.Resources["localPresentationMode"].ToString();
                    }
                    else if (_mainViewModel.FrontPageViewModel.IsVideoModeOn)
                    {
                        _trayIcon.Text += Environment.NewLine + App.Current.Resources["localVideoMode"].ToString();
                    }
                }
                catch 
                {
                    // NotifyIcon.Text throws ArgumentException past its length limit; this falls
                    // back to the bare title.
                    _trayIcon.Text = Title; 
                }
            }

        }

        private void OnTransitionToEdit(object sender, EventArgs<SettingTypeCodes, SmartSettingsProvider> e)
        {
            // The edit view instance is reused, but it gets a fresh view model for each trip.
            _editSettingsView.DataContext = GetEditSettingsDataContext(e.Data1, e.Data2);

            // A start point of (1, 0) slides the edit page in from the right. The way back uses
            // (-1, 0) to come from the left.
            _translateTransition.StartPoint = new Point(1.0, 0.0);
            ViewTransitionPresenter.Transition = _translateTransition;
            ViewTransitionPresenter.Content = _editSettingsView;
        }

        private void OnTransitionFromEdit(object sender, EventArgs<SettingTypeCodes> e)
        {
            _translateTransition.StartPoint = new Point(-1.0, 0.0);
            ViewTransitionPresenter.Transition = _translateTransition;
            ViewTransitionPresenter.Content = _frontPageView;
        }

        private EditSettingsViewModel GetEditSettingsDataContext(SettingTypeCodes modetype, SmartSettingsProvider provider)
        {
            // Only the outdoor, presentation and video modes can report as on; any other type
            // opens with isModeOn false.
            bool isModeOn = false;
            switch (modetype)
            {
                case SettingTypeCodes.OutdoorMode:
                    if (_mainViewModel.FrontPageViewModel.IsOutdoorsModeOn) isModeOn = true;
                    break;
                case SettingTypeCodes.PresentationMode:
                    if (_mainViewModel.FrontPageViewModel.IsPresentationModeOn) isModeOn = true;
                    break;
                case SettingTypeCodes.VideoMode:
                    if (_mainViewModel.FrontPageViewModel.IsVideoModeOn) isModeOn = true;
                    break;
            }

            ModeInfo modesettings = provider.GetMode(modetype);
            // The edit view model shares the front page's error and busy callbacks, so errors and
            // the wait cursor behave the same on both pages.
            EditModeSettingsViewModel viewModel = new EditModeSettingsViewModel( modesettings, _mainViewModel.FrontPageViewModel.SendErrorMessage, _mainViewModel.FrontPageViewModel.SetWorking, isModeOn );

            // Subscribed on each new view model, so a return from any edit session leads back to
            // the front page.
            viewModel.TransitionBack += OnTransitionFromEdit;

            return viewModel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists from this point on, which the DWM calls below need.
            base.OnSourceInitialized(e);

            // hook into composition changed event so we can adjust the window glass as appropriate
            if (DWM.Composition.Enabled)
            {
                // Extends the glass across the window. The CompositionChanged handler is hooked
                // only when composition is on at startup.
                DWM.Glass[this].Margins = new DwmMargins(-1);
                DWM.Events[this].AddHandlers();
                DWM.Events[this].CompositionChanged += MainWindow_CompositionChanged;
            }
            else
            {
                // because we cannot have glass border in the form/mode, kill the rounded corners
                mainBackground.CornerRadius = new CornerRadius(0);
            }
        }
        void MainWindow_CompositionChanged(object sender, DwmEventArgs e)
        {
            // Glass is reapplied when composition comes back. Without composition the rounded
            // corners are squared, since no glass border can back them.
            if (e.CompositionEnabled)
            {
                DWM.Glass[this].Margins = new DwmMargins(-1);
            }
            else
            {
                // because we cannot have glass border in the form/mode, kill the rounded corners
                mainBackground.CornerRadius = new CornerRadius(0);
            }
        }

        private void OnDisplayHelp(object sender, EventArgs e)
        {
            string path = String.Empty;
            string docfile = String.Empty;
            try
            {
                string lang = App.Language;
                string execfolder = App.ExeDirectory;
                // Under a debugger the help comes from the installer content folder, four levels
                // above the working directory.
                if (Debugger.IsAttached)
                    execfolder = Path.GetFullPath(@"..\..\..\..\Installer\DFEP\Content\");
                // Lookup order is help\<language>, then the neutral part of the language, then
                // help\en. For example, "de-AT" tries help\de-AT, then help\de, then help\en. A
                // language without a hyphen goes straight to en.
                path = Path.Combine(execfolder, @"help\" + lang);
                docfile = Path.Combine(path, "Torritix_SmartSettings.htm");
                if (!(File.Exists(docfile)))
                {
                    if (lang.Contains("-"))
                    {
                        lang = lang.Split('-')[0];
                        path = Path.Combine(execfolder, @"help\" + lang);
                        docfile = Path.Combine(path, "Torritix_SmartSettings.htm");
                        if (!(File.Exists(docfile)))
                        {
                            path = Path.Combine(execfolder, @"help\en");
                            docfile = Path.Combine(path, "Torritix_SmartSettings.htm");
                        }
                    }
                    else
                    {
                        path = Path.Combine(execfolder, @"help\en");
                        docfile = Path.Combine(path, "Torritix_SmartSettings.htm");
                    }
                }
                // Opens the page with its default handler, using the help folder as the working
                // directory.
                Process.Start(new ProcessStartInfo(docfile) { WorkingDirectory = path });
            }
            catch (Exception ex)
            {
                // The attempted folder is attached to the exception so the log shows where lookup
                // ended.
                ex.Data.Add("URL", path);
                App.TryWriteLog("localSmartSettingError", ex, "GUI-MV2", EventLogEntryType.Error);
            }
        }
    }
}
