/*
 * Tests the shared setup code: the Control Panel registration helpers, the install and uninstall
 * switches of RunExe, the path-based SystemRegistry wrapper, and the resume option shown in the
 * backlight page's drop-down. Calls that demand a role run inside AsUser.Run. Results are read
 * back through SystemRegistry, whose paths start with a hive name such as HKCR or HKLM. Overloads
 * that take a separate value name treat the whole path as a key; those that don't, such as
 * GetRegValue(path), take the last segment as the value name. Event-log output is read from the
 * files in the local log directory named by MONO_EVENTLOG_TYPE.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;
using Torritix.FeatureEnhancementPack.BacklightSettings;
using Torritix.FeatureEnhancementPack.Common;
using Xunit;

namespace Backlight.Tests
{
    /// <summary>Runs a test body as a member (or not) of the Administrators role that the code demands.</summary>
    static class AsUser
    {
        /// <summary>
        /// Only the calling thread's principal changes; the finally block restores the earlier one
        /// even when body throws, for example from a failed assertion.
        /// </summary>
        public static void Run(bool admin, Action body)
        {
            IPrincipal saved = Thread.CurrentPrincipal;
            // A non-administrator gets an empty role list.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("tester"),
                admin ? new[] { @"BUILTIN\Administrators" } : new string[0]);
            try { body(); }
            finally { Thread.CurrentPrincipal = saved; }
        }
    }

    public class RunExeTests
    {
        const string CplGuid = "{51E14A58-E519-46A1-BB91-0FDD3E8AD212}";
        /// <summary>
        /// Key under which RunExe records installed components, one DWORD value per executable
        /// name.
        /// </summary>
        const string Marker = @"HKLM\Software\Torritix\FeatureEnhancementPack\Install\";
        readonly SystemRegistry reg = new SystemRegistry();
        /// <summary>
        /// The test host's executable name, which the assertions show RunExe uses as the marker's
        /// value name.
        /// </summary>
        readonly string exeName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.FileName);

        [Fact]
        public void UninstallAsAdministratorRemovesControlPanelEntryAndInstallMarker()
        {
            // The entry and the marker are created first so that uninstall has something to
            // remove.
            AsUser.Run(true, () => CtrlPanel.SetupEntry(new CtrlPanelSetupInfo
            {
                Guid = CplGuid, CanonicalName = "Torritix.KeyboardBacklight", ShellCommandPath = "x -l"
            }));
            reg.SetRegValue(Marker, exeName, 1, RegistryValueKind.DWord);

            // "-U" selects uninstall.
            AsUser.Run(true, () => RunExe.Main(new[] { "-U" }));

            Assert.False(reg.RegKeyExists(@"HKCR\CLSID\" + CplGuid));
            Assert.False(reg.RegKeyExists(@"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\" + CplGuid));
            // Read as a value path; getting back the "missing" default shows the marker value was
            // deleted.
            Assert.Equal("missing", reg.GetRegValue(Marker + exeName, "missing"));
            // UnregisterAssembly, the next step, throws under Mono; the failure is logged.
            string logDir = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);
            // Joins the text of every file under the log directory into one string to search.
            Assert.Contains("trying to uninstall the component", string.Join("\n", Array.ConvertAll(
                Directory.GetFiles(logDir, "*", SearchOption.AllDirectories), File.ReadAllText)));
        }

        [Fact]
        public void InstallAsAdministratorLogsTheRegistrationFailure()
        {
            string logDir = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);

            // "/r" selects install; the slash form and lower case are accepted alongside "-U".
            AsUser.Run(true, () => RunExe.Main(new[] { "/r" }));

            // Mono has no COM registration: RegisterAssembly throws, and the failure goes to the event log only.
            string logged = string.Join("\n", Array.ConvertAll(
                Directory.GetFiles(logDir, "*", SearchOption.AllDirectories), File.ReadAllText));
            Assert.Contains("NotImplementedException", logged);
            // Install leaves no marker when registration fails.
            Assert.Null(reg.GetRegValue(Marker, exeName, null));
        }
    }

    public class CtrlPanelTests
    {
        const string Guid = "{00000000-1111-2222-3333-444444444444}";
        /// <summary>
        /// Both key paths end in a backslash so that subkey names can be appended.
        /// </summary>
        const string Clsid = @"HKCR\CLSID\" + Guid + @"\";
        const string NameSpace = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\" + Guid + @"\";
        readonly SystemRegistry reg = new SystemRegistry();

        /// <summary>
        /// Fills every field; dll decides whether the resource fields become resource references or
        /// literal text.
        /// </summary>
        static CtrlPanelSetupInfo Setup(string dll)
        {
            CtrlPanelSetupInfo info = new CtrlPanelSetupInfo
            {
                Guid = Guid, AppletName = "Applet", CanonicalName = "Torritix.Test", ResourceDllPath = dll,
                IconResource = "101", LocalizedNameResource = "102", InfoTipResource = "tip", TasksFileUrlResource = "800",
                ShellCommandPath = "app.exe -l"
            };
            // The assertions below show this category stored as "2".
            info.Category.Add(CtrlPanelCategories.HardwareAndSound);
            return info;
        }

        /// <summary>
        /// Checks the value through SystemRegistry, then its stored kind through Microsoft.Win32
        /// directly. The hive is HKCR when the path starts with it and HKLM otherwise. Substring(5)
        /// drops "HKCR\" or "HKLM\", so Clsid becomes CLSID\ plus the GUID, with the trailing
        /// backslash trimmed.
        /// </summary>
        void AssertValue(string key, string name, object value, RegistryValueKind kind)
        {
            Assert.Equal(value, reg.GetRegValue(key, name, null));
            if (name == "")
                return; // Mono reports no kind for a key's default value.
            using (RegistryKey k = (key.StartsWith("HKCR") ? Registry.ClassesRoot : Registry.LocalMachine).OpenSubKey(key.Substring(5).TrimEnd('\\')))
                Assert.Equal(kind, k.GetValueKind(name));
        }

        [Fact]
        public void SetupEntryWritesResourceFormsAndRemoveEntryDeletesBothKeys()
        {
            AsUser.Run(true, () => CtrlPanel.SetupEntry(Setup(@"C:\dir\Cpl.dll")));

            // The CLSID key's default value is the applet name; the NameSpace key's default value
            // is the canonical name.
            AssertValue(Clsid, "", "Applet", RegistryValueKind.String);
            AssertValue(NameSpace, "", "Torritix.Test", RegistryValueKind.String);
            AssertValue(Clsid, "System.ApplicationName", "Torritix.Test", RegistryValueKind.String);
            AssertValue(Clsid, "System.ControlPanel.Category", "2", RegistryValueKind.String);
            // With a resource DLL the name becomes "@path,-id" as an expandable string; the icon
            // and the tasks URL take "path,-id" without the at sign, while InfoTip stays literal.
            AssertValue(Clsid, "LocalizedString", @"@C:\dir\Cpl.dll,-102", RegistryValueKind.ExpandString);
            AssertValue(Clsid, "InfoTip", "tip", RegistryValueKind.String);
            AssertValue(Clsid + @"DefaultIcon\", "", @"C:\dir\Cpl.dll,-101", RegistryValueKind.ExpandString);
            AssertValue(Clsid, "System.Software.TasksFileUrl", @"C:\dir\Cpl.dll,-800", RegistryValueKind.ExpandString);
            // The shell command is stored as given, as an expandable string.
            AssertValue(Clsid + @"Shell\Open\Command\", "", "app.exe -l", RegistryValueKind.ExpandString);

            AsUser.Run(true, () => CtrlPanel.RemoveEntry(Guid));
            // RemoveEntry deletes both the CLSID key and the NameSpace key.
            Assert.False(reg.RegKeyExists(Clsid));
            Assert.False(reg.RegKeyExists(NameSpace));
        }

        [Fact]
        public void SetupEntryWithoutResourceDllWritesValuesLiterally()
        {
            AsUser.Run(true, () => CtrlPanel.SetupEntry(Setup(null)));

            // Without a DLL the name is the raw resource text as a plain string, while the icon
            // keeps the expandable kind.
            AssertValue(Clsid, "LocalizedString", "102", RegistryValueKind.String);
            AssertValue(Clsid + @"DefaultIcon\", "", "101", RegistryValueKind.ExpandString);
            AsUser.Run(true, () => CtrlPanel.RemoveEntry(Guid));
        }

        [Fact]
        public void SetupEntryRefusesNonAdministratorsAndMissingFields()
        {
            // The role check comes first: a non-administrator gets SecurityException, and no CLSID
            // key exists afterwards.
            AsUser.Run(false, () => Assert.Throws<SecurityException>(() => CtrlPanel.SetupEntry(Setup(null))));
            Assert.False(reg.RegKeyExists(Clsid));

            CtrlPanelSetupInfo noGuid = Setup(null);
            noGuid.Guid = "";
            // An empty GUID is refused with this exact message; Assert.Throws needs the exact
            // exception type, not a subclass.
            AsUser.Run(true, () => Assert.Equal("Missing GUID",
                Assert.Throws<ArgumentException>(() => CtrlPanel.SetupEntry(noGuid)).Message));
            CtrlPanelSetupInfo noCommand = Setup(null);
            noCommand.ShellCommandPath = null;
            // A null shell command is refused as well.
            AsUser.Run(true, () => Assert.Throws<ArgumentException>(() => CtrlPanel.SetupEntry(noCommand)));
            // RemoveEntry has the same role check.
            AsUser.Run(false, () => Assert.Throws<SecurityException>(() => CtrlPanel.RemoveEntry(Guid)));
        }
    }

    public class SystemRegistryTests
    {
        readonly SystemRegistry reg = new SystemRegistry();

        /// <summary>
        /// The same value is reached through an abbreviated or full hive name, backslashes or
        /// forward slashes, and a leading or trailing separator.
        /// </summary>
        [Theory]
        [InlineData(@"HKCU\Software\TorritixTest\Parse\Val")]
        [InlineData(@"HKEY_CURRENT_USER/Software/TorritixTest/Parse/Val/")]
        [InlineData(@"\HKCU\Software\TorritixTest\Parse\Val")]
        public void PathFormsAddressTheSameValue(string path)
        {
            // Written with a separate value name; each path form reads it back with Val as the
            // last segment.
            reg.SetRegValue(@"HKCU\Software\TorritixTest\Parse", "Val", "data", RegistryValueKind.String);
            Assert.Equal("data", reg.GetRegValue(path));
            // Deletes the whole test tree so that each case starts clean.
            reg.DeleteRegKey(@"HKCU\Software\TorritixTest");
        }

        [Fact]
        public void ValuesRoundTripAndKeysList()
        {
            // Three-argument form: Count is the value name under RoundTrip.
            reg.SetRegValue(@"HKCU\Software\TorritixTest\RoundTrip\Count", 7, RegistryValueKind.DWord);
            reg.CreateRegKey(@"HKCU\Software\TorritixTest\RoundTrip\Child");

            // A DWORD reads back as an int.
            Assert.Equal(7, reg.GetRegValue(@"HKCU\Software\TorritixTest\RoundTrip\Count"));
            Assert.Equal(RegistryValueKind.DWord, reg.GetRegValueType(@"HKCU\Software\TorritixTest\RoundTrip\Count"));
            // Only values are listed; the Child subkey does not appear.
            Assert.Equal(new[] { "Count" }, reg.GetRegKeyValues(@"HKCU\Software\TorritixTest\RoundTrip"));
            // Lower-cased, so the test does not depend on the case of the returned name.
            Assert.Equal("child", reg.GetRegSubKeys(@"HKCU\Software\TorritixTest\RoundTrip")[0].ToLowerInvariant());

            reg.DeleteRegValue(@"HKCU\Software\TorritixTest\RoundTrip\Count");
            // For a missing value the single-argument GetRegValue returns an empty string, not
            // null.
            Assert.Equal("", reg.GetRegValue(@"HKCU\Software\TorritixTest\RoundTrip\Count"));
            reg.DeleteRegKey(@"HKCU\Software\TorritixTest");
            Assert.False(reg.RegKeyExists(@"HKCU\Software\TorritixTest"));
        }

        [Fact]
        public void UnknownHiveIsRefused()
        {
            Assert.Throws<ArgumentException>(() => reg.GetRegValue(@"HKXX\Software\Val"));
        }

        [Fact]
        public void MissingKeysAndValues()
        {
            // Deleting a value that does not exist throws nothing.
            reg.DeleteRegValue(@"HKCU\TorritixTestMissingVal");
            // Asking for the type of a value under a missing key throws exactly SystemException.
            Assert.Throws<SystemException>(() => reg.GetRegValueType(@"HKCU\Software\TorritixTest\Missing\Val"));
        }
    }

    public class ResumeDropDownOptionTests
    {
        // The EvvoTix enums are embedded interop types, which C# does not import from another assembly.
        static readonly Type ValueType = typeof(ResumeDropDownOption).Assembly.GetType("EvvoTix.BacklightResumeValue");
        /// <summary>
        /// Integer values of BacklightResumeValue, matching ResumeOnKeyPress and ResumeHIDActivity
        /// in the page tests.
        /// </summary>
        const int KeyPress = 0, HidActivity = 1;

        static object Value(int value)
        {
            return Enum.ToObject(ValueType, value);
        }

        /// <summary>
        /// Builds a resume option and sets its enum Value by reflection from an integer.
        /// </summary>
        static EvvoTix.BacklightResumeOption Resume(int value)
        {
            EvvoTix.BacklightResumeOption option = new EvvoTix.BacklightResumeOption();
            option.GetType().GetProperty("Value").SetValue(option, Value(value));
            return option;
        }

        static ResumeDropDownOption Option(int value)
        {
            return new ResumeDropDownOption { Option = Resume(value) };
        }

        [Fact]
        public void EqualsComparesOnlyTheResumeValue()
        {
            ResumeDropDownOption keyPress = Option(KeyPress);

            // Equals accepts a wrapper, a bare resume option or a bare enum value, and compares
            // only the enum value.
            Assert.True(keyPress.Equals(Option(KeyPress)));
            Assert.True(keyPress.Equals(Resume(KeyPress)));
            Assert.True(keyPress.Equals(Value(KeyPress)));
            Assert.False(keyPress.Equals(Value(HidActivity)));
            Assert.False(keyPress.Equals(Resume(HidActivity)));
            // null and a string holding the member's name both compare unequal.
            Assert.False(keyPress.Equals(null));
            Assert.False(keyPress.Equals("ResumeOnKeyPress"));
            // Equal wrappers produce equal hash codes, as Equals requires.
            Assert.Equal(keyPress.GetHashCode(), Option(KeyPress).GetHashCode());
        }

        [Fact]
        public void ToStringGivesTheLocalizedLabel()
        {
            Assert.Equal("When a key is pressed", Option(KeyPress).ToString());
            Assert.Equal("On mouse movement or when touchpad is used", Option(HidActivity).ToString());
            // A value with no label, here 5, falls back to its number.
            Assert.Equal("5", Option(5).ToString());
        }
    }
}
