using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

using Torritix.FeatureEnhancementPack.BatteryInformation.Properties;
using Torritix.FeatureEnhancementPack.Common;
using Torritix.FeatureEnhancementPack.Common.Framework.Controls;
using Torritix.FeatureEnhancementPack.Common.Framework.Domain;

namespace Torritix.FeatureEnhancementPack.BatteryInformation
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        const string REG_SETTING_PATH = @"HKCU\Software\Torritix\FeatureEnhancementPack\UI\";
        
        static App __instance = null;
        static EventLog __log = null;

        static bool __working = false;
        static int __workingCount = 0;

        public App()
        {
            // The most recently constructed App is kept in a static field.
            __instance = this;
   
            base.Resources = new System.Windows.ResourceDictionary();
            base.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new System.Uri("/TorritixFrameworkLibrary;component/ResourceLibrary.xaml", System.UriKind.Relative) });
            base.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = new System.Uri("/Resources/Styles/Default.xaml", System.UriKind.Relative) });

            // Must run before the AlertBox defaults below. FindResource throws when a key is
            // absent, so default.xaml must define these keys.
            SetupLocalization();

            // Using "as" gives null when a resource exists but is not of the expected type.
            AlertBox.DefaultTitle = FindResource("localApplicationTitle") as string;
            AlertBox.DefaultIcon = FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            AlertBox.DefaultLogoStyle = LogoStyle.Microsoft;
            AlertBox.OkText = FindResource("localOK") as string;
            AlertBox.CancelText = FindResource("localCancel") as string;
            AlertBox.YesText = FindResource("localYes") as string;
            AlertBox.NoText = FindResource("localNo") as string;
        }

        public void Activate()
        {
            // The window is restored from minimized first so that it is visible when it is brought
            // forward.
            if (this.MainWindow.WindowState == System.Windows.WindowState.Minimized)
            {
                this.MainWindow.WindowState = System.Windows.WindowState.Normal;
            }

            this.MainWindow.Activate();
        }

        /// <summary>
        /// Setups the localization for the application
        /// </summary>
        private void SetupLocalization()
        {
            bool useExternalFiles = ReadSetting<bool>(@"Localization\External", false);
            
            // Dictionaries are merged from general to specific: default, then two-letter language,
            // then full tag. For a duplicate key, the last merged dictionary wins. For "de-AT"
            // this loads default.xaml, de.xaml and de-at.xaml.
            TryLoadLocalization("default", useExternalFiles);

            string language = ReadSetting<string>(@"Localization\Language", String.Empty);
            if (String.IsNullOrEmpty(language))
            {
                // A per-user language takes precedence. This machine-wide value is read by its
                // full path and used only when no per-user language is set.
                language = ReadSetting<string>(@"HKLM\Software\Torritix\FeatureEnhancementPack\Language", String.Empty, true);
            }

            string cultureAbbr = String.Empty;
            if (String.IsNullOrEmpty(language))
            {
                cultureAbbr = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            else
            {
                cultureAbbr = language;
                if (cultureAbbr.Contains("-"))
                {
                    cultureAbbr = cultureAbbr.Split('-')[0];
                }
            }

            //try loading the generic culture files
            TryLoadLocalization(cultureAbbr, useExternalFiles);

            //try loading the culture itself specific language files:
            //default to the current user culture language
            cultureAbbr = language;
            if (String.IsNullOrEmpty(cultureAbbr))
            {
                cultureAbbr = System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
            }

            // An untagged culture such as "de" was already loaded above, so it is not loaded a
            // second time.
            if (cultureAbbr.Contains("-"))
            {
                TryLoadLocalization(cultureAbbr, useExternalFiles);
            }

            // Holds the user setting or the UI culture's IETF tag, not the two-letter
            // abbreviation.
            Language = cultureAbbr;
        }

        private void TryLoadLocalization(string name, bool useExternalFiles = false)
        {
            // Lowercased, so "de-AT" maps to /Resources/Strings/de-at.xaml.
            string localizationPath = String.Format("/Resources/Strings/{0}.xaml", name.ToLower());

            try
            {
                //load a default dictionary from within the app dir, if they exist
                Uri uri = new Uri(localizationPath, UriKind.Relative);
                if (useExternalFiles)
                {
                    // Reads the file from the directory the application was started from instead
                    // of from the embedded resource.
                    uri = new Uri(@"pack://siteoforigin:,,," + localizationPath, UriKind.Absolute);
                }

                // Setting Source loads the dictionary at once. A missing or invalid language file
                // throws here and is skipped silently, leaving the earlier dictionaries in effect.
                base.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary() { Source = uri });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the active language of the application
        /// </summary>
        public static string Language
        {
            get;
            private set;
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
                using (System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess())
                {
                    // Strips ".vshost" so the name matches the plain executable, e.g.
                    // "App.vshost.exe" becomes "App.exe". Each call queries the process again.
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

        /// <summary>
        /// Event handler to invoke when the working state chages from
        /// active to inactive
        /// </summary>
        public static EventHandler<EventArgs<bool>> WorkingStateChanged;

        /// <summary>
        /// A global method to setup the application to become busy or
        /// inactive.
        /// 
        /// False by default.
        /// </summary>
        public static bool IsWorking
        {
            get
            {
                return __working;
            }
            set
            {
                // Busy state is reference-counted. Only the first true raises WorkingStateChanged;
                // nested trues only increment the count. For example, true, true, false leaves the
                // count at 1 and still working, and the second false raises the event with false.
                if (value) //engagement of busy stuff
                {
                    // A count of zero or below, including a negative one left by extra falses,
                    // counts as idle and is reset to 0 before the state changes.
                    if (__workingCount <= 0) //this is the first attempt, change the state
                    {
                        __workingCount = 0;
                        __working = value;
                        if (WorkingStateChanged != null)
                        {
                            // Raised with a null sender because the state is static.
                            WorkingStateChanged(null, new EventArgs<bool>() { Data = value });
                        }
                    }

                    ++__workingCount;
                    return;
                }

                //disengagement of busy state
                --__workingCount;
                // An unmatched false drives the count to -1, which is clamped to 0 and raises the
                // event with false again even if already idle.
                if (__workingCount <= 0)
                {
                    __workingCount = 0;
                    __working = value;
                    if (WorkingStateChanged != null)
                    {
                        WorkingStateChanged(null, new EventArgs<bool>() { Data = value });
                    }
                }
            }
        }

        /// <summary>
        /// Alert the user by an application standard method using
        /// a resource key
        /// </summary>
        /// <param name="resourceKey">Resource Key to lookup</param>
        /// <param name="type">Type of window message required</param>
        public static void ShowWindowAlert(string resourceKey, MessageBoxImage type = MessageBoxImage.Exclamation)
        {
            // A missing key shows no alert, unlike ShowWindowAlertFormat, which throws.
            string mesg = Application.Current.TryFindResource(resourceKey) as string;
            if (!String.IsNullOrEmpty(mesg))
            {
                ShowWindowAlertText(mesg, type);
            }
        }

        /// <summary>
        /// Alert the user by an application standard method and appends specified text data
        /// </summary>
        public static void ShowWindowAlertFormat(string messageFormatResourceKey, MessageBoxImage type = MessageBoxImage.Exclamation, params object[] values)
        {
            string formatmesg = Application.Current.TryFindResource(messageFormatResourceKey) as string;
            // A missing format resource throws instead of showing an empty alert.
            if (String.IsNullOrEmpty(formatmesg)) throw new ArgumentException(String.Format("Message resource {0} not found", messageFormatResourceKey));

            string mesg = String.Format(formatmesg, values);
            ShowWindowAlertText(mesg, type);
        }

        /// <summary>
        /// Alerts user through window interface invocation method
        /// </summary>
        /// <param name="text">Text to show</param>
        /// <param name="type">Type of window alert to show</param>
        public static void ShowWindowAlertText(string text, MessageBoxImage type = MessageBoxImage.Exclamation)
        {
            Torritix.FeatureEnhancementPack.Common.Framework.Controls.AlertBox.Show(text, MessageBoxButton.OK, type);
        }

        /// <summary>
        /// Writes an event log message without exception raised
        /// using the EventLog mechanism of reporting. It queries the application
        /// provided string for the actual message.
        /// </summary>
        /// <param name="resourceKey">Message resource key inside the application</param>
        public static void TryWriteLog(string resourceKey, EventLogEntryType eventLogEntryType = EventLogEntryType.Error)
        {
            string mesg = Application.Current.TryFindResource(resourceKey) as string;
            // When the resource key is missing, nothing is logged at all.
            if (!String.IsNullOrEmpty(mesg))
            {
                TryWriteLogText(mesg, eventLogEntryType);
            }
        }

        /// <summary>
        /// Writes an event log message on application 
        /// using the EventLog mechanism of reporting. It queries the application
        /// provided string for the actual message.
        /// </summary>
        /// <param name="resourceKey">String Resource key to look for message in application</param>
        /// <param name="ex">Exception</param>
        /// <param name="appLocation">Application location</param>
        public static void TryWriteLog(string resourceKey, Exception ex, string appLocation, EventLogEntryType eventLogEntryType = EventLogEntryType.Error)
        {
            string mesg = Application.Current.TryFindResource(resourceKey) as string;
            if (!String.IsNullOrEmpty(mesg))
            {
                // When the key is missing, the exception details are dropped as well.
                TryWriteLogText(mesg, ex, appLocation, eventLogEntryType);
            }
        }

        /// <summary>
        /// Attempts to log a message to the event log
        /// </summary>
        /// <param name="message">Message text to write</param>
        public static void TryWriteLogText(string message, EventLogEntryType type = EventLogEntryType.Error)
        {
            try
            {
                if (__log == null) //lazy load to reduce initial startup time      
                {
                    __log = new EventLog();
                    // The event source is the executable name. Any failure, including registering
                    // the source, is swallowed, so this method never throws.
                    __log.Source = ExeName;
                }

                __log.WriteEntry(message, type);
            }
            catch 
            {
                //suppress log errors if present...
            }
        }

        /// <summary>
        /// Writes an exception as a message to the event log
        /// </summary>
        public static void TryWriteLogText(string message, Exception error, string appLocation, EventLogEntryType eventLogEntryType = EventLogEntryType.Error)
        {
            if (error == null)
            {
                TryWriteLogText("Message: " + message, eventLogEntryType);
                return;
            }

            StringBuilder errormsg = new StringBuilder("Message: " + message);
            errormsg.AppendLine();
            errormsg.AppendFormat("Error: ({0}) at {1}", error.GetType(), appLocation);
            errormsg.AppendLine();

            FormatExceptionDetail<TorritixPowerExtLib.PowerErrorCodes>(error, ref errormsg);

            // Walks the whole InnerException chain, adding a type line and detail block for each
            // level.
            while (error.InnerException != null)
            {
                error = error.InnerException;
                errormsg.AppendFormat("Inner Error: ({0})", error.GetType());
                errormsg.AppendLine();
                FormatExceptionDetail<TorritixPowerExtLib.PowerErrorCodes>(error, ref errormsg);
            }

            TryWriteLogText(errormsg.ToString(), eventLogEntryType);
        }

        /// <summary>
        /// The type argument is used only as an enum whose member names label known COM error
        /// codes.
        /// </summary>
        private static void FormatExceptionDetail<DFEP_COM_ERRORS_ENUM>(Exception exception, ref StringBuilder msg)
        {
            msg.AppendLine(exception.Message);
            if (exception is System.Runtime.InteropServices.COMException)
            {
                int code = ((System.Runtime.InteropServices.COMException)exception).ErrorCode;
                if (Enum.IsDefined(typeof(DFEP_COM_ERRORS_ENUM), code))
                {
                    string name = Enum.GetName(typeof(DFEP_COM_ERRORS_ENUM), code);
                    // Formatted as eight hex digits, e.g. ErrorCode -2147467259 prints as
                    // 0x80004005.
                    msg.AppendFormat("HRESULT: 0x{0:X8} ({1}){2}", code, name, System.Environment.NewLine);
                }
                else
                {
                    msg.AppendFormat("HRESULT: 0x{0:X8}{1}", code, System.Environment.NewLine);
                }
            }

            if (exception.Data.Count > 0)
            {
                msg.AppendLine("Miscellaneous Error Information:");
                foreach (object key in exception.Data.Keys)
                {
                    // Each entry is guarded on its own so that one failing value does not lose the
                    // remaining entries.
                    try
                    {
                        if (exception.Data[key] != null)
                        {
                            msg.AppendFormat("{0}: {1}{2}", key, exception.Data[key], System.Environment.NewLine);
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Read applications setting, return default if not found
        /// </summary>
        /// <typeparam name="T">Type to type the return setting to</typeparam>
        public static T ReadSetting<T>(string valuePath, T defval, bool pathFullSpec = false)
        {
            object value = defval;
            string path = valuePath;

            SystemRegistry sysreg = new SystemRegistry();
            if (!pathFullSpec)
            {
                // With ExeName "BatteryInformation" and @"Localization\Language" this becomes
                // HKCU\Software\Torritix\FeatureEnhancementPack\UI\BatteryInformation\Localization\Language.
                path = REG_SETTING_PATH + ExeName + @"\" + valuePath;
            }

            // A missing value returns the default before any type check. An unsupported T
            // therefore throws only when a value exists.
            object preset = sysreg.GetRegValue(path, null);
            if (preset == null)
            {
                return defval;
            }

            if (typeof(T) == typeof(string))
            {
                value = preset.ToString();
            }
            else if (typeof(T) == typeof(bool))
            {
                try
                {
                    // A failed conversion returns the default rather than throwing.
                    value = Convert.ToBoolean(preset);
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
                    value = Convert.ToInt32(preset);
                }
                catch
                {
                    return defval;
                }
            }
            else if (typeof(T) == typeof(Double))
            {
                try
                {
                    value = Convert.ToDouble(preset);
                }
                catch
                { 
                    return defval;
                }
            }
            else if (typeof(T).BaseType == typeof(System.Enum))
            {
                try
                {
                    // Accepts a member name or its numeric text. Matching is case-sensitive.
                    value = Enum.Parse(typeof(T), preset.ToString());
                }
                catch
                {
                    return defval;
                }
            }
            else if (typeof(T) == typeof(object)) //natural return unboxed...
            {
                // Returns the stored registry object unconverted.
                value = preset; 
            }
            else
            {
                throw new NotImplementedException(String.Format("Data type currently {0} not supported", typeof(T)));
            }

            return (T)value;
        }

        /// <summary>
        /// Save setting for this application
        /// </summary>
        public static void SaveSetting<T>(string name, T value)
        {
            SystemRegistry sr = new SystemRegistry();
            // Uses the same path scheme as ReadSetting without pathFullSpec, so saved values are
            // read back by the same name.
            string path = REG_SETTING_PATH + ExeName + @"\" + name;
            if (typeof(T) == typeof(string))
            {
                sr.SetRegValue(path, value, Microsoft.Win32.RegistryValueKind.String);
            }
            else if(typeof(T) == typeof(int))
            {
                sr.SetRegValue(path, value, Microsoft.Win32.RegistryValueKind.DWord);
            }
            else
            {
                // With Unknown, the registry picks the value kind from the runtime type of the
                // value.
                sr.SetRegValue(path, value, Microsoft.Win32.RegistryValueKind.Unknown);
            }
        }

        public static void ProcessError(Exception error, string location)
        {
            ProcessError(AppErrorType.Error, error, location, true);
        }

        public static void ProcessError(AppErrorType type, string location)
        {
            ProcessError(type, null, location, true);
        }

        public static void ProcessError(AppErrorType type, Exception error, string location)
        {
            ProcessError(type, error, location, true);
        }

        /// <summary>
        /// Process error in a standard way by type, error and location in which it occured
        /// </summary>
        /// <param name="appErrorType">Application error</param>
        /// <param name="error">Error</param>
        /// <param name="appLocation">Location</param>
        public static void ProcessError(AppErrorType appErrorType, Exception error, string appLocation, bool showUserAlert)
        {
            string key = String.Empty;

            // Under a debugger, the alert shows the exception type, location and message. The
            // method then returns before any shutdown, even for fatal types, and showUserAlert is
            // not consulted.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                key = appErrorType == AppErrorType.Error ? "localApplicationActionError" : "localFatalApplicationError";

                TryWriteLog(key, error, appLocation);
                ShowWindowAlertText(String.Format("{0} at {1}:\n {2}", error?.GetType(), appLocation, error?.Message));
                return;
            }

            // Every type other than Error uses the fatal message.
            key = appErrorType == AppErrorType.Error ? "localApplicationActionError" : "localFatalApplicationError";
            
            //special handling of COM HRESULT error codes as long as the error is an actual COM exception
            if (appErrorType == AppErrorType.StartupFatalError)
            {
                System.Runtime.InteropServices.COMException comError = error as System.Runtime.InteropServices.COMException;
                if (comError != null)
                {
                    if (comError.ErrorCode == -1610608635)
                    {
                        key = "localInsufficientPrivilegesApplicationError";
                    }
                }
            }

            TryWriteLog(key, error, appLocation);
            // Fatal types always alert; showUserAlert controls only plain Error.
            if (showUserAlert || appErrorType != AppErrorType.Error)
            {
                ShowWindowAlert(key);
            }

            // Fatal errors close the application after logging and alerting.
            if (appErrorType == AppErrorType.FatalError || appErrorType == AppErrorType.StartupFatalError)
            {
                Application.Current.Shutdown();
            }

        }

        public static EventHandler<EventArgs> OnShutdown;
    }
}
