/*
 * Groups a registry hive with root, key and value name strings.
 */
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Torritix.FeatureEnhancementPack.Common
{
    internal struct RegistryLocation
    {
        public RegistryHive hive;
        public string root;
        public string key;
        public string value;
    }
}
