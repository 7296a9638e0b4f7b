using System;
using System.Globalization;
using System.Windows.Data;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Converters
{
    /// <summary>
    /// This class provides a converter for data binding. It
    /// converts an double value to a muliply value given in the parameters.
    /// </summary>
    public class MultiplyValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is required. It is parsed with the current thread culture, not the
            // culture argument. Example: 0.5 with parameter "2" gives 1.0.
            return (((double)value)*(double.Parse(parameter.ToString())));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
