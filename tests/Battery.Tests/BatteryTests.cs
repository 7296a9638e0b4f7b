/*
 * Tests the registry and Control Panel calls that the battery program's install, uninstall and
 * settings code relies on, through the shared SystemRegistry and CtrlPanel. Each test writes
 * something and reads it back: the context-menu slot key, the install marker, different spellings
 * of a path, and Control Panel entries. Control Panel changes run inside the local AsUser helper,
 * which gives the thread an administrator or plain principal and then restores the earlier one.
 * Assert.Throws checks each exception by its exact type.
 */
using System;
using System.Security;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;
using Torritix.FeatureEnhancementPack.Common;
using Xunit;

namespace Battery.Tests
{
    /// <summary>The registry and Control Panel logic that /r, /u and the settings rest on (WPF-free parts of 002).</summary>
    public class RegistryTests
    {
        const string Slot = @"HKLM\Software\Microsoft\Windows\CurrentVersion\Applets\SysTray\BattMeter\ContextMenu\6";
        const string Guid = "{C3226668-EEF9-4957-AAD0-30A7E0BA1617}";
        readonly SystemRegistry reg = new SystemRegistry();

        /// <summary>
        /// The restore in finally stops a failing body from leaving the principal changed for later
        /// tests.
        /// </summary>
        static void AsUser(bool admin, Action body)
        {
            IPrincipal saved = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("tester"),
                admin ? new[] { @"BUILTIN\Administrators" } : new string[0]);
            try { body(); }
            finally { Thread.CurrentPrincipal = saved; }
        }

        [Fact]
        public void LinkSlotIsCreatedFilledAndBlanked()
        {
            // Starts with no slot key; reading a value under the missing key returns the given
            // default instead of throwing.
            reg.DeleteRegKey(Slot);
            Assert.False(reg.RegKeyExists(Slot));
            Assert.Null(reg.GetRegValue(Slot, "Application", null));

            reg.CreateRegKey(Slot);
            reg.SetRegValue(Slot, "Application", @"C:\x\BatteryInformation.exe", RegistryValueKind.ExpandString);
            Assert.True(reg.RegKeyExists(Slot));
            Assert.Equal(@"C:\x\BatteryInformation.exe", reg.GetRegValue(Slot, "Application", String.Empty));

            // Blanking writes an empty string rather than deleting the value.
            reg.SetRegValue(Slot, "Application", String.Empty, RegistryValueKind.ExpandString);
            // The blank value reads back as empty, not as the "missing" default, so a blank value
            // and a missing one stay distinct.
            Assert.Equal(String.Empty, reg.GetRegValue(Slot, "Application", "missing"));
        }

        [Fact]
        public void InstallMarkerIsWrittenAndDeletedByValuePath()
        {
            // With the value name passed separately, the whole path is the key.
            const string install = @"HKLM\Software\Torritix\FeatureEnhancementPack\Install\";
            reg.SetRegValue(install, "BatteryInformation", 1, RegistryValueKind.DWord);
            // Read back with the value name as the last path segment; the DWORD comes back as an
            // int.
            Assert.Equal(1, reg.GetRegValue(install + "BatteryInformation", null));

            reg.DeleteRegValue(install + "BatteryInformation");
            // After the delete through the same value path, the default comes back.
            Assert.Equal("missing", reg.GetRegValue(install + "BatteryInformation", "missing"));
        }

        /// <summary>
        /// A lower-case hive, the full hive name, forward slashes, and leading or trailing
        /// separators all reach the same value.
        /// </summary>
        [Theory]
        [InlineData(@"HKCU\Software\Torritix\FeatureEnhancementPack\UI\BatteryInformation\Localization\Language")]
        [InlineData(@"HKEY_CURRENT_USER/Software/Torritix/FeatureEnhancementPack/UI/BatteryInformation/Localization/Language")]
        [InlineData(@"\hkcu\Software\Torritix\FeatureEnhancementPack\UI\BatteryInformation\Localization\Language\")]
        public void ValuePathsResolveWhateverTheHiveSpellingAndSeparators(string path)
        {
            reg.SetRegValue(@"HKCU\Software\Torritix\FeatureEnhancementPack\UI\BatteryInformation\Localization\", "Language", "de-AT", RegistryValueKind.String);
            Assert.Equal("de-AT", reg.GetRegValue(path, null));
        }

        [Fact]
        public void MissingKeysAndValues()
        {
            reg.DeleteRegValue(@"HKCU\TorritixTestMissingVal");
            // Deleting a missing value is silent, but GetRegValueType under a missing key throws
            // exactly SystemException.
            Assert.Throws<SystemException>(() => reg.GetRegValueType(@"HKCU\Software\TorritixTest\Missing\Val"));
        }

        [Fact]
        public void UnknownHiveIsRejected()
        {
            Assert.Throws<ArgumentException>(() => reg.GetRegValue(@"HKXX\Software\Value", null));
        }

        [Fact]
        public void ControlPanelEntryIsWrittenAndRemovedByAnAdministrator()
        {
            // Only some fields are set; InfoTip and the tasks URL are left out.
            CtrlPanelSetupInfo info = new CtrlPanelSetupInfo
            {
                Guid = Guid, CanonicalName = "Torritix.BatteryInformation", AppletName = "Torritix Battery Information",
                ShellCommandPath = @"C:\x\BatteryInformation.exe", ResourceDllPath = @"C:\x\TorritixPowerCpl.dll",
                IconResource = "108", LocalizedNameResource = "102"
            };
            info.Category.Add(CtrlPanelCategories.HardwareAndSound);
            AsUser(true, () => CtrlPanel.SetupEntry(info));

            Assert.Equal("Torritix.BatteryInformation", reg.GetRegValue(@"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\" + Guid, String.Empty, null));
            // HardwareAndSound is stored as "2".
            Assert.Equal("2", reg.GetRegValue(@"HKCR\CLSID\" + Guid, "System.ControlPanel.Category", null));
            // The name reference carries the "@" prefix; the icon reference below does not.
            Assert.Equal(@"@C:\x\TorritixPowerCpl.dll,-102", reg.GetRegValue(@"HKCR\CLSID\" + Guid, "LocalizedString", null));
            Assert.Equal(@"C:\x\TorritixPowerCpl.dll,-108", reg.GetRegValue(@"HKCR\CLSID\" + Guid + @"\DefaultIcon", String.Empty, null));
            Assert.Equal(@"C:\x\BatteryInformation.exe", reg.GetRegValue(@"HKCR\CLSID\" + Guid + @"\Shell\Open\Command", String.Empty, null));

            AsUser(true, () => CtrlPanel.RemoveEntry(Guid));
            Assert.False(reg.RegKeyExists(@"HKCR\CLSID\" + Guid));
        }

        [Fact]
        public void ControlPanelChangesNeedTheAdministratorsRole()
        {
            const string other = "{0E82DC6A-2933-462C-B3DB-05AC82E5A844}";
            AsUser(false, () =>
            {
                // Enough fields are given that the refusal comes from the role check rather than
                // from validation.
                Assert.Throws<SecurityException>(() => CtrlPanel.SetupEntry(new CtrlPanelSetupInfo { Guid = other, CanonicalName = "x", ShellCommandPath = "x" }));
                Assert.Throws<SecurityException>(() => CtrlPanel.RemoveEntry(other));
            });
            // The refused calls left no CLSID key.
            Assert.False(reg.RegKeyExists(@"HKCR\CLSID\" + other));
        }

        [Fact]
        public void ControlPanelEntryWithoutGuidIsRefusedBeforeAnyWrite()
        {
            // Guid is left unset.
            AsUser(true, () => Assert.Throws<ArgumentException>(() =>
                CtrlPanel.SetupEntry(new CtrlPanelSetupInfo { CanonicalName = "Torritix.Nothing", ShellCommandPath = "x" })));
        }
    }
}
