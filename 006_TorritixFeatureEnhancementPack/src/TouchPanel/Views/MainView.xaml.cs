/*
 * Hosts a touch panel window that docks to one edge of the desktop work area and can expand or
 * collapse. On load it restores the saved scale and dock edge, sizes the window through
 * ScaleFactor, and positions it through the DockWindowTo methods. Dragging compares the pointer
 * with four edge midpoints to pick a new edge, and each move is saved. A WMI registry watcher can
 * close the window from another thread by posting OnExit to the dispatcher. _originalWidth and
 * _originalHeight always hold the size in vertical orientation, and the top and bottom docks swap
 * them.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Torritix.FeatureEnhancementPack.TouchPanel.Domain;
using Torritix.FeatureEnhancementPack.TouchPanel.ViewModels;

#endregion

namespace Torritix.FeatureEnhancementPack.TouchPanel.Views
{
    public partial class MainView
    {
        /// <summary>
        /// Default scale is 1.0, so the window starts at its unscaled size until a saved or
        /// detected value is applied.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register(
            "ScaleFactor",
            typeof(double),
            typeof(MainView),
            new UIPropertyMetadata(1.0));

        private const string REG_AUTOEXIT_HIVE = "HKEY_LOCAL_MACHINE";
        private const string REG_AUTOEXIT_KEYPATH = "SOFTWARE\\Torritix\\FeatureEnhancementPack";
        private const string REG_AUTOEXIT_VALUENAME = "ShutDown";

#region Declarations

        /// <summary>
        /// Window size in vertical orientation (left/right dock), recorded by the ScaleFactor
        /// setter and read back when docking.
        /// </summary>
        private double _originalHeight;
        private double _originalWidth;
        /// <summary>
        /// Midpoints of each work-area edge, computed once on load and used only by the drag logic
        /// to find the nearest edge.
        /// </summary>
        private Point _leftDockPoint;
        private Point _topDockPoint;
        private Point _rightDockPoint;
        private Point _bottomDockPoint;
        /// <summary>
        /// Null until the first deferred docking completes; the setter and drag logic then treat it
        /// as a vertical (left) dock.
        /// </summary>
        private DockLocation? _currentDockLocation;

        #endregion

        public double ScaleFactor {
            get { return (double)GetValue(ScaleFactorProperty); }
            set {
                // Zero or negative values are ignored and leave both the property and the window
                // size unchanged.
                if (value > 0) {
                    SetValue(ScaleFactorProperty, value);
                    // The 10 extra units are added before scaling, e.g. Width 90 at 0.8 gives
                    // (90+10)*0.8 = 80, and an ActualHeight of 600 gives 480.
                    var scaledWidth = Math.Round((ExpandedView.Width + 10) * value, MidpointRounding.AwayFromZero);
                    var scaledHeight = Math.Round(ExpandedView.ActualHeight * value, MidpointRounding.AwayFromZero);
                    var isHorizontal = _currentDockLocation == DockLocation.Top || _currentDockLocation == DockLocation.Bottom;
                    // For top and bottom docks the panel lies sideways, so width and height are
                    // swapped, and the stored originals are swapped back to keep them in vertical
                    // orientation.
                    if (isHorizontal) {
                        Width = scaledHeight;
                        Height = scaledWidth;
                        _originalHeight = ActualWidth;
                        _originalWidth = ActualHeight;
                    }
                    else {
                        Width = scaledWidth;
                        Height = scaledHeight;
                        _originalWidth = ActualWidth;
                        _originalHeight = ActualHeight;
                    }
                }
            }
        }

        private bool _loaded;                          // status for loading 
        private ManagementEventWatcher _autoExitWatcher;
        public MainView() {
            InitializeComponent();
            DataContext = new MainViewModel();

            // Together with the check in the handler, this collapses the expanded panel once focus
            // leaves the application.
            LostKeyboardFocus += MainView_LostKeyboardFocus;

            // IsChecked is set before the handlers are attached, so restoring the saved value does
            // not write it back through OnRunAtStartupChanged.
            MenuStartup.IsChecked = App.StartupAtLogon;
            MenuStartup.Checked += OnRunAtStartupChanged;
            MenuStartup.Unchecked += OnRunAtStartupChanged;

            Loaded += MainView_Loaded;
        }

    private void MainView_Loaded(object sender, RoutedEventArgs e)
    {
      // Loaded can be raised again when the window is reloaded; this guard keeps the handlers and
      // watcher from being attached twice.
      if (_loaded) return;

      Application.Current.DispatcherUnhandledException += Window_DispatcherUnhandledException;

      // Dock points come first and scale before docking, so the DockWindowTo methods read sizes
      // that have already been scaled.
      SetupDockPoints();
      ScaleFactor = App.ReadUISetting("ScaleFactor", 1.0d, false);
      SetDockingLocation(App.ReadUISetting("DockPosition", DockLocation.Left, false));

      // hook up registry monitor
      try {
        // WQL string literals treat the backslash as an escape character, so each separator in the
        // key path is doubled.
        var query = $"SELECT * FROM RegistryValueChangeEvent WHERE Hive='{REG_AUTOEXIT_HIVE}' AND KeyPath='{REG_AUTOEXIT_KEYPATH.Replace("\\", "\\\\")}' AND ValueName='{REG_AUTOEXIT_VALUENAME}'";
        var wmiQuery = new WqlEventQuery(query);
        _autoExitWatcher = new ManagementEventWatcher(wmiQuery);
        _autoExitWatcher.EventArrived += OnAutoExit;
        _autoExitWatcher.Start();
      }
      catch (Exception ex) {
        // Leaving the watcher null lets OnExit skip stopping it; the panel keeps working without
        // the auto-exit feature.
        _autoExitWatcher = null;
        var message = FindResource("localErrorAutoExitWatcher").ToString();
        App.ProcessError(ex, "MV-2", message);
      }
      ShowInTaskbar = false;
      _loaded = true;
    }
    private void Window_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs ea) {
      // Handled is not set on the event args; the error is reported, two alerts are shown, and the
      // application shuts down.
      App.ProcessError(ea.Exception, "MV-1", "Dispatcher Unhandled Exception");

      App.ShowWindowAlertText("Window_DispatcherUnhandledException", MessageBoxImage.Exclamation);
      App.ShowWindowAlert("localMsgFatalApplicationError", MessageBoxImage.Exclamation);

      Application.Current.Shutdown();
    }
       
    public void Collapse() {
      var sb = (Storyboard)FindResource("Collapse");
      // The storyboard begins at the offset returned by CollapseOpenFlyout, so the collapse
      // animation is timed against the flyout closing.
      sb.BeginTime = ExpandedView.CollapseOpenFlyout(null);
      BeginStoryboard(sb);
      ExpandedView.IsExpanded = false;
      MenuDock.Visibility = Visibility.Collapsed;
      MenuOpen.Visibility = Visibility.Visible;
    }
    public void Expand() {
      // Opacity 0 on the button is the expanded marker that MainView_LostKeyboardFocus checks.
      ExpandButton.Opacity = 0;
      BeginStoryboard((Storyboard)FindResource("Expand"));
      ExpandedView.IsExpanded = true;
      MenuDock.Visibility = Visibility.Visible;
      MenuOpen.Visibility = Visibility.Collapsed;
    }

    private void SetupDockPoints() {
      var desktopWorkingArea = SystemParameters.WorkArea;

      // The Y values use half the work-area height rather than an offset from its top edge.
      _leftDockPoint = new Point(desktopWorkingArea.Left, desktopWorkingArea.Height / 2);
      _topDockPoint = new Point(desktopWorkingArea.Width / 2, desktopWorkingArea.Top );
      _rightDockPoint = new Point(desktopWorkingArea.Right, desktopWorkingArea.Height / 2 );
      _bottomDockPoint = new Point(desktopWorkingArea.Width / 2, desktopWorkingArea.Bottom);
    }
    private void SetDockingLocation(DockLocation dockLocation) {
      // The window is hidden while the transform and new position are applied at Render priority,
      // and is shown again when that deferred work finishes.
      Opacity = 0;
      Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
        ((App)Application.Current).ApplyDockTransform(dockLocation);
        if (dockLocation == DockLocation.Left) DockWindowToLeft();
        else if (dockLocation == DockLocation.Right) DockWindowToRight();
        else if (dockLocation == DockLocation.Top) DockWindowToTop();
        else if (dockLocation == DockLocation.Bottom) DockWindowToBottom();
        _currentDockLocation = dockLocation;
        Opacity = 1;
      }));
      // The setting is saved right away, before the deferred docking has run.
      App.SaveUISetting("DockPosition", dockLocation);
    }

        private void MainView_LostKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e ) {
            // NewFocus is null when keyboard focus leaves the application, and only an expanded
            // panel is collapsed.
            if ( e.NewFocus == null && ExpandButton.Opacity == 0)
                Collapse();
        }

        private void DockWindowToLeft() {
            ProcessScaling();

            // The stored originals are already in vertical orientation, so the left and right
            // docks use them unswapped.
            Width = _originalWidth;
            Height = _originalHeight;

            Left = SystemParameters.WorkArea.Left;
            // The window is centred vertically on half the work-area height.
            Top = SystemParameters.WorkArea.Height / 2 - ( ActualHeight / 2 );
        }
        private void DockWindowToRight() {
            ProcessScaling();

            Width = _originalWidth;
            Height = _originalHeight;

            // The "-1" is correcting an image which was, because of the shadow, bleeding off of the edge of the screen.
            Left = SystemParameters.WorkArea.Right - ActualWidth -1;
            Top = SystemParameters.WorkArea.Height / 2 - ( ActualHeight / 2 );
        }
        private void DockWindowToTop() {
            ProcessScaling();

            Top = SystemParameters.WorkArea.Top;
            // Horizontal docks swap the stored sizes so the long side runs along the screen edge.
            Width = _originalHeight;
            Height = _originalWidth;

            Left = SystemParameters.WorkArea.Width / 2 - ( ActualWidth / 2 );
        }
        private void DockWindowToBottom() {
            ProcessScaling();

            Width = _originalHeight;
            Height = _originalWidth;

            // The window is aligned to the bottom using its own ActualHeight.
            Top = SystemParameters.WorkArea.Bottom - ActualHeight;
            Left = SystemParameters.WorkArea.Width / 2 - ( ActualWidth / 2 );
        }

        // set scaling factor based on actual screen resolution
    private void ProcessScaling()
    {
      // A ratio stays 0 when its dimension fits; because the smaller ratio is taken, the scale
      // changes only when both ExpandedView dimensions exceed the work-area height.
      var resizeScaleCellHeight = 0.0;
      if (SystemParameters.WorkArea.Height < ExpandedView.ActualHeight) {
        resizeScaleCellHeight = SystemParameters.WorkArea.Height / ExpandedView.ActualHeight;
      }

      var resizeScaleCellWidth = 0.0;
      if (SystemParameters.WorkArea.Height < ExpandedView.ActualWidth) {
        resizeScaleCellWidth = SystemParameters.WorkArea.Height / ExpandedView.ActualWidth;
      }

      var resizeScaleCell = resizeScaleCellWidth < resizeScaleCellHeight ? resizeScaleCellWidth : resizeScaleCellHeight;

      if (resizeScaleCell > 0) {
        // The ratio is rounded down to a tenth step between 0.5 and 0.9, e.g. 0.85 gives 0.80 and
        // 0.42 gives 0.50.
        if (resizeScaleCell > 0.90) ScaleFactor = 0.90;
        else if (resizeScaleCell > 0.80) ScaleFactor = 0.80;
        else if (resizeScaleCell > 0.70) ScaleFactor = 0.70;
        else if (resizeScaleCell > 0.60) ScaleFactor = 0.60;
        else ScaleFactor = 0.50;
        
        App.TryWriteLogText($"Detect UI Scale Factor: {ScaleFactor}", EventLogEntryType.Information);
      }
    }


    private void OnExpand(object sender, RoutedEventArgs e) {
      // A fresh view model is bound before the expand animation starts, and the old one is
      // disposed only afterwards.
      var vm = (MainViewModel)DataContext;
      DataContext = new MainViewModel();
      Expand();
      vm.Dispose();
    }
    private void OnCollapse(object sender, EventArgs e) {
      Collapse();
    }
    private void OnAutoExit(object sender, EventArrivedEventArgs e) {
      // The full registry path is rebuilt from the same constants that filter the WMI query.
      var valueName = $"{REG_AUTOEXIT_HIVE}\\{REG_AUTOEXIT_KEYPATH}\\{REG_AUTOEXIT_VALUENAME}";
      var shutDown = App.ReadUISetting(valueName, default(bool), true);
      // EventArrived fires on a WMI thread, so the exit is marshalled to the dispatcher instead of
      // closing the window directly.
      if (shutDown) Dispatcher.BeginInvoke(new RoutedEventHandler(OnExit), sender, new RoutedEventArgs());
    }
    private void OnExit(object sender, RoutedEventArgs e) {
      // The watcher is stopped first so that no further registry events arrive while the window
      // closes.
      if (_autoExitWatcher != null) _autoExitWatcher.Stop();
      try {
        ((MainViewModel)DataContext).ApplicationShutdown.Invoke(this, new EventArgs());
      }
      catch {
                // intentionally do nothing
            }
            // Close runs even if the shutdown handler throws, because that exception is swallowed.
            Close();
        }

    private void OnHelp(object sender, RoutedEventArgs e) {
      var sUrl = String.Empty;
      var sFilePath = String.Empty;
      try {
        var sLanguage = App.Language;
        var dirRun = App.ExeDirectory;
        // Under a debugger the help content is resolved relative to the working directory instead
        // of the executable folder.
        if (Debugger.IsAttached) dirRun = Path.GetFullPath(@"..\..\..\..\Installer\DFEP\Content\");

        sUrl = Path.Combine(dirRun, @"help\" + sLanguage);
        sFilePath = Path.Combine(sUrl, "Torritix_Touch&Tablet.htm");
        // Fallback example: "de-AT" tries help\de-AT, then help\de, then help\en. A language
        // without a dash goes straight to en, and the en file is not checked, so if it is missing
        // Process.Start throws into the catch below.
        if (!File.Exists(sFilePath)) {
          if (sLanguage.Contains("-")) {
            sLanguage = sLanguage.Split(new char[] { '-' })[0]; //default language setting
            sUrl = Path.Combine(dirRun, @"help\" + sLanguage);
            sFilePath = Path.Combine(sUrl, "Torritix_Touch&Tablet.htm");
            if (!File.Exists(sFilePath)) {
              sUrl = Path.Combine(dirRun, @"help\" + "en");
              sFilePath = Path.Combine(sUrl, "Torritix_Touch&Tablet.htm");
            }
          }
          else {
            sUrl = Path.Combine(dirRun, @"help\" + "en");
            sFilePath = Path.Combine(sUrl, "Torritix_Touch&Tablet.htm");
          }
        }

        var psi = new ProcessStartInfo(sFilePath) { WorkingDirectory = sUrl };
        Process.Start(psi);
      }
      catch (Exception ex) {
        // The attempted folder is attached to the exception so the MV-3 report shows where the
        // help was looked for.
        ex.Data.Add("URL", sUrl);
        App.ProcessError(ex, "MV-3", $"Unable to launch help");
      }
    }
    private void OnRunAtStartupChanged(object sender, RoutedEventArgs e) {
      if (sender is System.Windows.Controls.MenuItem menu) {
        if (menu.IsChecked)
          App.StartupAtLogon = true;
        else
          App.StartupAtLogon = false;
      }
    }

    private void OnStartDrag(object sender, EventArgs e) {
            // Capturing the mouse keeps move and button-up events arriving after the pointer
            // leaves the window, which can happen as it jumps between edges.
            Mouse.Capture(this);
            Mouse.OverrideCursor = Cursors.SizeAll;
            MouseMove += OnDragMouseMove;
            MouseLeftButtonUp += OnDragEnd;
        }
    /// <summary>
    /// Releases the capture and detaches both drag handlers, so each drag needs a fresh
    /// OnStartDrag.
    /// </summary>
    private void OnDragEnd(object sender, MouseButtonEventArgs e) {
      Mouse.Capture(null);
      Mouse.OverrideCursor = null;
      MouseMove -= OnDragMouseMove;
      MouseLeftButtonUp -= OnDragEnd;
    }
    private void OnDragMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
      var pt = e.GetPosition(this);
      pt = PointToScreen(pt);

      var distanceLeft = GetPointDistance(pt, _leftDockPoint);
      var distanceTop = GetPointDistance(pt, _topDockPoint);
      var distanceRight = GetPointDistance(pt, _rightDockPoint);
      var distanceBottom = GetPointDistance(pt, _bottomDockPoint);
      // With no dock recorded yet, the left distance is used as the current one.
      var currentDistance = (_currentDockLocation == DockLocation.Top) ? distanceTop : (_currentDockLocation == DockLocation.Right) ? distanceRight : (_currentDockLocation == DockLocation.Bottom) ? distanceBottom : distanceLeft;

      // this is added because the height of the window changes as we change docking, instead of making the window a fixed size, add a band around the current dock edge to avoid a 'snap' effect
      const int padding = 20;

      // An edge wins only if it is nearest of all four and more than 20 units closer than the
      // current edge, e.g. left at 300 and top at 290 gives a threshold of 280, so there is no
      // switch. Ties never switch.
      currentDistance -= padding;
      if (distanceTop < distanceLeft && distanceTop < distanceRight && distanceTop < distanceBottom && distanceTop < currentDistance) SetDockingLocation(DockLocation.Top);
      else if (distanceRight < distanceLeft && distanceRight < distanceTop && distanceRight < distanceBottom && distanceRight < currentDistance) SetDockingLocation(DockLocation.Right);
      else if (distanceBottom < distanceLeft && distanceBottom < distanceTop && distanceBottom < distanceRight && distanceBottom < currentDistance) SetDockingLocation(DockLocation.Bottom);
      else if (distanceLeft < distanceBottom && distanceLeft < distanceTop && distanceLeft < distanceRight && distanceLeft < currentDistance) SetDockingLocation(DockLocation.Left);
    }
    private double GetPointDistance(Point pt1, Point pt2) {
      // Plain Euclidean distance, e.g. (0,0) to (3,4) gives sqrt(9+16) = 5.
      var distanceX = Math.Pow(pt2.X - pt1.X, 2);
      var distanceY = Math.Pow(pt2.Y - pt1.Y, 2);
      var totalDistance = distanceX + distanceY;
      return Math.Sqrt(totalDistance);
    }
  }
}
