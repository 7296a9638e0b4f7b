/*
 * Groups a registry hive with root, key and value-name strings for one registry location.
 */
using Microsoft.Win32;
using System.Windows;

namespace Torritix.FeatureEnhancementPack.Common
{
    struct RegistryLocation
    {
        public RegistryHive hive;
        public string root;
        public string key;
        public string value;
    }
}
