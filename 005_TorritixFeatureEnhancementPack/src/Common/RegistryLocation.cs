/*
 * A plain value holder for a registry hive, a root path, a subkey and a value name.
 */
using Microsoft.Win32;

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
