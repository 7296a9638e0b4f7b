using System;
using System.Globalization;
using System.Windows.Data;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Converters
{
    /// <summary>
    /// This class provides a converter for data binding. It
    /// converts a boolean value to a flyout height, the converter
    /// takes a custom parameter which specifies the desired height when rule is true.
    /// </summary>
    public class BooleanToFlyoutHeight : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed bool. True gives the parameter as an integer, or 75 when there
            // is none; false gives 0. A parameter such as "75.5" makes int.Parse throw.
            return ((bool)value) ? ((parameter == null) ? 75 : int.Parse(parameter.ToString())) : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
