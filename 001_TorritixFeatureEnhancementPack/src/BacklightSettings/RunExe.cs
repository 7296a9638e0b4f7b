/*
 * Entry point of a COM server assembly. With one argument it registers itself, unregisters itself,
 * or opens a Control Panel applet and switches to its backlight tab; otherwise it shows an error.
 * Registration demands Administrators membership, registers the assembly for COM and adds a
 * Control Panel entry whose command runs this executable with -l. It then sets an install marker
 * in HKLM, and unregistration removes that marker even when removal fails. Outcomes go to the
 * event log through TryWriteLogText, which never throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.Principal;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows.Automation;
using System.Windows.Forms;
using Microsoft.Win32;
using Torritix.FeatureEnhancementPack.Common;
using System.Text;

namespace Torritix.FeatureEnhancementPack.BacklightSettings
{
    public class RunExe
    {
        public static void Main(string[] args)
        {
            // Needed before the PrincipalPermission demands: without a Windows principal on the
            // thread, the role check would not see the user's Windows groups and the demand would
            // fail.
            AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);

            string moduleName = Assembly.GetExecutingAssembly().ManifestModule.Name;

            if (args.Length == 1)
            {
                // Switches are case-insensitive and take a slash or dash, so /R, -r and /r all
                // register; any other argument, or any other argument count, reaches the error
                // message.
                string arg = args[0].ToLower();

                if (arg.Equals("/u") || arg.Equals("-u"))
                {
                    try
                    {
                        // SecurityException comes from the Administrators demand; later failures
                        // are logged inside the method and never reach these catches.
                        SelfUnregister();
                    }
                    catch (System.Security.SecurityException)
                    {
                        MessageBox.Show("Administrator permissions is required for this action.", moduleName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An unknown error occurred.", moduleName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Trace.TraceWarning("Warning: " + ex.ToString());
                    }

                    return;
                }

                if (arg.Equals("/r") || arg.Equals("-r"))
                {
                    try
                    {
                        SelfRegister();
                    }
                    catch (System.Security.SecurityException)
                    {
                        MessageBox.Show("Administrator permissions is required for this action.", moduleName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An unknown error occurred.", moduleName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Trace.TraceWarning("Warning: " + ex.ToString());
                    }

                    return;
                }

                if (arg.Equals("/l") || arg.Equals("-l"))
                {
                    try
                    {
                        string sys = Environment.GetFolderPath(Environment.SpecialFolder.System);
                        // With a system folder of C:\Windows\System32 the arguments become
                        // C:\Windows\System32\shell32.dll,Control_RunDLL
                        // C:\Windows\System32\main.cpl,@1, since Path.Combine keeps the comma
                        // suffix as part of the name.
                        string rundll32Path = Path.Combine(sys, "shell32.dll,Control_RunDLL");
                        string cplPath = Path.Combine(sys, "main.cpl,@1");

                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = "rundll32.exe",
                            Arguments = String.Format("{0} {1}", rundll32Path, cplPath)
                        };

                        int procId = 0;

                        // Only the id is kept; disposing the Process object releases its handle
                        // without ending the launched process.
                        using (Process proc = Process.Start(startInfo))
                        {
                            procId = proc.Id;
                        }

                        AutomationElement rootElement = AutomationElement.RootElement;
                        // If a lookup returns null, the next search fails inside its own retry
                        // loop and also returns null, and the call on backlightTab then throws
                        // into the catch below, which only traces it.
                        AutomationElement mainWindow = TryGetElement(rootElement, new PropertyCondition(AutomationElement.ProcessIdProperty, procId), TreeScope.Children);

                        AutomationElement tabElement = TryGetElement(mainWindow, new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Tab), TreeScope.Children);
                        AutomationElement backlightTab = TryGetElement(tabElement, new PropertyCondition(AutomationElement.NameProperty, Properties.Resources.Backlight), TreeScope.Children);

                        SelectionItemPattern pattern = (SelectionItemPattern)backlightTab.GetCurrentPattern(SelectionItemPattern.Pattern);
                        pattern.Select();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceWarning("Warning: " + ex.ToString());
                    }

                    return;
                }
            }

            MessageBox.Show("This is a COM server component, it cannot be run this way", moduleName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Polls FindFirst until a match or 150 attempts, sleeping 123 ms after every attempt, the
        /// successful one included. Exceptions count as a miss. Worst case is 150 × 123 ms = 18.45
        /// s, then a trace warning and null.
        /// </summary>
        private static AutomationElement TryGetElement(AutomationElement parent, PropertyCondition condition, TreeScope scope)
        {
            AutomationElement element = null;
            int retryCount = 0;

            do
            {
                try
                {
                    element = parent.FindFirst(scope, condition);
                }
                catch (Exception)
                {
                }

                retryCount++;
                System.Threading.Thread.Sleep(123);
            } while (element == null && retryCount < 150);

            if (element == null)
            {
                Trace.TraceWarning(String.Format("Unable to find {0} matching value {1}", condition.Property, condition.Value));
            }

            return element;
        }

        private static void SelfRegister()
        {
            SecurityIdentifier administratorSID = new SecurityIdentifier(
                WellKnownSidType.BuiltinAdministratorsSid, null
            );

            // Translating the well-known SID yields the local name of the Administrators group, so
            // the role check works where that group has a localized name.
            NTAccount administrator = administratorSID.Translate(typeof(NTAccount)) as NTAccount;
            PrincipalPermission permission = new PrincipalPermission(null, administrator.Value);
            // Throws SecurityException when the current Windows principal is not in that group;
            // this sits outside the try below, so it reaches Main's catch.
            permission.Demand();

            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                RegistrationServices reg = new RegistrationServices();
                // SetCodeBase records the assembly's file location in the COM registration, so COM
                // can load it from this folder.
                reg.RegisterAssembly(asm, AssemblyRegistrationFlags.SetCodeBase);

                string appPath = Process.GetCurrentProcess().MainModule.FileName;
                if (Debugger.IsAttached)
                {
                    // Under a debugger the process may be the .vshost host; removing that part
                    // makes the registered paths name the plain executable.
                    appPath = appPath.Replace(".vshost", string.Empty);
                }

                string directory = Path.GetDirectoryName(appPath);
                string dllPath = Path.Combine(directory, "TorritixKeyboardCpl.dll");

                // ShellCommandPath points back to this executable with -l, so opening the Control
                // Panel entry re-enters Main's /l branch.
                CtrlPanelSetupInfo cplSetupInfo = new CtrlPanelSetupInfo
                {
                    Guid = "{51E14A58-E519-46A1-BB91-0FDD3E8AD212}",
                    AppletName = "Torritix Keyboard Backlight Settings",
                    CanonicalName = "Torritix.KeyboardBacklight",
                    ResourceDllPath = dllPath,
                    IconResource = "101",
                    LocalizedNameResource = "102",
                    InfoTipResource = "103",
                    TasksFileUrlResource = "800",
                    ShellCommandPath = appPath + " -l"
                };

                cplSetupInfo.Category.Add(CtrlPanelCategories.HardwareAndSound);
                CtrlPanel.SetupEntry(cplSetupInfo);

                // The marker is written only after COM and Control Panel registration succeed; any
                // exception skips it and is logged, not rethrown.
                AddInstalledComponent();

                TryWriteLogText(Properties.Resources.LogMsgInstallSuccess, EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                TryWriteLogText(Properties.Resources.LogMsgErrorInstallFailed, ex, EventLogEntryType.Error);
            }
        }

        private static void SelfUnregister()
        {
            SecurityIdentifier administratorSID = new SecurityIdentifier(
                WellKnownSidType.BuiltinAdministratorsSid, null
            );

            NTAccount administrator = administratorSID.Translate(typeof(NTAccount)) as NTAccount;
            PrincipalPermission permission = new PrincipalPermission(null, administrator.Value);
            // As in SelfRegister, a failed demand throws before the finally, so the install marker
            // stays.
            permission.Demand();

            try
            {
                // Removal errors are logged, and the finally still deletes the install marker.
                try
                {
                    // The Control Panel entry is removed first; if that throws, COM unregistration
                    // is skipped and no success is logged.
                    CtrlPanel.RemoveEntry("{51E14A58-E519-46A1-BB91-0FDD3E8AD212}");
                    RegistrationServices reg = new RegistrationServices();
                    Assembly asm = Assembly.GetExecutingAssembly();
                    reg.UnregisterAssembly(asm);

                    TryWriteLogText(Properties.Resources.LogMsgUninstallSuccess, EventLogEntryType.Information);
                }
                catch (Exception ex)
                {
                    TryWriteLogText(Properties.Resources.LogMsgErrorUninstallFailed, ex, EventLogEntryType.Error);
                }
            }
            finally
            {
                RemoveInstalledComponent();
            }
        }

        private static void AddInstalledComponent()
        {
            string appName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            if (Debugger.IsAttached)
            {
                appName = appName.Replace(".vshost", string.Empty);
            }
            SystemRegistry reg = new SystemRegistry();
            // Sets a DWORD of 1 named after the executable, without extension, under the shared
            // install key.
            reg.SetRegValue(@"HKLM\Software\Torritix\FeatureEnhancementPack\Install\", appName, 1, RegistryValueKind.DWord);
        }

        private static void RemoveInstalledComponent()
        {
            string appName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);
            if (Debugger.IsAttached)
            {
                appName = appName.Replace(".vshost", string.Empty);
            }
            SystemRegistry reg = new SystemRegistry();
            // Here the value name is appended to the key path as one string, whereas SetRegValue
            // takes it as a separate argument.
            reg.DeleteRegValue(@"HKLM\Software\Torritix\FeatureEnhancementPack\Install\" + appName);
        }

        /// <summary>
        /// Uses the module name as event source; any exception while writing is swallowed, so
        /// logging never changes the caller's outcome.
        /// </summary>
        private static void TryWriteLogText(string message, EventLogEntryType type = EventLogEntryType.Error)
        {
            try
            {
                string modName = Assembly.GetExecutingAssembly().ManifestModule.Name;

                EventLog log = new EventLog
                {
                    Source = modName
                };

                log.WriteEntry(message, type);
            }
            catch { }
        }

        /// <summary>
        /// Builds a multi-line text from the message, then the type and message of the exception
        /// and of each inner exception, outermost first. Example: a TargetInvocationException
        /// wrapping an IOException adds "Error: (System.Reflection.TargetInvocationException)" with
        /// its message, then "Inner Error: (System.IO.IOException)" with its message.
        /// </summary>
        private static void TryWriteLogText(string message, Exception ex, EventLogEntryType type = EventLogEntryType.Error)
        {
            StringBuilder error = new StringBuilder(message);
            error.AppendLine();
            error.AppendFormat("Error: ({0})", ex.GetType());
            error.AppendLine();
            error.AppendLine(ex.Message);

            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                error.AppendFormat("Inner Error: ({0})", ex.GetType());
                error.AppendLine();
                error.AppendLine(ex.Message);
            }

            TryWriteLogText(error.ToString(), type);
        }
    }
}
