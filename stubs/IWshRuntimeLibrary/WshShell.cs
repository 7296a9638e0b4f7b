// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary, wshom.ocx): the interfaces of the
// WScript.Shell object (CLSID 72C24DD5-D70A-438B-8A42-98424B88AFB8) that 005 and 006 App.StartupAtLogon call.
// Declared as the dispatch interfaces Windows implements, so the calls reach the real shell there.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BD35090"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShell
    {
        [DispId(1002)]
        WshShortcut CreateShortcut(string PathLink);
    }

    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShortcut
    {
        [DispId(1001)]
        string Description { get; set; }

        [DispId(1003)]
        string IconLocation { get; set; }

        [DispId(1005)]
        string TargetPath { get; set; }

        [DispId(2001)]
        void Save();
    }
}
