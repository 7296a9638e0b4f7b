/*
 * Declares enums for setting kinds, setting policies and error codes that stand in for types of a
 * COM component. The TypeIdentifier attributes share one GUID and give each type a full name,
 * which lets the runtime treat these local copies as the same types as equally marked ones
 * elsewhere. App's error logging uses SmartSettingErrorCodes to put names on COM HRESULTs.
 */
using System.Runtime.InteropServices;

namespace BelsaZa
{
    [TypeIdentifier("5d286c26-61c4-478f-b616-a6b2f4cef9a3", "BelsaZa.SettingPolicyTypeCodes")]
    public enum SettingPolicyTypeCodes
    {
        NoSettingPolicyApplied = 0,
        SettingDefaultValue = 1,
        SettingDesiredValue = 2,
        SettingNotAvailable = 4
    }

    [TypeIdentifier("5d286c26-61c4-478f-b616-a6b2f4cef9a3", "BelsaZa.SettingTypeCodes")]
    public enum SettingTypeCodes
    {
        NotDefined = 0,
        OutdoorMode = 1,
        PresentationMode = 2,
        VideoMode = 3,
        WifiMode = 4,
        AirplaneMode = 5,
        EnableAmbientLightSensor = 6,
        DisableDisplayPowerSaving = 7,
        EnableMaxScreenRefreshRate = 8,
        DisableKeyboardLights = 9,
        DisableSleepAndHibernate = 10,
        DisableNotifications = 11,
        DisableAlarms = 12,
        DisableIndexing = 13,
        DisableWiFi = 14,
    }

    [TypeIdentifier("5d286c26-61c4-478f-b616-a6b2f4cef9a3", "BelsaZa.SmartSettingErrorCodes")]
    public enum SmartSettingErrorCodes
    {
        /// <summary>
        /// Only this member has an explicit value; each later member is one greater than the one
        /// before. Reordering or inserting members shifts every value after it.
        /// </summary>
        ComCreateFailure = -1610608640,
        OperationNotAvailable,
        InitializeFailure,
        OperationHadProblem,
        ServiceNotReady,
        InsufficientPrivileges
    }
}
