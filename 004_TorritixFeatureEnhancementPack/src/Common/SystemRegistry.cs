/*
 * Lets callers read and write the Windows registry through slash-separated path strings such as
 * "HKLM\Software\Foo\Bar". Each public method, directly or through an overload, first runs the
 * path through ParseRegPath. That step normalises slashes, resolves the hive with TranslateHive
 * and, depending on whether the path ends in a value name, splits the rest into key and value.
 * Value reads and writes then go through the static Registry.GetValue/SetValue using the full root
 * name. Key, enumeration and type queries instead open the hive's root key from GetRootKey and
 * descend with OpenSubKey or CreateSubKey. A hive-only path leaves key unassigned and is handled
 * against the root key itself, and no state is kept between calls.
 */
namespace Torritix.FeatureEnhancementPack.Common
{
    public class SystemRegistry
    {
        /// <summary>
        /// Reads a value addressed by a path whose last segment is the value name.
        /// Registry.GetValue returns the given default when the key exists but the value does not,
        /// and null when the key is missing, so the final null-coalescing maps both cases to
        /// retIfNotFound.
        /// </summary>
        public object GetRegValue(string pathWithVal, object retIfNotFound)
        {
            RegistryLocation regLoc = ParseRegPath(pathWithVal);

            object ret = Microsoft.Win32.Registry.GetValue(regLoc.root + '\\' + regLoc.key, regLoc.value, retIfNotFound);

            return ret ?? retIfNotFound;
        }

        /// <summary>
        /// Falls back to an empty string, so a missing value looks the same as a value stored as an
        /// empty string.
        /// </summary>
        public object GetRegValue(string pathWithVal)
        {
            return GetRegValue(pathWithVal, string.Empty);
        }

        /// <summary>
        /// Takes the key path and value name separately, so a value name containing a backslash, or
        /// the empty name of a key's default value, can be addressed.
        /// </summary>
        public object GetRegValue(string keyPath, string value, object retIfNotFound)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);

            object ret = Microsoft.Win32.Registry.GetValue(regLoc.root + '\\' + regLoc.key, value, retIfNotFound);

            return ret ?? retIfNotFound;
        }

        /// <summary>
        /// Registry.SetValue creates the key if it does not exist yet, so writing to a new path
        /// needs no CreateRegKey first.
        /// </summary>
        public void SetRegValue(string pathWithVal, object data, Microsoft.Win32.RegistryValueKind dataType)
        {
            RegistryLocation regLoc = ParseRegPath(pathWithVal);

            Microsoft.Win32.Registry.SetValue(regLoc.root + '\\' + regLoc.key, regLoc.value, data, dataType);
        }

        /// <summary>
        /// Always writes the data as a REG_SZ string value.
        /// </summary>
        public void SetRegValue(string pathWithVal, object data)
        {
            SetRegValue(pathWithVal, data, Microsoft.Win32.RegistryValueKind.String);
        }

        public void SetRegValue(string keyPath, string value, object data, Microsoft.Win32.RegistryValueKind dataType)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);

            Microsoft.Win32.Registry.SetValue(regLoc.root + '\\' + regLoc.key, value, data, dataType);
        }

        /// <summary>
        /// CreateSubKey opens the key if present and otherwise creates it with any missing parents;
        /// the returned handle is disposed at once because only the side effect matters.
        /// </summary>
        public void CreateRegKey(string keyPath)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);

            using (Microsoft.Win32.RegistryKey rwRootKey = GetRootKey(regLoc.hive))
            {
                using (rwRootKey.CreateSubKey(regLoc.key)) { }
            }
        }

        /// <summary>
        /// A missing key is a no-op; otherwise DeleteSubKeyTree removes the key with all its
        /// subkeys and values. RegKeyExists parses the path a second time.
        /// </summary>
        public void DeleteRegKey(string keyPath)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);

            if (!RegKeyExists(keyPath))
                return;

            using (Microsoft.Win32.RegistryKey rwRootKey = GetRootKey(regLoc.hive))
            {
                rwRootKey.DeleteSubKeyTree(regLoc.key);
            }
        }

        /// <summary>
        /// Stays silent when the value or its key is absent: the root branch passes false for
        /// throwOnMissingValue, and the subkey branch checks both the opened key and the value
        /// first.
        /// </summary>
        public void DeleteRegValue(string pathWithVal)
        {
            RegistryLocation regLoc = ParseRegPath(pathWithVal);

            using (Microsoft.Win32.RegistryKey rwRootKey = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    rwRootKey.DeleteValue(regLoc.value, false);
                }
                else
                {
                    // Opened writable because DeleteValue needs write access; OpenSubKey yields
                    // null for a missing key.
                    using (Microsoft.Win32.RegistryKey rwKey = rwRootKey.OpenSubKey(regLoc.key, true))
                    {
                        if (rwKey != null && rwKey.GetValue(regLoc.value, null) != null)
                            rwKey.DeleteValue(regLoc.value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns only immediate child key names; a hive-only path lists the hive's top-level
        /// keys, and a missing key throws SystemException.
        /// </summary>
        public System.Collections.Generic.List<string> GetRegSubKeys(string keyPath)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);

            using (Microsoft.Win32.RegistryKey roRootKey = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    return new System.Collections.Generic.List<string>(roRootKey.GetSubKeyNames());
                }

                using (Microsoft.Win32.RegistryKey roKey = roRootKey.OpenSubKey(regLoc.key, false))
                {
                    if (roKey == null)
                        throw new System.SystemException("Registry Key Path Invalid");

                    return new System.Collections.Generic.List<string>(roKey.GetSubKeyNames());
                }
            }
        }

        /// <summary>
        /// Lists value names of one key, including an empty string for a default value that has
        /// been set; a missing key throws SystemException.
        /// </summary>
        public System.Collections.Generic.List<string> GetRegKeyValues(string keyPath)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);

            using (Microsoft.Win32.RegistryKey roRootKey = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    return new System.Collections.Generic.List<string>(roRootKey.GetValueNames());

                }

                using (Microsoft.Win32.RegistryKey roKey = roRootKey.OpenSubKey(regLoc.key, false))
                {
                    if (roKey == null)
                        throw new System.SystemException("Registry Key Path Invalid");

                    return new System.Collections.Generic.List<string>(roKey.GetValueNames());
                }
            }
        }

        /// <summary>
        /// A missing key throws SystemException, while a missing value is left to GetValueKind to
        /// report.
        /// </summary>
        public Microsoft.Win32.RegistryValueKind GetRegValueType(string pathWithVal)
        {
            RegistryLocation regLoc = ParseRegPath(pathWithVal);
            using (Microsoft.Win32.RegistryKey roRootKey = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    return roRootKey.GetValueKind(regLoc.value);
                }

                using (Microsoft.Win32.RegistryKey roKey = roRootKey.OpenSubKey(regLoc.key, false))
                {
                    if (roKey == null)
                        throw new System.SystemException("Registry Key Path Invalid");
                    return roKey.GetValueKind(regLoc.value);
                }
            }
        }

        public bool RegKeyExists(string keyPath)
        {
            RegistryLocation regLoc = ParseRegPath(keyPath, false);
            return RegKeyExists(regLoc);
        }

        /// <summary>
        /// A hive-only location always reports true, because GetRootKey either returns a root key
        /// or throws.
        /// </summary>
        bool RegKeyExists(RegistryLocation regLoc)
        {
            using (Microsoft.Win32.RegistryKey roRootKey = GetRootKey(regLoc.hive))
            {
                if (regLoc.key == null)
                {
                    return (roRootKey != null);
                }

                using (Microsoft.Win32.RegistryKey roKey = roRootKey.OpenSubKey(regLoc.key, false))
                {
                    return roKey != null;
                }
            }
        }
        /// <summary>
        /// Maps each hive that TranslateHive can set to its static Registry root key.
        /// </summary>
        static Microsoft.Win32.RegistryKey GetRootKey(Microsoft.Win32.RegistryHive hive)
        {
            switch (hive)
            {
                case Microsoft.Win32.RegistryHive.LocalMachine:
                    return Microsoft.Win32.Registry.LocalMachine;
                case Microsoft.Win32.RegistryHive.ClassesRoot:
                    return Microsoft.Win32.Registry.ClassesRoot;
                case Microsoft.Win32.RegistryHive.CurrentUser:
                    return Microsoft.Win32.Registry.CurrentUser;
                case Microsoft.Win32.RegistryHive.CurrentConfig:
                    return Microsoft.Win32.Registry.CurrentConfig;
                case Microsoft.Win32.RegistryHive.Users:
                    return Microsoft.Win32.Registry.Users;
                case Microsoft.Win32.RegistryHive.PerformanceData:
                    return Microsoft.Win32.Registry.PerformanceData;
            }
            // should never reach this
            throw new System.ArgumentException("Unrecognized/Unsupported Registry Hive", "hive");
        }

        RegistryLocation ParseRegPath(string path)
        {
            return ParseRegPath(path, true);
        }
        /// <summary>
        /// With pathIncludesValue, "HKLM/Software/Foo/Bar" becomes segments [HKLM, Software, Foo,
        /// Bar], ceil 3, value "Bar" and key "Software\Foo"; two segments set only value, one sets
        /// neither. Without it, everything after the hive becomes key and value is set to an empty
        /// string, so "HKCU\Software\X" gives key "Software\X".
        /// </summary>
        RegistryLocation ParseRegPath(string path, bool pathIncludesValue)
        {
            // Trimming before the emptiness test makes a whitespace-only path fail as well.
            path = path.Trim();
            if (string.IsNullOrEmpty(path) || path == "/" || path == "\\")
                throw new System.ArgumentException("Undefined Registry Path.", "path");

            char[] slashes = new char[] { '\\' };
            path = path.Replace('/', '\\');
            // Stripping outer backslashes makes "\HKLM\Software\" split into just the hive and key
            // segments.
            path = path.TrimStart(slashes);
            path = path.TrimEnd(slashes);
            string[] splitPath = path.Split(slashes);

            int ceil = splitPath.GetUpperBound(0);
            RegistryLocation ret = new RegistryLocation();
            // The first segment must name a hive; TranslateHive throws otherwise.
            TranslateHive(splitPath[0], ref ret);

            int offset = splitPath[0].Length;
            if (pathIncludesValue)
            {
                if (ceil > 1)
                {
                    ret.value = splitPath[ceil];
                    // Removes the hive, the value and the two separating backslashes from the
                    // length, e.g. 21 - 4 - 3 - 2 = 12 characters, "Software\Foo", starting just
                    // after the hive's backslash.
                    ret.key = path.Substring(offset + 1, path.Length - offset - ret.value.Length - 2);
                }
                else
                {
                    // With only hive and value, key stays unassigned, so callers work on the root
                    // key directly.
                    if (ceil > 0)
                        ret.value = splitPath[ceil];
                }
            }
            else
            {
                if (ceil > 0)
                {
                    ret.value = string.Empty;
                    ret.key = path.Substring(offset + 1, path.Length - offset - 1);
                }
            }

            return ret;
        }
        /// <summary>
        /// Matches the full or abbreviated hive name case-insensitively, and stores the full name
        /// in root because the string-based Registry.GetValue/SetValue calls accept only full hive
        /// names.
        /// </summary>
        void TranslateHive(string name, ref RegistryLocation loc)
        {
            switch (name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    loc.root = "HKEY_LOCAL_MACHINE";
                    loc.hive = Microsoft.Win32.RegistryHive.LocalMachine;
                    return;
                case "HKEY_CLASSES_ROOT":
                case "HKCR":
                    loc.root = "HKEY_CLASSES_ROOT";
                    loc.hive = Microsoft.Win32.RegistryHive.ClassesRoot;
                    return;
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    loc.root = "HKEY_CURRENT_USER";
                    loc.hive = Microsoft.Win32.RegistryHive.CurrentUser;
                    return;
                case "HKEY_CURRENT_CONFIG":
                case "HKCC":
                    loc.root = "HKEY_CURRENT_CONFIG";
                    loc.hive = Microsoft.Win32.RegistryHive.CurrentConfig;
                    return;
                case "HKEY_USERS":
                case "HKU":
                    loc.root = "HKEY_USERS";
                    loc.hive = Microsoft.Win32.RegistryHive.Users;
                    return;
                case "HKEY_PERFORMANCE_DATA":
                case "HKPD":
                    loc.root = "HKEY_PERFORMANCE_DATA";
                    loc.hive = Microsoft.Win32.RegistryHive.PerformanceData;
                    return;
                default:
                    throw new System.ArgumentException("Unrecognized Registry Hive Identifier");
            }
        }
    }
}
