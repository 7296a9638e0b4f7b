// Stand-in for the vendor's Torritix power/battery driver library (TorritixPowerExtLib, a device driver's COM server).
// Only the members that Battery Information calls. It reports one battery whose charge and charging state are the
// machine's own power status and whose charge mode can be set; see README "Stand-ins".
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TorritixPowerExtLib
{
    public enum BatteryHealthState { NotSet = 0, StateUnknown }

    public static class BatteryHealth
    {
        /// <summary>A slot without a battery reports no health.</summary>
        public const BatteryHealthState DC_BATTERY_NOT_PRESENT = BatteryHealthState.NotSet;
    }

    /// <summary>0 means no mode.</summary>
    public enum BatteryChargeMode { Standard = 1, Custom }

    public enum BatteryChargeModeModifyFlag { CanModify, CantModifyNotSupported, CantModifyWarrantyBattery, CantModifyPolicySetting }

    public enum BatteryConnection { Unknown, Primary, Slice, ModularBay }

    public enum BatteryType { UnknownBatteryType, StandardTypeBattery, EnhancedTypeBattery, Warranty3yrTypeBattery }

    public enum BatteryInformationFeatures { BatteryInfoSupportUnknown }

    public enum PowerChargerState { Unknown, ACPowerCharging, BatteryPower }

    public enum PowerErrorCodes : int { InsufficientPrivileges = unchecked((int)0xA0001005) }

    public class BatteryChargeModeOption
    {
        public BatteryChargeMode Value { get; set; }
    }

    public class CustomChargeModeOption : BatteryChargeModeOption
    {
        public short DeadBand { get; set; }
        public short Minimum { get; set; }
        public short Maximum { get; set; }
        public short Start { get; set; }
        public short Stop { get; set; }
    }

    public class BatteryInfo
    {
        public int Id { get; set; }
        public BatteryHealthState Health { get; set; }
        public int ChargeLevel { get { return BatteryInfoProvider.Charge; } }
        public bool IsCharging { get { return (SystemInformation.PowerStatus.BatteryChargeStatus & BatteryChargeStatus.Charging) != 0; } }
        public bool IsTorritixBattery { get; set; }
        public string Manufacturer { get; set; }
        public string SerialNumber { get; set; }
        public string PiecePartId { get; set; }
        public BatteryType Type { get; set; }
        public BatteryConnection Connection { get; set; }
        public BatteryChargeModeModifyFlag ChargeModeModifyState { get; set; }
        public BatteryChargeModeOption ChargeMode { get; set; }
        public List<BatteryChargeModeOption> ChargeModeOptions { get; set; }
    }

    public class BatteryInfoProvider
    {
        /// <summary>The driver's state: one battery per machine, shared by every provider in the process.</summary>
        private static readonly BatteryInfo[] __batteries = { NewBattery() };

        // The driver raises these when batteries change; this stand-in has none that change.
#pragma warning disable 67
        public event Action OnBatteryAdded;
        public event Action OnBatteryRemoved;
        public event Action OnBatteryHealthStateChanged;
#pragma warning restore 67

        public bool IsFeatureSupported { get { return __batteries.Length > 0; } }
        public string OrderBatteryUrl { get; set; } = "https://www.example.com/";
        public bool IsPluggedIn { get { return SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Online; } }
        public int SystemChargeLevel { get { return Charge; } }
        public int BatteryCount { get { return __batteries.Length; } }
        public object BatteryInformation { get { return __batteries; } }
        public BatteryInformationFeatures AvailableBatteryInformationFeatures { get; set; }

        /// <summary>The machine's charge in percent; Windows reports 255 % when it is unknown.</summary>
        internal static int Charge
        {
            get { return Math.Min(100, (int)Math.Round(SystemInformation.PowerStatus.BatteryLifePercent * 100)); }
        }

        private static BatteryInfo NewBattery()
        {
            BatteryChargeModeOption standard = new BatteryChargeModeOption { Value = BatteryChargeMode.Standard };
            return new BatteryInfo
            {
                Id = 1,
                Health = BatteryHealthState.StateUnknown,
                Connection = BatteryConnection.Primary,
                ChargeMode = standard,
                ChargeModeOptions = new List<BatteryChargeModeOption>
                {
                    standard,
                    new CustomChargeModeOption { Value = BatteryChargeMode.Custom, DeadBand = 5, Minimum = 50, Maximum = 100, Start = 50, Stop = 100 }
                }
            };
        }
    }
}
