/*
 * Imports the shell's extension initialization and property sheet extension COM interfaces.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Torritix.FeatureEnhancementPack.Common
{
    [ComImport]
    [Guid("000214e8-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellExtInit
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it.
        /// </summary>
        [PreserveSig]
        int Initialize(IntPtr pidlFolder, IDataObject lpdobj, uint hKeyProgID);
    }

    [ComImport]
    [Guid("000214e9-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellPropSheetExt
    {
        /// <summary>
        /// pfnAddPage arrives as a native function pointer and is wrapped in the delegate for
        /// calling.
        /// </summary>
        [PreserveSig]
        int AddPages([MarshalAs(UnmanagedType.FunctionPtr)] LPFNSVADDPROPSHEETPAGE pfnAddPage, IntPtr lParam);

        [PreserveSig]
        int ReplacePage(uint uPageID, IntPtr lpfnReplacePage, IntPtr lParam);
    }
}
