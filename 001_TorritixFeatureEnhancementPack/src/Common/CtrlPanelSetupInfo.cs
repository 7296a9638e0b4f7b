using System;
using System.Collections.Generic;
namespace Torritix.FeatureEnhancementPack.Common
{
    /// <summary>
    /// Plain data holder filled by the installer and passed to CtrlPanel.SetupEntry. Guid,
    /// CanonicalName and ShellCommandPath must be non-empty or setup throws; every other field is
    /// written only when non-empty.
    /// </summary>
    public class CtrlPanelSetupInfo
    {
        // Control panel item 's Class ID.
        public string Guid = string.Empty;
        // Control panel item's canonical name.
        public string CanonicalName = string.Empty;
        // Control panel item's ShellCommandPath
        public string ShellCommandPath = string.Empty;
        // Control panel item's applet name.
        public string AppletName = string.Empty;
        // Control panel item's categories.
        public List<CtrlPanelCategories> Category = new List<CtrlPanelCategories>();
        // Control panel item's resources dll.
        public string ResourceDllPath = string.Empty;
        // Control panel item's localized name.
        public string LocalizedNameResource = string.Empty;
        // Control panel item's info tip.
        public string InfoTipResource = string.Empty;
        // Control panel item's small icon.
        public string IconResource = string.Empty;
        // Control panel item's tasks file name.
        public string TasksFileUrlResource = string.Empty;
    }
}
