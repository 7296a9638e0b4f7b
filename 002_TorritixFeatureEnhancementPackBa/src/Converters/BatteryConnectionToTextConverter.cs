/*
 * Translates a BatteryConnection into the localized text for that connection by choosing a
 * resource key and looking it up in the application resources.
 */
using System;
using System.Windows;
using System.Windows.Data;

using TorritixPowerExtLib;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Converters
{
    [ValueConversion(typeof(BatteryConnection), typeof(string))]
    public class BatteryConnectionToTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // Starting from the unknown key means a value that fails the cast still returns the
            // unknown text.
            string sRetVal = "localValueUnknown";
            try
            {
                BatteryConnection connection = (BatteryConnection)value;
                switch (connection)
                {
                    case BatteryConnection.Primary:
                        sRetVal = "localConnectionPrimary";
                        break;
                    case BatteryConnection.Slice:
                        sRetVal = "localConnectionSlice";
                        break;
                    case BatteryConnection.ModularBay:
                        sRetVal = "localConnectionModularBay";
                        break;
                    // Unknown shares the default branch with any unlisted enum value.
                    case BatteryConnection.Unknown:
                    default:
                        sRetVal = "localValueUnknown";
                        break;
                }
            }
            catch (Exception) { }
            // The lookup runs outside the try, so a key missing from the resources throws to the
            // binding. The returned object is whatever the resource holds, not necessarily a
            // string.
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
