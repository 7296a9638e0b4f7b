/*
 * Declares the Windows platform calls used by the Desktop Window Manager helpers: DWM composition,
 * colorization, thumbnail, blur and window-attribute functions, plus some GDI, User32 and keyboard
 * calls, with the message, hit-test and flag constants passed to them. Most imports return an
 * HRESULT as int. SUCCEEDED turns a negative result into a DwmException and, depending on
 * Dwm.ThrowExceptionTypes, either throws it or only reports it through
 * Dwm.AlertUnhandledException.
 */
using System;
using System.Runtime.InteropServices;

using System.Windows;
using Microsoft.Win32;
using Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper.Internal;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.DWMHelper
{
    /// <summary>
    /// All native methods, structs, and enums declared in one place.
    /// </summary>
    internal class NativeMethods
    {
        // Constants
        public static readonly IntPtr HTTRANSPARENT = new IntPtr(-1);
        /// <summary>
        /// Hit-test codes are IntPtr so a WM_NCHITTEST handler can return them directly as the
        /// message result; HTTRANSPARENT above is -1.
        /// </summary>
        public static readonly IntPtr HTCLIENT = new IntPtr(1);
        public static readonly IntPtr HTCAPTION = new IntPtr(2);
        /// <summary>
        /// Pointer-sized 0 and 1, for results and arguments typed as IntPtr rather than bool.
        /// </summary>
        public static readonly IntPtr FALSE = new IntPtr(0);
        public static readonly IntPtr TRUE = new IntPtr(1);

        /// <summary>
        /// SUCCEEDED treats only negative values as failure, so positive success codes pass as well
        /// as S_OK.
        /// </summary>
        public const int S_OK = 0;

        // Dll files
        public const string DwmApi = "DwmApi";
        /// <summary>
        /// Library names are given without extension; DllImport resolves them to the matching
        /// system DLL.
        /// </summary>
        public const string UxTheme = "UxTheme";
        public const string User32 = "User32";
        public const string Gdi32 = "Gdi32";

        // Window appearance change messages
        public const int WM_THEMECHANGED = 0x031A;
        /// <summary>
        /// Windows sends these messages when theme, composition or colorization settings change, so
        /// windows can refresh their glass frame.
        /// </summary>
        public const int WM_DWMCOMPOSITIONCHANGED = 0x031E;
        public const int WM_DWMNCRENDERINGCHANGED = 0x031F;
        public const int WM_DWMCOLORIZATIONCOLORCHANGED = 0x0320;
        public const int WM_DWMWINDOWMAXIMIZEDCHANGE = 0x0321;

        // HitTest value
        public const int WM_NCHITTEST = 0x0084;

        // Theme constants
        public const int WP_FRAMEBOTTOM = 9;
        /// <summary>
        /// State ids for the WP_FRAMEBOTTOM theme part, chosen by whether the window is active.
        /// </summary>
        public const int FS_ACTIVE = 1;
        public const int FS_INACTIVE = 2;

        // TAB_Key
        public const int KEYEVENTF_EXTENDEDKEY = 1;
        /// <summary>
        /// Bit flags for keybd_event's dwFlags; KEYEVENTF_KEYUP makes the synthesized event a key
        /// release instead of a press.
        /// </summary>
        public const int KEYEVENTF_KEYUP = 2;

        /// <summary>
        /// Private constructor, so the class is used only through its static members.
        /// </summary>
        private NativeMethods()
        {
        }

        /// <summary>
        /// Win32 BOOL is four bytes, hence the explicit Bool marshaling on every bool parameter
        /// here.
        /// </summary>
        [DllImport(DwmApi)]
        public static extern int DwmIsCompositionEnabled([MarshalAs(UnmanagedType.Bool)] out bool pfEnabled);

        [DllImport(DwmApi)]
        public static extern int DwmEnableComposition([MarshalAs(UnmanagedType.Bool)] bool fEnable);

        /// <summary>
        /// Outputs the colorization color as a 32-bit ARGB value, plus whether it is blended
        /// opaquely.
        /// </summary>
        [DllImport(DwmApi)]
        public static extern int DwmGetColorizationColor(out UInt32 pcrColorization, [MarshalAs(UnmanagedType.Bool)]out bool pfOpaqueBlend);

        #region Undocumented

        /// <summary>
        /// EntryPoint values beginning with # bind to export ordinals rather than names, because
        /// these functions are not part of the documented DWM API.
        /// </summary>
        [DllImport(DwmApi, EntryPoint = "#104")]
        public static extern int DwmpSetColorizationColor(UInt32 pcrColorization, [MarshalAs(UnmanagedType.Bool)]bool fOpaqueBlend, [MarshalAs(UnmanagedType.Bool)] bool fUnknown);

        [DllImport(DwmApi, EntryPoint = "#105")]
        public static extern int DwmpStartOrStopFlip3D([MarshalAs(UnmanagedType.Bool)] bool fStart);

        [DllImport(DwmApi, EntryPoint = "#106")]
        public static extern int DwmpIsCompositionCapable([MarshalAs(UnmanagedType.Bool)] ref bool fCapable1, [MarshalAs(UnmanagedType.Bool)] ref bool fCapable2);

        [DllImport(DwmApi, EntryPoint = "#103")]
        public static extern int DwmpRestartComposition();
        #endregion

        [DllImport(DwmApi)]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref DwmMargins pMargins);

        [DllImport(DwmApi)]
        public static extern int DwmRegisterThumbnail(IntPtr hwndDestination, IntPtr hwndSource, out IntPtr phThumbnailId);

        [DllImport(DwmApi)]
        public static extern int DwmQueryThumbnailSourceSize(IntPtr hThumbnail, out DwmSize pSize);

        [DllImport(DwmApi)]
        public static extern int DwmUpdateThumbnailProperties(IntPtr hThumbnailId, ref ThumbnailProperties ptnProperties);

        [DllImport(DwmApi)]
        public static extern int DwmUnregisterThumbnail(IntPtr hThumbnailId);

        [DllImport(DwmApi)]
        public static extern int DwmEnableBlurBehindWindow(IntPtr hwnd, ref BlurBehind pBlurBehind);

         /// <summary>
         /// This overload reads a pointer-sized attribute straight into an IntPtr; cbAttribute must
         /// match that size.
         /// </summary>
         [DllImport(DwmApi)]
        public static extern int DwmGetWindowAttribute(IntPtr hwnd, [MarshalAs(UnmanagedType.I4)] WindowAttribute dwAttribute, out IntPtr pvAttribute, int cbAttribute);

        /// <summary>
        /// This overload writes into a buffer the caller allocates and frees; cbAttribute gives the
        /// buffer size.
        /// </summary>
        [DllImport(DwmApi)]
        public static extern int DwmGetWindowAttribute(IntPtr hwnd, [MarshalAs(UnmanagedType.I4)] WindowAttribute dwAttribute, IntPtr pvAttribute, int cbAttribute);

        [DllImport(DwmApi)]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, [MarshalAs(UnmanagedType.I4)] WindowAttribute dwAttribute, ref IntPtr pvAttribute, int cbAttribute);

        /// <summary>
        /// Lets DWM handle caption-button hit tests when the frame is extended; a nonzero return
        /// means DWM handled it and plResult holds the result.
        /// </summary>
        [DllImport(DwmApi)]
        public static extern int DwmDefWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, out IntPtr plResult);

        /// <summary>
        /// Returns a GDI region handle that the caller owns and must release with DeleteObject.
        /// </summary>
        [DllImport(Gdi32)]
        public static extern IntPtr CreateRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        /// <summary>
        /// Called with a zero count and a null buffer, it returns the byte size needed for the
        /// region data.
        /// </summary>
        [DllImport(Gdi32)]
        public static extern int GetRegionData(IntPtr hRgn, int dwCount, IntPtr lpRgnData);

        [DllImport(User32)]
        public static extern int GetWindowRect(IntPtr hWnd, out DwmRect lpRect);

        [DllImport(User32)]
        public static extern int GetClientRect(IntPtr hWnd, out DwmRect lpRect);

        /// <summary>
        /// Sequential layout of two 32-bit ints matches the Win32 POINT, so it can be passed by ref
        /// to MapWindowPoints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public Int32 x;
            public Int32 y;
        }

        /// <summary>
        /// cPoints counts POINT entries; with a single ref POINT it must be 1.
        /// </summary>
        [DllImport(User32)]
        public static extern int MapWindowPoints(IntPtr hwndFrom, IntPtr hwndTo, ref POINT lpPoints, int cPoints);

        [DllImport(User32)]
        public static extern int RedrawWindow(IntPtr hwnd, IntPtr rcUpdate, IntPtr hrgnUpdate, int flags);

        /// <summary>
        /// One call synthesizes one key transition; a full keystroke needs a press and then a
        /// release with KEYEVENTF_KEYUP.
        /// </summary>
        [DllImport(User32, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, IntPtr dwExtraInfo);


        //Win 8 APIs
        #region WINDOWS 8
        [DllImport(DwmApi)]
        public static extern int DwmSetPresentParameters(IntPtr hwnd, ref PresentParameters pPresentParams);

        [DllImport(DwmApi)]
        public static extern int DwmGetCompositionTimingInfo(IntPtr hwnd, out TimingInfo pTimingInfo);

        [DllImport(DwmApi)]
        public static extern int DwmEnableMMCSS([MarshalAs(UnmanagedType.Bool)] bool fEnableMMCSS);

        [DllImport(DwmApi)]
        public static extern int DwmSetDxFrameDuration(IntPtr hwnd, int cRefreshes);

        [DllImport(DwmApi)]
        public static extern int DwmModifyPreviousDxFrameDuration(IntPtr hwnd, int cRefreshes, [MarshalAs(UnmanagedType.Bool)] bool fRelative);
        #endregion

        /// <summary>
        /// Handle errors correctly. Throw exceptions or display an alert dialog
        /// based on the value from Dwm.ThrowExceptionTypes.
        /// </summary>
        /// <param name="hRes">The result from the native method.</param>
        public static void SUCCEEDED(int hRes)
        {
            // <0 is error
            DwmException dwmEx = new DwmException(Marshal.GetExceptionForHR(hRes));
            // For example, E_FAIL (0x80004005) is negative as an int and is handled here; zero and
            // positive results return quietly.
            if (hRes < 0)
            {
                // With the DesktopWindowManager flag set, the alert is offered first, and the
                // exception is thrown only when AlertUnhandledException returns false.
                if ((Dwm.ThrowExceptionTypes & DwmExceptionTypes.DesktopWindowManager) != 0)
                {
                    // Throw if Alert is not wanted
                    if (!Dwm.AlertUnhandledException(dwmEx))
                        throw dwmEx;
                }
               
                else
                {
                    // Here the alert's return value is ignored, so control always goes back to the
                    // caller after reporting.
                    Dwm.AlertUnhandledException(dwmEx);
                }
                    
            }
            
        }
    }
}
