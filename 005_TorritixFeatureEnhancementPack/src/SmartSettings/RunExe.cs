using System;
using System.Linq;

namespace Torritix.FeatureEnhancementPack.SmartSettings
{
    /// <summary>
    /// Single-instance host: a second launch hands its arguments to the running instance through
    /// OnStartupNextInstance and exits.
    /// </summary>
    public sealed class RunExe : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        private App _application;

        public RunExe()
        {
            _application = new App();
            IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            _application.Run();

            // False will not start the application's own main form.
            return false;
        }

        /// <summary>
        /// "set-airplanemode-on|off" (sent by Touch Panel, which has already switched the mode)
        /// syncs the front page; any other launch activates the window.
        /// </summary>
        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);

            string arg = eventArgs.CommandLine.LastOrDefault();

            _application.Dispatcher.Invoke(new Action(() =>
            {
                if (arg == "set-airplanemode-on" || arg == "set-airplanemode-off")
                    _application.AirplaneModeSync(arg == "set-airplanemode-on");
                else
                    _application.Activate();
            }));
        }

        [STAThread]
        public static void Main(string[] args)
        {
            new RunExe().Run(args);
        }
    }
}
