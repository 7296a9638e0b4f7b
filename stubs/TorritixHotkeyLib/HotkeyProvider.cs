// Stand-in for the keyboard hotkey provider (the hotkey device driver's COM server) that the Hotkeys page of 004 reads and
// writes. Only the members that the page calls; it keeps the actions set on it. See README "Stand-ins".
using System.Collections.Generic;
using System.Linq;

namespace TorritixHotkeyLib
{
    /// <summary>What the driver does when a hotkey is pressed; the page shows each by the resource of the same name.</summary>
    public enum HotkeyAction
    {
        Undefined, NotSupported, AmbientLightSensorState, Back, BrightnessDown, BrightnessUp, ChangePowerScheme,
        TorritixMediaDirectLaunch, TorritixSystemManagerClose, TorritixSystemManagerLaunch, DisplayBatteryInfo, Down,
        EjectDisc, Forward, KeyboardLightState, Left, MediaPlayerLaunch, MediaPlayerNextTrack, MediaPlayerPreviousTrack,
        MediaPlayerStop, MediaPlayerTogglePlayPause, NextDisplayDevice, PlayPause, Right, SetLandscapeOrientation,
        SetPortraitOrientation, SystemHibernate, SystemSleep, TabletDisplayDisable, TabletDisplayEnable,
        ToggleBatteryChanger, ToggleDisplays, TogglePanelFontExpansion, ToggleStealthMode, ToggleTouchpad, ToggleVIC,
        ToggleWireless, UCMLaunch, Up, VolumeDown, VolumeMute, VolumeUp, WebBrowserBack, WebBrowserCancel,
        WebBrowserForward, WebBrowserHome, WebBrowserRrefresh
    }

    /// <summary>One hotkey as the provider reports it.</summary>
    public class HotkeyDefinition
    {
        public string Key { get; set; }
        public HotkeyAction Action { get; set; }
    }

    public class HotkeyProvider
    {
        // The driver has one table for the machine, so every provider object shares it.
        // It starts with the keyboard's programmable keys F1 to F12, none of them assigned.
        private static readonly Dictionary<string, HotkeyAction> actions =
            Enumerable.Range(1, 12).ToDictionary(n => "F" + n, n => HotkeyAction.Undefined);

        public HotkeyDefinition[] QueryHotkeys()
        {
            return actions.Select(a => new HotkeyDefinition { Key = a.Key, Action = a.Value }).ToArray();
        }

        public void SetAction(string key, HotkeyAction action)
        {
            actions[key] = action;
        }
    }
}
