/*
 * Shows the battery details element only when a battery view model is bound: any non-null value
 * gives Visible and null gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Converters
{
    [ValueConversion(typeof(ViewModels.BatteryViewModel), typeof(Visibility))]
    public class BatteryToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            try
            {
                // The value's type is not checked, so any non-null object counts as present.
                if (value != null)
                {
                    // Provide details for visible objects only.
                    // This means that there needs to be a ViewModel - AKA only batteries that exist will display
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            catch (Exception) { }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only, so binding back from Visibility throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
