/*
 * Runs the WPF touch-panel application and gives the rest of the program shared static helpers.
 * The constructor builds the merged resource dictionaries in a fixed order (framework library,
 * localized strings, default styles) and only then reads localized strings from them for AlertBox
 * defaults. OnStartup shows a MainView and, when started with "-expanded", queues Activate, which
 * brings the window forward after a delay. The static helpers store UI settings in the registry
 * under a key per executable, write Windows event-log entries without ever throwing, show alerts
 * from resource keys, manage a Startup-folder shortcut, and route exceptions into log text by COM
 * error code.
 */
using Torritix.FeatureEnhancementPack.Common;
using Torritix.FeatureEnhancementPack.Common.Framework.Controls;
using Torritix.FeatureEnhancementPack.TouchPanel.Domain;
using Torritix.FeatureEnhancementPack.TouchPanel.Views;
using PelviNix;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Torritix.FeatureEnhancementPack.TouchPanel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Relative setting paths are appended after this key and the executable name, so for an
        /// executable named Panel, "Localization\External" becomes
        /// HKCU\Software\Torritix\FeatureEnhancementPack\UI\Panel\Localization\External.
        /// </summary>
        private const string REG_UI_SETTING_KEY = @"HKCU\Software\Torritix\FeatureEnhancementPack\UI\";
        private const string REG_RUN_KEY = @"HKCU\Software\Microsoft\Windows\CurrentVersion\Run\";
        /// <summary>
        /// The event source that TryWriteLogText sets on the shared EventLog before writing.
        /// </summary>
        private const string EVENT_LOG_SOURCE_NAME = "TorritixFeatureEnhancementPack";
        /// <summary>
        /// Set once by SetupLocalization to the language tag in use, taken from the registry if
        /// present, otherwise from the current UI culture.
        /// </summary>
        public static string Language { get; private set; }

        /// <summary>
        /// Must be read before the first TryLoadLocalization call, because it decides whether
        /// string dictionaries are loaded from embedded resources or from the site of origin.
        /// </summary>
        private bool _externalLocalization = false;
        /// <summary>
        /// The dock style dictionary currently merged, kept so that ApplyDockTransform can remove
        /// it before adding the next one.
        /// </summary>
        private ResourceDictionary _dockResource = null;

        public App()
        {
            this.Resources = new ResourceDictionary();
            this.Resources.MergedDictionaries.Add(
                new ResourceDictionary() { Source = new Uri("/TorritixFrameworkLibrary;component/ResourceLibrary.xaml", UriKind.Relative) });
            // Runs between the library and style dictionaries so the localized strings exist
            // before the FindResource calls below. WPF lets later merged dictionaries win on
            // duplicate keys, so Default.xaml overrides any matching keys.
            SetupLocalization();
            this.Resources.MergedDictionaries.Add(
                new ResourceDictionary() { Source = new Uri("Resources/Styles/Default.xaml", UriKind.RelativeOrAbsolute) });

            // FindResource throws if a key is missing from every loaded dictionary, so each of
            // these keys must exist for the constructor to finish.
            AlertBox.DefaultTitle = this.FindResource("localApplicationTitle") as string;
            AlertBox.DefaultIcon = this.FindResource("ApplicationIcon") as ImageSource;
            AlertBox.DefaultLogoStyle = LogoStyle.ImageOnly;
            AlertBox.OkText = this.FindResource("localOK") as string;
            AlertBox.CancelText = this.FindResource("localCancel") as string;
            AlertBox.YesText = this.FindResource("localYes") as string;
            AlertBox.NoText = this.FindResource("localNo") as string;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The first Window created while MainWindow is null becomes MainWindow, which Activate
            // later relies on.
            if (App.Current.MainWindow == null)
            {
                MainView mainWindow = new MainView();
                mainWindow.Show();
                // LastOrDefault returns "-expanded" or null, so any exact, case-sensitive
                // occurrence of that argument turns expansion on.
                bool expanded = !String.IsNullOrEmpty(e.Args.LastOrDefault(arg => arg == "-expanded"));
                if (expanded)
                {
                    // Queued at Loaded priority so Activate starts after the dispatcher has
                    // handled the work that Show queued.
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        this.Activate();
                    }));
                }
            }
        }

        public void Activate()
        {
            // A one-shot timer delays the activation by 768 ms on the UI thread. After that, the
            // handler itself blocks the UI thread for another 256 ms between Show and Activate.
            var timer = new DispatcherTimer(DispatcherPriority.Normal);
            timer.Interval = TimeSpan.FromMilliseconds(768);
            timer.Tick += (s, a) =>
            {
                // Disabling on the first tick makes the timer fire once. Without it the window
                // would be restored and expanded every 768 ms.
                timer.IsEnabled = false;
                MainView mainView = MainWindow as MainView;
                if (mainView != null)
                {
                    mainView.WindowState = System.Windows.WindowState.Normal;
                    mainView.Show();
                    Thread.Sleep(256);
                    mainView.Activate();
                    mainView.Expand();
                    TryWriteLogText("Touch panel Activate", EventLogEntryType.Information);
                }
                else
                {
                    // A main window of any other type gets the same restore, show and activate
                    // steps, but without Expand or a log entry.
                    this.MainWindow.WindowState = System.Windows.WindowState.Normal;
                    this.MainWindow.Show();
                    this.MainWindow.Activate();
                }
            };
            timer.Start();
        }

        public void ApplyDockTransform(DockLocation dockLocation)
        {
            // The enum name picks the file, for example DockLocation.Right gives
            // Resources/Styles/DockedRight.xaml.
            string dockResourceName = String.Format("Docked{0}.xaml", dockLocation);
            if (_dockResource == null)
            {
                _dockResource = new ResourceDictionary() { Source = new Uri("Resources/Styles/" + dockResourceName, UriKind.RelativeOrAbsolute) };
                this.Resources.MergedDictionaries.Add(_dockResource);
            }
            else
            {
                // Removing the previous dock dictionary first keeps at most one of them in the
                // merged list.
                this.Resources.MergedDictionaries.Remove(_dockResource);
                _dockResource = new ResourceDictionary() { Source = new Uri("Resources/Styles/" + dockResourceName, UriKind.RelativeOrAbsolute) };
                this.Resources.MergedDictionaries.Add(_dockResource);
            }
        }

        #region Localization

        /// <summary>
        /// Loads string dictionaries in layers (default, then the two-letter language, then the
        /// full tag if it has a subtag) so that each later layer overrides keys and untranslated
        /// keys fall back. For example, with no registry language and an en-US culture it loads
        /// default, en and en-us, and sets Language to "en-US".
        /// </summary>
        private void SetupLocalization()
        {
            _externalLocalization = ReadUISetting<bool>(@"Localization\External", false);
            TryLoadLocalization("default");

            string language = ReadUISetting<string>(@"Localization\Language", string.Empty);
            if (string.IsNullOrEmpty(language))
            {
                // pathFullSpec is true, so this path goes to the registry as given rather than
                // under the per-executable UI key.
                language = ReadUISetting<string>(@"HKLM\Software\Torritix\FeatureEnhancementPack\Language", string.Empty, true);
            }

            string twoLetterCode = string.Empty;

            if (string.IsNullOrEmpty(language))
            {
                twoLetterCode = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            else
            {
                twoLetterCode = language;
                // Only the part before the first dash is kept, for example "zh-Hant-TW" gives
                // "zh".
                if (twoLetterCode.Contains('-')) twoLetterCode = twoLetterCode.Split('-')[0];
            }

            TryLoadLocalization(twoLetterCode);

            string ietfLanguageTag = language;
            if (string.IsNullOrEmpty(ietfLanguageTag))
            {
                ietfLanguageTag = System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
            }
            // A tag without a dash was already loaded as the two-letter layer, so it is not loaded
            // again.
            if (ietfLanguageTag.Contains('-')) TryLoadLocalization(ietfLanguageTag);

            Language = ietfLanguageTag;
        }

        private void TryLoadLocalization(string name)
        {
            // The name is lowercased, so "pt-BR" maps to /Resources/Strings/pt-br.xaml.
            string source = String.Format("/Resources/Strings/{0}.xaml", name.ToLower());

            try
            {
                Uri uri = new Uri(source, UriKind.Relative);
                // A siteoforigin pack URI resolves relative to where the application was launched,
                // so the string files can sit there as loose files.
                if (_externalLocalization) uri = new Uri("pack://siteoforigin:,,," + source, UriKind.Absolute);
                // Any failure while loading, such as a missing language file, is swallowed, so
                // that layer is simply skipped.
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = uri });
            }
            catch { }
        }

        #endregion

        #region Properties

        public static string ExeName
        {
            get
            {
                // Used to name the per-executable registry key and to prefix event-log entries.
                return Path.GetFileNameWithoutExtension(ExePath);
            }
        }

        public static string ExePath
        {
            get
            {
                using (Process currentProcess = Process.GetCurrentProcess())
                {
                    // Queries the current process on every access and removes each ".vshost" from
                    // the module path, for example Foo.vshost.exe becomes Foo.exe.
                    return currentProcess.MainModule.FileName.Replace(".vshost", String.Empty);
                }
            }
        }

        public static string ExeDirectory
        {
            get
            {
                return Path.GetDirectoryName(ExePath);
            }
        }

        public static bool StartupAtLogon
        {
            get
            {
                bool result = false;
                try
                {
                    // The shortcut file is named after the localized "localPageHeading" string, so
                    // a different language looks for a different .lnk file.
                    string shortcutTitle = (Application.Current.FindResource("localPageHeading") as string) + ".lnk";
                    string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), shortcutTitle);
                    result = System.IO.File.Exists(shortcutPath);
                }
                catch (Exception ex)
                {
                    TryWriteLogText(ex.Message, EventLogEntryType.Error);
                }
                // Returns false whenever the check throws; the error is logged.
                return result;
            }
            set
            {
                try
                {
                    string shortcutTitle = (Application.Current.FindResource("localPageHeading") as string) + ".lnk";
                    string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), shortcutTitle);

                    if (value)
                    {
                        // Creates the shell object from its COM class ID. Any failure here is
                        // caught and logged below.
                        WshShell shell = (WshShell)Activator.CreateInstance(
                            Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

                        WshShortcut shortcut = shell.CreateShortcut(shortcutPath);
                        shortcut.TargetPath = ExePath;
                        string title = Application.Current.TryFindResource("localApplicationTitle") as string;
                        shortcut.Description = string.IsNullOrEmpty(title) ? string.Empty : title;
                        // ", 0" selects the first icon resource inside the executable.
                        shortcut.IconLocation = ExePath + ", 0";
                        shortcut.Save();
                    }
                    else
                    {
                        // File.Delete does not throw when the file is already absent, so turning
                        // the option off twice is harmless.
                        System.IO.File.Delete(shortcutPath);
                    }
                }
                catch (Exception ex)
                {
                    TryWriteLogText(ex.Message, EventLogEntryType.Error);
                }
            }
        }

        public static TimeSpan TimeSinceSystemStartup
        {
            get
            {
                // TickCount is a signed 32-bit millisecond count; read as unsigned it stays right
                // for about 49.7 days of uptime instead of turning negative after 24.9.
                return TimeSpan.FromMilliseconds((uint)Environment.TickCount);
            }
        }

        #endregion

        #region Alerts

        public static void ShowWindowAlertText(string text, MessageBoxImage type = MessageBoxImage.Warning)
        {
            AlertBox.Show(text, MessageBoxButton.OK, type);
        }

        public static void ShowWindowAlert(string resourceKey, MessageBoxImage type = MessageBoxImage.Warning)
        {
            // When the key is missing or not a string, nothing is shown.
            string text = Application.Current.TryFindResource(resourceKey) as string;
            if (!string.IsNullOrEmpty(text))
            {
                ShowWindowAlertText(text, type);
            }
        }

        public static void ShowWindowAlertFormat(string messageFormatResourceKey, MessageBoxImage type = MessageBoxImage.Warning, params object[] values)
        {
            // Unlike ShowWindowAlert, a missing format string throws ArgumentException rather than
            // being ignored.
            string messageFormat = Application.Current.TryFindResource(messageFormatResourceKey) as string;
            if (String.IsNullOrEmpty(messageFormat))
                throw new ArgumentException(String.Format("Message resource {0} not found", messageFormatResourceKey));
            ShowWindowAlertText(String.Format(messageFormat, values), type);
        }

        public static void TryWriteLog(string resourceKey, EventLogEntryType type = EventLogEntryType.Error)
        {
            string message = Application.Current.TryFindResource(resourceKey) as string;
            if (!string.IsNullOrEmpty(message))
            {
                TryWriteLogText(message, type);
            }
        }

        public static void TryWriteLog(string resourceKey, Exception ex, EventLogEntryType type = EventLogEntryType.Error)
        {
            string message = Application.Current.TryFindResource(resourceKey) as string;
            if (!string.IsNullOrEmpty(message))
            {
                TryWriteLogText(message, ex, type);
            }
        }

        /// <summary>
        /// Created lazily on the first write and then reused by every later write.
        /// </summary>
        private static EventLog __log = null;

        public static void TryWriteLogText(string message, EventLogEntryType type = EventLogEntryType.Error)
        {
            try
            {
                if (__log == null)
                {
                    __log = new EventLog();
                    __log.Source = EVENT_LOG_SOURCE_NAME;
                }
                // Entries read "ExeName (UserName):", a blank line, then the message. Every
                // exception, including a failed source setup, is swallowed so logging never
                // reaches the caller.
                __log.WriteEntry(String.Format("{0} ({1}):\n\n{2}", ExeName, Environment.UserName, message), type);
            }
            catch { }
        }

        public static void TryWriteLogText(string message, Exception ex, EventLogEntryType type = EventLogEntryType.Error)
        {
            // ex must not be null, since its members are read outside any try.
            StringBuilder sb = new StringBuilder(message);
            sb.AppendLine();
            sb.AppendFormat("Error: ({0})", ex.GetType());
            sb.AppendLine();
            sb.AppendLine(ex.Message);
            // Walks the whole InnerException chain and appends the type and message of each level
            // in turn.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                sb.AppendFormat("Inner Error: ({0})", ex.GetType());
                sb.AppendLine();
                sb.AppendLine(ex.Message);
            }
            TryWriteLogText(sb.ToString(), type);
        }

        #endregion

        #region Registry

        /// <summary>
        /// Returns defval when the value is absent or fails to convert, and throws
        /// NotImplementedException for a T it has no branch for. For example, a DWORD 1 read as
        /// bool gives true, while the string "1" makes Convert.ToBoolean throw, so defval is
        /// returned.
        /// </summary>
        public static T ReadUISetting<T>(string valuePath, T defval, bool pathFullSpec = false)
        {
            object result = defval;
            string location = valuePath;
            SystemRegistry registry = new SystemRegistry();
            if (!pathFullSpec)
            {
                location = REG_UI_SETTING_KEY + ExeName + "\\" + valuePath;
            }
            object setting = registry.GetRegValue(location);
            // Returns early so that defval comes back unchanged, without passing through the
            // conversions.
            if (setting == null) return defval;

            if (typeof(T) == typeof(string))
            {
                // String reads never fail: any stored kind is converted with ToString, so a DWORD
                // 5 reads as "5".
                result = setting.ToString();
            }
            else if (typeof(T) == typeof(bool))
            {
                try
                {
                    result = Convert.ToBoolean(setting);
                }
                catch
                {
                    return defval;
                }
            }
            else if (typeof(T) == typeof(int))
            {
                try
                {
                    result = Convert.ToInt32(setting);
                }
                catch
                {
                    return defval;
                }
            }
            else if (typeof(T) == typeof(double))
            {
                try
                {
                    result = Convert.ToDouble(setting);
                }
                catch
                {
                    return defval;
                }
            }
            else if (typeof(T).BaseType == typeof(Enum))
            {
                try
                {
                    // Accepts member names or numeric strings. "Right" gives DockLocation.Right,
                    // and "7" also parses, to an undefined value.
                    result = Enum.Parse(typeof(T), setting.ToString());
                }
                catch
                {
                    return defval;
                }
            }
            else if (typeof(T) == typeof(object))
            {
                result = setting;
            }
            else
            {
                throw new NotImplementedException(string.Format("Data type currently {0} not supported", typeof(T)));
            }

            // Each branch above boxes a value of exactly type T, so this unboxing cast matches.
            return (T)result;
        }

        public static void SaveUISetting<T>(string name, T value)
        {
            SystemRegistry registry = new SystemRegistry();
            string location = REG_UI_SETTING_KEY + ExeName + "\\" + name;

            // Strings are stored as String and ints as DWord; every other type, bool included,
            // passes RegistryValueKind.Unknown.
            if (typeof(T) == typeof(string))
            {
                registry.SetRegValue(location, value, RegistryValueKind.String);
            }
            else if (typeof(T) == typeof(int))
            {
                registry.SetRegValue(location, value, RegistryValueKind.DWord);
            }
            else
            {
                registry.SetRegValue(location, value, RegistryValueKind.Unknown);
            }
        }

        public static void ClearUISettings()
        {
            SystemRegistry registry = new SystemRegistry();
            string location = REG_UI_SETTING_KEY + ExeName;
            // Deletes each value name that GetRegKeyValues reports; the key itself is kept, and a
            // null list deletes nothing.
            List<string> settings = registry.GetRegKeyValues(location);
            if (settings != null) settings.ForEach((name) => registry.DeleteRegValue(location + "\\" + name));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Check errors and notify user of unexpected situations
        /// </summary>
        /// <param name="ex">Exception to check against known failue codes</param>
        /// <param name="appLocation">Location where the error occured</param>
        public static void ProcessError(Exception ex, string appLocation, string appMessage)
        {
            // Any exception thrown while handling the error is swallowed, so ProcessError never
            // throws to its caller.
            try
            {
                if (ex is COMException)
                {
                    ProcessComError((COMException)ex, appLocation, appMessage);
                }
                else
                {
                    ProcessGeneralError(ex, appLocation, appMessage);
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Check COM errors against known failue codes
        /// </summary>
        /// <param name="ex">Exception to check against known failue codes</param>
        /// <param name="appLocation">Location where the error occured</param>
        private static void ProcessComError(COMException ex, string appLocation, string appMessage)
        {
            // Only the five TouchErrorCodes values match. For example, 0xA0001004 becomes
            // ServiceNotReady, while an unlisted code such as 0xA0001002 takes the general path.
            if (Enum.IsDefined(typeof(TouchErrorCodes), ex.ErrorCode))
            {
                TouchErrorCodes errorCode = (TouchErrorCodes)ex.ErrorCode;
                // Uses {2} for the enum name and {3:X} for the signed code, which formats as its
                // two's-complement hex, for example A0001004.
                string txt = String.Format("The provider returned a error {2}(0x{3:X}) at {0} : {1}", appLocation, appMessage, errorCode, ex.ErrorCode);
                TryWriteLogText(txt, ex, EventLogEntryType.Error);
            }
            else
            {
                ProcessGeneralError(ex, appLocation, appMessage);
            }
        }

        /// <summary>
        /// Check general errors 
        /// </summary>
        /// <param name="ex">Exception to check against known failue codes</param>
        /// <param name="appLocation">Location where the error occured</param>
        private static void ProcessGeneralError(Exception ex, string appLocation, string appMessage)
        {
            // Logged as an unexpected error together with the full inner-exception chain.
            string txt = String.Format("An unexpected error occured at {0} : {1}", appLocation, appMessage);
            TryWriteLogText(txt, ex, EventLogEntryType.Error);
        }
        #endregion

    }
}
