using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    public class SystemRegistry
    {
        /// <summary>
        /// Retrieve the value of a registry entry. If the method fails the function will return the given value in retIfNotFound.
        /// </summary>
        /// <param name="pathWithVal">full path to the registry including value</param>
        /// <param name="retIfNotFound">Default value to be returned if the registry Value can't be found</param>
        /// <returns>The registry data or retIfNotFound if the registry does not exist or an error occures</returns>
        public object GetRegValue(String pathWithVal, object retIfNotFound)
        {
            RegistryLocation location = ParseRegPath(pathWithVal);
            // Registry.GetValue needs the full hive name in the key string, which is why the
            // translated root is used and not the caller's possibly short form.
            object regValue = Microsoft.Win32.Registry.GetValue(location.root + @"\" + location.key, location.value, retIfNotFound);
            // Registry.GetValue returns null, not the default, when the key itself is missing, so
            // the default is applied again here.
            if (regValue == null) { return retIfNotFound; }
            return regValue;
        }
        /// <summary>
        /// Retrieve the value of a registry entry. If the method fails the function will return an empty string.
        /// </summary>
        /// <param name="pathWithVal">full path to the registry including value</param>
        /// <returns>The registry data or empty string if the registry does not exist or and error occures</returns>
        public object GetRegValue(String pathWithVal)
        {
            // A missing key or value gives an empty string here, so callers cannot tell it apart
            // from a stored empty string.
            return GetRegValue(pathWithVal, string.Empty);
        }
        /// <summary>
        /// Retrieve the value of a registry entry. If the method fails the function will return the given value in retIfNotFound.
        /// </summary>
        /// <param name="keyPath">full path to the registry key</param>
        /// <param name="value">The value name to read</param>
        /// <param name="retIfNotFound">Default value to be returned if the registry Value can't be found</param>
        /// <returns>The registry data or retIfNotFound if the registry does not exist or there is an error reading the data</returns>
        public object GetRegValue(string keyPath, string value, object retIfNotFound)
        {
            // Here the value name comes as a separate argument, so the whole path is parsed as a
            // key.
            RegistryLocation location = ParseRegPath(keyPath, false);
            object regValue = Microsoft.Win32.Registry.GetValue(location.root + @"\" + location.key, value, retIfNotFound);
            if (regValue == null) { return retIfNotFound; }
            return regValue;
        }

        /// <summary>
        /// Modify the value of a registry Value. Creates Value and Registry Path if it does not exist.
        /// </summary>
        /// <param name="pathWithVal">The full path including value</param>
        /// <param name="data">New registry value for the given path</param>
        public void SetRegValue(String pathWithVal, object data, RegistryValueKind dataType)
        {
            RegistryLocation location = ParseRegPath(pathWithVal);
            // Registry.SetValue creates any missing keys along the path before writing the value.
            Microsoft.Win32.Registry.SetValue(location.root + @"\" + location.key, location.value, data, dataType);
        }
        /// <summary>
        /// Modify the value of a registry Value. Creates Value and Registry Path if it does not exist.
        /// </summary>
        /// <param name="pathWithVal">The full path including value</param>
        /// <param name="data">New registry value for the given path</param>
        public void SetRegValue(String pathWithVal, object data)
        {
            // Defaults to a string-typed value.
            SetRegValue(pathWithVal, data, RegistryValueKind.String);
        }
        /// <summary>
        /// Modify the value of a registry Value. Creates Value and Registry Path if it does not exist.
        /// </summary>
        /// <param name="keyPath">The full path to the key</param>
        /// <param name="value">The value name to modify</param>
        /// <param name="data">New registry value for the given key Value</param>
        public void SetRegValue(string keyPath, string value, object data, RegistryValueKind dataType)
        {
            RegistryLocation location = ParseRegPath(keyPath, false);
            Microsoft.Win32.Registry.SetValue(location.root + @"\" + location.key, value, data, dataType);
        }

        /// <summary>
        /// Create a Registry Key
        /// </summary>
        /// <param name="keyPath">Path to the Key to create</param>
        public void CreateRegKey(string keyPath)
        {
            RegistryLocation location = ParseRegPath(keyPath, false);
            using (RegistryKey root = GetRootKey(location.hive))
            {
                using (root.CreateSubKey(location.key)) { }
            }
        }
        /// <summary>
        /// Delete a Registry Key
        /// </summary>
        /// <param name="keyPath">Path to the Key to delete</param>
        public void DeleteRegKey(string keyPath)
        {
            RegistryLocation location = ParseRegPath(keyPath, false);
            // DeleteSubKeyTree throws when the key is absent, so a missing key is treated as
            // already deleted.
            if (!RegKeyExists(keyPath))
            { return; }
            using (RegistryKey root = GetRootKey(location.hive))
            {
                // Removes the key with all of its subkeys and values.
                root.DeleteSubKeyTree(location.key);
            }
        }
        /// <summary>
        /// Delete a value from a registry key.
        /// If the value does not exist it will not create an exception.
        /// </summary>
        /// <param name="pathWithVal">path to the registry key including value</param>
        public void DeleteRegValue(String pathWithVal)
        {
            RegistryLocation location = ParseRegPath(pathWithVal);
            using (RegistryKey root = GetRootKey(location.hive))
            {
                if (location.key == null)
                {
                    root.DeleteValue(location.value, false);
                }
                else
                {
                    // Opened writable because deleting a value needs write access.
                    using (RegistryKey n = root.OpenSubKey(location.key, true))
                    {
                        // DeleteValue throws for a value that is not there, so the value is
                        // checked first; a missing key is also skipped.
                        if (n != null && n.GetValue(location.value, null) != null)
                        {
                            n.DeleteValue(location.value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a string list of the sub keys under a given registry key.
        /// </summary>
        public List<string> GetRegSubKeys(string keyPath)
        {
            RegistryLocation location = ParseRegPath(keyPath, false);
            using (RegistryKey root = GetRootKey(location.hive))
            {
                if (location.key == null)
                { return new List<string>(root.GetSubKeyNames()); }
                using (RegistryKey n = root.OpenSubKey(location.key, false))
                {
                    // A missing key throws here instead of returning an empty list, so an empty
                    // list always means an existing key with no subkeys.
                    if (n == null) { throw new System.SystemException("Registry Key Path Invalid"); }
                    return new List<string>(n.GetSubKeyNames());
                }
            }
        }
        /// <summary>
        /// Returns a list of Names of the values under a given registry key.
        /// </summary>
        public List<string> GetRegKeyValues(string keyPath)
        {
            RegistryLocation location = ParseRegPath(keyPath, false);
            using (RegistryKey root = GetRootKey(location.hive))
            {
                if (location.key == null)
                { return new List<string>(root.GetValueNames()); }
                using (RegistryKey n = root.OpenSubKey(location.key, false))
                {
                    // A missing key throws instead of returning an empty list, so callers can tell
                    // a missing key from one with no values.
                    if (n == null) { throw new System.SystemException("Registry Key Path Invalid"); }
                    return new List<string>(n.GetValueNames());
                }
            }
        }
        /// <summary>
        /// Get the dataType of a registry value
        /// </summary>
        /// <param name="pathWithVal">path to the registry key including value</param>
        public RegistryValueKind GetRegValueType(String pathWithVal)
        {
            RegistryLocation location = ParseRegPath(pathWithVal);
            using (RegistryKey root = GetRootKey(location.hive))
            {
                if (location.key == null)
                {  return root.GetValueKind(location.value); }
                    RegistryKey regKey = root.OpenSubKey(location.key, false);
                    if (regKey == null) { throw new System.SystemException("Registry Key Path Invalid"); }
                    // GetValueKind is called before the finally, so the key is disposed even when
                    // the lookup throws.
                    try { return regKey.GetValueKind(location.value); }
                    finally { if (regKey != null)regKey.Dispose(); }
            }
        }

        /// <summary>
        /// Check for existance of a specified registry key
        /// </summary>
        /// <param name="keyPath">Path to the Registry Key to be checked</param>
        /// <returns>true if the key exists or false if it doesn't exist</returns>
        public Boolean RegKeyExists(string keyPath)
        {
            RegistryLocation location = ParseRegPath(keyPath, false);
            return RegKeyExists(location);

        }
        private Boolean RegKeyExists(RegistryLocation regLoc)
        {
            using (RegistryKey root = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                { return root != null; }
                // Opened read-only because only existence is being tested.
                RegistryKey regKey = root.OpenSubKey(regLoc.key, false);
                // The finally disposes the opened subkey after the result has been computed.
                try { return regKey != null; }
                finally { if (regKey != null){regKey.Dispose();} }
            }
        }

        /// <summary>
        /// Maps a parsed hive to the matching predefined root key in Microsoft.Win32.Registry.
        /// </summary>
        private RegistryKey GetRootKey(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.LocalMachine:
                    return Microsoft.Win32.Registry.LocalMachine;
                case RegistryHive.ClassesRoot:
                    return Microsoft.Win32.Registry.ClassesRoot;
                case RegistryHive.CurrentUser:
                    return Microsoft.Win32.Registry.CurrentUser;
                case RegistryHive.CurrentConfig:
                    return Microsoft.Win32.Registry.CurrentConfig;
                case RegistryHive.Users:
                    return Microsoft.Win32.Registry.Users;
                case RegistryHive.PerformanceData:
                    return Microsoft.Win32.Registry.PerformanceData;
            }
            // Reached for any hive that TranslateHive never produces, such as DynData.
            throw new ArgumentException("Unrecognized/Unsupported Registry Hive", "hive");
        }

        /// <summary>
        /// Parses the Registry Path and Splits out its Directories and Values
        /// </summary>
        private RegistryLocation ParseRegPath(string path)
        {
            return ParseRegPath(path, true);
        }
        /// <summary>
        /// Converts a text path into hive, full root name, key and value. The first segment must be
        /// a hive name; everything after it is split on backslashes. Example with a value:
        /// "HKCU/Software/App/Val" becomes "HKCU\Software\App\Val" (21 chars), valIndex is 4, the
        /// value is "Val", and the key is Substring(5, 21 - 4 - 3 - 2 = 12) = "Software\App".
        /// </summary>
        private RegistryLocation ParseRegPath(string path, Boolean pathIncludesValue)
        {
            path = path.Trim();
            if (String.IsNullOrEmpty(path) || path == "/" || path == @"\")
            { throw new ArgumentException("Undefined Registry Path.", "path"); }
            char[] sep = new char[] { '\\' };
            // Forward slashes are normalised first so either separator style, or a mix, parses the
            // same way.
            path = path.Replace('/', '\\');
            // Leading and trailing separators are stripped so "\HKLM\Software\" does not yield
            // empty first or last segments.
            path = path.TrimStart(sep);
            path = path.TrimEnd(sep);
            string[] directories = path.Split(sep);
            int maxind = directories.GetUpperBound(0);
            RegistryLocation location = new RegistryLocation();
            //parse root key from the first directory in the split array
            TranslateHive(directories[0], ref location);
            // The key starts one character after the hive segment, whatever length of hive name
            // was used.
            int valIndex = directories[0].Length;

            // With a value in the path, three or more segments give hive, key and value. Exactly
            // two segments ("HKCU\Val") give a value directly under the hive and leave key null. A
            // hive alone leaves both key and value null.
            if (pathIncludesValue)
            {
                //Check to see if a value exists. If It does Pull it out. If not assume it is a registry folder path
                if (maxind > 1)
                {
                    //Assume last directory is the value, 
                    location.value = directories[maxind];
                    //Extract the key from the remaining path
                    location.key = path.Substring(valIndex + 1, path.Length - valIndex - location.value.Length - 2);
                }
                else if (maxind > 0)
                { location.value = directories[maxind]; }
            }
            else
            {
                // Without a value in the path, everything after the hive is the key and value is
                // set to empty; a hive alone leaves key null, which callers treat as the root key
                // itself.
                if (maxind > 0)
                {
                    location.value = string.Empty;
                    location.key = path.Substring(valIndex + 1, path.Length - valIndex - 1);
                }
            }
            return location;
        }
        /// <summary>
        /// Matching is case-insensitive through ToUpperInvariant, and both full and short hive names map to
        /// the same full root name.
        /// </summary>
        private void TranslateHive(String name, ref RegistryLocation loc)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    loc.root = "HKEY_LOCAL_MACHINE";
                    loc.hive = RegistryHive.LocalMachine;
                    break;
                case "HKEY_CLASSES_ROOT":
                case "HKCR":
                    loc.root = "HKEY_CLASSES_ROOT";
                    loc.hive = RegistryHive.ClassesRoot;
                    break;
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    loc.root = "HKEY_CURRENT_USER";
                    loc.hive = RegistryHive.CurrentUser;
                    break;
                case "HKEY_CURRENT_CONFIG":
                case "HKCC":
                    loc.root = "HKEY_CURRENT_CONFIG";
                    loc.hive = RegistryHive.CurrentConfig;
                    break;
                case "HKEY_USERS":
                case "HKU":
                    loc.root = "HKEY_USERS";
                    loc.hive = RegistryHive.Users;
                    break;
                case "HKEY_PERFORMANCE_DATA":
                case "HKPD":
                    loc.root = "HKEY_PERFORMANCE_DATA";
                    loc.hive = RegistryHive.PerformanceData;
                    break;
                default:
                    throw new System.ArgumentException("Unrecognized Registry Hive Identifier");
            }
        }
    }
}
