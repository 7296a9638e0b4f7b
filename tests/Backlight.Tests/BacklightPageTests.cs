/*
 * Exercises the backlight property page against a BacklightControl that the constructor seeds;
 * xUnit runs the constructor again before every test. The page reads the settings when it is
 * built. The tests then drive it through PropPageDialogProc with WM.INITDIALOG and WM.NOTIFY
 * messages built by Notify, and inspect its controls, its PendingChange flag and what the provider
 * reads back. Interop enum values are built from plain integers through reflection helpers.
 * Registration is checked by calling RegisterServer and UnregisterServer under an administrator
 * principal and then reading the machine registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EvvoTix;
using Microsoft.Win32;
using Torritix.FeatureEnhancementPack.BacklightSettings;
using Torritix.FeatureEnhancementPack.Common;
using Xunit;

namespace Backlight.Tests
{
    public class BacklightPageTests
    {
        const int GWL_WNDPROC = -4;
        delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, WndProc dwNewLong);

        // The EvvoTix enums are embedded interop types, which C# does not import from another assembly.
        const int IlluminationOn50 = 4, Never = 0, UnitMinutes = 2, ResumeOnKeyPress = 0, ResumeHIDActivity = 1;
        /// <summary>
        /// The assertions rely on the page reading and writing the same settings that this separate
        /// instance reads and writes.
        /// </summary>
        readonly BacklightControl provider = new BacklightControl();

        /// <summary>
        /// Looks the enum type up by name in the assembly that holds BacklightPage and boxes the
        /// integer as that type; an unknown name gives a null type, and ToObject then throws.
        /// </summary>
        static object Enum(string type, int value)
        {
            return System.Enum.ToObject(typeof(BacklightPage).Assembly.GetType("EvvoTix." + type), value);
        }

        /// <summary>
        /// With a non-null value it sets the property first; in every case it returns the current
        /// value, so passing no value makes it a plain read.
        /// </summary>
        static object Property(object target, string name, object value = null)
        {
            if (value != null)
                target.GetType().GetProperty(name).SetValue(target, value);
            return target.GetType().GetProperty(name).GetValue(target);
        }

        /// <summary>
        /// Calls the provider's public method named "Set" + setting with one argument; for example,
        /// "IlluminationSetting" calls SetIlluminationSetting with a boxed enum built by Enum.
        /// </summary>
        void Set(string setting, object value)
        {
            typeof(BacklightControl).GetMethod("Set" + setting).Invoke(provider, new[] { value });
        }

        /// <summary>
        /// Timeout(1, UnitMinutes) is the setting the page shows as "1 Minutes".
        /// </summary>
        static BacklightTimeoutOption Timeout(int value, int unit)
        {
            BacklightTimeoutOption option = new BacklightTimeoutOption { Value = value };
            Property(option, "Unit", Enum("BacklightTimeoutUnit", unit));
            return option;
        }

        /// <summary>
        /// Known starting state: brightness 75, illumination IlluminationOn50, a one-minute timeout
        /// and resume on HID activity.
        /// </summary>
        public BacklightPageTests()
        {
            BacklightResumeOption resume = new BacklightResumeOption();
            Property(resume, "Value", Enum("BacklightResumeValue", ResumeHIDActivity));
            provider.SetBrightnessLevelSetting(75);
            Set("IlluminationSetting", Enum("BacklightIlluminationValue", IlluminationOn50));
            provider.SetTimeoutOffSetting(Timeout(1, UnitMinutes));
            provider.SetResumeSetting(resume);
        }

        /// <summary>
        /// Sends a notification the way a property sheet would: an unmanaged NMHDR carrying hDlg
        /// and the code, passed as the lParam of WM.NOTIFY.
        /// </summary>
        static void Notify(BacklightPage page, IntPtr hDlg, PSN code)
        {
            IntPtr nmhdr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NMHDR)));
            // fDeleteOld is false because the block was just allocated and holds no earlier
            // structure to release.
            Marshal.StructureToPtr(new NMHDR { hwndFrom = hDlg, code = (uint)code }, nmhdr, false);
            page.PropPageDialogProc(hDlg, (uint)WM.NOTIFY, IntPtr.Zero, nmhdr);
            Marshal.FreeHGlobal(nmhdr);
        }

        [Fact]
        public void PageShowsTheProviderSettings()
        {
            // Building the page is enough for it to read the provider; this test sends it no
            // dialog message.
            using (BacklightPage page = new BacklightPage())
            {
                // The combo boxes in control order: illumination, timeout, resume, as the
                // assertions below index them.
                ComboBox[] combos = page.Controls.OfType<ComboBox>().ToArray();
                Assert.Equal("Backlight", page.SheetTitle);
                // Brightness 75 from the constructor shows as track-bar position 3.
                Assert.Equal(3, page.Controls.OfType<TrackBar>().Single().Value);
                Assert.Equal(Enum("BacklightIlluminationValue", IlluminationOn50), combos[0].SelectedItem);
                Assert.Equal("1 Minutes", combos[1].SelectedItem);
                Assert.Equal("On mouse movement or when touchpad is used", combos[2].SelectedItem.ToString());
                // Loading the settings does not count as an edit.
                Assert.False(page.PendingChange);
            }
        }

        [Fact]
        public void ApplyWritesOnlyTheEditedSettingAndOnlyAfterAnEdit()
        {
            // SetParent makes hSheet the parent of hDlg, so the messages the page sends to its
            // parent reach the hooked procedure.
            IntPtr hDlg = (IntPtr)0x7001, hSheet = (IntPtr)0x7002;
            List<uint> sheetMessages = new List<uint>();
            // Records every message the sheet receives and answers zero.
            WndProc sheetProc = (h, msg, w, l) => { sheetMessages.Add(msg); return IntPtr.Zero; };
            SetParent(hDlg, hSheet);
            SetWindowLong(hSheet, GWL_WNDPROC, sheetProc);

            using (BacklightPage page = new BacklightPage())
            {
                // INITDIALOG comes first, as it would from a real sheet.
                page.PropPageDialogProc(hDlg, (uint)WM.INITDIALOG, IntPtr.Zero, IntPtr.Zero);
                // Changed elsewhere after the page read it: a page without edits leaves it alone.
                provider.SetBrightnessLevelSetting(0);
                provider.SetTimeoutOffSetting(Timeout(0, Never));
                Notify(page, hDlg, PSN.APPLY);
                // Brightness is still 0: applying without an edit wrote nothing, not even the 75
                // the page had read.
                Assert.Equal(0, provider.GetBrightnessLevelSetting());

                // Index 0 is ResumeOnKeyPress, which differs from the seeded HID-activity value,
                // so this counts as an edit.
                page.Controls.OfType<ComboBox>().ToArray()[2].SelectedIndex = 0;
                Assert.True(page.PendingChange);
                // The edit sent exactly one PSM.CHANGED to the sheet; INITDIALOG and the first
                // apply sent nothing.
                Assert.Equal(new[] { (uint)PSM.CHANGED }, sheetMessages);
                Notify(page, hDlg, PSN.APPLY);

                Assert.False(page.PendingChange);
                Assert.Equal(Enum("BacklightResumeValue", ResumeOnKeyPress), Property(provider.GetResumeSetting(), "Value"));
                // Brightness and timeout keep the values set after INITDIALOG, so the apply wrote
                // only the resume setting.
                Assert.Equal(0, provider.GetBrightnessLevelSetting());
                Assert.Equal(Enum("BacklightTimeoutUnit", Never), Property(provider.GetTimeoutOffSetting(), "Unit"));
            }
            // The sheet holds a function pointer to the marshalled delegate, so sheetProc must
            // stay reachable until the page can no longer send it messages.
            GC.KeepAlive(sheetProc);
        }

        [Fact]
        public void RegisterServerAddsTheKeyboardSheetHandlerAndUnregisterServerRemovesIt()
        {
            const string key = @"Software\Microsoft\Windows\CurrentVersion\Controls Folder\Keyboard\shellex\PropertySheetHandlers\BacklightPage";

            // The registration code demands the Administrators role, so it runs under an
            // administrator principal.
            AsUser.Run(true, () => PropertySheetBase.RegisterServer(typeof(BacklightPage)));
            using (RegistryKey handler = Registry.LocalMachine.OpenSubKey(key))
            {
                // The handler key's default value holds the page's class GUID.
                Assert.Equal("{31F5B46D-8F40-4474-B5AD-EB0F09236AD4}", handler.GetValue(""));
            }

            AsUser.Run(true, () => PropertySheetBase.UnregisterServer(typeof(BacklightPage)));
            // OpenSubKey returns null for a missing key, so this shows the handler key was
            // deleted.
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        }
    }
}
