/*
 * Checks two things: that Smart Settings counts as running exactly while a process named
 * SmartSettings exists, and that SystemRegistry round-trips values under HKCU. A missing value
 * reads back as an empty string, and asking for the type of a missing value throws.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Torritix.FeatureEnhancementPack.Common;
using Torritix.FeatureEnhancementPack.TouchPanel.Domain;
using Xunit;

namespace TouchPanel.Tests
{
    public class TouchPanelTests
    {
        /// <summary>Airplane mode and shutdown hand over to Smart Settings only while its process runs.</summary>
        [Fact]
        public void SmartSettingsIsRunningOnlyWhileItsProcessRuns()
        {
            Assert.False(SmartSettingsApplication.IsRunning);

            // A random temporary folder is created, and /bin/sleep is copied into it under the
            // name SmartSettings. This relies on a Unix sleep binary.
            string exe = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "SmartSettings");
            File.Copy("/bin/sleep", exe);
            using (Process process = Process.Start(new ProcessStartInfo(exe, "30") { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(SmartSettingsApplication.IsRunning);
                }
                finally
                {
                    // The process is killed in finally, so the sleep process is stopped even when
                    // the assertion fails.
                    process.Kill();
                }
            }
        }

        /// <summary>UI settings (dock position, timeouts) are kept under HKCU; a missing value reads as empty.</summary>
        [Fact]
        public void RegistryKeepsUISettingAndReadsMissingAsEmpty()
        {
            var registry = new SystemRegistry();
            string path = @"HKCU\Software\Torritix\FeatureEnhancementPack\UI\TouchPanel\DockPosition";

            registry.SetRegValue(path, "Top", RegistryValueKind.String);
            Assert.Equal("Top", registry.GetRegValue(path));

            registry.DeleteRegValue(path);
            // A deleted value reads back as string.Empty rather than null.
            Assert.Equal(string.Empty, registry.GetRegValue(path));
        }

        [Fact]
        public void MissingKeysAndValues()
        {
            var registry = new SystemRegistry();
            // The test fails if deleting a value that does not exist throws.
            registry.DeleteRegValue(@"HKCU\TorritixTestMissingVal");
            // Assert.Throws matches the exact type, so this expects SystemException itself and not
            // a subclass.
            Assert.Throws<System.SystemException>(() => registry.GetRegValueType(@"HKCU\Software\TorritixTest\Missing\Val"));
        }
    }
}
