/*
 * Provides the program's entry point. Main probes touch support through PelviNix.TouchProvider,
 * retrying only while the touch service is not ready soon after boot, and then hands control to
 * the single-instance machinery of WindowsFormsApplicationBase. The first process runs the WPF App
 * from OnStartup; a later launch is forwarded to the first process, which activates its App, and
 * the new process ends. When touch is unsupported or privileges are missing, App.StartupAtLogon is
 * set to false and nothing is run.
 */
using System;
using System.Windows;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;

namespace Torritix.FeatureEnhancementPack.TouchPanel
{
    /// <summary>
    /// Single threaded apartment model (STA) class containing the application's entry point and the load
    /// message queue.
    /// </summary>
    public sealed class RunExe : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        #region Protected Methods

        /// <summary>
        /// Created in the constructor, before Run decides whether this process is the first
        /// instance, so a forwarded launch also constructs an App that it never runs.
        /// </summary>
        private App _application = null;

        /// <summary>
        /// Initializes a new single instance application wrapper.
        /// </summary>
        public RunExe()
        {
            _application = new App();
            // With single-instance mode on, Run(args) either starts this instance through
            // OnStartup or passes the arguments to the already running process and returns.
            IsSingleInstance = true;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Defines the application startup routine process.
        /// </summary>
        /// <param name="eventArgs">Events needed during the application during startup.</param>
        /// <returns>False, the application is run here.</returns>
        protected override bool OnStartup(
            Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            // Application startup.
            _application.Run();

            // False will not start the application.
            return false;
        }

        /// <summary>
        /// Guarantees a single instance of the client UI by activating the
        /// running instance when another one is started.
        /// </summary>
        /// <param name="eventArgs">Arguments of the next instance.</param>
        protected override void OnStartupNextInstance(
            Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            // Runs in the first process when another launch is forwarded; the forwarded arguments
            // in eventArgs are not read here, and only the existing App is activated.
            base.OnStartupNextInstance(eventArgs);

            _application.Activate();
        }

        #endregion

        #region Application

        /// <summary>
        /// Invoked at application's startup.
        /// </summary>
        /// <param name="args">Invoked at application's startup</param>
        [STAThread]
        public static void Main(string[] args)
        {
            var  runExe        = new RunExe();
            bool appCanRun     = false;
            // True only when an argument exactly equals -expanded. Without it, every alert below
            // is skipped and failures go only through ProcessError and the log.
            bool showGuiAlerts = !string.IsNullOrEmpty( args.LastOrDefault( ( arg ) => arg == "-expanded" ) );
            // Read as minutes and compared with system uptime to bound the ServiceNotReady
            // retries.
            int  maxStartupMinutes = App.ReadUISetting<int>( "ServiceStartupWaitTimeout", 6, false );
            // Raised only in the catch blocks, so the first failure logs attempt 1 and the next
            // attempt 2.
            int attemptNumber = 1;

            // The loop body ends in a break, so it repeats only through the continue after the
            // retry delay; every other path leaves it on the first pass.
            while ( true )
            {
                try
                {
                    // Determine if system supports Touch/Tablet features
                    var extTouchProvider = new PelviNix.TouchProvider();
                    if (extTouchProvider.AvailableFeatures == PelviNix.TouchPanelFeatures.TouchNoSupport)
                    {
                        if ( showGuiAlerts )
                        {
                            App.TryWriteLogText("Not Supported Alert...", System.Diagnostics.EventLogEntryType.Information);
                            App.ShowWindowAlert("localMsgNotSupported", MessageBoxImage.Exclamation);
                            App.TryWriteLogText("Alert Dismissed", System.Diagnostics.EventLogEntryType.Information);
                        }

                        // Errors from turning off StartupAtLogon are swallowed so they cannot
                        // change the outcome; appCanRun stays false and Run is never called.
                        try { App.StartupAtLogon = false; } catch { }
                        break;
                    }
                    else
                    {
                        appCanRun = true;
                        App.TryWriteLogText("System Supports Touch", System.Diagnostics.EventLogEntryType.Information);
                    }
                }
                catch ( System.Runtime.InteropServices.COMException comError )
                {
                    // COM failures are logged with the attempt number before the error code
                    // decides between giving up and retrying.
                    App.ProcessError( comError, "GUI-RE2", string.Format( "Query supported touch/tablet features (attempt {0})", attemptNumber++ ) );

                    if ( comError.ErrorCode == (int)PelviNix.TouchErrorCodes.InsufficientPrivileges )
                    {
                        if ( showGuiAlerts )
                        {
                            App.TryWriteLogText("Insufficient Privileges Alert...", System.Diagnostics.EventLogEntryType.Information);
                            App.ShowWindowAlert("localInsufficientPrivilegesApplicationError", MessageBoxImage.Exclamation);
                            App.TryWriteLogText("Alert Dismissed", System.Diagnostics.EventLogEntryType.Information);
                        }

                        try { App.StartupAtLogon = false; } catch { }
                        break;
                    }
                    else
                    {
                        // Only ServiceNotReady is retried, and only while system uptime is below
                        // maxStartupMinutes. Example with the default of 6: started at 2 minutes
                        // of uptime, attempts repeat for about 4 minutes, and the last sleep can
                        // run past the limit by up to 30 seconds.
                        if ( comError.ErrorCode != (int)PelviNix.TouchErrorCodes.ServiceNotReady || App.TimeSinceSystemStartup.TotalMinutes >= maxStartupMinutes )
                        {
                            // Inside the give-up branch, a ServiceNotReady code means uptime
                            // passed the limit and gets the communication alert; any other code
                            // gets the fatal alert.
                            if (comError.ErrorCode == (int)PelviNix.TouchErrorCodes.ServiceNotReady)
                            {
                                if ( showGuiAlerts )
                                {
                                    App.TryWriteLogText("Timeout Failure Alert...", System.Diagnostics.EventLogEntryType.Information);
                                    App.ShowWindowAlert("localMsgServiceCommunicationError", MessageBoxImage.Exclamation);
                                    App.TryWriteLogText("Alert Dismissed", System.Diagnostics.EventLogEntryType.Information);
                                }
                            }
                            else
                            {
                                if ( showGuiAlerts )
                                {
                                    App.TryWriteLogText("Failure Alert...", System.Diagnostics.EventLogEntryType.Information);
                                    App.ShowWindowAlert("localMsgFatalApplicationError", MessageBoxImage.Exclamation);
                                    App.TryWriteLogText("Alert Dismissed", System.Diagnostics.EventLogEntryType.Information);
                                }
                            }

                            break;
                        }

                        var rnd = new Random();
                        // Random.Next excludes its upper bound, so each wait lasts between 15000
                        // and 29999 ms before the probe is retried.
                        int delay = rnd.Next(15000, 30000);
                        Thread.Sleep( delay );
                        continue;
                    }
                }
                catch ( System.Exception error )
                {
                    // Any non-COM exception ends the probe at once, without a retry.
                    App.ProcessError( error, "GUI-RE1", string.Format( "Query supported touch/tablet features (attempt {0})", attemptNumber++ ) );

                    if ( showGuiAlerts )
                    {
                        App.TryWriteLogText("Failure Alert...", System.Diagnostics.EventLogEntryType.Information);
                        App.ShowWindowAlert("localMsgFatalApplicationError", MessageBoxImage.Exclamation);
                        App.TryWriteLogText("Alert Dismissed", System.Diagnostics.EventLogEntryType.Information);
                    }

                    break;
                }

                break;
            }


            // appCanRun is set only when the probe reports touch support; Run(args) then goes
            // through OnStartup in a first instance or forwards to the running one.
            if ( appCanRun )
            {
                runExe.Run(args);
            }
            else
            {
                App.TryWriteLogText("Touch Panel Cannot Run, Application Aborted", System.Diagnostics.EventLogEntryType.Information);
            }
        }

        #endregion
    }
}
