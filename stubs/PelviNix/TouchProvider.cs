// Stand-in for the touch/tablet driver's COM library (PelviNix: TouchProvider and its option and setting types).
// Only the members that Touch Panel calls; the enums are in Touch Panel's src/PelviNix/TouchExtLib.cs. See README "Stand-ins".
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PelviNix
{
    /// <summary>One input mode that the driver offers.</summary>
    public class InputModeOption
    {
        public InputModeValue Value { get; set; }
    }

    /// <summary>One screen orientation that the driver offers.</summary>
    public class OrientationModeOption
    {
        public OrientationModeValue Value { get; set; }
    }

    /// <summary>One power command that the driver can run.</summary>
    public class PowerCommandOption
    {
        public PowerCommand Command { get; set; }

        public bool CanExecuteNow { get; set; }

        /// <summary>Records the command; one that cannot run now fails as the driver does.</summary>
        public void Execute()
        {
            if (!CanExecuteNow) throw new COMException(Command.ToString(), (int)TouchErrorCodes.OperationNotAvailable);
            Trace.WriteLine("PelviNix: execute " + Command);
        }
    }

    /// <summary>An on/off setting of the driver.</summary>
    public class OtherSetting
    {
        public TouchPanelFeatures SettingFeature { get; set; }

        public OtherSettingTypeCodes SettingType { get; set; }

        public bool Value { get; set; }

        public void TurnOn()
        {
            Value = true;
        }

        public void TurnOff()
        {
            Value = false;
        }
    }

    /// <summary>
    /// The driver's state lives in its service, so every provider instance shares the values set on any of them.
    /// </summary>
    public class TouchProvider
    {
        private static readonly InputModeOption[] __inputModes =
        {
            new InputModeOption { Value = InputModeValue.TouchOnly },
            new InputModeOption { Value = InputModeValue.StylusOnly },
            new InputModeOption { Value = InputModeValue.TouchAndOrStylus },
            new InputModeOption { Value = InputModeValue.Automatic },
        };

        private static readonly OrientationModeOption[] __orientationModes =
        {
            new OrientationModeOption { Value = OrientationModeValue.AutoOrientation },
            new OrientationModeOption { Value = OrientationModeValue.Portrait },
            new OrientationModeOption { Value = OrientationModeValue.Landscape },
            new OrientationModeOption { Value = OrientationModeValue.PortraitFlipped },
            new OrientationModeOption { Value = OrientationModeValue.LandscapeFlipped },
        };

        private static readonly PowerCommandOption[] __powerCommands =
        {
            new PowerCommandOption { Command = PowerCommand.SystemShutdown, CanExecuteNow = true },
            new PowerCommandOption { Command = PowerCommand.SystemHibernate, CanExecuteNow = true },
            new PowerCommandOption { Command = PowerCommand.SystemSleep, CanExecuteNow = true },
            new PowerCommandOption { Command = PowerCommand.SystemRestart, CanExecuteNow = true },
            new PowerCommandOption { Command = PowerCommand.LockWorkstation, CanExecuteNow = true },
        };

        private static readonly OtherSetting[] __otherSettings =
        {
            new OtherSetting { SettingFeature = TouchPanelFeatures.TouchWirelessSettings, SettingType = OtherSettingTypeCodes.AirplaneMode },
            new OtherSetting { SettingFeature = TouchPanelFeatures.TouchWirelessSettings, SettingType = OtherSettingTypeCodes.WifiOnOff, Value = true },
            new OtherSetting { SettingFeature = TouchPanelFeatures.TouchGeneralSettings, SettingType = OtherSettingTypeCodes.DisableTabletButtons },
            new OtherSetting { SettingFeature = TouchPanelFeatures.TouchGeneralSettings, SettingType = OtherSettingTypeCodes.StylusRemovedLED, Value = true },
            new OtherSetting { SettingFeature = TouchPanelFeatures.TouchGeneralSettings, SettingType = OtherSettingTypeCodes.SystemWakeOnStylus },
        };

        private static InputModeOption __inputMode = __inputModes[2];
        private static OrientationModeOption __orientationMode = __orientationModes[2];
        private static short __brightness = 50;
        private static short __volume = 50;
        private static bool __mute;

        public TouchPanelFeatures AvailableFeatures
        {
            get
            {
                return TouchPanelFeatures.TouchInputMode | TouchPanelFeatures.TouchOrientationMode | TouchPanelFeatures.TouchSystemVolume
                    | TouchPanelFeatures.TouchDisplayBrightness | TouchPanelFeatures.TouchPowerCommands
                    | TouchPanelFeatures.TouchWirelessSettings | TouchPanelFeatures.TouchGeneralSettings;
            }
        }

        public InputModeOption[] InputModeOptions { get { return __inputModes; } }

        public InputModeOption InputModeSetting { get { return __inputMode; } set { __inputMode = value; } }

        public OrientationModeOption[] OrientationModeOptions { get { return __orientationModes; } }

        public OrientationModeOption OrientationModeSetting { get { return __orientationMode; } set { __orientationMode = value; } }

        public PowerCommandOption[] PowerCommandOptions { get { return __powerCommands; } }

        public short DisplayBrightnessLevel { get { return __brightness; } set { __brightness = value; } }

        public short SystemVolumeLevel { get { return __volume; } set { __volume = value; } }

        public bool SystemVolumeMute { get { return __mute; } set { __mute = value; } }

        public OtherSetting[] OtherTouchSettings { get { return __otherSettings; } }
    }
}
