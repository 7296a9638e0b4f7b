/*
 * Enumerates the setting kinds as a type marked for type equivalence by its GUID and name;
 * NotDefined is zero and each later member counts up by one in declaration order.
 */
using System.Runtime.InteropServices;

namespace BelsaZa
{
    [TypeIdentifier("5d286c26-61c4-478f-b616-a6b2f4cef9a3", "BelsaZa.SettingTypeCodes")]
    public enum SettingTypeCodes
    {
        NotDefined,
        OutdoorMode,
        PresentationMode,
        VideoMode,
        WifiMode,
        AirplaneMode,
        EnableAmbientLightSensor,
        DisableDisplayPowerSaving,
        EnableMaxScreenRefreshRate,
        DisableKeyboardLights,
        DisableSleepAndHibernate,
        DisableNotifications,
        DisableAlarms,
        DisableIndexing,
        DisableWiFi
    }
}
