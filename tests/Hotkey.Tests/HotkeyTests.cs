/*
 * Tests the hotkey settings program: registering its keyboard property-sheet page, the install,
 * uninstall and open switches of RunExe.Main, the install marker written by private RunExe
 * methods, and SystemRegistry path handling under HKLM. Calls that need the Administrators role
 * run inside AsAdmin.Run. Failures that RunExe catches are checked through Trace output or
 * event-log entries. EventLogText reads the local log files named by MONO_EVENTLOG_TYPE and keeps
 * only this program's entries.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;
using Torritix.FeatureEnhancementPack.Common;
using Torritix.FeatureEnhancementPack.HotkeySettings;
using Xunit;

namespace Hotkey.Tests
{
    /// <summary>Runs a test body as a member of the Administrators role that the code demands.</summary>
    static class AsAdmin
    {
        public static void Run(Action body)
        {
            // The finally block restores the saved principal, so the administrator principal never
            // outlives the body.
            IPrincipal saved = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("tester"), new[] { @"BUILTIN\Administrators" });
            try { body(); }
            finally { Thread.CurrentPrincipal = saved; }
        }
    }

    public class HotkeysPageTests
    {
        [Fact]
        public void RegisterServerAddsTheKeyboardSheetHandlerAndUnregisterRemovesIt()
        {
            const string key = @"HKLM\Software\Microsoft\Windows\CurrentVersion\Controls Folder\Keyboard\shellex\PropertySheetHandlers\HotkeysPage";
            SystemRegistry reg = new SystemRegistry();

            AsAdmin.Run(() => PropertySheetBase.RegisterServer(typeof(HotkeysPage)));
            // The handler key's default value holds the page's class GUID; this GetRegValue takes
            // the key and the value name separately.
            Assert.Equal("{A1A253D2-F06C-4DF5-A507-4047AEC6402F}", reg.GetRegValue(key, "", null));

            AsAdmin.Run(() => PropertySheetBase.UnregisterServer(typeof(HotkeysPage)));
            // Unregistering deletes the key itself.
            Assert.False(reg.RegKeyExists(key));
        }
    }

    public class RunExeTests
    {
        const string CplGuid = "{E6ED9397-47EF-4FA4-B47F-BA78D476E136}";
        const string Clsid = @"HKCR\CLSID\" + CplGuid + @"\";
        const string NameSpace = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\" + CplGuid + @"\";
        const string Marker = @"HKLM\Software\Torritix\FeatureEnhancementPack\Install\";
        readonly SystemRegistry reg = new SystemRegistry();
        readonly string exeName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);

        /// <summary>
        /// Keeps only entries that contain this program's source line, so entries from other
        /// programs in the same directory don't match.
        /// </summary>
        static string EventLogText()
        {
            string dir = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);
            return string.Join("\n", Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(File.ReadAllText)
                .Where(entry => entry.Contains("Source: HotkeySettings.exe")));
        }

        /// <summary>
        /// Calls a private static parameterless method of RunExe by name; a wrong name makes
        /// GetMethod return null, and the call then throws.
        /// </summary>
        static void Invoke(string method)
        {
            typeof(RunExe).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void InstallAsAdministratorLogsTheRegistrationFailure()
        {
            // "-R" selects install. The log text has carriage returns removed before matching, so
            // the two-line message matches whatever line endings were written.
            AsAdmin.Run(() => RunExe.Main(new[] { "-R" }));

            // Mono has no COM registration: RegisterAssembly throws, and the failure goes to the event log only.
            Assert.Contains("An error occurred while trying to install the component.\nError: (System.NotImplementedException)",
                EventLogText().Replace("\r", ""));
            // The failed registration left no CLSID key.
            Assert.False(reg.RegKeyExists(Clsid));
        }

        [Fact]
        public void UninstallAsAdministratorRemovesTheControlPanelEntry()
        {
            // Both keys are seeded directly so that uninstall has them to remove.
            reg.SetRegValue(NameSpace, "", "Torritix.KeyboardHotkeys", RegistryValueKind.String);
            reg.SetRegValue(Clsid + @"Shell\Open\Command\", "", "HotkeySettings.exe -l", RegistryValueKind.String);

            // "/u" selects uninstall.
            AsAdmin.Run(() => RunExe.Main(new[] { "/u" }));

            Assert.False(reg.RegKeyExists(Clsid));
            Assert.False(reg.RegKeyExists(NameSpace));
            // UnregisterAssembly, the next step, throws under Mono; the failure is logged.
            Assert.Contains("trying to uninstall the component", EventLogText());
        }

        [Fact]
        public void InstallMarkerIsAddedAndRemovedUnderTheExecutableName()
        {
            Invoke("AddInstalledComponent");
            // The marker is the DWORD 1, named after the test host's executable.
            Assert.Equal(1, reg.GetRegValue(Marker, exeName, null));

            Invoke("RemoveInstalledComponent");
            // After removal, the given null default comes back.
            Assert.Null(reg.GetRegValue(Marker, exeName, null));
        }

        [Fact]
        public void OpenFailureIsOnlyTraced()
        {
            // Collects Trace output in memory while Main runs.
            StringWriter trace = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                // The open attempt fails with a Win32Exception, which Main traces as a warning
                // instead of throwing.
                RunExe.Main(new[] { "/L" });
            }
            finally
            {
                // Removed in finally so the listener doesn't collect output from other tests.
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("Warning: System.ComponentModel.Win32Exception", trace.ToString());
        }
    }

    public class SystemRegistryTests
    {
        readonly SystemRegistry reg = new SystemRegistry();

        [Theory]
        [InlineData(@"HKLM\Software\TorritixTest\Hotkey\Val")]
        [InlineData(@"hklm/Software/TorritixTest/Hotkey/Val/")]
        public void PathFormsAddressTheSameValue(string path)
        {
            reg.SetRegValue(@"HKLM\Software\TorritixTest\Hotkey\", "Val", 5, RegistryValueKind.DWord);
            // A lower-case hive with forward slashes and a trailing slash reaches the same value.
            Assert.Equal(5, reg.GetRegValue(path));
            reg.DeleteRegKey(@"HKLM\Software\TorritixTest");
        }

        [Fact]
        public void MissingKeysAndValues()
        {
            // A single-argument read of a missing value returns an empty string.
            Assert.Equal("", reg.GetRegValue(@"HKLM\Software\TorritixTest\Missing\Val"));
            // Deleting a missing value or key throws nothing.
            reg.DeleteRegValue(@"HKLM\Software\TorritixTest\Missing\Val");
            reg.DeleteRegKey(@"HKLM\Software\TorritixTest\Missing");
            // Listing the subkeys of a missing key, or asking for the type of a value under it,
            // throws exactly SystemException.
            Assert.Throws<SystemException>(() => reg.GetRegSubKeys(@"HKLM\Software\TorritixTest\Missing"));
            Assert.Throws<SystemException>(() => reg.GetRegValueType(@"HKLM\Software\TorritixTest\Missing\Val"));
            reg.DeleteRegValue(@"HKLM\TorritixTestMissingVal");
        }

        [Theory]
        [InlineData(@"XYZ\a\b")]
        [InlineData("//")]
        public void UnknownHiveIsRefused(string path)
        {
            // A hive name outside the known set and a path of only separators both fail with this
            // message.
            Assert.Equal("Unrecognized Registry Hive Identifier",
                Assert.Throws<ArgumentException>(() => reg.GetRegValue(path)).Message);
        }
    }
}
