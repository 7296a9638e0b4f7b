/*
 * Declares Control Panel category numbers and the layout of a structure with a size, an icon
 * handle and two wide-string pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Torritix.FeatureEnhancementPack.Common
{
    /// <summary>
    /// Category 4 has no member; HardwareAndSound (2) is the category RunExe adds to its Control
    /// Panel entry.
    /// </summary>
    public enum CtrlPanelCategories : int
    {
        AllCtrlPanelItems = 0,
        AppearanceAndPersonalization = 1,
        HardwareAndSound = 2,
        NetworkAndInternet = 3,
        SystemAndSecurity = 5,
        ClockLanguageAndRegion = 6,
        EaseOfAccess = 7,
        Programs = 8,
        UserAccounts = 9
    }

    public enum DSA_NEWOBJ_CTX : int
    {
        PRECOMMIT = 1,
        COMMIT = 2,
        POSTCOMMIT = 3,
        CLEANUP = 4
    }

    [StructLayout(LayoutKind.Sequential,CharSet = CharSet.Unicode)]
    public struct DSA_NEWOBJ_DISPINFO
    {
        public uint dwSize;
        public IntPtr hObjClassIcon;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszWizTitle;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszContDisplayName;
    }
}
