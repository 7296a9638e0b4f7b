using System;
using System.Globalization;
using System.Windows.Data;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Converters
{
    /// <summary>
    /// This class provides a converter for data binding. It
    /// converts an integer value to a specific width.
    /// </summary>
    public class BrightnessValueToBackgroundWidth : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed double, because unboxing an int throws. Example: 10 becomes 10
            // * 7 - 1 = 69, and 0 becomes -1.
            return (((double)value) * 7)-1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
