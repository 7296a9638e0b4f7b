using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.Permissions;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    /// <summary>
    /// Input for CtrlPanel.SetupEntry. Guid, CanonicalName and ShellCommandPath are required; every
    /// other field is skipped when empty.
    /// </summary>
    public class CtrlPanelSetupInfo
    {
        public string Guid = string.Empty;
        /// <summary>
        /// This is the display name!!!
        /// </summary>
        public string CanonicalName = string.Empty;
        /// <summary>
        /// The name of the exe/dll which is invoked when the control panel item is opened
        /// </summary>
        public string ShellCommandPath = string.Empty;
        /// <summary>
        /// The name of this icon when shown as an Applet in IconView
        /// if blank, uses the CononicalName
        /// </summary>
        public string AppletName = string.Empty;
        /// <summary>
        /// Each entry is written as its integer value; SetupEntry joins them with commas.
        /// </summary>
        public List<CtrlPanelCategories> Category = new List<CtrlPanelCategories>();
        //note: Resource strings must be completely numeric or completely non-numeric
        public string ResourceDllPath = string.Empty; // Set the module name where the strings are.(Relative path allowed)
        public string LocalizedNameResource = string.Empty; // Set the resource id for localized name. ( Can be null / non-numeric / numeric)
        public string InfoTipResource = string.Empty; // Set the resource id for description.( Can be null / non-numeric / numeric)
        public string IconResource = string.Empty; // Specifies the resource for the icon. ( Can be null / non-numeric / numeric)
        public string TasksFileUrlResource = string.Empty; // recources the list of links to the http website ( Can be null / non-numeric / numeric) 
            //http://msdn.microsoft.com/en-us/library/cc144134.aspx
            //empty to use the root of the control panel system folder
            //eg "C:\\Program Files\\Torritix\\Resources\\myTasks.xml"
    }
    /// <summary>
    /// Writes and removes the registry entries that register an item in the Control Panel; both
    /// operations first demand the Administrators role.
    /// </summary>
    internal static class CtrlPanel
    {
        /// <summary>
        /// Create a registry key to Setup the entries Control Panel
        /// http://blogs.msdn.com/oldnewthing/archive/2004/09/20/231739.aspx
        /// HKLM is used to create a registry key instead of HKCR
        /// Create a control panel registry entry with proper version of desktop.ini
        /// </summary>
        /// <param name="setup"></param>
        public static void SetupEntry(CtrlPanelSetupInfo setup)
        {
            
                // The Administrators group is looked up by well-known SID and translated to its
                // account name, so the role check works whatever language the group name is in.
                SecurityIdentifier adminSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                NTAccount adminAccount = (NTAccount)adminSid.Translate(typeof(NTAccount));

                PrincipalPermission permission = new PrincipalPermission(null, adminAccount.Value);

                // Throws SecurityException when the current thread principal is not in that role,
                // before any validation or registry write.
                permission.Demand();


                // All required fields are checked before the first write, so a missing one leaves
                // the registry untouched.
                if (string.IsNullOrEmpty(setup.Guid))
                {
                    throw new ArgumentException("Missing GUID");
                }
                if (string.IsNullOrEmpty(setup.ShellCommandPath))
                {
                    throw new ArgumentException("Missing Shell Command Path");
                }
                if (string.IsNullOrEmpty(setup.CanonicalName))
                {
                    throw new ArgumentException("Missing Canonical Name");
                }

                // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\{ClsId}\{ClsId} = Canonical Name

                string regNamespace = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\%guid%\".Replace("%guid%", setup.Guid);

                // The trailing backslash is removed by key-only path parsing, so these strings
                // name keys and the value names are passed separately.
                string cpanelInfoKey = @"HKCR\CLSID\%guid%\".Replace("%guid%", setup.Guid);

                string cpanelIconKey = @"HKCR\CLSID\%guid%\DefaultIcon\".Replace("%guid%", setup.Guid);

                string cpanelCmdKey = @"HKCR\CLSID\%guid%\Shell\Open\Command\".Replace("%guid%", setup.Guid);

                SystemRegistry reg = new SystemRegistry();


                // Note: This registry needs to be set with the default name space and not again overwritten
                if (!string.IsNullOrEmpty(setup.AppletName))
                {
                    // The CLSID key's default value is written only when AppletName is set.
                    reg.SetRegValue(cpanelInfoKey, string.Empty, setup.AppletName, RegistryValueKind.String);
                }
                // The NameSpace key's default value holds the display name; SetRegValue creates
                // the key if needed.
                reg.SetRegValue(regNamespace, string.Empty, setup.CanonicalName, RegistryValueKind.String);

                reg.SetRegValue(cpanelInfoKey, "System.ApplicationName", setup.CanonicalName, RegistryValueKind.String);


                // Give it a bunch of data
                // EG: 13,18,8,9
                #region Control Panel Categories

                if (setup.Category.Count > 0)
                {
                    // Categories are stored as their integer values joined by commas, e.g. two
                    // entries with values 3 and 7 become "3,7"; an empty list writes nothing.
                    List<string> cat = setup.Category.ConvertAll<string>(val => ((int)val).ToString());
                    string catVal = string.Join(",", cat.ToArray());
                    reg.SetRegValue(cpanelInfoKey, "System.ControlPanel.Category", catVal, RegistryValueKind.String);
                }

                #endregion
                // Specifies the location where the localized strings referred to by IDs are saved. Can be an unexpanded string, such as "@%systemroot%\system32\foo.dll,-100". Malformed strings might be rejected.
                // The string is in the following format:'''

                // Module,-ResourceId

                // Module is the command line form of the module name. Can be an unexpanded string like "%SystemRoot%\System32\foo.dll" or it can be a shell alias such as "Shell32.dll". If module is a path, it should include the file name extension, so "Foo.DLL" is not the same as "Foo" if the default .DLL file name extension is not enabled.

                // -ResourceId is the numeric resource ID expressed in signed, decimal format. The ID is preceded by a hyphen "-" to indicate that it is the unsigned WORD value obtained by negating the resource ID and converting it to the WORD representation (meaning what WORD is produced if you pass the resource ID to the MAKEINTRESOURCE macro). Yes, this is ugly.

                // Note that a alternate string representation of resource in the lpszResource is of the form:

                // ModuleName,Index

                // This can safely be treated as equivalent to ModuleName,-ResourceId if you recast Index as a signed 16-bit integer and then negate it.

                #region Control Panel Display Info

                if (!string.IsNullOrEmpty(setup.ResourceDllPath))
                {
                    //http://technet.microsoft.com/en-us/sysinternals/bb896683.aspx
                    //http://support.microsoft.com/default.aspx/kb/302502
                    //http://msdn.microsoft.com/en-us/library/system.runtime.interopservices.marshalasattribute.aspx
                    //http://msdn.microsoft.com/en-us/library/system.runtime.interopservices.unmanagedtype.aspx
                    //http://msdn2.microsoft.com/en-us/library/x1xzf2ca.aspx
                    // Specifies the location where the localized strings referred to by IDs are saved. 
                    //Can be an unexpanded string, such as "@%systemroot%\system32\foo.dll,-100". Malformed strings might be rejected.
                    if (!string.IsNullOrEmpty(setup.LocalizedNameResource))
                    {
                        // A numeric id becomes an indirect string, e.g. ResourceDllPath "res.dll"
                        // and id "100" give "@res.dll,-100", stored as ExpandString so environment
                        // variables in the module path expand. Non-numeric text is stored as is.
                        if (IsInteger(setup.LocalizedNameResource))
                        {
                            reg.SetRegValue(cpanelInfoKey, "LocalizedString", string.Format("@{0},-{1}", setup.ResourceDllPath, setup.LocalizedNameResource), RegistryValueKind.ExpandString);
                        }
                        else
                        {
                            reg.SetRegValue(cpanelInfoKey, "LocalizedString", setup.LocalizedNameResource, RegistryValueKind.String);
                        }
                    }

                    if (!string.IsNullOrEmpty(setup.InfoTipResource))
                    {
                        if (IsInteger(setup.InfoTipResource))
                        {
                            reg.SetRegValue(cpanelInfoKey, "InfoTip", string.Format("@{0},-{1}", setup.ResourceDllPath, setup.InfoTipResource), RegistryValueKind.ExpandString);
                        }
                        else
                        {
                            reg.SetRegValue(cpanelInfoKey, "InfoTip", setup.InfoTipResource, RegistryValueKind.String);
                        }
                    }

                    if (!string.IsNullOrEmpty(setup.IconResource))
                    {
                        if (IsInteger(setup.IconResource))
                        {
                            // The icon and tasks forms take no "@" prefix: "res.dll" and id "3"
                            // give "res.dll,-3".
                            reg.SetRegValue(cpanelIconKey, string.Empty, string.Format("{0},-{1}", setup.ResourceDllPath, setup.IconResource), RegistryValueKind.ExpandString);
                        }
                        else
                        {
                            reg.SetRegValue(cpanelIconKey, string.Empty, setup.IconResource, RegistryValueKind.ExpandString);
                        }
                    }

                    if (!string.IsNullOrEmpty(setup.TasksFileUrlResource))
                    {
                        if (IsInteger(setup.TasksFileUrlResource))
                        {
                            reg.SetRegValue(cpanelInfoKey, "System.Software.TasksFileUrl", string.Format("{0},-{1}", setup.ResourceDllPath, setup.TasksFileUrlResource), RegistryValueKind.ExpandString);
                        }
                        else
                        {
                            reg.SetRegValue(cpanelInfoKey, "System.Software.TasksFileUrl", setup.TasksFileUrlResource, RegistryValueKind.ExpandString);
                        }
                    }
                }

                #endregion

                #region Non-Localized Control Panel Display Info
                else
                {
                    // Without a resource module no id can be looked up, so every value is written
                    // literally, even a numeric one.
                    if (!string.IsNullOrEmpty(setup.LocalizedNameResource))
                    {
                        reg.SetRegValue(cpanelInfoKey, "LocalizedString", setup.LocalizedNameResource, RegistryValueKind.String);
                    }

                    if (!string.IsNullOrEmpty(setup.InfoTipResource))
                    {
                        reg.SetRegValue(cpanelInfoKey, "InfoTip", setup.InfoTipResource, RegistryValueKind.String);
                    }

                    if (!string.IsNullOrEmpty(setup.IconResource))
                    {
                        reg.SetRegValue(cpanelIconKey, string.Empty, setup.IconResource, RegistryValueKind.ExpandString);
                    }

                    if (!string.IsNullOrEmpty(setup.TasksFileUrlResource))
                    {
                        reg.SetRegValue(cpanelInfoKey, "System.Software.TasksFileUrl", setup.TasksFileUrlResource, RegistryValueKind.ExpandString);
                    }
                }
                #endregion


                // Add the exe path
                reg.SetRegValue(cpanelCmdKey, string.Empty, setup.ShellCommandPath, RegistryValueKind.ExpandString);
            
        }
        /// <summary>
        /// Uses int.TryParse with default styles, so surrounding whitespace and a leading sign
        /// still count as numeric.
        /// </summary>
        private static bool IsInteger(string text)
        {
            int result;
            return int.TryParse(text, out result);
        }
        /// <summary>
        /// Removes the registry key and it's subkeys.
        /// </summary>
        /// <param name="guid"></param>
        public static void RemoveEntry(string guid)
        {
            // Same Administrators role demand as SetupEntry, made before the guid is checked.
            SecurityIdentifier adminSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            NTAccount adminAccount = (NTAccount)adminSid.Translate(typeof(NTAccount));
            PrincipalPermission permission = new PrincipalPermission(null, adminAccount.Value);
            permission.Demand();

            if (string.IsNullOrEmpty(guid))
            {
                throw new ArgumentException("Missing GUID");
            }

            string regNamespace = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\%guid%\".Replace("%guid%", guid);

            string cpanelInfoKey = @"HKCR\CLSID\%guid%\".Replace("%guid%", guid);

            SystemRegistry reg = new SystemRegistry();
            // Deleting the CLSID key tree also removes its DefaultIcon and Shell\Open\Command
            // subkeys. DeleteRegKey skips missing keys, so removing an entry twice does not throw.
            reg.DeleteRegKey(cpanelInfoKey);
            reg.DeleteRegKey(regNamespace);
        }
    }
}
