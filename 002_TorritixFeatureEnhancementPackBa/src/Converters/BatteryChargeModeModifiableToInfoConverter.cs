/*
 * Maps a BatteryChargeModeModifyFlag to a localized explanation of whether the charge mode can be
 * changed, looking each text up by key in the application resources. A modifiable mode yields an
 * empty string, and any flag outside the listed cases yields the unknown-value text.
 */
using System;
using System.Windows;
using System.Windows.Data;

using TorritixPowerExtLib;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Converters
{
    [ValueConversion(typeof(BatteryChargeModeModifyFlag), typeof(string))]
    public class BatteryChargeModeModifiableToInfoConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // This is also the result when anything throws, such as casting a null or non-flag
            // value, or looking up a key missing from the resources.
            string sRetVal = string.Empty;

            try
            {
                BatteryChargeModeModifyFlag modifyFlag = (BatteryChargeModeModifyFlag)value;
                switch (modifyFlag)
                {
                    case BatteryChargeModeModifyFlag.CanModify:
                        // Gives empty text when the mode is modifiable, so a bound label shows
                        // nothing.
                        sRetVal = string.Empty;
                        break;

                    case BatteryChargeModeModifyFlag.CantModifyNotSupported:
                        // The "as string" cast gives null if the resource exists but is not a
                        // string.
                        sRetVal = Application.Current.FindResource("localChargeModeInfoNotSupported") as string;
                        break;

                    case BatteryChargeModeModifyFlag.CantModifyWarrantyBattery:
                        sRetVal = Application.Current.FindResource("localChargeModeInfoWarrantyBattery") as string;
                        break;

                    case BatteryChargeModeModifyFlag.CantModifyPolicySetting:
                        sRetVal = Application.Current.FindResource("localChargeModeInfoPolicy") as string;
                        break;

                    default:
                        sRetVal = Application.Current.FindResource("localValueUnknown") as string;
                        break;
                }
            }
            catch (Exception) { }
            return sRetVal;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
