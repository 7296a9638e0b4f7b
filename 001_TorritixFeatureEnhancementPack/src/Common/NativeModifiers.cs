/*
 * Declares native callback signatures for dialog procedures, property sheet page callbacks and
 * page-adding functions, along with the COM data object interface and a help-button interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    public delegate bool DialogProc(IntPtr hwndDlg, uint uMsg, IntPtr wParam, IntPtr lParam);

    public delegate uint PropSheetCallback(IntPtr hwnd, uint uMsg, IntPtr ppsp);

    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/bb773180%28v=vs.85%29.aspx
    /// </summary>
    public delegate bool LPFNSVADDPROPSHEETPAGE(IntPtr psp, IntPtr lParam);

    /// <summary>
    /// Methods follow COM vtable order, so none may be reordered or removed; only GetData exchanges
    /// FORMATETC and STGMEDIUM structures.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0000010e-0000-0000-C000-000000000046")]
    public interface IDataObject
    {
        void GetData(ref FORMATETC pFormatetc, ref STGMEDIUM medium);
        void GetDataHere(int formatetc, ref STGMEDIUM pmedium);

        void QueryGetData(int formatetc);
        void GetCanonicalFormatEtc(int formatetcIn, ref int formatetcOut);

        void SetData(int formatetc, int pmedium, int release);
        void EnumFormatEtc(uint direction, ref object enumFormatetc);

        void DAdvise(int formatetc, uint advf, object advSink, ref uint connection);
        void DUnadvise(uint connection);
        void EnumDAdvise(ref object ppenumAdvise);
    }

    /// <summary>
    /// Internal contract for a component that can show help when asked.
    /// </summary>
    internal interface IHaveHelpButton
    {
        void ShowHelp();
    }
}
