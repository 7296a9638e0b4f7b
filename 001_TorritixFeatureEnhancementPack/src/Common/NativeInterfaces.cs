/*
 * Mirrors Win32 and COM layouts for interop: directory object name lists, data transfer formats
 * and storage media, window messages and a message record, and the property sheet page structure
 * with its flags, messages, notification codes and return values. The structs use sequential
 * layout, so field order and types must keep matching the native definitions.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Torritix.FeatureEnhancementPack.Common
{
    [StructLayout(LayoutKind.Sequential)]
    public struct DSOBJECT
    {
        public uint dwFlags;
        public uint dwProviderFlags;
        public uint offsetName;
        public uint offsetClass;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DSOBJECTNAMES
    {
        /// <summary>
        /// A GUID-sized inline array; the attribute makes the marshaller copy exactly 16 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.I1)]
        public byte[] clsidNamespace;
        public uint cItems;
        /// <summary>
        /// Only one DSOBJECT is declared inline, so the marshalled size covers a single entry
        /// whatever cItems holds.
        /// </summary>
        public DSOBJECT aObjects;
    }

    public enum CLIPFORMAT : uint
    {
        /// <summary>
        /// Values 1 to 16 are the standard predefined clipboard format numbers; MAX is one past the
        /// last of them.
        /// </summary>
        TEXT = 1,
        BITMAP = 2,
        METAFILEPICT = 3,
        SYLK = 4,
        DIF = 5,
        TIFF = 6,
        OEMTEXT = 7,
        DIB = 8,
        PALETTE = 9,
        PENDATA = 10,
        RIFF = 11,
        WAVE = 12,
        UNICODETEXT = 13,
        ENHMETAFILE = 14,
        HDROP = 15,
        LOCALE = 16,
        MAX = 17,
        OWNERDISPLAY = 0x0080,
        DSPTEXT = 0x0081,
        DSPBITMAP = 0x0082,
        DSPMETAFILEPICT = 0x0083,
        DSPENHMETAFILE = 0x008E,
        PRIVATEFIRST = 0x0200,
        PRIVATELAST = 0x02FF,
        GDIOBJFIRST = 0x0300,
        GDIOBJLAST = 0x03FF,
    }

    public enum TYMED : uint
    {
        /// <summary>
        /// Medium kinds are single bits so they can be combined in FORMATETC.tymed; NULL (0) means
        /// no medium.
        /// </summary>
        HGLOBAL = 1,
        FILE = 2,
        ISTREAM = 4,
        ISTORAGE = 8,
        GDI = 16,
        MFPICT = 32,
        ENHMF = 64,
        NULL = 0,
    }

    public enum DVASPECT : uint
    {
        CONTENT = 1,
        THUMBNAIL = 2,
        ICON = 4,
        DOCPRINT = 8
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FORMATETC
    {
        public CLIPFORMAT cfFormat;
        public IntPtr ptd;
        public DVASPECT dwAspect;
        public int lindex;
        public TYMED tymed;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct STGMEDIUM
    {
        /// <summary>
        /// tymed is a plain uint here, and the single IntPtr after it fills the native handle
        /// union, which is pointer-sized whichever member is used.
        /// </summary>
        public uint tymed;
        public IntPtr hGlobal;
        public IntPtr pUnkForRelease;
    }

    public enum WM : uint
    {
        INITDIALOG = 0x0110,
        COMMAND = 0x0111,
        DESTROY = 0x0002,
        SIZE = 0x0005,
        NOTIFY = 0x004E,
        PAINT = 0x000F,
        USER = 0x0400,
        SETFOCUS = 0x0007,
        KILLFOCUS = 0x0008,
        GETDLGCODE = 0x0087,
        NEXTDLGCTL = 0x0028,
        /// <summary>
        /// KEYFIRST and KEYDOWN share 0x0100, and UNICHAR and KEYLAST share 0x0109; Enum.ToString
        /// on such a value may return either name.
        /// </summary>
        KEYFIRST = 0x0100,
        KEYDOWN = 0x0100,
        KEYUP = 0x0101,
        CHAR = 0x0102,
        DEADCHAR = 0x0103,
        SYSKEYDOWN = 0x0104,
        SYSKEYUP = 0x0105,
        SYSCHAR = 0x0106,
        SYSDEADCHAR = 0x0107,
        UNICHAR = 0x0109,
        KEYLAST = 0x0109,
    }

    public enum DWL
    {
        /// <summary>
        /// Offset of a dialog's message result slot, where a dialog procedure stores values such as
        /// PSNRET codes.
        /// </summary>
        MSGRESULT = 0,
    }
    
    public enum DS : uint
    {
        SETFONT = 0x40,
        FIXEDSYS = 0x08
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MSG
    {
        public IntPtr hwnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;
        public POINT pt;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public uint code;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PSHNOTIFY
    {
        /// <summary>
        /// NMHDR comes first, so a notification pointer can be read as either structure.
        /// </summary>
        public NMHDR hdr;
        public IntPtr lParam;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PROPSHEETPAGE
    {
        public int dwSize;
        public PSP dwFlags;
        public IntPtr hInstance;
        public IntPtr pResource;
        public IntPtr hIcon;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszTitle;
        /// <summary>
        /// Delegate fields marshal as native function pointers; the delegate must stay referenced
        /// while native code can still call it, or it may be collected.
        /// </summary>
        public DialogProc pfnDlgProc;
        public IntPtr lParam;
        public PropSheetCallback pfnCallback;
        public int pcRefParent;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszHeaderTitle;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszHeaderSubTitle;
    }

    public enum PSM : uint
    {
        /// <summary>
        /// CHANGED = 0x0400 + 104 = 0x0468 and UNCHANGED = 0x0400 + 109 = 0x046D.
        /// </summary>
        CHANGED = ((uint)WM.USER + 104),
        UNCHANGED = ((uint)WM.USER + 109)
    }

    public enum PSN
    {
        /// <summary>
        /// Codes count down from FIRST: APPLY is -202 and QUERYINITIALFOCUS is -213, while -204 and
        /// -211 have no member.
        /// </summary>
        FIRST = -200,
        LAST = -299,
        SETACTIVE = FIRST - 0,
        KILLACTIVE = FIRST - 1,
        APPLY = FIRST - 2,
        RESET = FIRST - 3,
        HELP = FIRST - 5,
        WIZBACK = FIRST - 6,
        WIZNEXT = FIRST - 7,
        WIZFINISH = FIRST - 8,
        QUERYCANCEL = FIRST - 9,
        GETOBJECT = FIRST - 10,
        TRANSLATEACCELERATOR = FIRST - 12,
        QUERYINITIALFOCUS = FIRST - 13,
    }

    public enum PSNRET : uint
    {
        NOERROR = 0,
        INVALID = 1,
        INVALID_NOCHANGEPAGE = 2,
        MESSAGEHANDLED = 3
    }
    
    public enum PSP : uint
    {
        DEFAULT = 0,
        DLGINDIRECT = 0x00000001,
        USEHICON = 0x00000002,
        USEICONID = 0x00000004,
        USETITLE = 0x00000008,
        RTLREADING = 0x00000010,
        HASHELP = 0x00000020,
        USEREFPARENT = 0x00000040,
        USECALLBACK = 0x00000080,
        PREMATURE = 0x00000400,
        HIDEHEADER = 0x00000800,
        USEHEADERTITLE = 0x00001000,
        USEHEADERSUBTITLE = 0x00002000,
    }

    public enum PSPCB : uint
    {
        ADDREF = 0,
        RELEASE = 1,
        CREATE = 2
    }
}
