/*
 * Three one-way binding converters that add, subtract or multiply a double by a constant taken
 * from the binding's ConverterParameter. Each reads the parameter's text with double.Parse, which
 * uses the current thread culture rather than the culture argument.
 */
using System;
using System.Windows.Data;


namespace Torritix.FeatureEnhancementPack.Common.Framework.Converters
{
[ValueConversion(typeof(double), typeof(double))]
public class AddValueConverter : IValueConverter
{
	#region IValueConverter Members

	public object Convert(object value, Type targetType, 
		object parameter, System.Globalization.CultureInfo culture)
	{
		// Example: value 100 with parameter "8" gives 108.0. The value must already be a boxed
		// double or the cast throws, and a null parameter throws on ToString.
		return (double)value + double.Parse(parameter.ToString());
	}

	public object ConvertBack(object value, Type targetType, 
		object parameter, System.Globalization.CultureInfo culture)
	{
		// Writing back through a binding throws, so these converters only work in OneWay bindings.
		throw new NotImplementedException();
	}

	#endregion
}

[ValueConversion(typeof(double), typeof(double))]
public class SubtractValueConverter : IValueConverter
{
	#region IValueConverter Members

	public object Convert(object value, Type targetType,
		object parameter, System.Globalization.CultureInfo culture)
	{
		return (double)value - double.Parse(parameter.ToString());
	}

	public object ConvertBack(object value, Type targetType,
		object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}

	#endregion
}

[ValueConversion(typeof(double), typeof(double))]
public class MultiplyValueConverter : IValueConverter
{
	#region IValueConverter Members

	public object Convert(object value, Type targetType,
		object parameter, System.Globalization.CultureInfo culture)
	{
		// Example: value 0.5 with parameter "2" gives 1.0.
		return (double)value * double.Parse(parameter.ToString());
	}

	public object ConvertBack(object value, Type targetType,
		object parameter, System.Globalization.CultureInfo culture)
	{
		throw new NotImplementedException();
	}

	#endregion
}

}
