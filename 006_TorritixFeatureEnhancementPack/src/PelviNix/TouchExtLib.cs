using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.CustomMarshalers;
using System.Security;

namespace PelviNix
{
    /// <summary>
    /// List of all Touch Panel methods supported by the Touch Provider.
    /// </summary>
    [TypeIdentifier("67e23462-543c-4cba-b14f-460ec00e18c2", "PelviNix.TouchPanelFeatures")]
    public enum TouchPanelFeatures
    {
        /// <summary>
        /// No Touch support.
        /// </summary>
        TouchNoSupport = 0,

        /// <summary>
        /// Touch or Pen settings support.
        /// </summary>
        TouchInputMode = 1,

        /// <summary>
        /// Screen rotation support.
        /// </summary>
        TouchOrientationMode = 2,

        /// <summary>
        /// Touch system volume support.
        /// </summary>
        TouchSystemVolume = 4,

        /// <summary>
        /// Adjust brightness of internal display, support.
        /// </summary>
        TouchDisplayBrightness = 8,

        /// <summary>
        /// Power method support.
        /// </summary>
        TouchPowerCommands = 16, // 0x00000010

        /// <summary>
        /// Wireless configuration support.
        /// </summary>
        TouchWirelessSettings = 32, // 0x00000020

        /// <summary>
        /// Support for any additional setting.
        /// </summary>
        TouchGeneralSettings = 64, // 0x00000040
    }

    /// <summary>
    /// Rotation settings supported.
    /// </summary>
    [TypeIdentifier("67e23462-543c-4cba-b14f-460ec00e18c2", "PelviNix.OrientationModeValue")]
    public enum OrientationModeValue
    {
        /// <summary>
        /// No available.
        /// </summary>
        NoOrientationAvailable,

        /// <summary>
        /// Automatic.
        /// </summary>
        AutoOrientation,

        /// <summary>
        /// Portrait.
        /// </summary>
        Portrait,

        /// <summary>
        /// Landscape.
        /// </summary>
        Landscape,

        /// <summary>
        /// Portrait, flipped.
        /// </summary>
        PortraitFlipped,

        /// <summary>
        /// Landscape flipped.
        /// </summary>
        LandscapeFlipped,
    }

    /// <summary>
    /// Input types supported.
    /// </summary>
    [TypeIdentifier("67e23462-543c-4cba-b14f-460ec00e18c2", "PelviNix.InputModeValue")]
    public enum InputModeValue
    {
        /// <summary>
        /// No Touch available.
        /// </summary>
        NoTouchAvailable,

        /// <summary>
        /// Touch only.
        /// </summary>
        TouchOnly,

        /// <summary>
        /// Stylus only.
        /// </summary>
        StylusOnly,

        /// <summary>
        /// Touch or Stylus.
        /// </summary>
        TouchAndOrStylus,

        /// <summary>
        /// Automatic.
        /// </summary>
        Automatic,
    }

    /// <summary>
    /// List of additional touch panel settings configurable under Control panel.
    /// </summary>
    [TypeIdentifier("67e23462-543c-4cba-b14f-460ec00e18c2", "PelviNix.OtherSettingTypeCodes")]
    public enum OtherSettingTypeCodes
    {
        /// <summary>
        /// Additional setting not available.
        /// </summary>
        NotAvailable = 0,

        /// <summary>
        /// Enable System from sleep from stylus wake, su=upported.
        /// </summary>
        SystemWakeOnStylus = 1,

        /// <summary>
        /// Backlight on barrel button, supported.
        /// </summary>
        StylusRemovedLED = 2,

        /// <summary>
        /// Disable Tablet buttons, supported.
        /// </summary>
        DisableTabletButtons = 3,

        /// <summary>
        /// Enable or disable Wi-fi.
        /// </summary>
        WifiOnOff = 4,

        /// <summary>
        /// Enable or disable Airplane mode.
        /// </summary>
        AirplaneMode = 5,
    }

    /// <summary>
    /// Power commands for events related to Power Button and Lid cover events.
    /// </summary>
    [TypeIdentifier("67e23462-543c-4cba-b14f-460ec00e18c2", "PelviNix.PowerCommand")]
    public enum PowerCommand
    {
        /// <summary>
        /// Unknown command.
        /// </summary>
        UnknownCommand,

        /// <summary>
        /// Shutdown the System.
        /// </summary>
        SystemShutdown,

        /// <summary>
        /// Put the system to hibernate.
        /// </summary>
        SystemHibernate,

        /// <summary>
        /// Put the system to sleep.
        /// </summary>
        SystemSleep,

        /// <summary>
        /// Restart the system.
        /// </summary>
        SystemRestart,

        /// <summary>
        /// Lock workstation.
        /// </summary>
        LockWorkstation,
    }

    /// <summary>
    /// Touch Error codes list.
    /// </summary>
    [TypeIdentifier("67e23462-543c-4cba-b14f-460ec00e18c2", "PelviNix.TouchErrorCodes")]
    public enum TouchErrorCodes
    {
        /// <summary>
        /// Matched against COMException.ErrorCode in App.ProcessComError. Enum.IsDefined must find
        /// the exact value, otherwise the error is logged as general. Each negative int is the
        /// signed form of the hex code in its comment, for example -1610608640 is 0xA0001000.
        /// </summary>
        ComCreateFailure = -1610608640, // 0xA0001000
        OperationNotAvailable = -1610608639, // 0xA0001001
        /// <summary>
        /// No member has 0xA0001002, so that code is logged as a general error.
        /// </summary>
        OperationHadProblem = -1610608637, // 0xA0001003
        ServiceNotReady = -1610608636, // 0xA0001004
        /// <summary>
        /// Member names appear in the event log text, so renaming one changes the logged messages.
        /// </summary>
        InsufficientPrivileges = -1610608635, // 0xA0001005
    }
}
