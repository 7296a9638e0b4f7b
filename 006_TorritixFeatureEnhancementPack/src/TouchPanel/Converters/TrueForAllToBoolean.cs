using System;
using System.Globalization;
using System.Windows.Data;
using System.Linq;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Converters
{
    /// <summary>
    /// This class provides a converter for multi data binding. It
    /// converts a object[] array value to a boolean value, returning
    /// true if all values in the binding equal true.
    /// </summary>
    class TrueForAllToBoolean : IMultiValueConverter
    {


        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-bool and unset entries count as false. An empty array gives true, because
            // All holds when there are no elements.
            return values.All(
                v =>
                {
                    bool? b = v as Boolean?;
                    return (b.HasValue && b.Value);
                }
            );
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
