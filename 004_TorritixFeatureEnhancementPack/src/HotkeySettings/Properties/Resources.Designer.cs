namespace Torritix.FeatureEnhancementPack.HotkeySettings.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Torritix.FeatureEnhancementPack.HotkeySettings.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AmbientLightSensorState
        {
            get
            {
                return ResourceManager.GetString("AmbientLightSensorState", resourceCulture);
            }
        }

        internal static string Back
        {
            get
            {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }

        internal static string BrightnessDown
        {
            get
            {
                return ResourceManager.GetString("BrightnessDown", resourceCulture);
            }
        }

        internal static string BrightnessUp
        {
            get
            {
                return ResourceManager.GetString("BrightnessUp", resourceCulture);
            }
        }

        internal static string ChangePowerScheme
        {
            get
            {
                return ResourceManager.GetString("ChangePowerScheme", resourceCulture);
            }
        }

        internal static string ControlPanelName
        {
            get
            {
                return ResourceManager.GetString("ControlPanelName", resourceCulture);
            }
        }

        internal static string TorritixMediaDirectLaunch
        {
            get
            {
                return ResourceManager.GetString("TorritixMediaDirectLaunch", resourceCulture);
            }
        }

        internal static string TorritixSystemManagerClose
        {
            get
            {
                return ResourceManager.GetString("TorritixSystemManagerClose", resourceCulture);
            }
        }

        internal static string TorritixSystemManagerLaunch
        {
            get
            {
                return ResourceManager.GetString("TorritixSystemManagerLaunch", resourceCulture);
            }
        }

        internal static string DisplayBatteryInfo
        {
            get
            {
                return ResourceManager.GetString("DisplayBatteryInfo", resourceCulture);
            }
        }

        internal static string Down
        {
            get
            {
                return ResourceManager.GetString("Down", resourceCulture);
            }
        }

        internal static string EjectDisc
        {
            get
            {
                return ResourceManager.GetString("EjectDisc", resourceCulture);
            }
        }

        internal static string ErrorComHotkeyDataAccess
        {
            get
            {
                return ResourceManager.GetString("ErrorComHotkeyDataAccess", resourceCulture);
            }
        }

        internal static string ErrorComInsufficientPrivileges
        {
            get
            {
                return ResourceManager.GetString("ErrorComInsufficientPrivileges", resourceCulture);
            }
        }

        internal static string ErrorComProviderCreate
        {
            get
            {
                return ResourceManager.GetString("ErrorComProviderCreate", resourceCulture);
            }
        }

        internal static string ErrorComProviderQueryHotkeys
        {
            get
            {
                return ResourceManager.GetString("ErrorComProviderQueryHotkeys", resourceCulture);
            }
        }

        internal static string ErrorFeatureNotSupported
        {
            get
            {
                return ResourceManager.GetString("ErrorFeatureNotSupported", resourceCulture);
            }
        }

        internal static string Forward
        {
            get
            {
                return ResourceManager.GetString("Forward", resourceCulture);
            }
        }

        internal static string Hotkeys
        {
            get
            {
                return ResourceManager.GetString("Hotkeys", resourceCulture);
            }
        }

        internal static string HotkeysInfoTip
        {
            get
            {
                return ResourceManager.GetString("HotkeysInfoTip", resourceCulture);
            }
        }

        internal static string KeyboardLightState
        {
            get
            {
                return ResourceManager.GetString("KeyboardLightState", resourceCulture);
            }
        }

        internal static string Left
        {
            get
            {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }

        internal static string LogMsgErrorInstallFailed
        {
            get
            {
                return ResourceManager.GetString("LogMsgErrorInstallFailed", resourceCulture);
            }
        }

        internal static string LogMsgErrorUninstallFailed
        {
            get
            {
                return ResourceManager.GetString("LogMsgErrorUninstallFailed", resourceCulture);
            }
        }

        internal static string LogMsgInstallSuccess
        {
            get
            {
                return ResourceManager.GetString("LogMsgInstallSuccess", resourceCulture);
            }
        }

        internal static string LogMsgUninstallSuccess
        {
            get
            {
                return ResourceManager.GetString("LogMsgUninstallSuccess", resourceCulture);
            }
        }

        internal static string MediaPlayerLaunch
        {
            get
            {
                return ResourceManager.GetString("MediaPlayerLaunch", resourceCulture);
            }
        }

        internal static string MediaPlayerNextTrack
        {
            get
            {
                return ResourceManager.GetString("MediaPlayerNextTrack", resourceCulture);
            }
        }

        internal static string MediaPlayerPreviousTrack
        {
            get
            {
                return ResourceManager.GetString("MediaPlayerPreviousTrack", resourceCulture);
            }
        }

        internal static string MediaPlayerStop
        {
            get
            {
                return ResourceManager.GetString("MediaPlayerStop", resourceCulture);
            }
        }

        internal static string MediaPlayerTogglePlayPause
        {
            get
            {
                return ResourceManager.GetString("MediaPlayerTogglePlayPause", resourceCulture);
            }
        }

        internal static string NextDisplayDevice
        {
            get
            {
                return ResourceManager.GetString("NextDisplayDevice", resourceCulture);
            }
        }

        internal static string NotSupported
        {
            get
            {
                return ResourceManager.GetString("NotSupported", resourceCulture);
            }
        }

        internal static string NumberOfKeyDefs
        {
            get
            {
                return ResourceManager.GetString("NumberOfKeyDefs", resourceCulture);
            }
        }

        internal static string PlayPause
        {
            get
            {
                return ResourceManager.GetString("PlayPause", resourceCulture);
            }
        }

        internal static string Right
        {
            get
            {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }

        internal static string SetLandscapeOrientation
        {
            get
            {
                return ResourceManager.GetString("SetLandscapeOrientation", resourceCulture);
            }
        }

        internal static string SetPortraitOrientation
        {
            get
            {
                return ResourceManager.GetString("SetPortraitOrientation", resourceCulture);
            }
        }

        internal static string Simulation
        {
            get
            {
                return ResourceManager.GetString("Simulation", resourceCulture);
            }
        }

        internal static string SystemHibernate
        {
            get
            {
                return ResourceManager.GetString("SystemHibernate", resourceCulture);
            }
        }

        internal static string SystemHotkeys
        {
            get
            {
                return ResourceManager.GetString("SystemHotkeys", resourceCulture);
            }
        }

        internal static string SystemSleep
        {
            get
            {
                return ResourceManager.GetString("SystemSleep", resourceCulture);
            }
        }

        internal static string TabletDisplayDisable
        {
            get
            {
                return ResourceManager.GetString("TabletDisplayDisable", resourceCulture);
            }
        }

        internal static string TabletDisplayEnable
        {
            get
            {
                return ResourceManager.GetString("TabletDisplayEnable", resourceCulture);
            }
        }

        internal static string ToggleBatteryChanger
        {
            get
            {
                return ResourceManager.GetString("ToggleBatteryChanger", resourceCulture);
            }
        }

        internal static string ToggleDisplays
        {
            get
            {
                return ResourceManager.GetString("ToggleDisplays", resourceCulture);
            }
        }

        internal static string TogglePanelFontExpansion
        {
            get
            {
                return ResourceManager.GetString("TogglePanelFontExpansion", resourceCulture);
            }
        }

        internal static string ToggleStealthMode
        {
            get
            {
                return ResourceManager.GetString("ToggleStealthMode", resourceCulture);
            }
        }

        internal static string ToggleTouchpad
        {
            get
            {
                return ResourceManager.GetString("ToggleTouchpad", resourceCulture);
            }
        }

        internal static string ToggleVIC
        {
            get
            {
                return ResourceManager.GetString("ToggleVIC", resourceCulture);
            }
        }

        internal static string ToggleWireless
        {
            get
            {
                return ResourceManager.GetString("ToggleWireless", resourceCulture);
            }
        }

        internal static string UCMLaunch
        {
            get
            {
                return ResourceManager.GetString("UCMLaunch", resourceCulture);
            }
        }

        internal static string Undefined
        {
            get
            {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }

        internal static string Up
        {
            get
            {
                return ResourceManager.GetString("Up", resourceCulture);
            }
        }

        internal static string UserAssigned
        {
            get
            {
                return ResourceManager.GetString("UserAssigned", resourceCulture);
            }
        }

        internal static string VolumeDown
        {
            get
            {
                return ResourceManager.GetString("VolumeDown", resourceCulture);
            }
        }

        internal static string VolumeMute
        {
            get
            {
                return ResourceManager.GetString("VolumeMute", resourceCulture);
            }
        }

        internal static string VolumeUp
        {
            get
            {
                return ResourceManager.GetString("VolumeUp", resourceCulture);
            }
        }

        internal static string WebBrowserBack
        {
            get
            {
                return ResourceManager.GetString("WebBrowserBack", resourceCulture);
            }
        }

        internal static string WebBrowserCancel
        {
            get
            {
                return ResourceManager.GetString("WebBrowserCancel", resourceCulture);
            }
        }

        internal static string WebBrowserForward
        {
            get
            {
                return ResourceManager.GetString("WebBrowserForward", resourceCulture);
            }
        }

        internal static string WebBrowserHome
        {
            get
            {
                return ResourceManager.GetString("WebBrowserHome", resourceCulture);
            }
        }

        internal static string WebBrowserRrefresh
        {
            get
            {
                return ResourceManager.GetString("WebBrowserRrefresh", resourceCulture);
            }
        }
    }
}
