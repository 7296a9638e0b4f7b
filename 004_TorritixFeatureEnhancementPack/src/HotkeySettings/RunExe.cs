/*
 * Registers, removes or opens a Control Panel applet for keyboard hotkey settings, depending on a
 * single command-line switch. Main lowercases the argument and accepts it in slash or dash form.
 * The register and remove paths demand membership in the built-in Administrators group, change the
 * COM and Control Panel registration, set or clear an install flag in the registry, and report the
 * outcome through TryWriteLogText. The registered shell command runs this executable again with
 * "-l", so opening the applet re-enters Main on the launch path. Any other argument count or value
 * ends in an error message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Automation;
using System.Windows.Forms;
using Torritix.FeatureEnhancementPack.Common;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    /// <summary>
    /// Class is meant to enable a component to be accessible from the control panel.
    /// </summary>
    public class RunExe
    {
        public static void Main(string[] args)
        {
            // Makes the thread principal a WindowsPrincipal, so the PrincipalPermission demands in
            // SelfRegister and SelfUnregister test real Windows group membership; with the default
            // unauthenticated principal those demands would fail.
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            // The module file name serves as the caption of every message box shown here.
            string title = Assembly.GetExecutingAssembly().ManifestModule.Name;
            if (args.Length == 1)
            {
                var method = args[0].ToLower();
                if (method.Equals("/u") ||
                    method.Equals("-u"))
                {
                    // Only exceptions raised before SelfUnregister's own try block reach these
                    // handlers, that is, the SID translation or the failed Administrators demand.
                    // Failures during removal are written to the event log instead.
                    try
                    {
                        SelfUnregister();
                    }
                    catch (System.Security.SecurityException)
                    {
                        MessageBox.Show("Administrator permissions is required for this action.", title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {
                        // The user sees a generic message, and the full exception goes only to
                        // trace output.
                        MessageBox.Show("An unknown error occurred.", title, MessageBoxButtons.OK, MessageBoxIcon.Error); ;
                        Trace.TraceWarning("Warning: " + ex.ToString());
                    }
                    return;
                }

                if (method.Equals("/r") ||
                    method.Equals("-r"))
                {
                    // As with removal, only the SID translation or the permission demand can throw
                    // into these handlers.
                    try
                    {
                        SelfRegister();
                    }
                    catch (System.Security.SecurityException)
                    {
                        MessageBox.Show("Administrator permissions is required for this action.", title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An unknown error occurred.", title, MessageBoxButtons.OK, MessageBoxIcon.Error); ;
                        Trace.TraceWarning("Warning: " + ex.ToString());
                    }
                    return;
                }

                if (method.Equals("/l")
                    || method.Equals("-l"))
                {
                    try
                    {
                        // Builds the command "rundll32.exe <system>\shell32.dll,Control_RunDLL
                        // <system>\main.cpl,@1", which opens the applet at index 1 of main.cpl.
                        var systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        var rundll32Path = Path.Combine(systemPath, "shell32.dll,Control_RunDLL");
                        var destinationPath = Path.Combine(systemPath, "main.cpl,@1");
                        var processStartInfo = new ProcessStartInfo
                        {
                            FileName = "rundll32.exe",
                            Arguments = string.Format("{0} {1}", rundll32Path, destinationPath)
                        };
                        int procId = 0;
                        // The process object is disposed at once, because only its id is needed to
                        // find its window.
                        using (var process = Process.Start(processStartInfo))
                        {
                            procId = process.Id;
                        }

                        // Each lookup polls for up to about six seconds. If an element is never
                        // found, the next lookup gets a null parent and also returns null, and the
                        // pattern call below then throws into the catch.
                        AutomationElement rootElement = AutomationElement.RootElement;
                        AutomationElement keyboardCtrlPanel = TryGetElement(rootElement, new PropertyCondition(AutomationElement.ProcessIdProperty, procId), TreeScope.Children);
                        AutomationElement tabs = TryGetElement(keyboardCtrlPanel, new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Tab), TreeScope.Children);
                        var hotkeysTab = TryGetElement(tabs, new PropertyCondition(AutomationElement.NameProperty, Properties.Resources.Hotkeys), TreeScope.Children);
                        
                        // Selecting the tab item through its SelectionItemPattern switches the
                        // open window to the Hotkeys page.
                        SelectionItemPattern pattern = (SelectionItemPattern)hotkeysTab.GetCurrentPattern(SelectionItemPattern.Pattern);
                        pattern.Select();
                    }
                    catch (Exception ex)
                    {
                        // Failures on the launch path are only traced, and no message box is
                        // shown.
                        Trace.TraceWarning("Warning: " + ex.ToString());
                    }
                    return;
                }
            }

            MessageBox.Show("This is a COM server component, it cannot be run this way", title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Polls FindFirst until it returns an element or 50 attempts have passed, sleeping 123 ms
        /// after every attempt, including a successful one. In the worst case it waits about 50 ×
        /// 123 = 6150 ms and returns null. Exceptions from FindFirst, such as one caused by a null
        /// parent, are swallowed and count as a failed attempt.
        /// </summary>
        static AutomationElement TryGetElement(AutomationElement parent,
            PropertyCondition condition,
            TreeScope scope)
        {
            AutomationElement element = null;
            int retrycount = 0;
            do
            {
                try
                {
                    element = parent.FindFirst(scope, condition);
                }
                catch (Exception)
                {
                }
                retrycount++;
                Thread.Sleep(123);
            }
            while (element == null && retrycount < 50);
            return element;
        }

        private static void SelfRegister()
        {
            // The Administrators group name is resolved from its well-known SID rather than
            // written literally, because the group name differs between Windows languages. Demand
            // throws SecurityException when the current user is not in that group.
            var sid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            var admins = (NTAccount)sid.Translate(typeof(NTAccount));
            var principalPerm = new PrincipalPermission(null, admins.Value);
            principalPerm.Demand();

            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                var regist = new RegistrationServices();

                // SetCodeBase stores the assembly's file location in the COM registration.
                regist.RegisterAssembly(asm, AssemblyRegistrationFlags.SetCodeBase);
                string assemblyPath = Process.GetCurrentProcess().MainModule.FileName;
                // Under a debugger the process can be the Visual Studio hosting process, such as
                // "Tool.vshost.exe". Removing ".vshost" gives the path of the real executable.
                if (Debugger.IsAttached)
                {
                    assemblyPath = assemblyPath.Replace(".vshost", string.Empty);
                }
                var installPath = Path.GetDirectoryName(assemblyPath);
                var resourcePath = Path.Combine(installPath, "TorritixKeyboardCpl.dll");
                // The resource values are ids inside TorritixKeyboardCpl.dll, which is expected to
                // sit next to the executable. The Guid has to match the one removed in
                // SelfUnregister.
                var ctrlPanelSetup = new CtrlPanelSetupInfo()
                    {
                        Guid = "{E6ED9397-47EF-4FA4-B47F-BA78D476E136}",
                        AppletName = "Torritix Keyboard Hotkey Settings",
                        CanonicalName = "Torritix.KeyboardHotkeys",
                        ResourceDllPath = resourcePath,
                        IconResource = "101",
                        LocalizedNameResource = "106",
                        InfoTipResource = "107",
                        TasksFileUrlResource = "801",
                        ShellCommandPath = assemblyPath + " -l"
                    };
                ctrlPanelSetup.Category.Add(CtrlPanelCategories.HardwareAndSound);
                CtrlPanel.SetupEntry(ctrlPanelSetup);
                // The install flag is written only after both registrations succeed. If either one
                // throws, the flag is skipped and the error is logged.
                AddInstalledComponent();
                TryWriteLogText(Properties.Resources.LogMsgInstallSuccess, EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so Main shows no message box for it.
                TryWriteLogText(Properties.Resources.LogMsgErrorInstallFailed, ex, EventLogEntryType.Error);
            }
        }

        private static void SelfUnregister()
        {
            var sid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            var admins = (NTAccount)sid.Translate(typeof(NTAccount));
            var principalPerm = new PrincipalPermission(null, admins.Value);
            principalPerm.Demand();

            try
            {
                // Removes the Control Panel entry, then the COM registration, then the install
                // flag. The GUID must match the one written by SelfRegister.
                CtrlPanel.RemoveEntry("{E6ED9397-47EF-4FA4-B47F-BA78D476E136}");
                Assembly asm = Assembly.GetExecutingAssembly();
                var regist = new RegistrationServices();
                regist.UnregisterAssembly(asm);
                RemoveInstalledComponent();
                TryWriteLogText(Properties.Resources.LogMsgUninstallSuccess, EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                TryWriteLogText(Properties.Resources.LogMsgErrorUninstallFailed, ex, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Add an AppInstalled flag so that the initial setup can be reloaded if configuration is reset.
        /// </summary>
        private static void AddInstalledComponent()
        {
            // The flag name is the executable's file name without its extension. For example,
            // "Tool.vshost.exe" becomes "Tool.vshost" and then "Tool" under a debugger.
            var installationKey = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            if (Debugger.IsAttached)
            {
                installationKey = installationKey.Replace(".vshost", string.Empty);
            }
            var registry = new SystemRegistry();
            // Stores a DWORD of 1 under the Install key, named after the executable.
            registry.SetRegValue(@"HKLM\Software\Torritix\FeatureEnhancementPack\Install\", installationKey, 1, Microsoft.Win32.RegistryValueKind.DWord);
        }

        /// <summary>
        /// Remove the AppInstalled flag to reflect that the application has been uninstalled.
        /// </summary>
        private static void RemoveInstalledComponent()
        {
            var installationKey = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            if (Debugger.IsAttached)
            {
                installationKey = installationKey.Replace(".vshost", string.Empty);
            }
            var registry = new SystemRegistry();
            // The Install key path and the flag name are passed together as one string, naming the
            // value written by AddInstalledComponent.
            registry.DeleteRegValue(@"HKLM\Software\Torritix\FeatureEnhancementPack\Install\" + installationKey);
        }

        /// <summary>
        /// Writes to the Application event log under the module name as the source. Every failure
        /// inside the try is swallowed, so logging problems cannot interrupt registration or
        /// removal.
        /// </summary>
        private static void TryWriteLogText(string message, EventLogEntryType type = EventLogEntryType.Error)
        {
            try
            {
                EventLog log = new EventLog
                {
                    Source = Assembly.GetExecutingAssembly().ManifestModule.Name
                };
                log.WriteEntry(message, type);
            }
            catch { }

        }

        /// <summary>
        /// Appends the outer exception's type and message to the message, then walks the
        /// InnerException chain. For example, a TargetInvocationException wrapping an IOException
        /// gives the message, "Error: (System.Reflection.TargetInvocationException)" and its
        /// message, then "Inner Error: (System.IO.IOException)" and its message.
        /// </summary>
        private static void TryWriteLogText(string message, Exception ex, EventLogEntryType type = EventLogEntryType.Error)
        {
            StringBuilder builder = new StringBuilder(message);
            builder.AppendLine();
            builder.AppendFormat("Error: ({0})", ex.GetType());
            builder.AppendLine();
            builder.AppendLine(ex.Message);
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                builder.AppendFormat("Inner Error: ({0})", ex.GetType());
                builder.AppendLine();
                builder.AppendLine(ex.Message);
            }
            TryWriteLogText(builder.ToString(), type);
        }

    }
}
