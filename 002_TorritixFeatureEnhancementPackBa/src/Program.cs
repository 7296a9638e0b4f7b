/*
 * Entry point with several command-line modes. With no arguments, it checks battery support and
 * only then runs the WPF App through a single-instance application base, so a second launch
 * activates the running App. /u, /r and /order (or their dash forms) unregister, register, or open
 * the battery ordering URL. Registration demands the administrators role, creates the event log
 * source, adds two Control Panel entries, fills a battery-meter context-menu slot and writes an
 * install marker. Unregistration undoes these steps. Failures after the role check are written to
 * the event log rather than thrown.
 */
namespace Torritix.FeatureEnhancementPack.BatteryInformation {
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Controls;

    using TorritixPowerExtLib;
    using Microsoft.VisualBasic.ApplicationServices;
    using Microsoft.Win32;

    using Torritix.FeatureEnhancementPack.Common;
    using Torritix.FeatureEnhancementPack.Common.Framework.Utility;

    #endregion

    /// <summary>
    /// Wraps the WPF App in the Visual Basic application base for its single-instance handling.
    /// </summary>
    public sealed class RunExe : WindowsFormsApplicationBase
    {
        private App _application;

        public RunExe()
        {
            _application   = new BatteryInformation.App();
            // With single-instance on, later launches are routed to OnStartupNextInstance in the
            // first process instead of starting a second app.
            IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            // Run blocks until the WPF App exits. Returning false tells the base class not to
            // continue its own startup afterwards.
            _application.Run(new MainWindow());
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            _application.Activate();
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Argument counts other than zero and one do nothing.
            if (args.Length == 0)
            {
                RunExe      singleinstance = new RunExe();
                Boolean isFeatureSupported = false;

                try {
                    // The App runs only when the provider reports support. An unsupported system
                    // gets a warning, and an exception is reported as a startup fatal error with
                    // code GUI-RE3.
                    BatteryInfoProvider bip  = new BatteryInfoProvider();
                    if (bip.IsFeatureSupported) {
                        isFeatureSupported = true;
                    }
                    else {
                        App.ShowWindowAlert("localMsgNotSupported", MessageBoxImage.Warning);
                    }
                }
                catch (Exception ex) {
                    App.ProcessError(AppErrorType.StartupFatalError, ex, "GUI-RE3");
                }

                if (isFeatureSupported) {
                    singleinstance.Run(args);
                }
            }
            else if (args.Length == 1)
            {
                // Uses the Windows identity as the thread principal, so the PrincipalPermission
                // demands in SelfRegister and SelfUnregister check real group membership.
                AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                // The App is constructed but not run, so Application.Current exists for the
                // resource lookups and alerts below.
                new BatteryInformation.App();
                // Lower-casing makes the switches case-insensitive; for example, "/R" matches
                // "/r".
                String cmd = args[0].ToLower();

                // A failed administrator demand arrives here as SecurityException. Errors raised
                // inside the register and unregister work are logged there and do not reach these
                // catches.
                if ((cmd.Equals("/u")) ||  (cmd.Equals("-u")))
                {
                    try {
                        SelfUnregister();
                    }
                    catch (SecurityException) {
                        App.ShowWindowAlert("localErrMsgAdminRequired", MessageBoxImage.Error);
                    }
                    catch (Exception) {
                        App.ShowWindowAlert("localErrMsgUnknownError", MessageBoxImage.Error);
                    }
                    return;
                }

                if ((cmd.Equals("/r")) || (cmd.Equals("-r")))
                {
                    try {
                        SelfRegister();
                    }
                    catch (SecurityException) {
                        App.ShowWindowAlert("localErrMsgAdminRequired", MessageBoxImage.Error);
                    }
                    catch (Exception) {
                        App.ShowWindowAlert("localErrMsgUnknownError", MessageBoxImage.Error);
                    }
                    return;
                }

                // Any other single argument matches nothing and exits silently.
                if ((cmd.Equals("/order")) || (cmd.Equals("-order")))
                {
                    try {
                        BatteryInfoProvider bip = new BatteryInfoProvider();
                        if (!String.IsNullOrEmpty(bip.OrderBatteryUrl)) {
                            Process.Start(bip.OrderBatteryUrl);
                        }
                        bip = null;
                    }
                    catch {
                        App.ShowWindowAlert("localErrMsgUnknownError", MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// The role demand sits outside the try so its SecurityException reaches Main. Everything
        /// after it is logged as GUI-RE1 on failure, and the exception is swallowed.
        /// </summary>
        private static void SelfRegister()
        {
            SecurityIdentifier   adminSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            NTAccount        adminAccount = adminSid.Translate(typeof(NTAccount)) as NTAccount;
            PrincipalPermission permission = new PrincipalPermission(null, adminAccount.Value);
            permission.Demand();

            try
            {
                if (!EventLog.SourceExists(App.ExeName))
                {
                    EventLog.CreateEventSource(App.ExeName, "Application");
                }

                // %ProgramFiles% stays unexpanded here; the registry values below are
                // ExpandString, so it expands when read.
                String sCtrlPanelDLL = Path.Combine("%ProgramFiles%\\Torritix\\Feature Enhancement Pack\\", "TorritixPowerCpl.dll");

                // Setup Control Panel entry for Battery Information
                CtrlPanelSetupInfo  ctrlPanelInfoBattInfo = new CtrlPanelSetupInfo
                {
                    Guid                    = "{C3226668-EEF9-4957-AAD0-30A7E0BA1617}",
                    CanonicalName           = "Torritix.BatteryInformation",
                    AppletName              = "Torritix Battery Information",
                    ShellCommandPath        = App.ExePath,
                    ResourceDllPath         = Path.Combine("%ProgramFiles%\\Torritix\\Feature Enhancement Pack\\", "TorritixPowerCpl.dll"),
                    IconResource            = "108",
                    LocalizedNameResource   = "102",
                    InfoTipResource         = "103",
                    TasksFileUrlResource    = "800"
                };
                // Only the Battery Information entry gets a category. The replacement entry just
                // relaunches this executable with -order.
                ctrlPanelInfoBattInfo.Category.Add(CtrlPanelCategories.HardwareAndSound);

                // Setup Control Panel entry for Battery Replacement
                CtrlPanelSetupInfo ctrlPanelInfoReplacement = new CtrlPanelSetupInfo
                {
                    Guid                    = "{0E82DC6A-2933-462C-B3DB-05AC82E5A844}",
                    CanonicalName           = "Torritix.BatteryReplacement",
                    ShellCommandPath        = String.Format("\"{0}\" -{1}", App.ExePath, "order"),
                };

                CtrlPanel.SetupEntry(ctrlPanelInfoBattInfo);
                CtrlPanel.SetupEntry(ctrlPanelInfoReplacement);

                SystemRegistry   reg = new SystemRegistry();
                Boolean           ok = false;
                // forCreate is true, so a free slot may be chosen as well as one already holding
                // this executable.
                String      regPath = DetermineLinkKey(true);

                if (!String.IsNullOrEmpty(regPath))
                {
                    if (!reg.RegKeyExists(regPath))
                    {
                        reg.CreateRegKey(regPath);
                    }

                    reg.SetRegValue(regPath, "Application", App.ExePath, RegistryValueKind.ExpandString);
                    // "@<dll>,-108" is the shell's indirect resource form, pointing at resource
                    // 108 in the Control Panel DLL; the item name uses 102.
                    reg.SetRegValue(regPath, "IconID", String.Concat("@", sCtrlPanelDLL, ",-108"), RegistryValueKind.ExpandString);
                    reg.SetRegValue(regPath, "ItemName", String.Concat("@", sCtrlPanelDLL, ",-102"), RegistryValueKind.ExpandString);
                    ok = true;
                }

                // Without a slot, an exception is thrown with the localized text or an English
                // fallback. The catch below logs it, so AddInstalledComponent is skipped.
                if (ok)
                {
                    App.TryWriteLog("localMsgInstallSucceeded", EventLogEntryType.Information);
                }
                else
                {
                    String msg = Application.Current.TryFindResource("localErrMsgNoLinkSlotsAvailable") as String;
                    throw new Exception(
                        String.IsNullOrEmpty(msg)
                            ? "No available power link slots found."
                            : msg
                        );
                }

                AddInstalledComponent();
            }
            catch (Exception ex)
            {
                App.TryWriteLog("localErrMsgInstallFailed", ex, "GUI-RE1", EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Mirrors SelfRegister: the same role demand, removal of both Control Panel entries by
        /// GUID, clearing of this executable's slot, and deletion of the install marker. Failures
        /// are logged as GUI-RE2.
        /// </summary>
        private static void SelfUnregister()
        {
            SecurityIdentifier   adminSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            NTAccount        adminAccount = adminSid.Translate(typeof(NTAccount)) as NTAccount;
            PrincipalPermission permission = new PrincipalPermission(null, adminAccount.Value);
            permission.Demand();

            try
            {
                if (!EventLog.SourceExists(App.ExeName))
                {
                    EventLog.CreateEventSource(App.ExeName, "Application");
                }

                CtrlPanel.RemoveEntry("{C3226668-EEF9-4957-AAD0-30A7E0BA1617}");
                CtrlPanel.RemoveEntry("{0E82DC6A-2933-462C-B3DB-05AC82E5A844}");

                Boolean     ok = false;
                SystemRegistry reg  = new SystemRegistry();
                // Without forCreate, only a slot whose Application value contains this
                // executable's name is returned.
                String sPathReg = DetermineLinkKey();
                                   
                if (!String.IsNullOrEmpty(sPathReg))
                {
                    // Remove registry keys
                    reg.SetRegValue(sPathReg, "Application", String.Empty, RegistryValueKind.ExpandString);
                    reg.SetRegValue(sPathReg, "IconID", String.Empty, RegistryValueKind.ExpandString);
                    reg.SetRegValue(sPathReg, "ItemName", String.Empty, RegistryValueKind.ExpandString);
                    ok = true;
                }

                if (ok)
                {
                    App.TryWriteLog("localMsgUninstallSucceeded", EventLogEntryType.Information);
                }
                else
                {
                    String msg = Application.Current.TryFindResource("localErrMsgNoLinkSlotsFound") as String;
                    throw new Exception(
                        String.IsNullOrEmpty(msg)
                            ? "No power link slots found to remove."
                            : msg
                        );
                }

                RemoveInstalledComponent();
            }
            catch (Exception ex)
            {
                App.TryWriteLog("localErrMsgUninstallFailed", ex, "GUI-RE2", EventLogEntryType.Error);
            }

            // The event source is deleted only after the outcome is logged, and a failure to
            // delete it is ignored.
            try {
                EventLog.DeleteEventSource(App.ExeName);
            }
            catch { }
        }

        private static void AddInstalledComponent()
        {
            SystemRegistry reg = new SystemRegistry();
            // Marks this component installed with a DWORD value of 1 named after the executable;
            // RemoveInstalledComponent deletes that same value.
            reg.SetRegValue(@"HKLM\Software\Torritix\FeatureEnhancementPack\Install\", App.ExeName, 0x00000001, RegistryValueKind.DWord);
        }

        private static void RemoveInstalledComponent()
        {
            SystemRegistry reg = new SystemRegistry();
            reg.DeleteRegValue(@"HKLM\Software\Torritix\FeatureEnhancementPack\Install\" + App.ExeName);
        }

        /// <summary>
        /// Scans context-menu slots 6 down to 1. With forCreate, a missing key or an empty
        /// Application value marks a slot as free, but the scan continues, so the lowest free
        /// number is kept. A slot already naming this executable wins and stops the scan. For
        /// example, if slots 6 and 5 are missing and 4 names this exe, link goes 6, then 5, then 4
        /// and stops at 4. Without a match and without forCreate, the result is an empty string.
        /// </summary>
        private static String DetermineLinkKey(Boolean forCreate = false)
        {
            String link = String.Empty;
            SystemRegistry  reg = new SystemRegistry();

            // Locate open slot within power button link.
            for (Int32 i = 6; i > 0; i--)
            {
                String regPath = String.Concat(@"HKLM\Software\Microsoft\Windows\CurrentVersion\Applets\SysTray\BattMeter\ContextMenu\", i);

                if (!reg.RegKeyExists(regPath) && forCreate)
                {
                    link = regPath;
                }
                else
                {
                    String sPath = reg.GetRegValue(regPath, "Application", String.Empty) as String;
                    if (String.IsNullOrEmpty(sPath) && forCreate)
                    {
                        link = regPath;
                    }
                    else if (sPath.Contains(App.ExeName))
                    {
                        link = regPath;
                        break;
                    }
                }
            }
            return link;
        }
    }
}
