/*
 * Registers and unregisters a Windows Control Panel item by writing and deleting registry keys
 * derived from its class ID. SetupEntry first demands that the caller be in the built-in
 * Administrators role. It then checks the required fields of a CtrlPanelSetupInfo, builds four key
 * paths from the GUID and writes the values through SystemRegistry. RemoveEntry makes the same
 * role demand and deletes the two root keys. IsInteger decides whether each resource field is a
 * numeric ID inside ResourceDllPath or a literal value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using Torritix.FeatureEnhancementPack.Common;
namespace Torritix.FeatureEnhancementPack.Common
{
    static class CtrlPanel
    {
        /// <summary>
        /// This function set up control panel entry in the system
        /// </summary>
        /// <param name="setup">
        /// Control panel setup information.
        /// </param>
        public static void SetupEntry(CtrlPanelSetupInfo setup)
        {
            // Demands administrators role permission.
            // This line must be before uninterruptible operation blocks.
            SecurityIdentifier admins = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            // Translating the well-known SID gives the group's account name, such as
            // "BUILTIN\Administrators" on an English system, which is the role name
            // PrincipalPermission compares against.
            NTAccount admins_account = (NTAccount)admins.Translate(typeof(NTAccount));
            PrincipalPermission principal = new PrincipalPermission(null, admins_account.Value);
            // Demand throws a SecurityException when the current principal is not in that role, so
            // a failing caller stops here before any registry value is written.
            principal.Demand();

            // Check parameters
            if (String.IsNullOrEmpty(setup.Guid))
            {
                // Input is checked only after the role demand, so a non-administrator gets the
                // security failure even with bad input; an empty GUID would otherwise make the
                // CLSID path "HKCR\CLSID\\" itself.
                throw new ArgumentException("Missing GUID");
            }
            if (String.IsNullOrEmpty(setup.ShellCommandPath))
            {
                throw new ArgumentException("Missing Shell Command Path");
            }

            if (String.IsNullOrEmpty(setup.CanonicalName))
            {
                throw new ArgumentException("Missing Canonical Name");
            }

            // Both CLSID and Shell\Open\Command keys are required
            string guid_key = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\%guid%\"
                .Replace("%guid%", setup.Guid);
            // The GUID text is inserted verbatim with no braces or formatting added, so setup.Guid
            // must already be in the form the CLSID key name needs.
            string clsid_key = @"HKCR\CLSID\%guid%\"
                .Replace("%guid%", setup.Guid);
            string deicon_key = @"HKCR\CLSID\%guid%\DefaultIcon\"
                .Replace("%guid%", setup.Guid);
            string shellcommand_key = @"HKCR\CLSID\%guid%\Shell\Open\Command\"
                .Replace("%guid%", setup.Guid);
            SystemRegistry sys_reg = new SystemRegistry();

            // Optional, but it determines how the applet appears within the control panel window when viewed as icons
            if (!String.IsNullOrEmpty(setup.AppletName))
            {
                // The applet name becomes the default value of the CLSID key only when one is
                // given; otherwise that default value is left untouched.
                sys_reg.SetRegValue(clsid_key, string.Empty, setup.AppletName, Microsoft.Win32.RegistryValueKind.String);
            }
            // CanonicalName is written both as the NameSpace key's default value and as
            // System.ApplicationName, which is why it is required.
            sys_reg.SetRegValue(guid_key, string.Empty, setup.CanonicalName, Microsoft.Win32.RegistryValueKind.String);
            sys_reg.SetRegValue(clsid_key, "System.ApplicationName", setup.CanonicalName, Microsoft.Win32.RegistryValueKind.String);

            // Optional, but it determines the value that appears in the leftmost Category column when control panel is in Details mode
            if (setup.Category.Count > 0)
            {
                // Each category is stored as the integer value of its enum member, so a list whose
                // members have values 3 and 8 is joined into "3,8".
                List<string> cat_val = setup.Category.ConvertAll(val =>
                {
                    return (((int)val).ToString());
                });
                string catetory_comma_sep = string.Join(",", cat_val.ToArray());
                sys_reg.SetRegValue(clsid_key, "System.ControlPanel.Category", catetory_comma_sep, Microsoft.Win32.RegistryValueKind.String);
            }
            // Optional parameters
            if (!String.IsNullOrEmpty(setup.ResourceDllPath))
            {
                if (!String.IsNullOrEmpty(setup.LocalizedNameResource))
                {
                    // A numeric value such as "100" with ResourceDllPath "C:\x.dll" becomes
                    // "@C:\x.dll,-100", stored as ExpandString; any other text is stored unchanged
                    // as a plain String.
                    if (IsInteger(setup.LocalizedNameResource))
                    {
                        sys_reg.SetRegValue(clsid_key, "LocalizedString", string.Format("@{0},-{1}",
                            setup.ResourceDllPath, setup.LocalizedNameResource), Microsoft.Win32.RegistryValueKind.ExpandString);
                    }
                    else
                    {
                        sys_reg.SetRegValue(clsid_key, "LocalizedString", setup.LocalizedNameResource, Microsoft.Win32.RegistryValueKind.String);
                    }
                }
                 if (!String.IsNullOrEmpty(setup.InfoTipResource))
                {
                    if (IsInteger(setup.InfoTipResource))
                    {
                        sys_reg.SetRegValue(clsid_key, "InfoTip", string.Format("@{0},-{1}",
                            setup.ResourceDllPath, setup.InfoTipResource), Microsoft.Win32.RegistryValueKind.ExpandString);
                    }
                    else
                    {
                        sys_reg.SetRegValue(clsid_key, "InfoTip", setup.InfoTipResource, Microsoft.Win32.RegistryValueKind.String);
                    }
                }
                 if (!String.IsNullOrEmpty(setup.IconResource))
                {
                    if (IsInteger(setup.IconResource))
                    {
                        // The icon and tasks-file forms have no leading "@", so the same inputs
                        // give "C:\x.dll,-100".
                        sys_reg.SetRegValue(deicon_key, string.Empty, string.Format("{0},-{1}",
                            setup.ResourceDllPath, setup.IconResource), Microsoft.Win32.RegistryValueKind.ExpandString);
                    }
                    else
                    {
                        // A non-numeric icon value is still stored as ExpandString, unlike
                        // non-numeric name and info tip values, which are stored as String.
                        sys_reg.SetRegValue(deicon_key, string.Empty, setup.IconResource, Microsoft.Win32.RegistryValueKind.ExpandString);
                    }
                }
                 
                 if (!String.IsNullOrEmpty(setup.TasksFileUrlResource))
                {
                    if (IsInteger(setup.TasksFileUrlResource))
                    {
                        sys_reg.SetRegValue(clsid_key, "System.Software.TasksFileUrl", string.Format("{0},-{1}",
                            setup.ResourceDllPath, setup.TasksFileUrlResource), Microsoft.Win32.RegistryValueKind.ExpandString);
                    }
                    else
                    {
                        sys_reg.SetRegValue(clsid_key, "System.Software.TasksFileUrl", setup.TasksFileUrlResource, Microsoft.Win32.RegistryValueKind.ExpandString);
                    }
                }
                 
            }
            else
            {
                // Without a resource DLL, no DLL-and-ID reference can be built, so each field is
                // written exactly as given, even if it is numeric.
                if (!String.IsNullOrEmpty(setup.LocalizedNameResource))
                {
                    sys_reg.SetRegValue(clsid_key, "LocalizedString",
                        setup.LocalizedNameResource, Microsoft.Win32.RegistryValueKind.String);
                }
                if (!String.IsNullOrEmpty(setup.InfoTipResource))
                {
                    sys_reg.SetRegValue(clsid_key, "InfoTip",
                        setup.InfoTipResource, Microsoft.Win32.RegistryValueKind.String);
                }
                if (!String.IsNullOrEmpty(setup.IconResource))
                {
                    sys_reg.SetRegValue(deicon_key, string.Empty,
                        setup.IconResource, Microsoft.Win32.RegistryValueKind.ExpandString);
                }
                if (!String.IsNullOrEmpty(setup.TasksFileUrlResource))
                {
                    sys_reg.SetRegValue(clsid_key, "System.Software.TasksFileUrl",
                        setup.TasksFileUrlResource, Microsoft.Win32.RegistryValueKind.ExpandString);
                }
                
            }
            // The Shell\Open\Command default value is written last, after all optional values, and
            // ShellCommandPath is required.
            sys_reg.SetRegValue(shellcommand_key, string.Empty, 
                setup.ShellCommandPath, Microsoft.Win32.RegistryValueKind.ExpandString);
        }
        /// <summary>
        /// Returns true only for text that int.TryParse accepts, such as "42" or " 42"; a digit
        /// string beyond Int32.MaxValue, such as "3000000000", returns false and is then written as
        /// a literal value.
        /// </summary>
        private static bool IsInteger(string text)
        {
            // Not every number can be converted into integer type.
            // If number is too huge, it might cause overflow issue.
            int result = 0;
            return int.TryParse(text, out result);
        }

        /// <summary>
        /// This function removes control panel entry from this system
        /// </summary>
        /// <param name="guid">
        /// Control panel item unique ID.
        /// </param>
        
        public static void RemoveEntry(string guid)
        {
            // Demands administrators role permission
            // This line must be before uninterruptible operation blocks.
            SecurityIdentifier admins = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            NTAccount admins_account = (NTAccount)admins.Translate(typeof(NTAccount));
            PrincipalPermission principal = new PrincipalPermission(null, admins_account.Value);
            // This is the same role demand as in SetupEntry, made before the GUID is checked.
            principal.Demand();

            // Check parameters
            if (String.IsNullOrEmpty(guid))
            {
                // Without this check, an empty GUID would turn the paths below into "HKCR\CLSID\\"
                // and the NameSpace root itself.
                throw new ArgumentException("Missing GUID");
            }
            // Remove both CLSID and Shell\Open\Command keys
            string key_guid = @"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\ControlPanel\NameSpace\%guid%\"
                .Replace("%guid%", guid);
            string key_clsid = @"HKCR\CLSID\%guid%\"
                .Replace("%guid%", guid);
            SystemRegistry sys_reg = new SystemRegistry();
            // Only the CLSID and NameSpace keys are named here; the DefaultIcon and
            // Shell\Open\Command keys written by SetupEntry lie beneath this CLSID key.
            sys_reg.DeleteRegKey(key_clsid);
            sys_reg.DeleteRegKey(key_guid);
        }
    }
}
