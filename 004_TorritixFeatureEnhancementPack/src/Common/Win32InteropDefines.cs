/*
 * Mirrors native Windows shell, clipboard and property-sheet definitions so managed code can pass
 * them through P/Invoke and COM interop. Enumerations supply the numeric constants, and the
 * structures reproduce native memory layouts field by field. The interfaces and delegates describe
 * calls that cross between managed and native code. PROPSHEETPAGE ties several pieces together: it
 * carries PSP flags plus DialogProc and PropSheetCallback delegates. Notifications come as
 * PSHNOTIFY, whose NMHDR.code carries values matching PSN.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    #region enumerations
    /// <summary>
    /// Standard formats are small integers; PRIVATEFIRST to PRIVATELAST (0x0200 to 0x02FF) and
    /// GDIOBJFIRST to GDIOBJLAST mark the bounds of ranges rather than single formats.
    /// </summary>
    public enum CLIPFORMAT : uint
    {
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

    /// <summary>
    /// No member has the value 4, so casting 4 to this enum gives an unnamed value.
    /// </summary>
    public enum CtrlPanelCategories: int
    {
        AllCtrlPanelItems = 0,
        AppearanceAndPersonalization = 1,
        HardwareAndSound = 2,
        NetworkAndInternet = 3,
        SystemAndSecurity = 5,
        ClockLanguageAndRegion = 6,
        EaseOfAccess = 7,
        Programs = 8,
        UserAccounts = 9,
    }

    /// <summary>
    /// These are bit flags and can be combined with a bitwise OR; for example, SETFONT | FIXEDSYS
    /// is 0x48.
    /// </summary>
    public enum DS : uint
    {
        SETFONT = 0x00000040,   // dlgtempl.h specifies that the template
                                // includes font stuff
        FIXEDSYS = 0x00000008,  // use SYSTEM_FIXED_FONT instead of
                                // SYSTEM_FONT
    }

    public enum DSA_NEWOBJ_CTX : int
    {
        PRECOMMIT = 1,   // Called when the user clicks next (wizard mode 
                         // only) or ok (non-wizard), 
                         // after validating all field on the page.
        COMMIT = 2,      // Called before the commit process is started.
        POSTCOMMIT = 3,  // Called after the objectis created.
        CLEANUP = 4,     // Called when the dialog closes.
    }

    public enum DVASPECT : uint
    {
        CONTENT = 1,
        THUMBNAIL = 2,
        ICON = 4,
        DOCPRINT = 8,
    }

    /// <summary>
    /// NMHDR.code is a uint, so comparing it with these members needs a cast; FIRST (-200) read as
    /// unsigned is 0xFFFFFF38.
    /// </summary>
    public enum PSN : Int32
    {
        /// <summary>
        /// Values count down from zero: FIRST is -200 and LAST is -299, and each member below is
        /// FIRST minus an offset, e.g. APPLY = -202 and QUERYCANCEL = -209; offsets 4 and 11 have
        /// no member.
        /// </summary>
        FIRST = ((int)0U - 200),
        LAST = ((int)0U - 299),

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
    }; // PSN (AKA PropSheetNotifications)

    /// <summary>
    /// These are result codes for a property-sheet notification, which a Win32 dialog procedure
    /// reports by storing them at the DWL.MSGRESULT window-long index.
    /// </summary>
    public enum PSNRET : uint
    {
        NOERROR = 0,
        INVALID = 1,
        INVALID_NOCHANGEPAGE = 2,
        MESSAGEHANDLED = 3,
    }

    /// <summary>
    /// Each flag is a distinct bit, so flags combine with a bitwise OR; bits 0x100 and 0x200 have
    /// no member here.
    /// </summary>
    public enum PSP: uint
    {
        DEFAULT = 0x00000000,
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
        USEHEADERSUBTITLE = 0x00002000
    };

    /// <summary>
    /// Only ADDREF has an explicit value, so by the C# rule of adding one to the previous member,
    /// RELEASE is 1 and CREATE is 2.
    /// </summary>
    public enum PSPCB : uint
    {
        ADDREF = 0,
        RELEASE,
        CREATE
    }

    /// <summary>
    /// Both values are offsets from WM_USER (0x400): CHANGED is 0x468 (1128) and UNCHANGED is 0x46D
    /// (1133).
    /// </summary>
    public enum PSM : uint
    {
        CHANGED = 0x400 + 104,
        UNCHANGED = 0x400 + 109,
    } // PSM (AKA PropSheetMessages)

    /// <summary>
    /// The media are distinct powers of two, so several can be requested at once by OR-ing them;
    /// for example, HGLOBAL | ISTREAM is 5.
    /// </summary>
    public enum TYMED : uint
    {
        NULL = 0,
        HGLOBAL = 1,
        FILE = 2,
        ISTREAM = 4,
        ISTORAGE = 8,
        GDI = 16,
        MFPICT = 32,
        ENHMF = 64,
    }
    #endregion enumerations

    #region structures

    /// <summary>
    /// Without a StructLayout attribute, a C# struct still defaults to sequential layout; both
    /// string fields marshal as pointers to null-terminated UTF-16 text.
    /// </summary>
    public struct DSA_NEWOBJ_DISPINFO 
    {
        public uint dwSize;  // size of the structure
        public IntPtr hObjClassIcon;  // HICON for the icon
        [MarshalAs(UnmanagedType.LPWStr)]
        public String lpszWizTitle;   // Title of the wizard
        [MarshalAs(UnmanagedType.LPWStr)]
        public String lpszContDisplayName;    // Name of the container to drill down
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DSOBJECT
    {
        public uint dwFlags;  // Flags
        public uint dwProviderFlags;
        public uint offsetName;       // Offset to container name
        public uint offsetClass;      // Offset to container class
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FORMATETC
    {
        public CLIPFORMAT cfFormat;
        /// <summary>
        /// Typed as a raw pointer so that no target device can be passed as IntPtr.Zero.
        /// </summary>
        public IntPtr /*DVTARGETDEVICE*/ ptd;
        public DVASPECT dwAspect;
        public Int32 lindex;
        public TYMED tymed;
    }

    /// <summary>
    /// Field order follows the native MSG layout; because wParam and lParam are IntPtr, the struct
    /// size differs between 32-bit and 64-bit processes.
    /// </summary>
    public struct MSG
    {
        public IntPtr hwnd;
        public UInt32 message;
        public IntPtr wParam;
        public IntPtr lParam;
        public UInt32 time;
        public POINT pt;
    }

    /// <summary>
    /// idFrom is pointer-sized like the native field, and code holds the notification number, such
    /// as a PSN value reinterpreted as unsigned.
    /// </summary>
    public struct NMHDR
    {
        public IntPtr hwndFrom;
        public IntPtr idFrom;
        public uint code;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public Int32 x;
        public Int32 y;
    }

    /// <summary>
    /// Pack = 4 caps field alignment at four bytes, and dwSize must hold the marshaled size of this
    /// struct. The delegate fields marshal as function pointers, so the delegate instances must
    /// stay referenced while native code may call them; otherwise the garbage collector can reclaim
    /// them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PROPSHEETPAGE
    {
        public Int32 dwSize;
        public PSP dwFlags;
        public IntPtr hInstance;

        //UNION
        public IntPtr /*string*/pResource;

        // Handle to an icon object
        public IntPtr hIcon;

        [MarshalAs(UnmanagedType.LPWStr)]
        public String pszTitle;

        public DialogProc pfnDlgProc;
        public IntPtr lParam;
        public PropSheetCallback pfnCallback;
        public Int32 pcRefParent;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszHeaderTitle;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszHeaderSubTitle;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PSHNOTIFY
    {
        /// <summary>
        /// The header comes first, so a pointer to this notification can also be read as a plain
        /// NMHDR.
        /// </summary>
        public NMHDR hdr;
        public IntPtr lParam;
    }

    internal struct RegistryLocation
    {
        public RegistryHive hive;
        public string root;
        public string key;
        public string value;
    }

    public struct STGMEDIUM
    {
        /// <summary>
        /// tymed selects what hGlobal holds; by COM convention, a non-null pUnkForRelease is the
        /// object responsible for releasing the medium.
        /// </summary>
        public UInt32 tymed;
        public IntPtr hGlobal;
        public IntPtr pUnkForRelease;
    }
    #endregion structures

    #region interfaces
    /// <summary>
    /// PreserveSig returns the native HRESULT as an int instead of turning failures into
    /// exceptions; InterfaceIsIUnknown places the methods in vtable slots in declaration order, so
    /// they must not be reordered.
    /// </summary>
    [ComImport, Guid("000214e8-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellExtInit
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig]
        int Initialize(IntPtr pidlFolder, IDataObject lpdobj, uint hKeyProgID);
    }

    [ComImport, Guid("000214e9-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellPropSheetExt
    {
        /// <summary>
        /// The add-page callback is marshaled as a function pointer, while ReplacePage takes its
        /// callback as a raw IntPtr.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig]
        int AddPages([MarshalAs(UnmanagedType.FunctionPtr)] LPFNSVADDPROPSHEETPAGE pfnAddPage, IntPtr lParam);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig]
        int ReplacePage(uint uPageID, IntPtr lpfnReplacePage, IntPtr lParam);
    }

    #endregion interfaces

    #region delegates
    /// <summary>
    /// By default, the bool return values marshal as a four-byte Win32 BOOL.
    /// </summary>
    public delegate bool DialogProc(IntPtr hwndDlg, uint uMsg, IntPtr wParam, IntPtr lParam);
    public delegate bool LPFNSVADDPROPSHEETPAGE([In] IntPtr psp, [In] IntPtr lParam);
    public delegate uint PropSheetCallback(IntPtr hwnd, uint uMsg, IntPtr ppsp);
    #endregion delegates

}
