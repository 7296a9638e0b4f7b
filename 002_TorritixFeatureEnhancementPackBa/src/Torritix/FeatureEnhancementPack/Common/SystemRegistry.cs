using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    /// <summary>
    /// This classs provides convenience wrappers for changing/creating registry keys and values
    /// registry path format: HKEY_LOCAL_MACHINE\path\to\value
    /// registry path format: HKEY_LOCAL_MACHINE/path/to/value
    /// </summary>
    public class SystemRegistry
    {
        /// <summary>
        /// This function will get the value for a registry path with value name (returns retIfNotFound if named value cannot be found)
        /// </summary>
        /// <param name="pathWithVal">A Registry Path WITH the value name at the end of the path ie: HKCU\\path\\to\\value</param>
        /// <param name="retIfNotFound">The value to return if the specified value of the path cannot be found</param>
        /// <returns>An System.Object with the value or the retIfNotFound object if the path doesn't exist</returns>
        public object GetRegValue(
                                  string pathWithVal,
                                  object retIfNotFound
                                  )
        {
            // The last path segment is taken as the value name and everything between the hive and
            // it as the key, e.g. "HKCU\Software\App\Name" reads value "Name" of key
            // "Software\App".
            RegistryLocation loc = this.ParseRegPath(pathWithVal);

            // Registry.GetValue only accepts full hive names, which is why the parsed root is
            // always spelled out rather than passed on as written.
            object retVal = Registry.GetValue(loc.root + "\\" + loc.key, loc.value, retIfNotFound);
            // Registry.GetValue returns null instead of the default when the key itself is
            // missing, so this maps a missing key onto retIfNotFound as well.
            if (retVal == null)
            {
                return retIfNotFound;
            }
            return retVal;
        }
        /// <summary>
        /// This function will get the value for a registry path with value name (returns "" if key or value cannot be found)
        /// </summary>
        /// <param name="pathWithVal">A Registry Path with the value name at the end of the path ie: HKCU\\path\\to\\value</param>
        /// <returns>An System.Object with the value or an empty string if the path doesn't exist</returns>
        public object GetRegValue(string pathWithVal)
        {
            // With this overload a missing key or value yields an empty string, the same result as
            // a stored empty string.
            return this.GetRegValue(pathWithVal, string.Empty);
        }
        /// <summary>
        /// Here the whole keyPath is a key and the value name is passed separately; an empty value
        /// name addresses the key's default value.
        /// </summary>
        public object GetRegValue(string keyPath, string value, object retIfNotFound)
        {
            RegistryLocation loc = this.ParseRegPath(keyPath, false);

            object retVal = Registry.GetValue(loc.root + "\\" + loc.key, value, retIfNotFound);
            if (retVal == null)
            {
                return retIfNotFound;
            }
            return retVal;
        }
        /// <summary>
        /// This function sets a value to data in the specified path/subkey/value
        /// </summary>
        /// <param name="pathWithVal">A string with the value name at the end of the path ie: HKCU\\path\\to\\value</param>
        /// <param name="data">An System.Object which is the data desired to be set </param>
        /// <param name="dataType">The registry data type as defined in the Microsoft.Win32.RegistryValueKind enum</param>
        public void SetRegValue(
            string pathWithVal,
            object data,
            RegistryValueKind dataType
            )
        {
            RegistryLocation loc = this.ParseRegPath(pathWithVal);
            // Registry.SetValue creates the key when it does not exist yet, so no CreateRegKey
            // call is needed before writing.
            Registry.SetValue(loc.root + "\\" + loc.key, loc.value, data, dataType);
        }
        /// <summary>
        /// This function sets a value to RegistryValueKind.String data in the specified path/subkey/value
        /// </summary>
        /// <param name="pathWithVal">A string with the value name at the end of the path ie: HKCU\\path\\to\\value</param>
        /// <param name="data">An System.Object which is the data desired to be set </param>
        public void SetRegValue(
            string pathWithVal,
            object data
            )
        {
            // Data is always written as RegistryValueKind.String by this overload.
            this.SetRegValue(pathWithVal, data, RegistryValueKind.String);
        }
        /// <summary>
        /// This function sets a value to data in the specified path/subkey/value
        /// </summary>
        /// <param name="keyPath">A registry key path ie: HKCU\\path\\to\\key</param>
        /// <param name="data">An System.Object which is the data desired to be set </param>
        /// <param name="dataType">The registry data type as defined in the Microsoft.Win32.RegistryValueKind enum</param>
        public void SetRegValue(
            string keyPath,
            string value,
            object data,
            RegistryValueKind dataType
            )
        {
            RegistryLocation loc = this.ParseRegPath(keyPath, false);

            Registry.SetValue(loc.root + "\\" + loc.key, value, data, dataType);
        }
        /// <summary>
        /// This function is used to create a registry key.
        /// </summary>
        /// <param name="keyPath">A registry path with the key name at the end of the path ie: HKCU\\path\\to\\key</param>
        public void CreateRegKey(string keyPath)
        {
            RegistryLocation loc = this.ParseRegPath(keyPath, false);

            // Only the hive is opened here; CreateSubKey creates every missing key along the path
            // and opens an existing one without error.
            using (RegistryKey hive = GetRootKey(loc.hive))
            {
                using (hive.CreateSubKey(loc.key)) { }
            }
        }
        /// <summary>
        /// This function is used to delete a registry key with/and all subkeys
        /// </summary>
        /// <param name="keyPath">A registry path with the key name at the end of the path ie: HKCU\\path\\to\\key</param>
        public void DeleteRegKey(string keyPath)
        {
            RegistryLocation loc = this.ParseRegPath(keyPath, false);
            // DeleteSubKeyTree throws for a key that does not exist, so a missing key is treated
            // as already deleted.
            if (!this.RegKeyExists(keyPath))
            {
                return;
            }
            using (RegistryKey hive = this.GetRootKey(loc.hive))
            {
                hive.DeleteSubKeyTree(loc.key);
            }
        }
        /// <summary>
        /// This function deletes a registry value for a specified path
        /// </summary>
        /// <param name="pathWithVal">A registry path with the value name at the end of the path ie: HKCU\\path\\to\\key\\value</param>
        public void DeleteRegValue(string pathWithVal)
        {
            RegistryLocation loc = this.ParseRegPath(pathWithVal);

            using (RegistryKey hive = this.GetRootKey(loc.hive))
            {
                // A path with one segment after the hive sets no key; an absent value is then
                // skipped, as in the subkey branch.
                if (loc.key == null) // delete from root
                {
                    hive.DeleteValue(loc.value, false);
                }
                else //delete from subkey/path
                {
                    // Opened writable because DeleteValue needs write access; a missing key or
                    // value leaves the registry unchanged without error.
                    using (RegistryKey regKey = hive.OpenSubKey(loc.key, true))
                    {
                        if (regKey != null && regKey.GetValue(loc.value, null) != null)
                        {
                            regKey.DeleteValue(loc.value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This function is used to retreive the name of all the sub keys within a registry key as a string collection
        /// </summary>
        /// <param name="keyPath">A registry path (all / or \ inbetween path elements)</param>
        /// <returns>A string collection with the names of all the sub key paths</returns>
        public List<string> GetRegSubKeys(string keyPath)
        {
            RegistryLocation loc = this.ParseRegPath(keyPath, false);

            using (RegistryKey hive = GetRootKey(loc.hive))
            {
                if (loc.key == null)// get root keys
                {
                    return new List<string>(hive.GetSubKeyNames());
                }
                else
                {
                    using (RegistryKey regKey = hive.OpenSubKey(loc.key, false))
                    {
                        // A key path that does not open is reported as SystemException rather than
                        // as an empty list.
                        if (regKey == null)
                        {
                            throw new SystemException("Registry Key Path Invalid");
                        }
                        return new List<string>(regKey.GetSubKeyNames());
                    }
                }
            }
        }
        /// <summary>
        /// This function is used to retreive the name of all the values within a registry key as a string collection
        /// </summary>
        /// <param name="keyPath">A registry path (all / or \ inbetween path elements)</param>
        /// <returns>A string collection with the names of all the value names of the specified registry key path</returns>
        public List<string> GetRegKeyValues(string keyPath)
        {
            RegistryLocation loc = this.ParseRegPath(keyPath, false);

            using (RegistryKey hive = GetRootKey(loc.hive))
            {
                if (loc.key == null)// get root key values
                {
                    return new List<string>(hive.GetValueNames());
                }
                else
                {
                    using (RegistryKey regKey = hive.OpenSubKey(loc.key, false))
                    {
                        if (regKey == null)
                        {
                            throw new SystemException("Registry Key Path Invalid");
                        }
                        return new List<string>(regKey.GetValueNames());
                    }
                }
            }
        }
        /// <summary>
        /// Returns the stored kind of the value named by the last path segment, e.g. String or
        /// DWord.
        /// </summary>
        public RegistryValueKind GetRegValueType(
                                              string pathWithVal
                                              )
        {
            RegistryLocation loc = this.ParseRegPath(pathWithVal);

            using (RegistryKey hive = GetRootKey(loc.hive))
            {
                if (loc.key == null)// get from root
                {
                    return hive.GetValueKind(loc.value);
                }

                using (RegistryKey regKey = hive.OpenSubKey(loc.key, false))
                {
                    if (regKey == null)
                    {
                        throw new SystemException("Registry Key Path Invalid");
                    }
                    return regKey.GetValueKind(loc.value);
                }
            }
        }
        /// <summary>
        /// This function returns true if a registry key with the path specified exists, otherwise returns false
        /// </summary>
        /// <returns>True if the registry key specified exists, false otherwise</returns>
        public bool RegKeyExists(string keyPath)
        {
            RegistryLocation loc = this.ParseRegPath(keyPath, false);

            return this.RegKeyExists(loc);
        }
        /// <summary>
        /// A path naming only a hive has no key and is reported as existing, since the root keys
        /// are never null.
        /// </summary>
        private bool RegKeyExists(RegistryLocation regLoc)
        {
            using (RegistryKey regKey = this.GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    return (regKey == null) ? false : true;
                }
                using (RegistryKey key = regKey.OpenSubKey(regLoc.key, false))
                {
                    return (key == null) ? false : true;
                }
            }
        }
        /// <summary>
        /// Maps the parsed hive onto the static Registry root keys; any other RegistryHive value
        /// throws ArgumentException.
        /// </summary>
        private RegistryKey GetRootKey(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.LocalMachine:
                    return Registry.LocalMachine;
                case RegistryHive.ClassesRoot:
                    return Registry.ClassesRoot;
                case RegistryHive.CurrentUser:
                    return Registry.CurrentUser;
                case RegistryHive.CurrentConfig:
                    return Registry.CurrentConfig;
                case RegistryHive.Users:
                    return Registry.Users;
                case RegistryHive.PerformanceData:
                    return Registry.PerformanceData;
                default:
                    throw new ArgumentException("Unrecognized/Unsupported Registry Hive", "hive");
            }
        }
        private RegistryLocation ParseRegPath(string path)
        {
            return ParseRegPath(path, true);
        }
        /// <summary>
        /// Normalises a path: '/' becomes '\', surrounding backslashes are dropped and the first
        /// segment names the hive. A null path fails at Trim before the emptiness check.
        /// </summary>
        private RegistryLocation ParseRegPath(string path, bool pathIncludesValue)
        {
            path = path.Trim();
            if (string.IsNullOrEmpty(path) || path == "/" || path == "\\")
            {
                throw new ArgumentException("Undefined Registry Path.", "path");
            }
            char[] trimMe = { '\\' };
            path = path.Replace('/', '\\');
            // Dropping leading and trailing separators keeps Split from producing empty first or
            // last tokens, e.g. "\HKLM\SOFTWARE\" splits into two tokens.
            path = path.TrimStart(trimMe);
            path = path.TrimEnd(trimMe);

            string[] tokens = path.Split(trimMe);
            int max = tokens.GetUpperBound(0);
            RegistryLocation loc = new RegistryLocation();

            this.TranslateHive(tokens[0], ref loc);
            #region If path contains value
            // rootLen is used to cut the hive name and its following separator off the front of
            // the path.
            int rootLen = tokens[0].Length;

            //EG: HKCU\test\broseph\it'sTime
            //assumes if several slashes t from /value inclusion clause, then value is in key
            if (pathIncludesValue)
            {
                // Worked example: "HKCU\Software\App\Name" has max 3, rootLen 4 and length 22, so
                // key = Substring(5, 22 - 4 - 4 - 2) = "Software\App".
                if (max > 1)
                {
                    loc.value = tokens[max];
                    loc.key = path.Substring(rootLen + 1, path.Length - rootLen - loc.value.Length - 2);
                } //EG: test\it'sTime
                else if (max > 0)
                {
                    // With only the hive and one segment, that segment is the value name and key
                    // stays null, meaning a value directly under the hive. A bare hive leaves both
                    // key and value null.
                    loc.value = tokens[max];
                }
            }
            #endregion
            else if (max > 0)
            {
                // Key-only parse: everything after the hive is the key and the value name is
                // empty, e.g. "HKLM\SOFTWARE\X\" gives key "SOFTWARE\X". A bare hive leaves key
                // null.
                loc.value = string.Empty;
                loc.key = path.Substring(rootLen + 1, path.Length - rootLen - 1);
            }
            return loc;
        }
        private void TranslateHive(string name, ref RegistryLocation loc)
        {
            // Matching ignores case and accepts both long and short hive names; root always holds
            // the long name used to build Registry.GetValue and SetValue paths.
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
                    throw new ArgumentException("Unrecognized Registry Hive Identifier");
            }
        }
    }
}
