using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Torritix.FeatureEnhancementPack.Common;

namespace Torritix.FeatureEnhancementPack.Examples
{
    /// <summary>
    /// Does Control Panel's part for the property pages that BacklightSettings registers: a Keyboard button
    /// opens Keyboard Properties, which creates the page class registered for the Keyboard sheet, adds its page
    /// and drives it through the page's own callbacks, as comctl32's property sheet does.
    /// </summary>
    public static class KeyboardProperties
    {
        private const int GWL_WNDPROC = -4;

        private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, WndProc dwNewLong);

        [STAThread]
        public static void Main()
        {
            // The class that the assembly registers for the Keyboard sheet: it carries PropertySheetCtrlPanelPage(Keyboard).
            Type pageType = typeof(PropertySheetBase).Assembly.GetTypes()
                .First(t => t.GetCustomAttributes(true).Any(a => a.GetType().Name == "PropertySheetCtrlPanelPageAttribute"
                    && a.GetType().GetProperty("Page").GetValue(a).ToString() == "Keyboard"));

            Button keyboard = new Button { Text = "Keyboard", Location = new Point(12, 12), AutoSize = true };
            keyboard.Click += (s, e) => ShowSheet(pageType);
            Form controlPanel = new Form { Text = "Control Panel", ClientSize = new Size(240, 60) };
            controlPanel.Controls.Add(keyboard);
            Application.Run(controlPanel);
        }

        private static void ShowSheet(Type pageType)
        {
            object page = Activator.CreateInstance(pageType);
            ((IShellExtInit)page).Initialize(IntPtr.Zero, null, 0);
            IntPtr hPage = IntPtr.Zero;
            ((IShellPropSheetExt)page).AddPages((p, lParam) => { hPage = p; return true; }, IntPtr.Zero);
            PROPSHEETPAGE psp = (PROPSHEETPAGE)Marshal.PtrToStructure(hPage, typeof(PROPSHEETPAGE));

            // The page's dialog fills its tab.
            Panel dialog = new Panel { Dock = DockStyle.Fill };
            TabPage tab = new TabPage(psp.pszTitle);
            tab.Controls.Add(dialog);
            TabControl tabs = new TabControl { Location = new Point(6, 6), Size = new Size(388, 400) };
            tabs.TabPages.Add(tab);
            Button ok = new Button { Text = "OK", Location = new Point(157, 414), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(238, 414), DialogResult = DialogResult.Cancel };
            Button apply = new Button { Text = "Apply", Location = new Point(319, 414), Enabled = false };
            Form sheet = new Form
            {
                Text = "Keyboard Properties", ClientSize = new Size(400, 446), FormBorderStyle = FormBorderStyle.FixedDialog,
                AcceptButton = ok, CancelButton = cancel
            };
            sheet.Controls.AddRange(new Control[] { tabs, ok, cancel, apply });

            // The sheet frame is the page dialog's parent; PSM_CHANGED / PSM_UNCHANGED reach its window procedure.
            IntPtr hDlg = dialog.Handle, hSheet = sheet.Handle;
            WndProc frameProc = (hWnd, msg, wParam, lParam) =>
            {
                if (msg == (uint)PSM.CHANGED || msg == (uint)PSM.UNCHANGED)
                {
                    apply.Enabled = msg == (uint)PSM.CHANGED;
                }
                return IntPtr.Zero;
            };
            SetWindowLong(hSheet, GWL_WNDPROC, frameProc);
            SetParent(hDlg, hSheet);

            psp.pfnCallback(IntPtr.Zero, (uint)PSPCB.CREATE, hPage);
            psp.pfnDlgProc(hDlg, (uint)WM.INITDIALOG, IntPtr.Zero, hPage);
            // The page made itself a child of the dialog (SetParent); here the WinForms panel shows it.
            dialog.Controls.Add((Control)page);
            dialog.SizeChanged += (s, e) => psp.pfnDlgProc(hDlg, (uint)WM.SIZE, IntPtr.Zero,
                (IntPtr)(dialog.ClientSize.Height << 16 | dialog.ClientSize.Width));
            Notify(psp, hDlg, hSheet, PSN.SETACTIVE);

            // Apply and OK send PSN_APPLY; after Apply the sheet turns the Apply button off itself.
            apply.Click += (s, e) =>
            {
                Notify(psp, hDlg, hSheet, PSN.APPLY);
                apply.Enabled = false;
            };
            ok.Click += (s, e) => Notify(psp, hDlg, hSheet, PSN.APPLY);
            sheet.ShowDialog();
            psp.pfnCallback(IntPtr.Zero, (uint)PSPCB.RELEASE, hPage);
            GC.KeepAlive(frameProc);
        }

        private static void Notify(PROPSHEETPAGE psp, IntPtr hDlg, IntPtr hSheet, PSN code)
        {
            IntPtr nmhdr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NMHDR)));
            Marshal.StructureToPtr(new NMHDR { hwndFrom = hSheet, code = (uint)code }, nmhdr, false);
            psp.pfnDlgProc(hDlg, (uint)WM.NOTIFY, IntPtr.Zero, nmhdr);
            Marshal.FreeHGlobal(nmhdr);
        }
    }
}
