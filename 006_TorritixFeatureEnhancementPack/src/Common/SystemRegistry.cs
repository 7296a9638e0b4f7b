using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    /// <summary>
    /// Helpers that address registry keys and values by one text path whose first segment names the
    /// hive, in short or long form, such as "HKLM\Software\Vendor\Name". Forward slashes are
    /// accepted as separators.
    /// </summary>
    public class SystemRegistry
    {
        #region Public Methods
        /// <summary>
        /// Get the value from a registry key.
        /// </summary>
        /// <param name="pathWithVal">The full registry path including the desired value.</param>
        /// <param name="retIfNotFound">Default value used if the value is not present.</param>
        /// <returns>The value from the registry in the same type as the retIfNotFound parameter.</returns>
        public object GetRegValue(string pathWithVal, object retIfNotFound)
        {
            // The last segment of the path is the value name; everything between the hive and it
            // is the key.
            var regLoc = ParseRegPath(pathWithVal, true);
            // Registry.GetValue returns null when the key itself does not exist, and returns the
            // default only when the value is missing.
            var ret = Microsoft.Win32.Registry.GetValue(regLoc.root + "\\" + regLoc.key, regLoc.value, retIfNotFound);
            // Both cases come back as retIfNotFound, so callers cannot tell a missing key from a
            // missing value.
            return (ret == null) ? retIfNotFound : ret;
        }

        /// <summary>
        /// Get the value from a registry key or an empty string if the value is not located
        /// </summary>
        /// <param name="pathWithVal">The full registry path including the desired value.</param>
        /// <returns>The value from the registry in the same type retrieved</returns>
        public object GetRegValue(string pathWithVal)
        {
            // With this overload a missing key or value gives an empty string, never null.
            return GetRegValue(pathWithVal, string.Empty);
        }


        /// <summary>
        /// Gets the value of a specific value name for a particular key path.
        /// </summary>
        /// <param name="keyPath">Path to the registry key.</param>
        /// <param name="value">Value name within the key.</param>
        /// <param name="retIfNotFound">Default value used if the value is not present.</param>
        /// <returns>The value from the registry in the same type as the retIfNotFound parameter.</returns>
        public object GetRegValue(string keyPath, string value, object retIfNotFound)
        {
            // Here the whole path is the key, and the value name is passed separately.
            var regLoc = ParseRegPath(keyPath, false);
            var ret = Microsoft.Win32.Registry.GetValue(regLoc.root + "\\" + regLoc.key, value, retIfNotFound);
            return (ret == null) ? retIfNotFound : ret;
        }


        /// <summary>
        /// Sets the existing or create a new value in the registry.
        /// </summary>
        /// <param name="pathWithVal">The full registry path including the desired value.</param>
        /// <param name="data">New value to be stored in the registry.</param>
        /// <param name="dataType">The registry data type of the value being stored.</param>
        public void SetRegValue(string pathWithVal, object data, RegistryValueKind dataType)
        {
            var regLoc = ParseRegPath(pathWithVal, true);
            // Registry.SetValue creates the key when it does not exist, so CreateRegKey is not
            // needed first.
            Microsoft.Win32.Registry.SetValue(regLoc.root + "\\" + regLoc.key,
                                              regLoc.value,
                                              data,
                                              dataType);
        }

        /// <summary>
        /// Sets the existing or creates a new value in the registry.
        /// </summary>
        /// <param name="pathWithVal">The full registry path including the desired value.</param>
        /// <param name="data">New value to be stored in the registry.</param>
        public void SetRegValue(string pathWithVal, object data)
        {
            // Without a kind, the data is stored as REG_SZ whatever its type.
            SetRegValue(pathWithVal, data, RegistryValueKind.String);
        }


        /// <summary>
        /// Sets the existing or creates a new value in the registry under a particular key.
        /// </summary>
        /// <param name="keyPath">Path to the registry key.</param>
        /// <param name="value">Name of the value which will be added or modified.</param>
        /// <param name="data">New value to be stored in the registry.</param>
        /// <param name="dataType">The registry data type of the value being stored.</param>
        public void SetRegValue(string keyPath, string value, object data, RegistryValueKind dataType)
        {
            var regLoc = ParseRegPath(keyPath, false);
            Microsoft.Win32.Registry.SetValue(regLoc.root + "\\" + regLoc.key,
                                              value,
                                              data,
                                              dataType);
        }


        /// <summary>
        /// Create a new subkey under the key path provided if it does not already exist.
        /// </summary>
        /// <param name="keyPath">Path of the new key to be created.</param>
        public void CreateRegKey(string keyPath)
        {
            var regLoc = ParseRegPath(keyPath, false);
            using (var registryRoot = GetRootKey(regLoc.hive))
            {
                // CreateSubKey opens the key when it already exists, so repeated calls do not
                // fail.
                using (registryRoot.CreateSubKey(regLoc.key)) { }
            }
        }


        /// <summary>
        /// Delete a key along with any and all of its subkeys.
        /// </summary>
        /// <param name="keyPath">Path of the key to be deleted.</param>
        public void DeleteRegKey(string keyPath)
        {
            var regLoc = ParseRegPath(keyPath, false);

            // DeleteSubKeyTree throws when the key is absent, so a missing key is treated as
            // already deleted and the method returns quietly.
            if (!RegKeyExists(keyPath))
                return;

            using (var registryRoot = GetRootKey(regLoc.hive))
            {
                registryRoot.DeleteSubKeyTree(regLoc.key);
            }
        }


        /// <summary>
        /// Delete a specific value from a key.
        /// </summary>
        /// <param name="pathWithVal">The full registry path including the desired value.</param>
        public void DeleteRegValue(string pathWithVal)
        {
            var regLoc = ParseRegPath(pathWithVal, true);
            using (var registryRoot = GetRootKey(regLoc.hive))
            {
                // A path holding only the hive and a value name leaves key null, and the value is
                // then deleted straight from the hive root.
                if (regLoc.key == null)
                {
                    registryRoot.DeleteValue(regLoc.value, false);
                }
                else
                {
                    using (var subkey = registryRoot.OpenSubKey(regLoc.key, true))
                    {
                        // In this branch a missing key or a missing value is ignored rather than
                        // raised.
                        if (subkey != null)
                        {
                            var val = subkey.GetValue(regLoc.value, null);
                            if (val != null)
                                subkey.DeleteValue(regLoc.value);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Get a list of subkey names for the key provided.
        /// </summary>
        /// <param name="keyPath">Path of the key whose subkeys are to be returned.</param>
        /// <returns>Subkeys of the provided reg key.</returns>
        public List<string> GetRegSubKeys(string keyPath)
        {
            var regLoc = ParseRegPath(keyPath, false);
            using (var registryRoot = GetRootKey(regLoc.hive))
            {
                // A path with only a hive lists the hive's own subkeys.
                if (regLoc.key == null)
                {
                    return new List<string>(registryRoot.GetSubKeyNames());
                }
                else
                {
                    using (var subkey = registryRoot.OpenSubKey(regLoc.key, false))
                    {
                        // Unlike the value getters, a missing key here raises an exception instead
                        // of returning an empty list.
                        if (subkey == null)
                            throw new System.SystemException("Registry Key Path Invalid");

                        return new List<string>(subkey.GetSubKeyNames());
                    }
                }
            }
        }


        /// <summary>
        /// Get the names of the values in the provided key.
        /// </summary>
        /// <param name="keyPath">Path of the key whose values are to be returned.</param>
        /// <returns>Value names of the provided reg key.</returns>
        public List<string> GetRegKeyValues(string keyPath)
        {
            var regLoc = ParseRegPath(keyPath, false);

            using (RegistryKey registryRoot = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    return new List<string>(registryRoot.GetValueNames());
                }
                else
                {
                    using (RegistryKey subkey = registryRoot.OpenSubKey(regLoc.key, false))
                    {
                        if (subkey == null)
                            throw new System.SystemException("Registry Key Path Invalid");

                        return new List<string>(subkey.GetValueNames());
                    }
                }
            }
        }


        /// <summary>
        /// Get the registry data type of a specific value.
        /// </summary>
        /// <param name="pathWithVal">The full registry path including the desired value.</param>
        /// <returns>The registry data type of the provided value name.</returns>
        public RegistryValueKind GetRegValueType(string pathWithVal)
        {
            var regLoc = ParseRegPath(pathWithVal, true);
            using (RegistryKey registryRoot = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    return registryRoot.GetValueKind(regLoc.value);
                }
                else
                {
                    using (RegistryKey subkey = registryRoot.OpenSubKey(regLoc.key, false))
                    {
                        if (subkey == null)
                            throw new System.SystemException("Registry Key Path Invalid");

                        return subkey.GetValueKind(regLoc.value);
                    }
                }
            }

        }


        /// <summary>
        /// Determine if a key exists in the Windows registry.
        /// </summary>
        /// <param name="keyPath">Path of the desired registry key</param>
        /// <returns>True if the path exists, otherwise false.</returns>
        public bool RegKeyExists(string keyPath)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);
            return RegKeyExists(regLoc);
        }
        #endregion

        #region Private
        /// <summary>
        /// Determine if a key exists in the Windows registry.
        /// </summary>
        /// <param name="regLoc">Registry location</param>
        /// <returns>True if the registry location exists, otherwise false.</returns>
        private bool RegKeyExists(RegistryLocation regLoc)
        {
            using (RegistryKey registryRoot = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    // For a path with only a hive this is always true, because GetRootKey never
                    // returns null for a hive it accepts.
                    return (registryRoot == null) ? false : true;
                }
                else
                {
                    // The key is opened read-only, so an existence check does not need write
                    // access.
                    using (RegistryKey subkey = registryRoot.OpenSubKey(regLoc.key, false))
                    {
                        return (subkey == null) ? false : true;
                    }
                }
            }
        }


        /// <summary>
        /// Get the registry root object identified by the provided hive enum value.
        /// </summary>
        /// <param name="hive">Enumeration value identifying the desired registry hive.</param>
        /// <returns>Root registry object.</returns>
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
                    // RegistryHive.DynData and any other value not listed here is rejected.
                    throw new ArgumentException("Unrecognized/Unsupported Registry Hive", "hive");
            }
        }

        /// <summary>
        /// Shorthand that assumes the path ends in a value name.
        /// </summary>
        private RegistryLocation ParseRegPath(string path)
        {
            return ParseRegPath(path, true);
        }

        /// <summary>
        /// Returns a record containing the three different pieces of a registry path.
        /// </summary>
        /// <param name="path">Full registry path.</param>
        /// <returns>Registry location record.</returns>
        private RegistryLocation ParseRegPath(string path, bool pathIncludesValue)
        {
            // Clean the string and split into pieces
            path = path.Trim();
            // Only whitespace is trimmed before this check. A path made only of separators, such
            // as "//", passes it and then fails in TranslateHive on an empty hive name.
            if (String.IsNullOrEmpty(path) || path == "/" || path == "\\")
                throw new System.ArgumentException("Undefined Registry Path.", "path");

            char[] charsToTrim = { '\\' };
            path = path.Replace('/', '\\');
            path = path.TrimStart(charsToTrim);
            path = path.TrimEnd(charsToTrim);
            string[] pathArray = path.Split(charsToTrim);
            // keyCount is the index of the last segment, which is also the number of segments
            // after the hive.
            int keyCount = pathArray.GetUpperBound(0);

            RegistryLocation registryLocation;
            registryLocation = new RegistryLocation();

            TranslateHive(pathArray[0], ref registryLocation);

            // index is the length of the hive segment; the +1 below skips the separator that
            // follows it.
            var index = pathArray[0].Length;
            if (pathIncludesValue)
            {
                // Example: "HKLM\Software\Vendor\Name" (length 25) splits into 4 segments, so
                // keyCount is 3 and value is "Name". Then key = Substring(5, 25 - 4 - 4 - 2 = 15)
                // = "Software\Vendor".
                if (keyCount > 1)
                {
                    registryLocation.value = pathArray[keyCount];
                    registryLocation.key = path.Substring(index + 1, (path.Length - index - registryLocation.value.Length - 2));
                }
                else if (keyCount > 0)
                {
                    // With the hive and exactly one more segment, that segment is the value name
                    // and key stays null. DeleteRegValue and GetRegValueType then address the hive
                    // root directly.
                    registryLocation.value = pathArray[keyCount];  // Value will be at default
                }
            }
            else
            {
                if (keyCount > 0)
                {
                    registryLocation.value = string.Empty;
                    // Example: "HKCU/Software/App/" is normalized to "HKCU\Software\App" (length
                    // 17), giving key = Substring(5, 12) = "Software\App". With only a hive, key
                    // stays null and value is not set.
                    registryLocation.key = path.Substring(index + 1, (path.Length - index - 1));
                }
            }

            return registryLocation;
        }


        private void TranslateHive(string name, ref RegistryLocation loc)
        {
            // Matching is case-insensitive, so "hklm", "HKLM" and "HKEY_LOCAL_MACHINE" all resolve
            // to the same hive.
            var hive = name.ToUpperInvariant();

            switch (hive)
            {
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    // root always holds the long name, because Registry.GetValue and SetValue
                    // accept only full hive names.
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
        #endregion
    }
}
