/*
 * The window shows a startup splash and, after a delay, sets the version text, loads and navigates
 * to the main view, then fades the splash away. Pages are built by reflection from a full type
 * name and cached in a dictionary, and SubNavigate hands the cached page to MainContent while
 * recording it as the current page and help key. It switches between glass and square-cornered
 * styling as desktop composition changes, opens a localized help file with language fallbacks, and
 * shows a wait cursor only when application work lasts past a short timer. A static reference to
 * the window lets ShowPopupDialog place dialogs in its popup layer.
 */
namespace Torritix.FeatureEnhancementPack.BatteryInformation {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Torritix.FeatureEnhancementPack.BatteryInformation.Views;
    using Torritix.FeatureEnhancementPack.Common.Framework.Controls;
    using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
    using Torritix.FeatureEnhancementPack.Common.Framework.Utility;
    using Torritix.FeatureEnhancementPack.Common.Framework.Utility.Animation;
    using Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper;

    #endregion

    public partial class MainWindow : Window {

        #region Fields

        /// <summary>
        /// Created each time the working state turns on and dropped when it turns off; it delays
        /// the wait cursor so short operations never show it.
        /// </summary>
        private DispatcherTimer _cursorChangeTimer;
        /// <summary>
        /// Set by the constructor, so ShowPopupDialog can only be used after a MainWindow has been
        /// constructed, and it targets the most recently constructed one.
        /// </summary>
        private static MainWindow _instance;
        private String _currentHelpKey = String.Empty;
        private String _currentPageKey = String.Empty;
        /// <summary>
        /// Page cache keyed by full type name. LoadPage adds to it and nothing removes from it, so
        /// a page keeps its state across navigations.
        /// </summary>
        private Dictionary<String, FrameworkElement> _pages = new Dictionary<String, FrameworkElement>();
        /// <summary>
        /// Startup splash: added to the popup layer at construction and removed about 400 ms after
        /// its fade starts.
        /// </summary>
        private StartupPopupView _startupView = new StartupPopupView();

        #endregion

        #region Constructor

        public MainWindow() {
            this.InitializeComponent();

            // Added before the window is shown so the splash covers the content until the delayed
            // work in MainWindow_Loaded removes it.
            Popups.Children.Add(_startupView);

            _instance = this;
        }

        #endregion

        #region Event Handlers

        #region Application Form Event Handling

        private void MainWindow_Loaded(Object sender, RoutedEventArgs e) {
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            App.WorkingStateChanged += this.OnApplicationIsWorkingChanged;

            // The startup work is handed to AnimationHelper with a 4096 ms delay at
            // ApplicationIdle priority, so the splash stays up at least that long.
            AnimationHelper.Delay(
                time: TimeSpan.FromMilliseconds(4096),
                priority: DispatcherPriority.ApplicationIdle,
                delayedAction: () => {
                    Version asmVer = Assembly.GetExecutingAssembly().GetName().Version;
                    NavigationBar.VersionText = $"v {asmVer.Major}.{asmVer.Minor}.{asmVer.Build}";

                    MainContent.ToggleAdvanced(enableAdvanced: false, pageKeyPrefix: "Torritix.FeatureEnhancementPack.BatteryInformation.Views.MainView");
                    // Builds and caches the main view while the splash is still visible; the
                    // SubNavigate call below reuses that cached instance.
                    LoadPage("Torritix.FeatureEnhancementPack.BatteryInformation.Views.MainView");

                    AnimationHelper.FadeOut(_startupView);
                    // The 400 ms wait lets the fade finish before the splash leaves the visual
                    // tree.
                    AnimationHelper.Delay(
                        time: TimeSpan.FromMilliseconds(400),
                        delayedAction: () => {
                            Popups.Children.Remove(_startupView);
                        });

                    SubNavigate("Torritix.FeatureEnhancementPack.BatteryInformation.Views.MainView", isTranslateLeft: false);
                });
        }

        #endregion

        #region Navigation

        public void SubNavigate(String key, Boolean isTranslateLeft) => this.SubNavigate(key, isTranslateLeft, skipTransition: false);
        public void SubNavigate(String key, Boolean isTranslateLeft, Boolean skipTransition) => this.SubNavigate(key, isTranslateLeft, skipTransition, parameters: null);
        /// <summary>
        /// If LoadPage returns null, the failure has already been reported and navigation is
        /// skipped, so the current page and help keys keep their old values. A successful
        /// navigation resets the help key to the page key.
        /// </summary>
        public void SubNavigate(String key, Boolean isTranslateLeft, Boolean skipTransition, params Object[] parameters) {
            FrameworkElement newPage = LoadPage(key);
            if (newPage != null) {
                MainContent.Navigate(newPage, isTranslateLeft, skipTransition, parameters);
                _currentPageKey = key;
                _currentHelpKey = _currentPageKey;
            }
        }

        /// <summary>
        /// Returns the cached page when the key is known. Otherwise it resolves the key with
        /// Type.GetType, calls the parameterless constructor, names and tags the view, and caches
        /// it. Any failure is reported as GUI-MW1 with the key attached, and null is returned. This
        /// includes an unresolved type, where GetType gives null and the call throws, and a type
        /// that is not a FrameworkElement, where the as-cast gives null. Nothing is cached on
        /// failure, so a later call tries again.
        /// </summary>
        private FrameworkElement LoadPage(String pagekey) {
            FrameworkElement pageView = null;

            if (_pages.ContainsKey(pagekey)) {
                pageView = _pages[pagekey];
            }
            else {
                try {
                    Type pageType = Type.GetType(pagekey);
                    pageView = pageType.InvokeMember(
                        String.Empty,
                        BindingFlags.CreateInstance,
                        null,
                        null,
                        new Object[] { }) as FrameworkElement;
                    // The name is the text after the last dot; for example, "...Views.MainView"
                    // becomes "MainView".
                    String pageName = pagekey.Substring(pagekey.LastIndexOf('.') + 1);
                    pageView.Name = pageName;
                    pageView.Tag = pagekey; /* to track the key - to work around the XBAP security explicit-grant-assembly requirement */
                    _pages.Add(pagekey, pageView);
                }
                catch (Exception ex) {
                    ex.Data.Add("Page", pagekey);

                    App.ProcessError(ex, "GUI-MW1");
                    pageView = null;
                }
            }

            return pageView;
        }

        #endregion

        /// <summary>
        /// Runs once the native window handle exists, which the DWM glass and event calls need.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);

            if (Dwm.Composition.Enabled) {
                /* glass margins */
                Dwm.Glass[this].Margins = new DwmMargins(-1);

                /* effected by Aero theme changes */
                Dwm.Events[this].AddHandlers();
                Dwm.Events[this].CompositionChanged += this.MainWindow_CompositionChanged;
            }
            else {
                this.StyleForXPorClassicTheme();
            }
        }

        /// <summary>
        /// When composition comes back on, restores Aero styling with 5-pixel corners and glass
        /// margins; otherwise it uses square corners. Errors are reported as GUI-MW5 instead of
        /// escaping the event.
        /// </summary>
        private void MainWindow_CompositionChanged(Object sender, DwmEventArgs e) {
            try {
                if (e.CompositionEnabled) {
                    Header.AeroStyle = true;
                    MainBackground.CornerRadius = new CornerRadius(5);
                    MainBorder.CornerRadius = new CornerRadius(5);
                    /* glass margins */
                    Dwm.Glass[this].Margins = new DwmMargins(-1);
                }
                else {
                    this.StyleForXPorClassicTheme();
                }
            }
            catch (Exception ex) {
                App.ProcessError(ex, "GUI-MW5");
            }
        }

        private void StyleForXPorClassicTheme() {
            Header.AeroStyle = false;
            MainBackground.CornerRadius = new CornerRadius(0);
            MainBorder.CornerRadius = new CornerRadius(0);
        }

        /// <summary>
        /// Every exception that reaches the dispatcher is reported as a fatal error with code
        /// GUI-MW2.
        /// </summary>
        private void Current_DispatcherUnhandledException(Object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs ea) {
            App.ProcessError(AppErrorType.FatalError, ea.Exception, "GUI-MW2");
        }

        #region Header Control Button Implementations

        /// <summary>
        /// Shutdown subscribers run before the window closes, and the finally block closes the
        /// window even if they throw.
        /// </summary>
        private void MainWindow_CloseClick(Object sender, RoutedEventArgs e) {
            try {
                /* notify components of application-wide shutdown event, e.g. store any cached data (BEFORE any other components see this notification) */
                try {
                    if (App.OnShutdown != null)
                        App.OnShutdown(sender, e);
                }
                catch (Exception ex) {
                    App.ProcessError(ex, "GUI-MW4");
                }
            }
            finally {
                this.Close();
            }
        }

        private void MainWindow_DragMove(Object sender, RoutedEventArgs e) {
            DragMove();
        }

        /// <summary>
        /// Tries help\&lt;language&gt;, then, for a hyphenated language, help\&lt;base
        /// language&gt;, then help\en. For example, "de-AT" tries help\de-AT, help\de, then
        /// help\en. A language without a hyphen goes straight to help\en. The English path is
        /// started without an existence check, and any failure is reported as GUI-MW3 with the
        /// folder attached.
        /// </summary>
        private void MainWindow_HelpClick(Object sender, RoutedEventArgs e) {
            String helpPath = String.Empty;
            String helpFile = String.Empty;

            try {
                String language = App.Language;
                String rootPath = App.ExeDirectory;
                // Under a debugger, the help root resolves from the current directory into the
                // installer content tree.
                if (Debugger.IsAttached) {
                    rootPath = Path.GetFullPath("..\\..\\..\\..\\Installer\\DFEP\\Content\\");
                }

                helpPath = Path.Combine(rootPath, $"help\\{language}");
                helpFile = Path.Combine(helpPath, $"Torritix_Power&Battery.htm");

                if (!File.Exists(helpFile)) {
                    if (language.Contains("-")) {
                        language = language.Split('-')[0];
                        helpPath = Path.Combine(rootPath, $"help\\{language}");
                        helpFile = Path.Combine(helpPath, $"Torritix_Power&Battery.htm");

                        if (!File.Exists(helpFile)) {
                            helpPath = Path.Combine(rootPath, $"help\\en");
                            helpFile = Path.Combine(helpPath, $"Torritix_Power&Battery.htm");
                        }
                    }
                    else {
                        helpPath = Path.Combine(rootPath, $"help\\en");
                        helpFile = Path.Combine(helpPath, $"Torritix_Power&Battery.htm");
                    }
                }

                // Opens the .htm file through its shell association, with the help folder as
                // working directory.
                Process.Start(startInfo: new ProcessStartInfo(helpFile) { WorkingDirectory = helpPath });
            }
            catch (Exception ex) {
                ex.Data.Add("URL", helpPath);

                App.ProcessError(ex, "GUI-MW3");
            }
        }

        private void MainWindow_MinimizeClick(Object sender, RoutedEventArgs e) {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// A minimized window is brought back to normal size; otherwise the window is activated to
        /// bring it to the front.
        /// </summary>
        private void MainWindow_RestoreWindow(Object sender, EventArgs e) {
            /* Ensure this current instance gets focus.*/
            if (WindowState == WindowState.Minimized) {
                /* Window was minimized to the taskbar.  Restore it.*/
                ShowInTaskbar = true;
                WindowState = WindowState.Normal;
            }
            else
            {
                Activate();
            }
        }

        /// <summary>
        /// Maximizing is undone at once, so the window never stays maximized.
        /// </summary>
        private void MainWindow_StateChanged(Object sender, EventArgs e) {
            if (WindowState == WindowState.Maximized) {
                WindowState = WindowState.Normal;
            }
        }

        #endregion

        /// <summary>
        /// When work starts, the wait cursor appears only after 384 ms, and the Tick disables the
        /// timer so this happens once. If work ends first, the timer is disabled before it fires
        /// and the cursor never changes. Ending work always clears the cursor override.
        /// </summary>
        private void OnApplicationIsWorkingChanged(Object sender, EventArgs<Boolean> e) {
            if (e.Data) {
                _cursorChangeTimer = new DispatcherTimer(DispatcherPriority.Send);
                _cursorChangeTimer.Interval = TimeSpan.FromMilliseconds(384);
                _cursorChangeTimer.Tick += (_, __) => {
                    _cursorChangeTimer.IsEnabled = false;
                    Mouse.OverrideCursor = Cursors.Wait;
                };
                _cursorChangeTimer.Start();
            }
            else {
                if (_cursorChangeTimer != null) {
                    _cursorChangeTimer.IsEnabled = false;
                    _cursorChangeTimer = null;
                }

                Mouse.OverrideCursor = null;
            }
        }

        #endregion

        /// <summary>
        /// Gives the content a reference to its popup before showing it, so the content can act on
        /// its own dialog.
        /// </summary>
        public static void ShowPopupDialog(IPopupDialogContent content) {
            PopupDialog popup = new PopupDialog(content, _instance.Popups.Children);

            content.Popup = popup;
            popup.Show();
        }
    }
}
