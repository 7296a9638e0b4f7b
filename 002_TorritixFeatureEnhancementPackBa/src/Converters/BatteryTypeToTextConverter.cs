/*
 * Translates a BatteryType into the localized type or warranty text by choosing a resource key and
 * looking it up in the application resources.
 */
using System;
using System.Windows;
using System.Windows.Data;

using TorritixPowerExtLib;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Converters
{
    [ValueConversion(typeof(BatteryType), typeof(string))]
    public class BatteryTypeToTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // The unknown key is kept when the cast fails, such as for a null or non-BatteryType
            // value.
            string sRetVal = "localValueUnknown";
            try
            {
                BatteryType typeVal = (BatteryType)value;
                switch (typeVal)
                {
                    case BatteryType.StandardTypeBattery:
                        sRetVal = "localStandard";
                        break;
                    case BatteryType.EnhancedTypeBattery:
                        sRetVal = "localEnhanced";
                        break;
                    case BatteryType.Warranty3yrTypeBattery:
                        sRetVal = "local3YearWarrantyBattery";
                        break;
                    // UnknownBatteryType and any unlisted enum value share the unknown text.
                    case BatteryType.UnknownBatteryType:
                    default:
                        sRetVal = "localValueUnknown";
                        break;
                }
            }
            catch (Exception) { }
            // A key missing from the resources throws here, outside the try; the result is the
            // resource object itself.
            return Application.Current.FindResource(sRetVal);
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
