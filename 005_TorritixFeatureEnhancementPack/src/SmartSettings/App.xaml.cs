/*
 * The WPF application class for the settings window. The constructor merges style dictionaries,
 * then localized string dictionaries, and only then reads alert-box texts, so those texts come out
 * localized. On startup it creates and shows the main window. Static helpers keep per-executable
 * settings under HKCU through SystemRegistry, write Windows event log entries, toggle a logon
 * Startup shortcut and load embedded icons. IsWorking is a counted busy flag that raises
 * WorkingStateChanged only when the state flips.
 */
using Torritix.FeatureEnhancementPack.Common.Framework.Controls;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;
using Torritix.FeatureEnhancementPack.SmartSettings.ViewModels;
using Torritix.FeatureEnhancementPack.SmartSettings.Views;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Torritix.FeatureEnhancementPack.SmartSettings
{
    
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        const string REG_RUN_KEY = "HKCU\\Software\\Microsoft\\Windows\\CurrentVersion\\Run\\";

        const string EVENT_LOG_SOURCE_NAME = "TorritixFeatureEnhancementPack";

        // Current user registry path to store application settings
        const string REG_SETTING_PATH = "HKCU\\Software\\Torritix\\FeatureEnhancementPack\\UI\\";
        /// <summary>
        /// A public delegate field rather than an event. IsWorking invokes it with a null sender
        /// and the new busy state in Data.
        /// </summary>
        public EventHandler<EventArgs<bool>> WorkingStateChanged;

        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed App.
        /// </summary>
        public static App Instance = null;
        public static string Language {get; private set;}

        bool _working = false;
        /// <summary>
        /// Counts true assignments to IsWorking that are still waiting for a matching false; it is
        /// clamped so it never stays below zero.
        /// </summary>
        int _workingCount = 0;
 
        public App()
        {
            App.Instance = this;

            // Merged dictionaries are searched last-added first, so every dictionary added later
            // overrides keys of the earlier ones.
            Resources = new ResourceDictionary();

            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/TorritixFrameworkLibrary;component/ResourceLibrary.xaml", UriKind.Relative) });
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("Resources/Styles/Default.xaml", UriKind.Relative) });

            // Must come after the style dictionaries are merged so that string dictionaries
            // override them, and before the FindResource calls below so that those see the
            // localized text.
            SetupLocalization();

            // FindResource throws if no merged dictionary has the key, and the "as" casts give
            // null when the value is not of the expected type.
            AlertBox.DefaultTitle = FindResource("localApplicationTitle") as string;
            AlertBox.DefaultIcon = FindResource("ApplicationIcon") as ImageSource;
            AlertBox.DefaultLogoStyle = LogoStyle.Torritix;

            AlertBox.OkText = FindResource("localOK") as string;
            AlertBox.CancelText = FindResource("localCancel") as string;
            AlertBox.YesText = FindResource("localYes") as string;
            AlertBox.NoText = FindResource("localNo") as string;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // if no main window exists, then initialize one
            if (Application.Current.MainWindow == null)
            {
                MainView main = new MainView();

                main.Show();

                // LastOrDefault returns null when no argument equals "-expanded" exactly
                // (case-sensitive), so the emptiness test is a presence check.
                bool expanded = !string.IsNullOrEmpty(e.Args.LastOrDefault(arg => arg == "-expanded"));

                // if the expanded command line option is found, this will ensure that 
                // the main window is visible
                if (expanded)
                {
                    // Queued at Loaded priority so Activate runs after the window has finished
                    // loading instead of during Show.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                    {
                        Activate();
                    }));
                }
            }
        }

        /// <summary>
        /// Loads up to three string dictionaries, each overriding the one before: default, then the
        /// bare language, then the full tag when it has a region. For example, "de-AT" loads
        /// default, de and de-AT, while "fr" loads only default and fr.
        /// </summary>
        private void SetupLocalization()
        {
            // A relative path, so this reads from the per-executable settings key described on
            // ReadSetting.
            bool useExternalFiles = ReadSetting("Localization\\External", false, false);

            TryLoadLocalization("default", useExternalFiles);

            string lang = ReadSetting("Localization\\Language", string.Empty, false);

            if (string.IsNullOrEmpty(lang))
            {
                // A per-user choice wins; only when it is missing or empty does the machine-wide
                // HKLM value apply.
                lang = ReadSetting("HKLM\\Software\\Torritix\\FeatureEnhancementPack\\Language", string.Empty, true);
            }

            string baselang, lookuplang;

            if (string.IsNullOrEmpty(lang))
            {
                // With no configured language, the UI culture is used; en-US gives lookuplang "en"
                // and baselang "en-US".
                lookuplang = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                baselang = Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;

            }
            else
            {
                lookuplang = lang;
                baselang = lang;
                
                // Keeps only the part before the first hyphen, so "pt-BR" is looked up first as
                // "pt".
                if (lookuplang.Contains("-")) lookuplang = lookuplang.Split('-')[0];
            }

            TryLoadLocalization(lookuplang, useExternalFiles);

            // Without a hyphen, baselang equals lookuplang, which is already loaded, so the second
            // load is skipped.
            if (baselang.Contains("-")) TryLoadLocalization(baselang, useExternalFiles);

            Language = baselang;
        }

        /// <summary>
        /// Works as a counter. For true, true, false, false, the first true raises true, the count
        /// goes 1, 2, 1, 0, and only the last false raises false. A false with nothing pending
        /// clamps the count to zero and raises false again.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return _working;
            }
            set
            {
                if (value)
                {
                    // Only the first of a nesting of true assignments raises the event; the reset
                    // undoes any negative count.
                    if (_workingCount <= 0)
                    {
                        _workingCount = 0;
                        _working = value;

                        if (WorkingStateChanged != null)
                            WorkingStateChanged(null, new EventArgs<bool> { Data = value });
                    }

                    _workingCount += 1;
                }
                else
                {
                    // Decrements first, so an inner false leaves the state busy while outer work
                    // is still counted.
                    _workingCount -= 1;

                    if (_workingCount <= 0)
                    {
                        _workingCount = 0;
                        _working = value;

                        if (WorkingStateChanged != null)
                            this.WorkingStateChanged(null, new EventArgs<bool> { Data = value });
                    }
                }
            }
        }

        /// <summary>
        /// When the main window is a MainView it is restored, repositioned and given its taskbar
        /// button back before activation; any other window is only activated. MainWindow must not
        /// be null here.
        /// </summary>
        public void Activate()
        {
            MainView view = MainWindow as MainView;

            if (view != null)
            {
                view.WindowState = WindowState.Normal;
                view.PositionWindow(true);
                view.Show();
                view.ShowInTaskbar = true;
            }

            MainWindow.Activate();
        }

        public void AirplaneModeSync(bool value)
        {
            // Does nothing unless the window's DataContext is a MainViewModel and its front page
            // reports airplane mode as available.
            MainViewModel viewmodel = MainWindow.DataContext as MainViewModel;

            if (viewmodel != null)
            {
                if (viewmodel.FrontPageViewModel.IsAirplaneModeAvailable)
                {
                    //set flag so that handlers are only called once
                    viewmodel.FrontPageViewModel.SyncOperation = true;

                    viewmodel.FrontPageViewModel.IsAirplaneModeOn = value;

                    // Cleared right after the one assignment, so only this sync-driven change
                    // carries the flag.
                    viewmodel.FrontPageViewModel.SyncOperation = false;
                }
            }
        }

        void TryLoadLocalization(string name, bool useExternalFiles = false)
        {
            // Names are lowercased, so "de-AT" becomes /Resources/Strings/de-at.xaml.
            string resourcePath = String.Format("/Resources/Strings/{0}.xaml", name.ToLower());

            try
            {
                Uri dictionaryfile = new Uri(resourcePath, UriKind.Relative);

                // A siteoforigin URI points at the folder the application was launched from, so
                // loose files there replace the dictionaries built into the assembly.
                if (useExternalFiles)
                    dictionaryfile = new Uri("pack://siteoforigin:,,," + resourcePath, UriKind.Absolute);

                // Setting Source loads the file at once and throws if it cannot be found or
                // parsed; the empty catch turns that into a quiet fallback to the dictionaries
                // already merged.
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = dictionaryfile });
            }
            catch
            {

            }

        }

        public static string ExeName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(ExePath);
            }
        }

        public static string ExePath
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    // The using block disposes the Process handle. Removing ".vshost" makes the
                    // path name the real executable when it runs under the Visual Studio hosting
                    // process.
                    return process.MainModule.FileName.Replace(".vshost", string.Empty);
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

        /// <summary>
        /// Logon startup is judged only by whether a .lnk exists in the current user's Startup
        /// folder. Its file name comes from the localized heading, so a shortcut made under one
        /// language is not found under another whose heading differs.
        /// </summary>
        public static bool StartupAtLogon
        {
            get
            {
                bool isStartup = false;

                try
                {
                    string title = (Application.Current.FindResource("localFrontPageHeading") as string) + ".lnk";
                    string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), title);

                    isStartup = File.Exists(shortcut);
                }
                catch (Exception ex)
                {
                    // A missing heading resource makes FindResource throw; it ends up here and the
                    // getter reports false.
                    App.TryWriteLogText(ex.Message, EventLogEntryType.Error);
                }

                return isStartup;
            }
            set
            {
                try
                {
                    string title = (Application.Current.FindResource("localFrontPageHeading") as string) + ".lnk";

                    string shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), title);

                    if (value)
                    {
                        // Create Startup shortcut  
                        dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                        // Late binding through dynamic creates a COM object by CLSID; its
                        // CreateShortcut result is used as an IWshRuntimeLibrary shortcut, and
                        // Save writes the .lnk file.
                        IWshRuntimeLibrary.WshShortcut shortcutObj = shell.CreateShortcut(shortcut);

                        shortcutObj.TargetPath = ExePath;

                        string description = Application.Current.TryFindResource("localApplicationTitle") as string;

                        shortcutObj.Description = string.IsNullOrEmpty(description) ? string.Empty : description;
                        // ", 0" selects the first icon inside the executable.
                        shortcutObj.IconLocation = ExePath + ", 0";
                        shortcutObj.Save();
                    }
                    else
                    {
                        // File.Delete does not throw when the file is already absent, so turning
                        // off an unset option is harmless.
                        File.Delete(shortcut);
                    }


                }
                catch (Exception ex)
                {
                    App.TryWriteLogText(ex.Message, EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Get the TimeSpan amount since last system startup; Environment.TickCount wraps around after
        /// exceeding UInt32.MaxValue
        /// </summary>
        public static TimeSpan TimeSinceSystemStartup
        {
            get
            {
                // TickCount is a 32-bit millisecond count; read as unsigned it stays right for
                // about 49.7 days of uptime instead of turning negative after 24.9.
                return TimeSpan.FromMilliseconds((uint)Environment.TickCount);
            }
        }

        public static void ShowWindowAlertText(string text, MessageBoxImage type = MessageBoxImage.Warning)
        {
            AlertBox.Show(text, MessageBoxButton.OK, type);
        }

        /// <summary>
        /// A missing or non-string resource makes this return without showing anything.
        /// </summary>
        public static void ShowWindowAlert(string resourceKey, MessageBoxImage type = MessageBoxImage.Exclamation)
        {
            string text = Application.Current.TryFindResource(resourceKey) as string;

            if (!string.IsNullOrEmpty(text))
            {
                ShowWindowAlertText(text, type);
            }
        }


        public static void ShowWindowAlertFormat(string messageFormatResourceKey, MessageBoxImage type = MessageBoxImage.Exclamation, params object[] values)
        {
            string text = Application.Current.TryFindResource(messageFormatResourceKey) as string;

            // Unlike ShowWindowAlert, a missing format resource throws. The resource's
            // placeholders must fit the values given, or string.Format throws FormatException.
            if (string.IsNullOrEmpty(text)) throw new ArgumentException(string.Format("Message resource {0} not found", messageFormatResourceKey));

            ShowWindowAlertText(string.Format(text, values), type);
        }

        public static void TryWriteLog(string resourceKey, EventLogEntryType eventLogEntryType = EventLogEntryType.Error)
        {
            // Logs nothing when the key is missing or does not resolve to a string.
            string text = Application.Current.TryFindResource(resourceKey) as string;

            if (!string.IsNullOrEmpty(text))
            {
                TryWriteLogText(text, eventLogEntryType);
            }
        }

        // Logs an event for app use, against specific resource key entry
        public static void TryWriteLog(string resourceKey, Exception ex, string appLocation, EventLogEntryType eventLogEntryType = EventLogEntryType.Error)
        {
            string text = Application.Current.TryFindResource(resourceKey) as string;

            if (!string.IsNullOrEmpty(text))
            {
                TryWriteLogText(text, ex, appLocation, eventLogEntryType);
            }
        }

        // Logs an event for app use, generic entry
        static EventLog __log = null;

        /// <summary>
        /// The EventLog object is created on first use and then shared; its source is the
        /// executable name. Any failure, such as a source that cannot be registered, is swallowed
        /// and the message is dropped.
        /// </summary>
        public static void TryWriteLogText(string message, EventLogEntryType type = EventLogEntryType.Error)
        {
            try
            {
                if (__log == null)
                {
                    __log = new EventLog();
                    __log.Source = App.ExeName;
                }

                __log.WriteEntry(message, type);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds one entry: the message, the outer exception's type and location, its details,
        /// then the type and details of each nested inner exception in turn. The whole text becomes
        /// a single event log entry.
        /// </summary>
        public static void TryWriteLogText(string message, Exception error, string appLocation, EventLogEntryType eventLogEntryType = EventLogEntryType.Error)
        {
            StringBuilder msg = new StringBuilder("Message: " + message);

            msg.AppendLine();
            msg.AppendFormat("Error: ({0}) at {1}", error.GetType(), appLocation);
            msg.AppendLine();
            FormatExceptionDetail<BelsaZa.SmartSettingErrorCodes>(error, ref msg);

            while (error.InnerException != null)
            {
                error = error.InnerException;
                msg.AppendFormat("Inner Error: ({0})", error.GetType());
                msg.AppendLine();
                FormatExceptionDetail<BelsaZa.SmartSettingErrorCodes>(error, ref msg);
            }

            TryWriteLogText(msg.ToString(), eventLogEntryType);
        }

        /// <summary>
        /// The type parameter must be an enum whose underlying type is int; Enum.IsDefined throws
        /// for other types. A COM error code is printed in hex, and when it matches a member of
        /// that enum, the member's name is printed too.
        /// </summary>
        static void FormatExceptionDetail<DFEP_COM_ERRORS_ENUM>(Exception exception, ref StringBuilder msg)
        {
            msg.AppendLine(exception.Message);

            if (exception is System.Runtime.InteropServices.COMException)
            {
                int hresult = (exception as System.Runtime.InteropServices.COMException).ErrorCode;

                if (Enum.IsDefined(typeof(DFEP_COM_ERRORS_ENUM), hresult))
                {
                    string hval = Enum.GetName(typeof(DFEP_COM_ERRORS_ENUM), hresult);

                    // X8 prints a negative int as its 32-bit two's complement, so codes with the
                    // high bit set show as eight hex digits.
                    msg.AppendFormat("HRESULT: 0x{0:X8} ({1}){2}"
                        , hresult
                        , hval, Environment.NewLine);
                }
                else
                {
                    msg.AppendFormat("HRESULT: 0x{0:X8}{1}"
                        , hresult, Environment.NewLine);
                }
            }

            if (exception.Data.Count > 0)
            {
                msg.AppendLine("Miscellaneous Error Information:");

                // Entries with null values are skipped, and an entry whose formatting throws is
                // left out without stopping the rest.
                foreach (object key in exception.Data.Keys)
                {
                    try
                    {
                        if (exception.Data[key] != null)
                        {
                            msg.AppendFormat("{0}: {1}{2}", key, exception.Data[key], Environment.NewLine);
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// A relative path is placed under
        /// HKCU\Software\Torritix\FeatureEnhancementPack\UI\&lt;ExeName&gt;\, while pathFullSpec
        /// uses the path as given. A missing value or failed conversion returns defval, and
        /// unsupported types throw NotImplementedException.
        /// </summary>
        public static T ReadSetting<T>(string valuePath, T defval, bool pathFullSpec = false)
        {
            object value = defval;

            string path = valuePath;

            Torritix.FeatureEnhancementPack.Common.SystemRegistry reg = new Common.SystemRegistry();
            
            if (!pathFullSpec)
            {
                // For example, ReadSetting("Localization\\Language", ...) reads
                // HKCU\Software\Torritix\FeatureEnhancementPack\UI\<ExeName>\Localization\Language.
                path = REG_SETTING_PATH + App.ExeName + @"\" + valuePath;
            }

            object regvalue = reg.GetRegValue(path, null);

            // A null from GetRegValue is treated as "not set".
            if (regvalue == null) return defval;

            if (typeof(T) == typeof(string))
            {
                value = regvalue.ToString();
            }
            else if(typeof(T) == typeof(bool))
            {
                try
                {
                    // A numeric registry value converts as nonzero equals true, while a string
                    // must be "True" or "False"; "1" as a string throws and falls back to defval.
                    value = Convert.ToBoolean(regvalue);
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
                    value = Convert.ToInt32(regvalue);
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
                    value = Convert.ToDouble(regvalue);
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
                    // Enum.Parse accepts a member name or a numeric string and is case-sensitive;
                    // anything else returns defval.
                    value = Enum.Parse(typeof(T), regvalue.ToString());
                }
                catch
                {
                    return defval;
                }
            }
            else if (typeof(T) == typeof(object))
            {
                value = regvalue;
            }
            else
            {
                throw new NotImplementedException(string.Format("Data type currently {0} not supported", typeof(T)));
            }

            // Each branch stores a value whose runtime type matches T, so this unboxing cast
            // succeeds.
            return (T)value;
        }

        /// <summary>
        /// Always writes under the per-executable key; there is no full-path option as in
        /// ReadSetting. Strings go in as String and ints as DWord, and any other type is passed as
        /// Unknown, which leaves the stored kind to SystemRegistry.
        /// </summary>
        public static void SaveSetting<T>(string name, T value)
        {
            Torritix.FeatureEnhancementPack.Common.SystemRegistry reg = new Common.SystemRegistry();

            string path = REG_SETTING_PATH + App.ExeName + @"\" + name;
            
            if (typeof(T) == typeof(string))
            {
                reg.SetRegValue(path, value, Microsoft.Win32.RegistryValueKind.String);
            }
            else if (typeof(T) == typeof(int))
            {
                reg.SetRegValue(path, value, Microsoft.Win32.RegistryValueKind.DWord);
            }
            else
            {
                reg.SetRegValue(path, value, Microsoft.Win32.RegistryValueKind.Unknown);
            }
        }

        /// <summary>
        /// Deletes every value name that GetRegKeyValues returns for the per-executable key; a null
        /// result means there is nothing to clear.
        /// </summary>
        public static void ClearSettings()
        {
            var registry = new Torritix.FeatureEnhancementPack.Common.SystemRegistry();

            string location = REG_SETTING_PATH + App.ExeName;
            var items = registry.GetRegKeyValues(location);

            if (items != null)
            {
                items.ForEach(name => registry.DeleteRegValue(location + @"\" + name));
            }
        }

        /// <summary>
        /// Stream of embedded resource
        /// </summary>
        /// <param name="name">name of resource</param>
        /// <returns></returns>
        static Stream GetResource(string name)
        {
            // The name must match a manifest resource name exactly. A missing name gives null
            // instead of an exception, and the caller owns the returned stream.
            var resources = new List<string>(Assembly.GetExecutingAssembly().GetManifestResourceNames());

            if (resources.Contains(name))
            {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            }

            return null;
        }

        /// <summary>
        /// Retrieve icon resource included with application by its resource name identifier
        /// </summary>
        /// <param name="name">name of resource</param>
        /// <returns>Icon</returns>
        public static Icon GetIcon(string name)
        {
            // Defaults to 16×16 pixels.
            return GetIcon(name, new System.Drawing.Size(16, 16));
        }

        /// <summary>
        /// Retrieve icon resource included with application by its resource name identifier
        /// </summary>
        /// <param name="name">name of resource</param>
        /// <returns>Icon</returns>
        public static Icon GetIcon(string name, System.Drawing.Size size)
        {
            Icon icon = null;

            // The name is the icon's file name without extension, placed into the embedded path of
            // the Images folder. The result is null when no such resource exists.
            string resource = string.Format("Torritix.FeatureEnhancementPack.SmartSettings.Resources.Styles.Images.{0}.ico", name);

            Stream stream = GetResource(resource);

            if (stream != null) icon = new Icon(stream, size);

            return icon;
        }
    }
}
