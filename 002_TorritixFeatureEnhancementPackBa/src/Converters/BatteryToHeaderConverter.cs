/*
 * Builds the header text for one battery from a BatteryViewModel, combining localized labels from
 * the application resources with the battery's Id and charge. Three forms are tried in order: not
 * present, charging, then plain charge. A null value, a value of another type, or a missing
 * resource key yields an empty string.
 */
using System;
using System.Windows;
using System.Windows.Data;

using Torritix.FeatureEnhancementPack.BatteryInformation.ViewModels;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Converters
{
    [ValueConversion(typeof(BatteryViewModel), typeof(string))]
    public class BatteryToHeaderConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            string retVal = string.Empty;
            try
            {
                // A null value returns the empty string without reaching the cast.
                if (value != null)
                {
                    BatteryViewModel viewModel = (BatteryViewModel)value;

                    // This is checked first, so a missing battery never shows a charge even if
                    // IsCharging is set.
                    if (viewModel.Health == TorritixPowerExtLib.BatteryHealth.DC_BATTERY_NOT_PRESENT)
                    {
                        retVal = string.Format("{0} {1} - {2}", 
                                               Application.Current.FindResource("localBatteryNumber"),
                                               viewModel.Id,
                                               Application.Current.FindResource("localBatteryNotPresent"));
                    }
                    else if (viewModel.IsCharging)
                    {
                        // For Id 1 and Charge 57, this gives the number label, "1 - 57%", then the
                        // remaining and charging labels, each separated by a space.
                        retVal = string.Format("{0} {1} - {2}% {3} {4}",
                                               Application.Current.FindResource("localBatteryNumber"),
                                               viewModel.Id,
                                               viewModel.Charge,
                                               Application.Current.FindResource("localRemaining"),
                                               Application.Current.FindResource("localCharging"));
                    }
                    else
                    {
                        // Same as the charging form, without the final charging label.
                        retVal = string.Format("{0} {1} - {2}% {3}",
                                               Application.Current.FindResource("localBatteryNumber"),
                                               viewModel.Id,
                                               viewModel.Charge,
                                               Application.Current.FindResource("localRemaining"));
                    }
                }
            }
            catch (Exception) { }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
