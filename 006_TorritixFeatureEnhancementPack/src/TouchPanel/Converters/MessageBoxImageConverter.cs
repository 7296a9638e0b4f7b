/*
 * Maps a MessageBoxImage value to a bitmap looked up by key in the application's resources, for
 * one-way bindings only.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Converters
{
    [ValueConversion(typeof(MessageBoxImage), typeof(System.Windows.Media.ImageSource))]
    public class MessageBoxImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws for null or any other type. MessageBoxImage shares numbers between
            // names, so Exclamation lands on the Warning case, Hand and Stop on Error, and
            // Asterisk on Information.
            MessageBoxImage boxImage = (MessageBoxImage)value;
            switch (boxImage)
            {
                case MessageBoxImage.Information:
                    return (BitmapImage)Application.Current.FindResource("msgbox_information");

                case MessageBoxImage.Error:
                    return (BitmapImage)Application.Current.FindResource("msgbox_error");

                case MessageBoxImage.Warning:
                    return (BitmapImage)Application.Current.FindResource("msgbox_warning");

                case MessageBoxImage.Question:
                    return (BitmapImage)Application.Current.FindResource("msgbox_question");

                // None and any unlisted number fall back to the information bitmap; FindResource
                // throws if a key is absent from the resources.
                default:
                    return (BitmapImage)Application.Current.FindResource("msgbox_information");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
