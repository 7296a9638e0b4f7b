/*
 * Hosts a Windows Forms UserControl as one page of a shell property sheet for a Control Panel
 * applet. The shell calls AddPages, which fills a PROPSHEETPAGE with an in-memory dialog template,
 * a title, an optional icon and two callback delegates, then creates the page and hands it to the
 * shell's add-page function. When the page dialog receives WM_INITDIALOG, PropPageDialogProc
 * reparents the control into it and afterwards routes WM_NOTIFY through OnNotify to the
 * SheetActivate, SheetInactivate and ApplyChanges events. Subclasses pick the title, UI language
 * and target applet through class attributes, which the constructor and the static COM register
 * and unregister functions read; those functions write or delete a PropertySheetHandlers registry
 * key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    /// <summary>
    /// Base class for a property page. A subclass adds its controls and class attributes, sets
    /// PendingChange when the user edits something, and saves its data in an ApplyChanges handler.
    /// </summary>
    public class PropertySheetBase : UserControl, IShellExtInit, IShellPropSheetExt, IDisposable
    {
        #region Event delegates

        /// <summary>
        /// Parameterless delegates behind the three sheet events; they fire from OnNotify on the
        /// dialog's notification messages.
        /// </summary>
        public delegate void OnApplyChangesEvent();
        public delegate void OnSheetActivateEvent();
        public delegate void OnSheetInactivateEvent();

        #endregion

        #region Data member

        /// <summary>
        /// Every page the shell accepted is held here so that the instance and its delegates stay
        /// reachable while native code holds the page. PropSheetPageProc removes the entry on
        /// PSPCB.RELEASE.
        /// </summary>
        private static ArrayList arrKeepAlive = new ArrayList();

        /// <summary>
        /// Unmanaged block built once by GetDialogTemplate and reused on later calls. Dispose(bool)
        /// frees it.
        /// </summary>
        private IntPtr _dlgTemplate = IntPtr.Zero;

        /// <summary>
        /// Rebuilt on each AddPages call. Its hIcon handle belongs to this object and is destroyed
        /// in Dispose(bool).
        /// </summary>
        private PROPSHEETPAGE _psp;

        /// <summary>
        /// Both delegates live in fields because native code keeps function pointers to them
        /// through _psp. A delegate that is only referenced from unmanaged memory can be garbage
        /// collected.
        /// </summary>
        private DialogProc _dlgProc;
      
        private PropSheetCallback _callback;

        private string _title;

        /// <summary>
        /// Holds either the registry override read in the constructor or the thread's UI culture
        /// tag.
        /// </summary>
        private string _language;

        /// <summary>
        /// Set and cleared by Shift key messages seen in PSN.TRANSLATEACCELERATOR, so a later Tab
        /// press can move focus backwards.
        /// </summary>
        private bool _shift;

        /// <summary>
        /// Changed through PendingChange by the subclass. OnNotify clears it after ApplyChanges has
        /// run.
        /// </summary>
        private bool _pendingChange;

        protected EventLog _log;
        /// <summary>
        /// Zero until WM_INITDIALOG stores the page dialog's handle. The parent of this window is
        /// the property sheet frame, which OnNotify and PendingChange address.
        /// </summary>
        protected IntPtr _hWin32Dlg = IntPtr.Zero;
        /// <summary>
        /// Holds the type name. TryWriteLogText reads GetType().Name directly rather than this
        /// field.
        /// </summary>
        private string _eventLogSource = string.Empty;

        #endregion

        #region Attributes
        /// <summary>
        /// Chooses the Control Panel applet key under which RegisterServer and UnregisterServer
        /// place the handler. Only the first instance found is read.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        protected class PropertySheetCtrlPanelPageAttribute : Attribute
        {
            public CtrlPanelPropertyPage Page { get; set; }

            public PropertySheetCtrlPanelPageAttribute(CtrlPanelPropertyPage page)
            {
                Page = page;
            }
        }

        /// <summary>
        /// Literal tab title. The constructor uses it only when the resource title is missing or
        /// empty.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        protected class PropertySheetTitleAttribute : Attribute
        {
            public string Title { get; set; }

            public PropertySheetTitleAttribute(string title)
            {
                Title = title;
            }
        }

        /// <summary>
        /// Names a string in the resource set "&lt;namespace&gt;.Properties.Resources" of the
        /// subclass's assembly. That string becomes the tab title.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        protected class PropertySheetTitleResourceAttribute : Attribute
        {
            public string Name { get; set; }

            public PropertySheetTitleResourceAttribute(string name)
            {
                Name = name;
            }
        }

        /// <summary>
        /// Names a registry value holding a culture name. The constructor reads it from the
        /// preferred key, then from the secondary key, and applies the result as the thread UI
        /// culture.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        protected class PropertySheetLanguageOverrideAttribute : Attribute
        {
            public string RegValueName { get; set; }
            public string PreferredRegKeyPath { get; set; }
            public string SecondaryRegKeyPath { get; set; }

            public PropertySheetLanguageOverrideAttribute(string regkeyPath, string regvalName)
            {
                PreferredRegKeyPath = regkeyPath;
                RegValueName = regvalName;
            }

            public PropertySheetLanguageOverrideAttribute(string regkeyPathPreferred, string regkeyPathSecondary, string regvalName)
            {
                PreferredRegKeyPath = regkeyPathPreferred;
                SecondaryRegKeyPath = regkeyPathSecondary;
                RegValueName = regvalName;
            }
        }

        /// <summary>
        /// RegisterServer and UnregisterServer turn each name into a registry key segment through
        /// ToString. For example, Mouse gives "...\Controls Folder\Mouse\shellex\...".
        /// </summary>
        protected enum CtrlPanelPropertyPage
        {
            Desk, Device, Display, Internet, Keyboard, Mouse, Power, System
        }
        #endregion

        #region Dll exports of unmanaged code

        /// <summary>
        /// Renamed entry point so that the managed wrapper CreatePropertySheetPage can take the
        /// plain name and throw on a zero handle.
        /// </summary>
        [DllImport("comctl32.dll", EntryPoint = "CreatePropertySheetPageW")]
        private static extern IntPtr CreatePropertySheetPage_(ref PROPSHEETPAGE psp);

        [DllImport("comctl32.dll")]
        private static extern bool DestroyPropertySheetPage(IntPtr hPage);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("ole32", SetLastError = true)]
        private static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);

        [DllImport("user32.dll", SetLastError = true)]
        static extern int SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// Used with DWL.MSGRESULT to hand a notification result back to the property sheet, since
        /// a dialog procedure's own return value only says whether the message was handled.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern long SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr GetParent(IntPtr hWnd);
       
        /// <summary>
        /// Sends PSM_CHANGED and PSM_UNCHANGED to the sheet frame to turn the Apply button on or
        /// off.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region Events

        [Category("PropertySheet"), Description("Called when it's time to save sheet changes. (The user may have clicked 'Apply' or 'Ok')")]
        public event OnApplyChangesEvent ApplyChanges;

        [Category("PropertySheet"), Description("Called when the sheet is displayed. (The user has selected this TAB)")]
        public event OnSheetActivateEvent SheetActivate;

        [Category("PropertySheet"), Description("Called when the sheet is no longer displayed. (The user may have clicked 'Close' or 'Ok', or selected another TAB)")]
        public event OnSheetInactivateEvent SheetInactivate;        
        #endregion

        #region Properties
        /// <summary>
        /// File name of AssemblyPath without its extension; for example, a path ending in "Foo.dll"
        /// gives "Foo".
        /// </summary>
        public static string AssemblyName
        {
            get
            {
                return Path.GetFileNameWithoutExtension(AssemblyPath);
            }
        }

        public string AssemblyDirectory
        {
            get
            {
                return Path.GetDirectoryName(AssemblyPath);
            }
        }

        /// <summary>
        /// CodeBase is a URI, so the path part is taken from it and unescaped, turning sequences
        /// such as %20 back into spaces.
        /// </summary>
        public static string AssemblyPath
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                return Uri.UnescapeDataString(uri.Path);
            }
        }

        /// <summary>
        /// True when the subclass implements IHaveHelpButton. It sets PSP.HASHELP in
        /// CreatePropSheetPageStruct, and the same interface answers PSN.HELP.
        /// </summary>
        protected bool IsHelpButtonDisplayed
        {
            get
            {
                return (this is IHaveHelpButton);
            }
        }

        /// <summary>
        /// Only means something after WM_INITDIALOG has stored _hWin32Dlg, because the setter
        /// messages that window's parent.
        /// </summary>
        public bool PendingChange
        {
            get
            {
                return this._pendingChange;
            }
            set
            {
                if (this._pendingChange == value)
                {
                    // Ignore this.
                    return;
                }

                this._pendingChange = value;
                // PSM_ messages go to the sheet frame, not the page. The page handle travels in
                // wParam so the frame knows which page changed.
                IntPtr hWndPropSheetDialog = GetParent(_hWin32Dlg);
                if (this._pendingChange)
                {
                    SendMessage(hWndPropSheetDialog, User32Defines.PSM_CHANGED, _hWin32Dlg, IntPtr.Zero);
                }
                else
                {
                    // Turn off the Apply button (if visible).
                    SendMessage(hWndPropSheetDialog, User32Defines.PSM_UNCHANGED, _hWin32Dlg, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// Null when neither a resource title nor a literal title attribute gives one.
        /// </summary>
        public string SheetTitle
        {
            get
            {
                return _title;
            }
        }

        public string Language
        {
            get
            {
                return _language;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// The steps run in a fixed order. The language override comes first, so that the thread UI
        /// culture is set before the ResourceManager looks up the title. The title comes next, then
        /// InitializeComponent, which creates _icon for AddPages, and last the callback delegates.
        /// </summary>
        public PropertySheetBase()
        {
            MemberInfo memberInfo = this.GetType();
            _eventLogSource = memberInfo.Name;
  
            _language = string.Empty;
            SystemRegistry sysreg = new SystemRegistry();
            PropertySheetLanguageOverrideAttribute att;
            // Only the first attribute is ever processed: every path through the body ends with
            // break.
            foreach (object attObj in memberInfo.GetCustomAttributes(typeof(PropertySheetLanguageOverrideAttribute), true))
            {
                att = (PropertySheetLanguageOverrideAttribute)attObj;
                try
                {
                    // A value that is missing, not a string, or fails to read yields no language
                    // here, and the code falls through to the secondary key.
                    string lang = sysreg.GetRegValue(att.PreferredRegKeyPath,
                             att.RegValueName,
                             default(object)) as string;

                    if (lang != null)
                        _language = lang;
                }
                catch
                {
                    // Empty bloc
                }

                if (!string.IsNullOrEmpty(_language))
                {
                    // We have a valid pref language.
                    break;
                }

                // This runs even when the two-argument constructor left SecondaryRegKeyPath unset.
                // Whatever it returns, including null, replaces _language; any exception is
                // ignored.
                try
                {
                    //Read the secondary reg. key instead.
                    string sLang = sysreg.GetRegValue(att.SecondaryRegKeyPath,
                             att.RegValueName,
                             default(object)) as string;
                    _language = sLang;
                }
                catch
                {
                    // Empty bloc
                }
                break;
            }
            
            // Setting CurrentUICulture makes the ResourceManager below pick that culture's
            // resources; for example, "fr-FR" selects French strings when they exist. An invalid
            // tag throws in the CultureInfo constructor and is ignored, and _language keeps the
            // raw tag.
            if (!string.IsNullOrEmpty(_language))
            {
                //if an attribute was used to override the current culture use it.
                try
                {
                    CultureInfo info = new CultureInfo(_language);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = info;
                }
                catch
                {
                    // Empty bloc
                }
            }
            else
            {
                // With no override, Language reports the thread's existing UI culture, such as
                // "en-US".
                _language = Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
            }

            // A missing resource set or name throws and is caught here, leaving _title null for
            // the literal-title fallback.
            try
            {
                // 1. Attempt to find a resource in the control's namespace, with "Properties.Resources" appended.
                ResourceManager resources = new ResourceManager(this.GetType().Namespace + ".Properties.Resources", this.GetType().Assembly);

                // 2. Retrieve the title resource attribute value if one is defined.
                foreach (object attObj in memberInfo.GetCustomAttributes(typeof(PropertySheetTitleResourceAttribute), true))
                {
                    PropertySheetTitleResourceAttribute att2 = (PropertySheetTitleResourceAttribute)attObj;
                    _title = resources.GetString(att2.Name);
                    break;
                }
            }
            catch
            {
                // Loading attribute failed
            }

            // The fallback also applies when the resource lookup returned an empty string.
            if (string.IsNullOrEmpty(_title))
            {
                foreach (object attObj in memberInfo.GetCustomAttributes(typeof(PropertySheetTitleAttribute), true))
                {
                    PropertySheetTitleAttribute att2 = (PropertySheetTitleAttribute)attObj;
                    _title = att2.Title;
                    break;
                }
            }

            InitializeComponent();

            // Delegate to the OnPage__** callbacks, used like the message
            // maps in MFC. This keeps us out of the ATL game
            _dlgProc = new DialogProc(this.PropPageDialogProc);
            _callback = new PropSheetCallback(this.PropSheetPageProc);
        }
        #endregion

        #region Propagated Interface Implementation
        /// <summary>
        /// Returns S_OK without reading pidlFolder or lpdobj, so nothing from the shell selection
        /// reaches the page.
        /// </summary>
        int IShellExtInit.Initialize(IntPtr pidlFolder, IDataObject lpdobj, uint hKeyProgID)
        {
            return User32Defines.S_OK;
        }

        /// <summary>
        /// The page is 250 by 230 dialog units. A zero handle from page creation makes the wrapper
        /// throw, and the catch below logs it.
        /// </summary>
        int IShellPropSheetExt.AddPages(LPFNSVADDPROPSHEETPAGE lpfnAddPage, IntPtr lParam)
        {
            try
            {
                Application.EnableVisualStyles();
                CreatePropSheetPageStruct(250, 230);
                IntPtr hPage = CreatePropertySheetPage(ref _psp);
                bool ret = lpfnAddPage(hPage, lParam);

                if (!ret)
                {
                    TryWriteLogText("Add property sheet page result returned failed", EventLogEntryType.Error);
                    // A page the shell did not take is destroyed here; that sends PSPCB.RELEASE.
                    DestroyPropertySheetPage(hPage);
                }
                else
                {
                    // The shell always gets S_OK; failures only reach the event log.
                    KeepAlive();
                }
            }
            catch (Exception ex)
            {
                TryWriteLogText("Unexpected exception occured adding property sheet", ex, EventLogEntryType.Error);
            }
            return User32Defines.S_OK;
        }

        /// <summary>
        /// Returns S_OK without calling lpfnReplacePage, so no page is replaced.
        /// </summary>
        int IShellPropSheetExt.ReplacePage(UInt32 uPageID, IntPtr lpfnReplacePage, IntPtr lParam)
        {
            return User32Defines.S_OK;
        }
        #endregion

        #region Dialog template stuff

        /// <summary>
        /// Flags build up in stages. DLGINDIRECT and USECALLBACK are always set, then HASHELP,
        /// USEHICON and USETITLE are added when they apply. A titled page with an icon and no help
        /// ends with DLGINDIRECT | USECALLBACK | USEHICON | USETITLE.
        /// </summary>
        private void CreatePropSheetPageStruct(short cX, short cY)
        {
            // zero out the data
            _psp = new PROPSHEETPAGE();

            // size of the struct
            _psp.dwSize = Marshal.SizeOf(typeof(PROPSHEETPAGE));

            // dll in which the dlg is found
            _psp.hInstance = IntPtr.Zero;

            // in-memory dialog template and page callback
            _psp.dwFlags = PSP.DLGINDIRECT | PSP.USECALLBACK;

            // Pass in the height/width desired
            _psp.pResource = GetDialogTemplate(cX, cY);

            // no extra stuff on the callbacks
            _psp.lParam = IntPtr.Zero;

            // A null title leaves USETITLE off below.
            _psp.pszTitle = _title;

            _psp.hIcon = IntPtr.Zero;
            // Only the first image in _icon is used. A non-Bitmap image leaves hIcon zero, so
            // USEHICON is not set. GetHicon creates a new handle, which Dispose(bool) destroys.
            if ( _icon.Images.Count > 0 )
            {
                Bitmap bIcon = _icon.Images[0] as Bitmap;
                if(bIcon != null)
                    _psp.hIcon = bIcon.GetHicon();
            }

            _psp.pfnDlgProc = _dlgProc;

             _psp.pfnCallback = _callback;

            if (IsHelpButtonDisplayed)
                _psp.dwFlags |= PSP.HASHELP;

            if (_psp.hIcon != IntPtr.Zero)
                _psp.dwFlags |= PSP.USEHICON;

            if (_psp.pszTitle != null)
                _psp.dwFlags |= PSP.USETITLE;
        }

        /// <summary>
        /// Once built, the cached block is returned, so cX and cY on later calls have no effect.
        /// DS.SETFONT tells the dialog manager that a point size and face name are present. The
        /// face name bytes, with their terminator, are written directly after the marshaled
        /// structure.
        /// </summary>
        private IntPtr GetDialogTemplate(short cX, short cY)
        {
            if (_dlgTemplate != IntPtr.Zero)
                return _dlgTemplate;

            DLGTEMPLATE dlg = new DLGTEMPLATE();

            dlg.cx = cX;
            dlg.cy = cY;
            
            dlg.style = DS.SETFONT;
            
            // The explicit "\0" makes GetBytes emit the two zero bytes that end the UTF-16 name.
            // The 13 characters give 26 bytes.
            Byte[] arrFontFaceName = Encoding.Unicode.GetBytes("MS Shell Dlg\0");
            dlg.fontPointSize = 8;

            int sizeDlg = Marshal.SizeOf(typeof(DLGTEMPLATE));

            // allocate enough to hold the dialog plus the string
            _dlgTemplate = Marshal.AllocHGlobal(sizeDlg + arrFontFaceName.Length);

            // copy header
            Marshal.StructureToPtr(dlg, _dlgTemplate, false);

            // copy the font face name
            Marshal.Copy(arrFontFaceName, 0, (IntPtr)(_dlgTemplate.ToInt64() + sizeDlg), arrFontFaceName.Length);

            return _dlgTemplate;
        }

        #endregion

        #region WndProc handling

        /// <summary>
        /// For 0x00E600FA this returns 0x00E6, which is 230.
        /// </summary>
        private int HiWord(int number)
        {
            // Convert the number into an unsigned int so the shift
            // doesn't extend the sign bit
            return (int)(((uint)number >> 16) & 0xffff);
        }

        /// <summary>
        /// For 0x00E600FA this returns 0x00FA, which is 250.
        /// </summary>
        private int LoWord(int number)
        {
            return number & 0xffff;
        }

        /// <summary>
        /// Returns true for messages handled here and false to let the default dialog processing
        /// run. The native page calls it through _dlgProc.
        /// </summary>
        public bool PropPageDialogProc(
            IntPtr hwndDlg,
            uint msg,
            IntPtr wParam,
            IntPtr lParam
        )
        {
            switch ((WM)msg)
            {
                case WM.INITDIALOG:
                    // The handle must be stored before anything else; OnNotify and PendingChange
                    // address this window and its parent.
                    _hWin32Dlg = hwndDlg;

                    // move it (## UserControl)
                    SetParent(Handle, _hWin32Dlg);
                    break;

                case WM.PAINT:
                    // redraw it (we only live once)
                    this.Refresh();
                    return false;   // not handled

                // Process all notifications
                case WM.NOTIFY:
                    int result;
                    // DWL.MSGRESULT is written only when OnNotify recognised the notification. The
                    // procedure still returns true for every WM_NOTIFY.
                    if (OnNotify(wParam, lParam, out result))
                        SetWindowLong(_hWin32Dlg, (int)DWL.MSGRESULT, result);
                    break;

                case WM.SIZE:
                    // The low word of lParam is the client width and the high word is the height.
                    // For lParam 0x00E600FA, Width becomes 251 and Height becomes 229.
                    int wh = lParam.ToInt32();
                    Width = LoWord(wh) + 1;
                    Height = HiWord(wh) - 1;
                    break;

                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true with pResult set for a property sheet notification from the page or its
        /// frame. Otherwise it returns false, and PropPageDialogProc skips DWL.MSGRESULT.
        /// </summary>
        private bool OnNotify(IntPtr wParam, IntPtr lParam, out int pResult)
        {
            NMHDR nmhdr = (NMHDR)Marshal.PtrToStructure(lParam, typeof(NMHDR));
            pResult = 0;

            // Make sure it was sent from us!
            if (nmhdr.hwndFrom != _hWin32Dlg && nmhdr.hwndFrom != GetParent(_hWin32Dlg))
                return false;

            switch ((PSN)nmhdr.code)
            {
                case PSN.SETACTIVE:
                    if (SheetActivate != null)
                        this.SheetActivate();

                    pResult = 0;    // allowed (PSNRET_NOERROR)
                    return true;

                case PSN.KILLACTIVE:
                    if (SheetInactivate != null)
                        this.SheetInactivate();

                    pResult = 0;    // allowed (PSNRET_NOERROR)
                    return true;

                case PSN.APPLY:
                    // ApplyChanges fires only when a change is pending and a handler is attached.
                    // The field is cleared directly, so no PSM_UNCHANGED message is sent, unlike
                    // in the PendingChange setter.
                    if ((_pendingChange == true) && this.ApplyChanges != null)
                    {
                        this.ApplyChanges();
                        _pendingChange = false;
                    }

                    pResult = 0;    // allowed (PSNRET_NOERROR)
                    return true;

                case PSN.HELP:
                    // show help if we have one.
                    IHaveHelpButton help = this as IHaveHelpButton;
                    if (help != null)
                        help.ShowHelp();
                    pResult = 0;    // unused
                    return true;

                case PSN.QUERYCANCEL:
                    pResult = 0;    //allow cancel (0 == false)
                    return true;

                case PSN.QUERYINITIALFOCUS:
                    pResult = 0;     // fine, use default
                    return true;

                // These codes count as handled and leave pResult at 0 without any action.
                case PSN.WIZFINISH:
                case PSN.WIZNEXT:
                case PSN.WIZBACK:
                case PSN.RESET:
                    return true;

                // Tracks the state of Shift across WM.KEYDOWN and WM.KEYUP. Only Tab with
                // WM.KEYDOWN moves focus through ProcessTabKey, reversed while Shift is down.
                // That case reports PSNRET.MESSAGEHANDLED; all other keys report 0.
                case PSN.TRANSLATEACCELERATOR:
                    // For this code lParam points to a PSHNOTIFY, and that structure's own lParam
                    // points to the MSG being translated.
                    PSHNOTIFY pshnotify = (PSHNOTIFY)Marshal.PtrToStructure(lParam, typeof(PSHNOTIFY));
                    MSG winMessage = (MSG)Marshal.PtrToStructure(pshnotify.lParam, typeof(MSG));
                    pResult = 0;
                    if ((int)winMessage.wParam == (int)Keys.ShiftKey)
                    {
                        if (winMessage.message == (uint)WM.KEYDOWN)
                        {
                            _shift = true;
                        }
                        else if (winMessage.message == (uint)WM.KEYUP)
                        {
                            _shift = false;
                        }
                    }
                    // Shift state is updated before this test. For example, Shift down sets
                    // _shift, and a following Tab keydown calls ProcessTabKey(false), which moves
                    // focus to the previous control.
                    if ((int)winMessage.wParam != (int)Keys.Tab || winMessage.message != (uint)WM.KEYDOWN)
                    {
                        return true;
                    }
                           
                    ProcessTabKey(!_shift);
                    pResult = (int)PSNRET.MESSAGEHANDLED;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The native page calls this through _callback. PSPCB.CREATE returns 1 so the page is
        /// created; every other message returns 0.
        /// </summary>
        public uint PropSheetPageProc(IntPtr hWnd, uint uMsg, IntPtr ppsp)
        {
            switch ((PSPCB)uMsg)
            {
                case PSPCB.RELEASE:
                    // Dropping the static reference taken by KeepAlive lets the instance be
                    // collected. Dispose then frees the template block and the icon handle.
                    arrKeepAlive.Remove(this);
                    Dispose();

                    // Cleanup on shutdown
                    GC.Collect();

                    // Force finalizers to be called.
                    GC.WaitForPendingFinalizers();

                    break;	// return value ignored

                case PSPCB.CREATE:
                    return 1;	// allow creation
            }
            return 0;
        }

        #endregion

        #region AddRef/CecRef Stuff

        /// <summary>
        /// Called only after the shell has accepted the page, so PSPCB.RELEASE is what removes the
        /// entry.
        /// </summary>
        private void KeepAlive()
        {
            // ref up
            arrKeepAlive.Add(this);
        }

        #endregion

        #region Interop Helpers

        /// <summary>
        /// Turns a zero handle into an exception; AddPages catches and logs it.
        /// </summary>
        private static IntPtr CreatePropertySheetPage(ref PROPSHEETPAGE psp)
        {
            IntPtr p = CreatePropertySheetPage_(ref psp);

            if (p == IntPtr.Zero)
                throw new Exception("CreatePropertySheetPage failed");

            return p;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Creates the EventLog on first use, with the type name as its source, which
        /// RegisterServer creates. Every failure is swallowed so that logging never throws back
        /// into the shell.
        /// </summary>
        protected void TryWriteLogText(string message, EventLogEntryType type = EventLogEntryType.Error)
        {
            try
            {
                if (_log == null)
                {
                    _log = new EventLog();
                    _log.Source = this.GetType().Name;
                }
                _log.WriteEntry(message, type);
            }
            catch
            {
               // Nothing to be done
            }
        }

        /// <summary>
        /// Writes the message, then the type name and message of the exception and of each inner
        /// exception. For example, an InvalidOperationException wrapping an IOException adds
        /// "Error: (System.InvalidOperationException)", its message, "Inner Error:
        /// (System.IO.IOException)" and its message.
        /// </summary>
        protected void TryWriteLogText(string message, Exception ex, EventLogEntryType type = EventLogEntryType.Error)
        {
            StringBuilder errorMsg = new StringBuilder(message);
            errorMsg.AppendLine();
            errorMsg.AppendFormat("Error: ({0})", ex.GetType());
            errorMsg.AppendLine();
            errorMsg.AppendLine(ex.Message);
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                errorMsg.AppendFormat("Inner Error: ({0})", ex.GetType());
                errorMsg.AppendLine();
                errorMsg.AppendLine(ex.Message);
            }

            TryWriteLogText( errorMsg.ToString(), type);
        }

        /// <summary>
        /// Uses the sheet title as the caption, which is null when no title was found.
        /// </summary>
        public void ShowWindowAlertText(string text, MessageBoxIcon type = MessageBoxIcon.Exclamation)
        {
            MessageBox.Show(text, _title, MessageBoxButtons.OK, type);
        }

        #endregion

        #region Install purposes

        // Property sheets extensions need to be registered manually:
        //	http://support.microsoft.com/default.aspx?scid=kb;en-us;810281&sd=tech
        // so setup a registration function

        [ComRegisterFunction]
        public static void RegisterServer(Type type)
        {
            // Ensure the user is an administrator
            SecurityIdentifier administratorsSid = new
                SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            // Translating the well-known Administrators SID gives the local group name, so the
            // role check works where the group has a localized name. Demand throws a
            // SecurityException unless the thread's current principal is in that role, and then
            // nothing below runs.
            NTAccount administratorsNtAccount = (NTAccount)
                administratorsSid.Translate(typeof(NTAccount));
            PrincipalPermission principalPerm = new
                PrincipalPermission(null, administratorsNtAccount.Value);
            principalPerm.Demand();
            EventLog myEventLog = null;
            MemberInfo memberInfo = type;
            string sEventLogSource = type.Name;
            try
            {
                // Creates the source under the Application log so that TryWriteLogText can later
                // write entries under the same type name.
                if (!EventLog.SourceExists(sEventLogSource))
                {
                    EventLog.CreateEventSource(sEventLogSource, "Application");
                }
                myEventLog = new EventLog();
                myEventLog.Source = sEventLogSource;
                string title = string.Empty;
                string registerUnder = string.Empty;
                if (string.IsNullOrEmpty(type.GUID.ToString()))
                {
                    throw new ArgumentException("Missing 'GUID' Attribute definition on " + sEventLogSource);
                }
                // The literal title is read first so that a resource title, when found, can
                // replace it.
                foreach (object attObj in memberInfo.GetCustomAttributes(typeof(PropertySheetTitleAttribute), true))
                {
                    PropertySheetTitleAttribute att = (PropertySheetTitleAttribute)attObj;
                    title = att.Title;
                    break;
                }
                ResourceManager resources = new ResourceManager(type.Namespace + ".Properties.Resources", type.Assembly);
                // A resource title that is found overrides a literal title here too. Registration
                // fails when neither yields a non-empty string.
                foreach (object attObj in memberInfo.GetCustomAttributes(typeof(PropertySheetTitleResourceAttribute), true))
                {
                    PropertySheetTitleResourceAttribute att = (PropertySheetTitleResourceAttribute)attObj;
                    // The ?? keeps the literal title when the resource name is absent, and a
                    // missing resource set is ignored.
                    try { title = resources.GetString(att.Name) ?? title; }
                    catch (MissingManifestResourceException) { }
                    break;
                }
                if (string.IsNullOrEmpty(title))
                {
                    throw new ArgumentException("Missing 'PropertySheetTitleResourceAttribute' Attribute definition on " + sEventLogSource);
                }
                foreach (object attObj in memberInfo.GetCustomAttributes(typeof(PropertySheetCtrlPanelPageAttribute), true))
                {
                    PropertySheetCtrlPanelPageAttribute att = (PropertySheetCtrlPanelPageAttribute)attObj;
                    registerUnder = att.Page.ToString();
                    break;
                }
                if (string.IsNullOrEmpty(registerUnder))
                {
                    throw new ArgumentException("Missing 'PropertySheetCtrlPanelPage' Attribute definition on " + sEventLogSource);
                }
                SystemRegistry sysreg = new SystemRegistry();
                // The key path is built from the applet and the type name. For example, Page Mouse
                // on a type named MousePage gives "...\Controls
                // Folder\Mouse\shellex\PropertySheetHandlers\MousePage".
                string regKeyPath = "HKLM\\Software\\Microsoft\\Windows\\CurrentVersion\\Controls Folder\\" + registerUnder + "\\shellex\\PropertySheetHandlers\\" + type.Name;
                if (!sysreg.RegKeyExists(regKeyPath))
                {
                    sysreg.CreateRegKey(regKeyPath);
                }
                // The key's default value is the class GUID, in braces and upper case.
                string classGuid = "{" + type.GUID.ToString().ToUpper() + "}";
                sysreg.SetRegValue(
                             regKeyPath,
                             string.Empty,
                             classGuid,
                             RegistryValueKind.String);
                myEventLog.WriteEntry(
                  "Installation of " + sEventLogSource + " succeeded",
                  EventLogEntryType.Information);
                myEventLog.Dispose();
            }
            catch (Exception ex)
            {
                // The original exception travels only as InnerException of the rethrown one; the
                // log entry gets the short message alone.
                string message =
                  "An error occured during setup for " +
                  type.Name +
                  Environment.NewLine;
                if (myEventLog != null)
                {
                    myEventLog.WriteEntry(message, EventLogEntryType.Error);
                    myEventLog.Dispose();
                }
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Mirrors RegisterServer, with the same administrator demand and key path. It deletes the
        /// handler key and then the event source. A log is opened only when the source already
        /// exists, so no source is created on removal.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterServer(Type type)
        {
            // Ensure the user is an administrator
            SecurityIdentifier administratorsSid = new
                SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            NTAccount administratorsNtAccount = (NTAccount)
                administratorsSid.Translate(typeof(NTAccount));
            PrincipalPermission principalPerm = new
                PrincipalPermission(null, administratorsNtAccount.Value);
            principalPerm.Demand();
            EventLog myEventLog = null;
            MemberInfo memberInfo = type;
            string sEventLogSource = type.Name;
            try
            {
                if (EventLog.SourceExists(sEventLogSource))
                {
                    myEventLog = new EventLog();
                    myEventLog.Source = sEventLogSource;
                }
                string registerUnder = string.Empty;
                if (string.IsNullOrEmpty(type.GUID.ToString()))
                {
                    throw new ArgumentException("Missing 'GUID' Attribute definition on " + sEventLogSource);
                }
                foreach (object attObj in memberInfo.GetCustomAttributes(typeof(PropertySheetCtrlPanelPageAttribute), true))
                {
                    PropertySheetCtrlPanelPageAttribute att = (PropertySheetCtrlPanelPageAttribute)attObj;
                    registerUnder = att.Page.ToString();
                    break;
                }
                if (string.IsNullOrEmpty(registerUnder))
                {
                    throw new ArgumentException("Missing 'PropertySheetCtrlPanelPage' Attribute definition on " + sEventLogSource);
                }

                SystemRegistry sysreg = new SystemRegistry();
                string regKeyPath = "HKLM\\Software\\Microsoft\\Windows\\CurrentVersion\\Controls Folder\\" + registerUnder + "\\shellex\\PropertySheetHandlers\\" + type.Name;
                sysreg.DeleteRegKey(regKeyPath);
                if (myEventLog != null)
                {
                    myEventLog.WriteEntry(
                     "Uninstallation of " + sEventLogSource + " succeeded",
                     EventLogEntryType.Information);
                    myEventLog.Dispose();
                }
                // The source is removed last, after the success entry has been written through it.
                EventLog.DeleteEventSource(sEventLogSource);
            }
            catch (Exception ex)
            {
                string message =
                "An error occured during removal for " +
                type.Name +
                Environment.NewLine;
                if (myEventLog != null)
                {
                    myEventLog.WriteEntry(message, EventLogEntryType.Error);
                    myEventLog.Dispose();
                }
                throw new Exception(message, ex);
            }
        }
        #endregion

        #region Component Designer auto-generated code

        /// <summary>
        /// Managed parts are released only when disposing. The template block and icon handle are
        /// freed on both paths and set to zero, so a second call leaves them alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_log != null)
                {
                    _log.Dispose();
                }
            }
            if (_dlgTemplate != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_dlgTemplate);
                _dlgTemplate = IntPtr.Zero;
            }
            if (_psp.hIcon != IntPtr.Zero)
            {
                DestroyIcon(_psp.hIcon);
                _psp.hIcon = IntPtr.Zero;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// PropSheetPageProc calls this overload. It forwards to Component.Dispose, which calls
        /// Dispose(true) above.
        /// </summary>
        protected virtual void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Creates the component container and _icon, an ImageList of 16 by 16, 24-bit images whose
        /// first image CreatePropSheetPageStruct turns into the tab icon.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._icon = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // _icon
            // 
            this._icon.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this._icon.ImageSize = new System.Drawing.Size(16, 16);
            this._icon.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PropertySheetBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PropertySheetBase";
            this.Size = new System.Drawing.Size(235, 156);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Subclasses add images here. Only the first image, when it is a Bitmap, becomes the page
        /// icon.
        /// </summary>
        protected ImageList _icon;
        #endregion
    }
}
